/*
 * Handler for a stop press, with no sender or arguments.
 */
namespace Assets.Scripts.Events
{
	public delegate void OnStopPressEvent();
}
