/*
 * Carries the label text and a timeout in whole seconds (15 by default) for opening the dialog
 * registered as "GenericWaitForDialog".
 */
using Assets.Scripts.Common.Dialogs;

namespace Assets.Dialogs.Base.Scripts
{
    public class GenericWaitingForDialogPayload : BaseOpenDialogPayload
    {
        public GenericWaitingForDialogPayload(DialogPriority priority, string text, int timeoutInSeconds = 15) : base("GenericWaitForDialog", priority)
        {
            Text = text;
            TimeoutInSeconds = timeoutInSeconds;
        }

        public string Text { get; private set; }
        public int TimeoutInSeconds { get; private set; }
    }
}
