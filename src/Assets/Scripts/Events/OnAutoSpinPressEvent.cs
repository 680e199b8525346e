using System;

namespace Assets.Scripts.Events
{
	public class OnAutoSpinPressEventArgs : EventArgs
	{
	    /// <summary>
	    /// NumOfSpins can be set only here and is read-only to handlers.
	    /// </summary>
	    public OnAutoSpinPressEventArgs(int numOfSpins)
		{
			NumOfSpins = numOfSpins;
	    }

	    public int NumOfSpins { get; private set; }
	}

	public delegate void OnAutoSpinPressEvent(object sender, OnAutoSpinPressEventArgs e);
}
