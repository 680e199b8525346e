/*
 * Wraps the Appoxee push bridge for a Unity scene: Start creates the bridge and settles
 * InitPromise, and after that SetUserId, focus changes and GetDeeplinkUrl forward to it. Each
 * bridge call is skipped while the bridge is null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.MiniJSON;
using RSG;

namespace Assets.Scripts
{
	public class AppoxeeManager : MonoBehaviour, IAppoxeeCallable<string>
	{
		private AppoxeePlugin _unityBridge;
		private Promise<AppoxeeManager> _initPromise;
		/// <summary>
		/// Created on first access, so callers can attach handlers before Start has run; it
		/// resolves with this manager.
		/// </summary>
		public Promise<AppoxeeManager> InitPromise
		{
			get
			{
				if(_initPromise == null)
				{
					_initPromise = new Promise<AppoxeeManager>();
				}

				return _initPromise;
			}
		}

		protected void Start()
		{
			if (_unityBridge == null)
			{
				string gcmKey = "YOUR_GCM_KEY";
				string appxKey = "YOUR_APPOXEE_APP_KEY";

				_unityBridge = AppoxeePlugin.CreateAppoxeeUnityBridge(this, gcmKey, appxKey);
			}

			if (_unityBridge != null)
			{
				_unityBridge.ReportActivation();

				if(InitPromise.CurState != PromiseState.Resolved)
				{
					InitPromise.Resolve(this);
				}
			}
			else
			{
				// Reached when CreateAppoxeeUnityBridge returns null; handlers attached to
				// InitPromise receive this exception.
				InitPromise.Reject(new Exception("Failed to init Appoxee"));
			}
		}

		public void SetUserId(string id)
		{
			if(_unityBridge != null)
			{
				_unityBridge.SetDeviceAlias(id);
			}
		}

		private void OnApplicationFocus(bool focusStatus)
		{
			if(_unityBridge == null)
			{
				return;
			}

			// Gaining focus is reported as an activation, and losing it as a deactivation.
			if(focusStatus)
			{
				_unityBridge.ReportActivation();
			}
			else
			{
				_unityBridge.ReportDeactivation();
			}
		}

		public string GetDeeplinkUrl()
		{
			if(_unityBridge == null)
			{
				return null;
			}

			try
			{
				var lastPayload = _unityBridge.GetLastPush();
				// A payload that is not a JSON object, a missing apx_dpl key, or a non-string
				// value all give null: the first two throw into the catch, and the cast turns the
				// third into null.
				var customFields = Json.Deserialize(lastPayload) as Dictionary<string, object>;
				return customFields["apx_dpl"] as string;
			}
			catch
			{
				return null;
			}
		}

		#region IAppoxeeCallable
		public void OnGetCustomField(string message)
		{

		}

		public void OnSetCustomField(string message)
		{

		}

		public void OnPushOptOut(string message)
		{
		}

		public void OnSetAlias(string message)
		{
		}

		public void OnGetAlias(string message)
		{
		}

		public void OnRemoveAlias(string message)
		{

		}

		public void OnSetDeviceTags(string message)
		{

		}

		public void OnRemoveDeviceTags(string message)
		{

		}

		public void OnGetAppTags(string message)
		{

		}

		public void OnGetDeviceTags(string message)
		{

		}

		public void OnSoundOptOut(string message)
		{

		}

		public void OnBadgeOptOut(string message)
		{

		}
		#endregion
	}
}
