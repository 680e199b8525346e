/*
 * Holds the current sale offer data from the server and turns it into purchasable products, a
 * top-bar state and a theme sprite. UpdateLocalData stores a builder copy and drops it when
 * IsDataValid fails. It then rebuilds InAppProducts and switches the top-bar purchase button to
 * the sale state, either now or when the sale starts. Offers, IsActive, DataToString and
 * LoadThemeImage all read the stored data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Dialogs.TripleOfferSaleDialog.Scripts;
using Assets.Infrastructure.cyreno.Unity.Infrastructure.Purchasing.DataObjects;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Infra;
using Assets.Scripts.Network;
using Assets.Scripts.ZG.Timer;
using ProtocolBuffers.Data;
using RSG;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class SalesManager : GenericSingleton<SalesManager>
    {
        public Sprite Theme;
        public List<InAppProduct> InAppProducts;

        /// <summary>
        /// Null when no valid sale is held. Readers check IsDataValid or null first, except
        /// TimeToSaleEnd and LoadThemeImage.
        /// </summary>
        private SaleData.Builder _data;

        /// <summary>
        /// Returns a new list each time, empty when the data is missing or invalid.
        /// </summary>
        public List<SaleOfferData> Offers
        {
            get
            {
                if (IsDataValid() == false)
                {
                    return new List<SaleOfferData>();
                }
                return _data.OffersDataList.ToList();
            }
        }

        public void UpdateLocalData(SaleData data)
        {
            if (data == null)
            {
                return;
            }

            // Invalid data is dropped entirely, so an earlier valid sale is replaced, not kept.
            _data = data.ToBuilder();

            if (IsDataValid() == false)
            {
                _data = null;
                return;
            }
            // Products are rebuilt even for a sale that has already ended; only the button update
            // below is skipped.
            InAppProducts = GetInAppProductList();

            var timeToEnd = TimeToSaleEnd();
            if (timeToEnd.TotalSeconds < 0)
                return;

            // A future start schedules a one-off timer with the remaining seconds, so a start 90
            // seconds ahead fires after 90.0f. A sale that has already started switches the button
            // at once.
            var timeDiff = (float)TimeToSaleStart().TotalSeconds;
            if (timeDiff > 0)
            {
                TimerManager.Instance.FireTimeTimer(timeDiff, t =>
                    {
                        GameManager.Instance.TopBar.UpdatePurchaseButtonState(TopBarManager.PurchaseButtonState.Sale);
                    }, false);
            }
            else
            {
                GameManager.Instance.TopBar.UpdatePurchaseButtonState(TopBarManager.PurchaseButtonState.Sale);
            }
        }

        /// <summary>
        /// Checks only the end time, so a sale whose start is still ahead also counts as active.
        /// </summary>
        public bool IsActive()
        {
            return _data != null && TimeToSaleEnd().TotalSeconds > 0;
        }

        public void ShowSaleOffer()
        {
            GameManager.Instance.TopBar.UpdatePurchaseButtonState(TopBarManager.PurchaseButtonState.Sale);
            DialogManager.Instance.ShowNewDialog(
                new TripleOfferSaleDialogPayload(DialogPriority.Low));
        }

        /// <summary>
        /// Positive while the time is still ahead, negative once it has passed.
        /// </summary>
        private TimeSpan TimeToSaleStart()
        {
            return Helpers.Helpers.ConvertDateTime(_data.StartTime) - Helpers.Helpers.GetCurrentTime();
        }

        public TimeSpan TimeToSaleEnd()
        {
            return Helpers.Helpers.ConvertDateTime(_data.EndTime) - Helpers.Helpers.GetCurrentTime();
        }

        /// <summary>
        /// Requires start and end times, at least one offer, and coins, new price and old price on
        /// every offer; the package id is not checked.
        /// </summary>
        public bool IsDataValid()
        {
            if (_data == null ||
                _data.HasStartTime == false ||
                _data.HasEndTime == false ||
                _data.OffersDataCount == 0)
            {
                return false;
            }

            foreach (SaleOfferData saleOffer in _data.OffersDataList)
            {
                if (saleOffer.HasCoins == false ||
                    saleOffer.HasNewPrice == false ||
                    saleOffer.HasOldPrice == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Plain-text summary of the stored sale, one field per line.
        /// </summary>
        public string DataToString()
        {
            if (IsDataValid() == false)
                return "No sale offers found";

            string message = "Theme id: " + _data.ThemeID;
            message += (Environment.NewLine + "Start time: " + _data.StartTime);
            message += (Environment.NewLine + "End time: " + _data.EndTime);
            message += (Environment.NewLine + "OFFERS: " + Environment.NewLine);

            foreach (SaleOfferData saleOffer in _data.OffersDataList)
            {
                string offerText = "Package id: " + saleOffer.PackageId;
                offerText += (Environment.NewLine + "Old price: " + saleOffer.OldPrice);
                offerText += (Environment.NewLine + "New price: " + saleOffer.NewPrice);
                offerText += (Environment.NewLine + "Coins: " + saleOffer.Coins);
                message += offerText + Environment.NewLine;
            }
            return message;
        }

        /// <summary>
        /// Prices arrive as integer hundredths: OldPrice 499 becomes SalePrice 4.99 and NewPrice
        /// 299 becomes Price 2.99.
        /// </summary>
        public InAppProduct OfferDataToInAppProduct(SaleOfferData.Builder saleOffer)
        {
            return new InAppProduct()
                {
                    MarketId = saleOffer.PackageId,
                    SalePrice = saleOffer.OldPrice / 100f,
                    Price = saleOffer.NewPrice / 100f,
                    Coins = saleOffer.Coins
                };
        }

        private List<InAppProduct> GetInAppProductList()
        {
            List<InAppProduct> retVal = new List<InAppProduct>();

            foreach (SaleOfferData saleOffer in _data.OffersDataList)
            {
                retVal.Add(OfferDataToInAppProduct(saleOffer.ToBuilder()));
            }

            return retVal;
        }

        /// <summary>
        /// With Theme already set, it returns a resolved promise at once. Otherwise it fetches the
        /// server address plus Themes/&lt;ThemeID&gt;.jpg, passing 20.0f to AsPromise. A request
        /// error is only logged and leaves Theme null, and thrown errors are logged by Catch.
        /// </summary>
        public IPromise LoadThemeImage()
        {
            if (Theme == null)
            {
                string url = string.Format("{0}{1}/{2}.jpg", BaseRequestHandler.ServerAddress, "Themes", _data.ThemeID);
                WWW request = new WWW(url);

                return request.AsPromise(20.0f).Then(www =>
                {
                    if (string.IsNullOrEmpty(www.error) == false) 
                    {
                        LogMessage.Log(www.error, LogMessage.LogType.Error);
                    }
                    else
                    {
                        // The sprite covers the whole texture with its pivot at the centre.
                        Theme = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
                    }
                }).Then(unused => Promise.Resolved()).Catch(ex =>
                {
                    LogMessage.LogCaughtException(ex.Message, ex.StackTrace);
                });
                
            }
            
            return RSG.Promise.Resolved();
        }
    }
}
