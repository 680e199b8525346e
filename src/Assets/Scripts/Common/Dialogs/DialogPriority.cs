/*
 * Normal is value 0 and therefore the default; values follow declaration order.
 */
namespace Assets.Scripts.Common.Dialogs
{
	public enum DialogPriority
	{
		Normal,
		High,
		Low   
	};
}
