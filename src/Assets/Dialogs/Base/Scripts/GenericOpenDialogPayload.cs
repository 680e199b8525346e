/*
 * Concrete payload for dialogs that need no extra data: it passes the name and priority to the
 * base and leaves the other options at their defaults.
 */
namespace Assets.Dialogs.Base.Scripts
{
    using Assets.Scripts.Common.Dialogs;

    public class GenericOpenDialogPayload: BaseOpenDialogPayload
    {
        #region Constructors

        public GenericOpenDialogPayload(DialogPriority priority, string dialogName)
            : base(dialogName, priority)
        {
        }

        #endregion
    }
}
