/*
 * Unity component that wraps the Helpshift SDK for support conversations and notification counts.
 * Login installs the SDK on first use and then logs in the identifier. The other methods do
 * nothing, or return 0, while no SDK instance is held, so Login must succeed first. Notification
 * counts arrive as strings in didReceiveNotificationCount, are parsed into NotificationCount and
 * are announced through an event.
 */
using System;
using Assets.Scripts.Analytics;
using Assets.Scripts.Infra;
using Assets.Scripts.ZG.Timer;
using Helpshift;
using UnityEngine;

namespace Assets.Scripts
{
	public class HelpshiftWrapper : MonoBehaviour
	{
		private HelpshiftSdk _help;
		private ZG.Timer.Timer _notificationUpdateTimer;
		public event Action OnHelpshiftNotificationCountChanged;

		[HideInInspector]
		public int NotificationCount;

		/// <summary>
		/// Parses and raises the event only when a listener is subscribed; otherwise
		/// NotificationCount keeps its old value. An empty or unparseable count becomes 0.
		/// </summary>
		public void didReceiveNotificationCount(string count)
		{
			if (this.OnHelpshiftNotificationCountChanged != null)
			{
				if (string.IsNullOrEmpty(count))
				{
					this.NotificationCount = 0;
				}
				else
				{
					try
					{
						this.NotificationCount = int.Parse(count);
					}
					catch (Exception ex)
					{
						LogMessage.LogCaughtException(ex.Message, ex.StackTrace);
						this.NotificationCount = 0;
					}
				}

				this.OnHelpshiftNotificationCountChanged();
			}
		}

		public void Login(string identifier)
		{
			try
			{
			    if (this._help == null)
			    {
			        //SDK is not installed, install it
			        LogMessage.Log("Initializing Helpshift SDK...");

			        this._help = HelpshiftSdk.getInstance();

			        this._help.install();

			    }
                this._help.login(identifier, string.Empty, string.Empty);
                LogMessage.Log("Helpshift SDK init complete");

            }
			catch(Exception ex)
			{
				LogMessage.Log(ex.Message, LogMessage.LogType.Error);
			    // Dropping the instance makes the next Login call reinstall the SDK.
			    this._help = null;
			}
		}

		/// <summary>
		/// Any earlier timer is stopped first, so at most one is held. The new 3-second timer asks
		/// for an asynchronous count and discards the value returned here.
		/// </summary>
		public void StartNotificationCountTimer()
		{
			try
			{
				if (this._help == null)
				{
                    return;
				}

				if (this._notificationUpdateTimer != null)
				{
					this._notificationUpdateTimer.Stop();
				}

			    this._notificationUpdateTimer = TimerManager.Instance.FireTimeTimer(3f, t => GetNotificationCount(true));
			}
			catch (Exception ex)
			{
				LogMessage.Log(ex.Message, LogMessage.LogType.Error);
			}
		}

		public void ShowConversation()
		{
			if (this._help == null)
			{
                return;
			}

			//Add info to chat meta-data to allow filters to route converssation to the correct team.
			this._help.updateMetaData(GenericSingleton<AnalyticsManager>.Instance.GlobalPropertiesFull);
			this._help.showConversation();
		}

		public int GetNotificationCount(bool isAsync)
		{
			if (_help == null)
            {
                return 0;
			}

			return this._help.getNotificationCount(isAsync);
		}

	    public void LeaveBreadCrumb(string breadCrumb)
	    {
	        if (_help == null)
	        {
	            return;
	        }

	        this._help.leaveBreadCrumb(breadCrumb);
	    }
    }
}
