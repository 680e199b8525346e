/*
 * Sends user-state changes to the server. Sync queues an optional message builder tagged with a
 * reason and then asks for a sync. SendUpdate sends every queued builder as one bundle, or a bare
 * update with the last reason when nothing is queued. It bumps the user's SyncNumber by the number
 * of messages sent. A repeating timer calls Sync every three seconds. Failures are only logged,
 * and IsSyncPending is cleared.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Infra;
using Assets.Scripts.Network;
using ProtocolBuffers.Data;
using RSG;
using BRIRENEX.Common.Tasks.Timeout;
using UnityEngine;

namespace Assets.Scripts.Managers
{
	public class SyncManager : GenericSingleton<SyncManager>
	{
		/// <summary>
		/// Only HandleBadRequest writes this here, setting it back to false after a failed update.
		/// </summary>
		public bool IsSyncPending = false;
        
		private UserMessage.Types.Reason _updateReason;
		/// <summary>
		/// Queued builders survive SendUpdate; only ClearSync empties the queue.
		/// </summary>
		private List<UserMessage.Builder> _userMessageBuilders;
		private UnityTimer _syncTimer;

		/// <summary>
		/// Without a connection the call returns an already rejected promise, and no reason is
		/// stored or builder queued.
		/// </summary>
		public IPromise<UserServerMessageResponse> Sync(UserMessage.Types.Reason reason,
			UserMessage.Builder userMessageBuilder = null, bool isInitialSync = false)
		{
			if (!NetworkConnection.CheckConnection())
			{
				return Promise<UserServerMessageResponse>.Rejected(new Exception("Sync failure: No connection"));
			}

			_updateReason = reason;

            if (_userMessageBuilders == null)
			{
				_userMessageBuilders = new List<UserMessage.Builder>();
			}

			if (userMessageBuilder == null)
			{
				return UserRequestHandler.HandleSyncRequest(isInitialSync).Catch(exception =>
				{
					LogMessage.Log(exception.Message, LogMessage.LogType.Error);
				});
			}

			// The reason is stamped on the builder before queuing, so each bundled message carries
			// its own reason.
			userMessageBuilder.SetReason(reason);
			_userMessageBuilders.Add(userMessageBuilder);

			return UserRequestHandler.HandleSyncRequest(isInitialSync).Catch(exception =>
			{
				LogMessage.Log(exception.Message, LogMessage.LogType.Error);
			});
		}
        
		/// <summary>
		/// Sends the queued messages. With isInitialSync set, a follow-up SYNC request is chained
		/// after the update succeeds.
		/// </summary>
		public IPromise<UserServerMessageResponse> SendUpdate(bool isInitialSync = false)
		{
			if (_userMessageBuilders != null && _userMessageBuilders.Count > 0)
			{
                // The count grows by one per queued message, for example by 3 when three builders
                // are queued.
                GenericSingleton<UserDataManager>.Instance.User.SyncNumber += _userMessageBuilders.Count;

				if (isInitialSync)
				{
					return UserRequestHandler.HandleUpdateBundleRequest(_userMessageBuilders.ToArray())
						.Then(result => Sync(UserMessage.Types.Reason.SYNC, null, isInitialSync: true))
						.Catch(exception => HandleBadRequest(exception));
				}

				// The bundle reply holds one response per message; the caller gets only the last
				// one.
				return UserRequestHandler.HandleUpdateBundleRequest(_userMessageBuilders.ToArray())
					.Then(result => result.ResponsesList[result.ResponsesCount-1])
					.Catch(exception => HandleBadRequest(exception));
            }

			// With nothing queued, a single update is sent using the reason from the most recent
			// Sync call.
			GenericSingleton<UserDataManager>.Instance.User.SyncNumber += 1;

            if (isInitialSync)
			{
				return UserRequestHandler.HandleUpdateRequest(_updateReason)
						.Then(result => Sync(UserMessage.Types.Reason.SYNC, null, isInitialSync: true))
						.Catch(exception => HandleBadRequest(exception));
			}

			return UserRequestHandler.HandleUpdateRequest(_updateReason)
				.Catch(exception => HandleBadRequest(exception));
		}

		public void ClearSync()
		{
			_userMessageBuilders = new List<UserMessage.Builder>();
		}

		public void StartTimer()
		{
			if (_syncTimer == null)
			{
				const int interval = 3;
				// The timer is created once, repeats every 3 seconds, and is reused by later
				// StartTimer calls.
				_syncTimer = UnityTimer.CreateTimer(() => ReSync(), new TimeSpan(0, 0, interval), true);
			}

			_syncTimer.StartTimer();
		}

		public void StopTimer()
		{
			if (_syncTimer != null)
			{
				_syncTimer.StopTimer();
			}
		}

		private void ReSync()
		{
			Sync(UserMessage.Types.Reason.SYNC);
		}

		/// <summary>
		/// Shared failure handler for all update paths.
		/// </summary>
		private void HandleBadRequest(Exception exception)
		{
			IsSyncPending = false;
			LogMessage.Log(exception.Message, LogMessage.LogType.Error);
		}
	}
}
