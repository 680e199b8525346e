/*
 * Wraps the platform billing layer for in-app coin purchases. Initialize creates the promise-based
 * billing interface, GetPackages downloads the package catalogue as JSON and registers its market
 * IDs with the store, and PurchasePackage starts a purchase. Purchase results from
 * PurchasePackage, and those delivered to the handler passed at creation, go to OnPurchaseProduct,
 * which credits coins, records statistics and analytics, syncs the purchase to the server, shows a
 * confirmation and consumes the product. Failures are logged and publish a close-waiting payload.
 * _packages and _specialPackages, set by GetPackages and Initialize, decide which product IDs can
 * be resolved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Dialogs.Base.Scripts;
using Assets.Dialogs.CommonMessageDialog.Scripts;
using Assets.Dialogs.PurchaseConfirmationDialog.Scripts;
using Assets.Infrastructure.cyreno.Unity.Infrastructure.Purchasing.DataObjects;
using cyreno.Unity.Infrastructure.Purchasing;
using cyreno.Unity.Infrastructure.Purchasing.Exceptions;
using cyreno.Unity.Infrastructure.Serialization.Json;
using Assets.Scripts.Analytics;
using Assets.Scripts.Common.Analytics;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.MessengerPayloads;
using ProtocolBuffers.Data;
using RSG;
using BRIRENEX.Common.Core;
using BRIRENEX.Common.Messaging;
using UnityEngine;

namespace Assets.Scripts.Managers
{
  public class BillingManager : GenericSingleton<BillingManager>
  {
    private PurchasePackagesObj _packages;

    private IPromisedBillingInterface _billingInterface;

    private List<InAppProduct> _specialPackages;

    public bool IsProductListUpdating { get; private set; }

    private string _currency;

    /// <summary>
    /// Nothing in this class assigns _currency, so the first read stores and returns "USD".
    /// </summary>
    public string Currency
    {
      get
      {
        return _currency ?? (_currency = "USD");
      }
    }

    /// <summary>
    /// Reuses an interface that initialized successfully; otherwise it creates a new one and calls
    /// onInitializeAction only after creation resolves. If creation fails, the exception is logged
    /// and the callback is never called.
    /// </summary>
    public void Initialize(Action onInitializeAction, List<InAppProduct> specialPackages)
    {
      _specialPackages = specialPackages;
      if (_billingInterface == null || !_billingInterface.IsSuccessfullyInitialized)
      {
        var response = PromisedBilling.Create(OnPurchaseProduct);
        response.Then(c =>
          {
            _billingInterface = c;
            onInitializeAction();
          })
          .Catch(ex => LogMessage.LogCaughtException(ex.Message, ex.StackTrace));
      }
      else
      {
        onInitializeAction();
      }
    }

    public void PurchasePackage(string productId)
    {
      // Nothing happens if the interface is not initialized; a rejected purchase goes to
      // OnPurchaseProductFailed.
      if (_billingInterface.IsSuccessfullyInitialized)
      {
        _billingInterface.PurchaseProduct(productId).Then(r => OnPurchaseProduct(r)).Catch(OnPurchaseProductFailed);
      }
    }

    public void GetPackages()
    {
      // Stops catalogue requests from overlapping; the flag is cleared when the store reports that
      // the product list update succeeded or failed.
      if (IsProductListUpdating)
      {
        return;
      }

      IsProductListUpdating = true;

      WWW jsonData = new WWW(UrlContainer.GetPackagesJsonUrl());
      // The download promise is created with 20 as its timeout argument, and the response is
      // parsed in PackagesResponse.
      jsonData.AsPromise(20).Then(www => PackagesResponse(www));
    }


    public InAppProduct GetPackageById(string packageId)
    {
      if (_packages == null)
      {
        return null;
      }

      // When Initialize was given a special package list, only that list is searched and regular
      // products are skipped; IDs must match exactly. Returns null until a catalogue has loaded.
      return _specialPackages != null
          ? _specialPackages.FirstOrDefault(special => special.MarketId.Equals(packageId))
          : _packages.Regular.InAppProducts.FirstOrDefault(package => package.MarketId.Equals(packageId));
    }

    public void GetProductIdForAndroid(string product, out string orderId, out string purchaseToken)
    {
      orderId = "NULL";
      purchaseToken = "NULL";
      List<string> tokens = new List<string>();
      // Backslashes are removed first, so escaped quotes in the receipt become plain quotes and
      // act as separators.
      product = product.Replace("\\", string.Empty);
      string[] words = product.Split(' ', ',', ':', '"', '{', '}');
      foreach (string tok in words)
      {
        if (!String.IsNullOrEmpty(tok))
        {
          tokens.Add(tok);
        }
      }

      // Example: {"orderId":"A1","purchaseToken":"t9"} splits into orderId, A1, purchaseToken, t9,
      // giving orderId A1 and purchaseToken t9; a key that is absent leaves the literal "NULL".
      for (int i = 0; i < tokens.Count; i++)
      {
        if (tokens[i] == "orderId")
        {
          orderId = tokens[i + 1];
        }
        else if (tokens[i] == "purchaseToken")
        {
          purchaseToken = tokens[i + 1];
        }
      }
    }

    /// <summary>
    /// Decodes the Base64 receipt, strips spaces and splits on double quotes. It then
    /// Base64-decodes the piece at index 7 and takes index 19 of that piece's quote split as the
    /// order ID. The undecoded receipt is returned as the purchase token.
    /// </summary>
    public void GetProductIdForIos(string product, out string orderId, out string purchaseToken)
    {
      byte[] data = Convert.FromBase64String(product);
      string decodedString = System.Text.Encoding.UTF8.GetString(data);
      string response = decodedString.Replace(" ", string.Empty);
      string[] jsonStrings = response.Split('"');
      string offerData = jsonStrings[7];
      byte[] dataOffer = Convert.FromBase64String(offerData);
      string decodedStringOffer = System.Text.Encoding.UTF8.GetString(dataOffer);
      string responseDecodedString = decodedStringOffer.Replace(" ", string.Empty);
      string[] jsonStringsOffer = responseDecodedString.Split('"');
      orderId = jsonStringsOffer[19];
      purchaseToken = product;
    }

    #region Private Methods

    private void PackagesResponse(WWW www)
    {
      // A null result or a missing Regular section is logged with the raw response, and no product
      // list is sent.
      _packages = JsonMapper.Default.ToObject<PurchasePackagesObj>(www.text);
      if (_packages == null || _packages.Regular == null)
      {
        LogMessage.Log(string.Format("PackagesResponse: Failed to parse Json\n{0}", www.text), LogMessage.LogType.Error);
        return;
      }

      // Example: regular IDs a and b, special ID c and a supplied special package b give a, b, c;
      // duplicates are checked only for the supplied special packages.
      var productList = _packages.Regular.InAppProducts.Select(p => p.MarketId).ToList();

      if (_packages.Special != null && _packages.Special.SpecialInAppProducts != null)
      {
        productList.AddRange(_packages.Special.SpecialInAppProducts.Select(p => p.MarketId));
      }

      if (_specialPackages != null)
      {
        foreach (var specialPackage in _specialPackages)
        {
          if (!productList.Contains(specialPackage.MarketId))
          {
            productList.Add(specialPackage.MarketId);
          }
        }
      }

      // On success the loaded packages are published to subscribers through the messenger.
      _billingInterface.UpdateProductList(productList).Then(r => OnProductListUpdated(r)).Catch(OnProductListUpdatedFailed);
    }

    private void SendUpdateToServer(InAppProduct package, string receipt)
    {
      string orderId = String.Empty;
      var purchaseToken = receipt;
      // The purchase counts as a special offer when SpecialOffersManager holds data for the
      // package's market ID.
      bool isSpecialOfferPurchase = (GenericSingleton<SpecialOffersManager>.Instance.GetDataByPackageId(package.MarketId) != null);
      // The receipt is parsed for orderId and purchaseToken tokens; both become "NULL" when
      // absent, replacing the receipt assigned above.
      GetProductIdForAndroid(receipt, out orderId, out purchaseToken);
      UserMessage.Builder builder = UserMessage.CreateBuilder();
      Purchase.Builder purchase = Purchase.CreateBuilder();
      purchase.SetStore(Helpers.Helpers.GetStoreForProto());
      purchase.SetCurrencyType(1);
      purchase.SetAmount(package.Coins);
      // Price is multiplied by 100 and rounded to an integer, so 4.99 becomes 499.
      purchase.SetPrice((int)Math.Round(package.Price * 100));
      purchase.SetTransactionId(orderId);
      purchase.SetReceipt(purchaseToken);
      purchase.SetUid(GenericSingleton<UserDataManager>.Instance.User.Uid);
      purchase.SetPackageId(package.MarketId);
      purchase.SetIsSpecialOffer(isSpecialOfferPurchase);
      var pur = purchase.Build();
      builder.SetPurchase(pur);
      // Sent to the server as a PURCHASE sync carrying this single purchase message.
      GenericSingleton<SyncManager>.Instance.Sync(UserMessage.Types.Reason.PURCHASE, builder);
    }

    private void OnProductListUpdatedFailed(Exception x)
    {
      var ex = x as UpdateProductListFailedException;
      LogMessage.Log(string.Format("OnProductListUpdatedFailed: {0}. Result: {1}", ex.Message, ex.Result), LogMessage.LogType.Error);
      IsProductListUpdating = false;
    }

    private void OnProductListUpdated(UpdateProductListResult r)
    {
      Singleton<IMessenger, Messenger>.Default.Publish(new BillingProductListUpdatedPayload(_packages));
      IsProductListUpdating = false;
    }

    private void OnProductConsumeFailed(Exception x)
    {
      ConsumeProductFailedException ex = x as ConsumeProductFailedException;
      LogMessage.Log(string.Format("OnProductConsumeFailed: {0}. Result: {1}", ex.Message, ex.ConsumeResult), LogMessage.LogType.Error);
      Singleton<IMessenger, Messenger>.Default.Publish(new CloseGenericWaitingForPayload());
    }

    private void OnProductConsumed(ConsumeProductResult r)
    {
      Singleton<IMessenger, Messenger>.Default.Publish(new CloseGenericWaitingForPayload());
    }

    private void OnPurchaseProductFailed(Exception x)
    {
      // Unlike the other failure paths, a purchase failure also shows a high-priority "Purchase
      // Failed" dialog.
      ProductPurchaseFailedException ex = x as ProductPurchaseFailedException;
      LogMessage.Log(string.Format("OnPurchaseProductFailed: {0}. Result: {1}", ex.Message, ex.PurchaseResult), LogMessage.LogType.Error);
      Singleton<IMessenger, Messenger>.Default.Publish(new CloseGenericWaitingForPayload());
      DialogManager.Instance.ShowNewDialog(new CommonMessageDialogPayload(DialogPriority.High, "Purchase Failed", "OK"));
    }

    private void OnPurchaseProduct(PurchaseProductResult purchaseResult)
    {
      // An already-owned product is consumed without crediting any coins.
      if (purchaseResult.IsAlreadyOwned)
      {
        LogMessage.Log(string.Format("Package with product ID {0} is already owned", purchaseResult.ProductId), LogMessage.LogType.Error);
        _billingInterface.ConsumeProduct(purchaseResult.ProductId, purchaseResult.Receipt)
          .Then(r => OnProductConsumed(r))
          .Catch(OnProductConsumeFailed);
        return;
      }

      // A cancellation only closes the waiting UI; nothing is consumed or credited.
      if (purchaseResult.IsCanceled)
      {
        LogMessage.Log("Purchase was canceled", LogMessage.LogType.Info);
        Singleton<IMessenger, Messenger>.Default.Publish(new CloseGenericWaitingForPayload());
        return;
      }

      var package = GetPackageById(purchaseResult.ProductId);
      // A product ID missing from the loaded packages is consumed without crediting any coins.
      if (package == null)
      {
        LogMessage.Log(string.Format("Package with product ID {0} not found", purchaseResult.ProductId), LogMessage.LogType.Error);
        _billingInterface.ConsumeProduct(purchaseResult.ProductId, purchaseResult.Receipt).Then(r => OnProductConsumed(r)).Catch(OnProductConsumeFailed);
        return;
      }

      // Coins are credited locally before the server is told, and user data is saved before the
      // sync is sent.
      GenericSingleton<MoneySyncManager>.Instance.AddBalance(package.Coins);
      GenericSingleton<SpecialOffersManager>.Instance.UpdateRedeemTime(package.MarketId);

      Dictionary<string, string> afParameters = new Dictionary<string, string>();
      afParameters.Add(AppsFlyerWrapper.Attributes[AppsFlyerWrapper.AttributeTypes.Currency], Currency);
      afParameters.Add(AppsFlyerWrapper.Attributes[AppsFlyerWrapper.AttributeTypes.Revenue], package.Price.ToString());
      afParameters.Add(AppsFlyerWrapper.Attributes[AppsFlyerWrapper.AttributeTypes.Quantity], "1");
      AppsFlyerWrapper.TrackRichEvent(AppsFlyerWrapper.Events[AppsFlyerWrapper.EventTypes.Purchase], afParameters);

      GenericSingleton<AnalyticsManager>.Instance.SendPurchaseEvent(Currency, package);
      // Statistics is rebuilt through its builder and reassigned as a whole; for example, a 4.99
      // package adds 1 to the purchase count and 4.99 to the lifetime spent.
      var userStats = GenericSingleton<UserDataManager>.Instance.User.Statistics.ToBuilder();
      userStats.LifeTimePurchaseCount++;
      userStats.LifeTimeSpent += (double)package.Price;
      userStats.LifeTimeCreditsBought += package.Coins;
      userStats.DateOfLastPurchase = Helpers.Helpers.ConvertDateTime(Helpers.Helpers.GetCurrentTime());
      userStats.LastPurchasePackageName = package.MarketId;
      userStats.LastPurchasePackageAmount = package.Coins;
      userStats.LastPurchasePackagePrice = package.Price;
      GenericSingleton<UserDataManager>.Instance.User.Statistics = userStats.Build();
      GenericSingleton<AppSessionProperties>.Instance.SessionPurchaseCount++;
      GenericSingleton<AppSessionProperties>.Instance.SessionCreditsBought += package.Coins;
      GenericSingleton<UserDataManager>.Instance.Save(true);
      SendUpdateToServer(package, purchaseResult.Receipt);
      DialogManager.Instance.ShowNewDialog(new PurchaseConfirmOpenDialogPayload(DialogPriority.High, package.Coins));

      // The product is consumed last, after crediting, saving and syncing, and the purchase
      // trigger string is then reset to "Unknown".
      _billingInterface.ConsumeProduct(purchaseResult.ProductId, purchaseResult.Receipt).Then(r => OnProductConsumed(r)).Catch(OnProductConsumeFailed);
      GenericSingleton<AnalyticsManager>.Instance.PurchaseTriggerString = "Unknown";
    }
    #endregion
  }
}
