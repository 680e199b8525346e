/*
 * Stores app-local settings as one JSON string in PlayerPrefs. Each read of LocalData deserializes
 * a fresh object into _localData. If nothing is saved yet, it writes defaults first. Save
 * serializes whatever _localData currently holds.
 */
using Assets.Scripts.Common;
using Assets.Scripts.Infra;
using Assets.Scripts.JsonDataObjects;
using System;
using UnityEngine;

namespace Assets.Scripts.Managers
{
	public class LocalSettingsManager : GenericSingleton<LocalSettingsManager>
	{
		private AppLocalData _localData;

		public AppLocalData LocalData
		{
			get
			{
				if (!PlayerPrefs.HasKey("AppLocalData"))
				{
					_localData = new AppLocalData
					{
						IsSoundOn = true,
						RemoteServerAddress = string.Empty,
						InstalledAppVersion = string.Empty,
						InstallDate = new DateTime(),
						UserPreviousBet = 0,
						UserCurrentSavedBet = 0,
					};

					var jsonData = cyreno.Unity.Infrastructure.Serialization.Json.JsonMapper.Default.ToJson(_localData);
					PlayerPrefs.SetString("AppLocalData", jsonData);
				}
				else
				{
					var jsonData = PlayerPrefs.GetString("AppLocalData");
					_localData = cyreno.Unity.Infrastructure.Serialization.Json.JsonMapper.Default.ToObject<AppLocalData>(jsonData);
				}
				return _localData;
			}
		}

		/// <summary>
		/// Writes the object from the latest LocalData read. Changes must be saved before LocalData
		/// is read again, because the next read replaces _localData with the stored copy.
		/// </summary>
		public void Save()
		{
			var jsonData = cyreno.Unity.Infrastructure.Serialization.Json.JsonMapper.Default.ToJson(_localData);
			PlayerPrefs.SetString("AppLocalData", jsonData);
		}
	}
}
