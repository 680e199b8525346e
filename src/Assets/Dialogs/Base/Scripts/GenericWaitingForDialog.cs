/*
 * Shows a "WAITING FOR <text> ..." dialog that closes itself in one of two ways: a
 * CloseGenericWaitingForPayload message arrives on the shared messenger, or a timer fires after
 * the payload's timeout. Initialize must receive a GenericWaitingForDialogPayload; it sets the
 * label, subscribes CloseDialog and creates the timer. OnDestroy undoes both, so the subscription
 * and the timer live only as long as the dialog.
 */
using Assets.Scripts;
using Assets.Scripts.Common.Dialogs;
using BRIRENEX.Common.Core;
using BRIRENEX.Common.Extensions;
using BRIRENEX.Common.Messaging;
using BRIRENEX.Common.Tasks.Timeout;
using UnityEngine.UI;

namespace Assets.Dialogs.Base.Scripts
{
    /// <summary>
    /// Carries no data. Publishing it through the shared messenger dismisses any waiting dialog
    /// that is subscribed at that moment.
    /// </summary>
    public class CloseGenericWaitingForPayload
    {
    }

    public class GenericWaitingForDialog : BaseDialog
    {
        private const string WaitingForPrefix = "WAITING FOR ";
        private const string WaitingForSuffix = " ...";
        public Text WaitingForText;
        private UnityTimer _timer;
        private System.TimeSpan _timeout;
        private string _waitingFor;

        public override void Initialize(BaseOpenDialogPayload payload)
        {
            base.Initialize(payload);
            // The cast throws if the dialog was opened with any other payload type.
            var waitingForPayload = (GenericWaitingForDialogPayload) payload;
            // Whole seconds only; the default of 15 becomes 00:00:15.
            _timeout = new System.TimeSpan(0, 0, waitingForPayload.TimeoutInSeconds);
            _waitingFor = waitingForPayload.Text;
            WaitingForText.text = WaitingForPrefix + _waitingFor + WaitingForSuffix;
            Singleton<IMessenger, Messenger>.Default.Subscribe<CloseGenericWaitingForPayload>(CloseDialog);
            _timer = UnityTimer.CreateTimer(TimerCallback, _timeout, false, true);
        }

        private void TimerCallback()
        {
            // Logs the timer's own TimeInterval rather than the payload value.
            LogMessage.Log(string.Format("Waiting for {0} has timed out after {1} seconds", _waitingFor, _timer.TimeInterval));
            DismissDialog();
        }

        private void CloseDialog(CloseGenericWaitingForPayload payload)
        {
            DismissDialog();
        }

        /// <summary>
        /// Destroying the timer's GameObject and unsubscribing keep the callbacks from dismissing
        /// a dialog that is already gone.
        /// </summary>
        protected void OnDestroy()
        {
            Singleton<IMessenger, Messenger>.Default.Unsubscribe<CloseGenericWaitingForPayload>(CloseDialog);
            if (_timer != null)
            {
                _timer.gameObject.Destroy();
            }
        }
    }
}
