/*
 * Keeps the server's special-offer list as editable builders and answers questions about it: which
 * single or triple offer applies, when the single offer opened and expires, and whether any offer
 * was redeemed. UpdateLocalData replaces the list wholesale. Every lookup goes through
 * IsDataValid, so one incomplete entry hides all offers. Writing an open or redeem time changes
 * the builder in place, switches the top-bar purchase button and reports the change through
 * UserRequestHandler. Times are stored on the builders as strings and converted with
 * Helpers.ConvertDateTime in both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Dialogs.SpecialOfferDialog.Scripts;
using Assets.Scripts.Analytics;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Network;
using Assets.Infrastructure.cyreno.Unity.Infrastructure.Purchasing.DataObjects;
using ProtocolBuffers.Data;

namespace Assets.Scripts.Managers
{
	public class SpecialOffersManager : GenericSingleton<SpecialOffersManager>
	{
		/// <summary>
		/// Prefers a SINGLE offer; a DEFAULT offer is used only when IsFTD() is true. Returns null
		/// when neither applies or the data fails IsDataValid.
		/// </summary>
		public SpecialOfferData.Builder SingleOfferData
		{
			get
			{
				SpecialOfferData.Builder specialOffer = GetDataByType(SpecialOfferData.Types.OfferType.SINGLE);
				if (specialOffer != null)
				{
					return specialOffer;
				}

				SpecialOfferData.Builder defaultOffer = GetDataByType(SpecialOfferData.Types.OfferType.DEFAULT);
				if (GenericSingleton<UserDataManager>.Instance.IsFTD() && (defaultOffer != null))
				{
					return defaultOffer;
				}

				return null;
			}
		}

		/// <summary>
		/// Yields the three offers in TRIPPLE0, TRIPPLE1, TRIPPLE2 order, or null if any one of
		/// them is absent, so callers never get a partial list.
		/// </summary>
		public List<SpecialOfferData.Builder> TripleOfferData
		{
			get
			{
				SpecialOfferData.Builder trippleOffer0 = GetDataByType(SpecialOfferData.Types.OfferType.TRIPPLE0);
				SpecialOfferData.Builder trippleOffer1 = GetDataByType(SpecialOfferData.Types.OfferType.TRIPPLE1);
				SpecialOfferData.Builder trippleOffer2 = GetDataByType(SpecialOfferData.Types.OfferType.TRIPPLE2);

				if (trippleOffer0 != null && trippleOffer1 != null && trippleOffer2 != null)
				{
					var trippleOffer = new List<SpecialOfferData.Builder>
					{
						trippleOffer0,
						trippleOffer1,
						trippleOffer2
					};

					return trippleOffer;
				}

				return null;
			}
		}

		/// <summary>
		/// The default DateTime means "not opened yet"; the getter returns it when there is no
		/// single offer or its OpenTime is empty. Other methods test for that value before doing
		/// any expiry arithmetic.
		/// </summary>
		public DateTime SingleOfferStartTime
		{
			get
			{
				if (SingleOfferData == null || string.IsNullOrEmpty(SingleOfferData.OpenTime))
				{
					return new DateTime();
				}

				return Helpers.Helpers.ConvertDateTime(SingleOfferData.OpenTime);
			}
			// The setter does nothing without a single offer. Otherwise it stores the value, shows
			// the special-offer top-bar button and reports the opening. This happens for any
			// value, including the default DateTime used as a reset.
			set
			{
				string openTime = Helpers.Helpers.ConvertDateTime(value);
				if (SingleOfferData != null)
				{
					SingleOfferData.OpenTime = openTime;
					
					GameManager.Instance.TopBar.UpdatePurchaseButtonState(TopBarManager.PurchaseButtonState.SpecialOffer);

					List<SpecialOfferData.Builder> offers = new List<SpecialOfferData.Builder>();
					offers.Add(SingleOfferData);

					UserRequestHandler.HandleSpecialOfferOpenedRequest(offers);
				}
			}
		}

		/// <summary>
		/// Null until the first UpdateLocalData call, then replaced on each call.
		/// </summary>
		private List<SpecialOfferData.Builder> _data;

		/// <summary>
		/// Clears any previous list even when the input is null. After a null input IsDataValid
		/// fails, so every lookup returns null.
		/// </summary>
		public void UpdateLocalData(IList<SpecialOfferData> data)
		{
			_data = new List<SpecialOfferData.Builder>();

			if (data == null)
			{
				return;
			}
            
			foreach (SpecialOfferData specialOfferData in data)
			{
				_data.Add(new SpecialOfferData.Builder(specialOfferData));
			}

			// Only an IsFTD user with an opened, unredeemed single offer gets the staleness check
			// below.
			if (!GenericSingleton<UserDataManager>.Instance.IsFTD() || IsRedeemed() || SingleOfferStartTime.Equals(new DateTime()))
			{
                return;
			}

			// The open time is cleared once a full day has passed after the offer ended. For
			// example, with a Duration of 3600 and an open time of 10:00, the offer ends at 11:00
			// and the reset happens from 11:00 the next day.
			var startTime = SingleOfferStartTime.AddHours(24).AddSeconds(SingleOfferData.Duration);

			if (Helpers.Helpers.HasTimeEnded(startTime - Helpers.Helpers.GetCurrentTime()))
            {
				SingleOfferStartTime = new DateTime();
			}
        }

		/// <summary>
		/// The offer counts as active only when no SalesManager sale is running, so a sale takes
		/// precedence over it.
		/// </summary>
		public bool IsActive()
		{
			return SingleOfferData != null &&
				!IsRedeemed() &&
				!HasSingleOfferExpired() &&
				!GenericSingleton<SalesManager>.Instance.IsActive();
		}

		public void ShowSpecialOffer()
		{
			GenericSingleton<AnalyticsManager>.Instance.PurchaseTriggerString = "PopupSpecialOffer";

			DialogManager.Instance.ShowNewDialog(new SpecialOfferDialogPayload(DialogPriority.Low));
		}

		/// <summary>
		/// Requires SingleOfferData to be non-null, because Duration is read from it. A negative
		/// span means the offer has already ended.
		/// </summary>
		public TimeSpan TimeToSingleOfferEnd()
		{
			return SingleOfferStartTime.AddSeconds(SingleOfferData.Duration) - Helpers.Helpers.GetCurrentTime();
		}

		/// <summary>
		/// An offer that was never opened is never expired, so an unopened offer stays eligible in
		/// IsActive.
		/// </summary>
		public bool HasSingleOfferExpired()
		{
			if (SingleOfferStartTime.Equals(new DateTime()))
			{
				return false;
			}

			return Helpers.Helpers.HasTimeEnded(SingleOfferStartTime.AddSeconds(SingleOfferData.Duration) - Helpers.Helpers.GetCurrentTime());
		}

		/// <summary>
		/// The open time is cleared once the given number of hours has passed after the offer
		/// ended. For example, with a value of 48 and a Duration of 3600 for an offer opened Monday
		/// 10:00, it is cleared from Wednesday 11:00. Zero or negative hours do nothing.
		/// </summary>
		public void ResetSingleOfferExpirationTime(int passedHoursSinceExpiration)
		{
			if (SingleOfferStartTime.Equals(new DateTime()) || passedHoursSinceExpiration <= 0)
			{
				return;
			}

			DateTime endTime = SingleOfferStartTime.AddHours(passedHoursSinceExpiration).AddSeconds(SingleOfferData.Duration);

			if (Helpers.Helpers.HasTimeEnded(endTime - Helpers.Helpers.GetCurrentTime()))
			{
				SingleOfferStartTime = new DateTime();
			}
		}

		/// <summary>
		/// A redeem time on the single offer, or on any of the three triple offers, counts as
		/// redeemed. Invalid data always yields false.
		/// </summary>
		public bool IsRedeemed()
		{
			if (IsDataValid())
			{
				if (SingleOfferData != null && SingleOfferData.HasRedeemTime)
				{
					return true;
				}

				if (TripleOfferData == null)
				{
					return false;
				}

				foreach (var trippleOfferData in TripleOfferData)
				{
					if (trippleOfferData.HasRedeemTime)
					{
						return true;
					}
				}
			}

			return false;
		}

		public void SetTripleOfferOpenTime(DateTime newTime)
		{
			if (TripleOfferData == null)
			{
				return;
			}

			var openTime = Helpers.Helpers.ConvertDateTime(newTime);

			foreach (var tripleOffer in TripleOfferData)
			{
				tripleOffer.OpenTime = openTime;
			}

			UserRequestHandler.HandleSpecialOfferOpenedRequest(TripleOfferData);
		}

		public void UpdateRedeemTime(string packageId)
		{
			var specialOffer = GetDataByPackageId(packageId);
			if (specialOffer != null)
			{
				GameManager.Instance.TopBar.UpdatePurchaseButtonState(TopBarManager.PurchaseButtonState.Standard);
				specialOffer.RedeemTime = Helpers.Helpers.ConvertDateTime(Helpers.Helpers.GetCurrentTime());
				
				UserRequestHandler.HandleSpecialOfferRedeemedRequest(specialOffer);
			}
            else if (GenericSingleton<UserDataManager>.Instance.IsFTD())
			{
				GameManager.Instance.TopBar.UpdatePurchaseButtonState(TopBarManager.PurchaseButtonState.Standard);
            }
		}

		/// <summary>
		/// Every entry must carry all seven listed fields. An empty or null list is invalid as
		/// well.
		/// </summary>
		public bool IsDataValid()
		{
			if (_data == null || _data.Count == 0)
			{
				return false;
			}

			foreach (SpecialOfferData.Builder specialOffer in _data)
			{
				if (!specialOffer.HasOfferType || !specialOffer.HasCoins || !specialOffer.HasDuration || !specialOffer.HasId || !specialOffer.HasNewPrice || !specialOffer.HasOldPrice || !specialOffer.HasPackageID)
				{
					return false;
				}
			}

			return true;
		}

		public InAppProduct GetSpecialOfferInAppProduct(string packageId)
		{
			SpecialOfferData.Builder specialOffer = GetDataByPackageId(packageId);
			if (specialOffer != null)
			{
				return OfferDataToInAppProduct(specialOffer);
			}

			return null;
		}

		/// <summary>
		/// Builds one product per stored entry, in list order and across all offer types, by
		/// looking each entry up again by its package id.
		/// </summary>
		public List<InAppProduct> GetSpecialOfferInAppProductList()
		{
			if (!IsDataValid())
			{
				return null;
			}

			List<InAppProduct> inAppProductsList = new List<InAppProduct>();
			foreach (SpecialOfferData.Builder specialOffer in _data)
			{
				inAppProductsList.Add(GetSpecialOfferInAppProduct(specialOffer.PackageID));
			}

			return inAppProductsList;
		}

		public string DataToString()
		{
			if (!IsDataValid())
			{
				return "No special offers found";
			}

			String data = String.Empty;

			foreach (SpecialOfferData.Builder specialOffer in _data)
			{
				var description = Environment.NewLine + "Type: " + specialOffer.OfferType;
				description += Environment.NewLine + "Old price: " + specialOffer.OldPrice;
				description += Environment.NewLine + "New price: " + specialOffer.NewPrice;
				description += Environment.NewLine + "Coins: " + specialOffer.Coins;
				description += Environment.NewLine + "Duration: " + specialOffer.Duration;
				description += Environment.NewLine + "Open time: " + specialOffer.OpenTime;
				description += Environment.NewLine + "Redeem time: " + specialOffer.RedeemTime;
				description += Environment.NewLine + "Package id: " + specialOffer.PackageID;
				data = data + description + Environment.NewLine;
			}

			return data;
		}

		/// <summary>
		/// Prices are stored in hundredths, so an OldPrice of 499 becomes 4.99. OldPrice goes to
		/// SalePrice and NewPrice goes to Price.
		/// </summary>
		private InAppProduct OfferDataToInAppProduct(SpecialOfferData.Builder specialOffer)
		{
			var product = new InAppProduct
            {
                MarketId = specialOffer.PackageID,
                SalePrice = (float)specialOffer.OldPrice / 100f,
                Price = (float)specialOffer.NewPrice / 100f,
                Coins = specialOffer.Coins
            };
			return product;
		}

		/// <summary>
		/// If several entries share a type, the first one in list order wins.
		/// </summary>
		private SpecialOfferData.Builder GetDataByType(SpecialOfferData.Types.OfferType type)
		{
            if (!IsDataValid())
			{
				return null;
			}

			return _data.FirstOrDefault(offer => offer.OfferType.Equals(type));
        }

		/// <summary>
		/// If several entries share a package id, the first one in list order wins.
		/// </summary>
		public SpecialOfferData.Builder GetDataByPackageId(string packageId)
		{
			if (!IsDataValid())
			{
				return null;
			}

			return _data.FirstOrDefault(offer => offer.PackageID.Equals(packageId));
		}
	}
}
