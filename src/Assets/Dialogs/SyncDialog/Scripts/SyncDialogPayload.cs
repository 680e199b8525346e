/*
 * Carries the server's user response to SyncDialog with a priority and fixed base flags; the
 * dialog answers through the inherited PromiseResolver.
 */
using Assets.Scripts.Common.Dialogs;
using ProtocolBuffers.Data;
using RSG;

namespace Assets.Dialogs.SyncDialog.Scripts
{
    public class SyncDialogPayload : BaseOpenDialogPayload
    {
        public SyncDialogPayload(DialogPriority priority, UserServerMessageResponse serverResponse) : base(nameof(SyncDialog), priority, false, true, true)
        {
            ServerResponse = serverResponse;
        }

        /// <summary>
        /// SyncDialog reads its update time, credits and XP.
        /// </summary>
        public UserServerMessageResponse ServerResponse
        {
            get; 
            private set;
        }
    }
}
