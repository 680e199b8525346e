/*
 * Handler signature for an auto-spin press, with the sender and an OnAutoSpinPressEventArgs.
 */
using System;

namespace Assets.Scripts.Events
{
	public delegate void OnAutoSpinPressEvent(object sender, OnAutoSpinPressEventArgs e);
}
