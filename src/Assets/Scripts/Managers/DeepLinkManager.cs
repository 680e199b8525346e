/*
 * Reads deep-link URLs from two sources, Facebook deep linking and the URL from the Appoxee
 * manager, marks each as a reward link or not, and passes them to a callback supplied by the
 * caller. Both sources are checked at setup and again on each application activation, and
 * CurrentType holds the result of the latest check. Two promises settle on each source's first
 * answer; if both first answers are empty, the callback receives an empty Resolution.
 */
using RSG;
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using UnityEngine;

namespace Assets.Scripts.Managers
{
	public static class DeepLinkManager
	{
		public static DeepLinkType CurrentType = DeepLinkType.None;

		public struct Resolution
		{
			public string url;
			public DeepLinkType type;

			public override string ToString()
			{
				return $"[Resolution] {url} {type.ToString()}";
			}
		}

		public enum DeepLinkType
		{
			None,
			FacebookBonus,
			PushBonus,
		}

		/// <summary>
		/// A URL counts only if some '&amp;'-separated part contains "rwrd=" and the text after
		/// that part's last '=' parses to a positive integer. Only the first such part is checked.
		/// Example: "a=1&amp;rwrd=50" gives 50 and returns true; "rwrd=0" and "rwrd=x" both give 0
		/// and return false.
		/// </summary>
		private static bool HandleDeepLink(string url)
		{
			bool isValid = false;
			if (string.IsNullOrEmpty(url))
			{
				return isValid;
			}

			string[] urlParts = url.Split('&');
			int rwrdIndex = -1;
			for (int i = 0; i < urlParts.Length; i++)
			{
				if (urlParts[i].Contains("rwrd="))
				{
					rwrdIndex = i;
					break;
				}
			}

			if (rwrdIndex == -1)
			{
				return isValid;
			}

			int reward = 0;
			string[] rwrdNumberSplit = urlParts[rwrdIndex].Split('=');
			int.TryParse(rwrdNumberSplit[rwrdNumberSplit.Length - 1], out reward);
			LogMessage.Log(string.Format("Reward value = {0}", reward), LogMessage.LogType.Debug);

			if (reward <= 0)
			{
				return isValid;
			}

			isValid = true;
			return isValid;
		}

		public static void SetupDeeplinkCallback(Action<Resolution> OnDeepLinkResolved)
		{
			var initialCheckFB = new Promise<Resolution>();
			var initialCheckAppoxee = new Promise<Resolution>();
			// Waits for the first answer from each source. The Pending checks below make sure only
			// that first answer settles each promise.
			Promise<Resolution>.All(new[] {initialCheckFB, initialCheckAppoxee})
				.Then((resolutions) =>
				{
					if (resolutions.All(res => string.IsNullOrEmpty(res.url)))
					{
						OnDeepLinkResolved(new Resolution());
					}
				});

			// Captured by the Facebook closure, so Facebook URLs already passed to the callback
			// are skipped on later activations.
			List<string> previousFBUrls = new List<string>();
			Action CheckFacebookDeepLink = delegate {
				GenericSingleton<FacebookHelper>.Instance.InitializeDeepLinking((url) =>
				{
					CurrentType = (HandleDeepLink(url)) ? DeepLinkType.FacebookBonus : DeepLinkType.None;
					var res = new Resolution()
					{
						type = CurrentType,
						url = url
					};

					if (initialCheckFB.CurState == PromiseState.Pending)
					{
						initialCheckFB.Resolve(res);
					}

					// An empty URL still settles the first-check promise but is not passed to the
					// callback.
					if (string.IsNullOrEmpty(url))
					{
						return;
					}

					if (previousFBUrls.Contains(url))
					{
						return;
					}

					previousFBUrls.Add(url);
					OnDeepLinkResolved?.Invoke(res);
				});
			};
			Action CheckAppoxeeDeepLink = delegate {
				// The URL is read only after the Appoxee manager's InitPromise resolves.
				GameManager.Instance.Appoxee.InitPromise
					.Then(appoxee =>
						{
							string url = appoxee.GetDeeplinkUrl();
							CurrentType = (HandleDeepLink(url)) ? DeepLinkType.PushBonus : DeepLinkType.None;
							var res = new Resolution()
							{
								type = CurrentType,
								url = url
							};

							if (initialCheckAppoxee.CurState == PromiseState.Pending)
							{
								initialCheckAppoxee.Resolve(res);
							}

							if (string.IsNullOrEmpty(url))
							{
								return;
							}

							if (OnDeepLinkResolved != null)
							{
								OnDeepLinkResolved(new Resolution() { type = CurrentType, url = url });
							}
						});
			};

			CheckFacebookDeepLink();
			CheckAppoxeeDeepLink();
			// Both checks run again on each activation, so links that arrive while the app is in
			// the background are picked up.
			GameManager.Instance.Events.OnApplicationActivated += CheckFacebookDeepLink;
			GameManager.Instance.Events.OnApplicationActivated += CheckAppoxeeDeepLink;
		}
	}
}
