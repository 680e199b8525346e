namespace Assets.Infrastructure.cyreno.Unity.Infrastructure.Purchasing.DataObjects
{
    using global::cyreno.Unity.Infrastructure.Extensions;
    using global::cyreno.Unity.Infrastructure.Serialization.Json;
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Contains information about purchase packages
    /// </summary>
    [JsonDataContract]
    public class PurchasePackagesObj
    {
        /// <summary>
        /// Inits new PurchasePackagesObj
        /// </summary>
        public PurchasePackagesObj()
        {

        }

        /// <summary>
        /// Regular packages
        /// </summary>
        [JsonDataMember(Name = "regular")]
        public Regular Regular { get; set; }


        /// <summary>
        /// Special offer packages
        /// </summary>
        [JsonDataMember(Name = "special")]
        public Special Special { get; set; }

        /// <summary>
        /// Indicates if there is special offer presents
        /// </summary>
        [JsonDataMemberIgnore]
        public bool HasSpecialOffer
        {
            get
            {
                // An offer counts only when the special section exists and has at least one item.
                // A section with a title or image but a null or empty "items" list gives false.
                return Special != null && !Special.SpecialInAppProducts.IsNullOrEmpty();
            }
        }

        public string Error { get; set; }

        /// <summary>
        /// Converts to string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Missing sections are left out rather than printed, so a reply with only one section
            // still prints without a null dereference.
            var sb = new StringBuilder();
            sb.AppendLine("[PurchasePackagesObj]");
            if (Regular != null)
            {
                sb.AppendLine(Regular.ToString());
            }
            if (Special != null)
            {
                sb.AppendLine(Special.ToString());
            }

            return sb.ToString();
        }
    }


    /// <summary>
    /// Contains information about regular purchase packages
    /// </summary>
    [JsonDataContract]
    public class Regular
    {
         /// <summary>
        /// Inits new Regular
        /// </summary>
        public Regular()
        {

        }

        /// <summary>
        /// Packages version
        /// </summary>
        [JsonDataMember(Name = "version")]
        public int Version { get; set; }

        /// <summary>
        /// Indicates if sale was active
        /// Note: new shop protocol
        /// </summary>
        [JsonDataMember(Name = "is_sale")]
        public bool IsSale { get; set; }

        /// <summary>
        /// Sale caption
        /// Note: new shop protocol
        /// </summary>
        [JsonDataMember(Name = "title")]
        public string Title { get; set; }
        /// <summary>
        /// Sale promo section picture url
        /// Note: new shop protocol
        /// </summary>
        [JsonDataMember(Name = "sale_pic_url")]
        public string SalePicUrl { get; set; }

        /// <summary>
        /// Sale section end time
        /// Note: new shop protocol
        /// </summary>
        [JsonDataMember(Name = "sale_time_end_sec")]
        public int SaleTimeEndSecs { get; set; }

        /// <summary>
        /// Step to buy next product
        /// Note: new shop protocol
        /// </summary>
        [JsonDataMember(Name = "step")]
        public int Step { get; set; }

        /// <summary>
        /// Daily (Buy Free Gold)bonus value(comes from server)
        /// </summary>
        [JsonDataMember(Name = "bonus_value")]
        public int BonusValue { get; set; }

        /// <summary>
        /// Regular products
        /// </summary>
        [JsonDataMember(Name = "items")]
        public List<InAppProduct> InAppProducts { get; set; }

        /// <summary>
        /// Converts to string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("[Regular]");
            // Only version, sale flag, title, picture url and items are printed. SaleTimeEndSecs,
            // Step and BonusValue do not appear in this text.
            sb.AppendLine("Version: " + Version);
            sb.AppendLine("IsSale: " + IsSale);
            sb.AppendLine("Title: " + Title);
            sb.AppendLine("SalePicUrl: " + SalePicUrl);
            sb.AppendLine("InAppProducts:");
            // A null or empty list only prints the header line. Null entries inside the list are
            // skipped so one bad item does not stop the rest.
            if(!InAppProducts.IsNullOrEmpty())
            {
                foreach (var inAppProduct in InAppProducts)
                {
                    if (inAppProduct == null)
                    {
                        continue;
                    }

                    sb.AppendLine(inAppProduct.ToString());
                }
            }

            return sb.ToString();
        }
    }

     /// <summary>
    /// Contains information about a regular purchase package
    /// </summary>
    [JsonDataContract]
    public class InAppProduct
    {
        /// <summary>
        /// Inits new InAppProduct
        /// </summary>
        public InAppProduct()
        {

        }

        /// <summary>
        /// Price formated to local currency
        /// </summary>
        [JsonDataMemberIgnore]
        public string FormatedPrice { get; set; }


        /// <summary>
        /// Market id connected with market
        /// </summary>
        [JsonDataMember(Name = "market_id")]
        public string MarketId { get; set; }


        /// <summary>
        /// Price to pay (actual information regarding price in local currency will be taken from store)
        /// </summary>
        [JsonDataMember(Name = "price")]
        public float Price { get; set; }

        /// <summary>
        /// Sale price
        /// Note: new shop protocol
        /// </summary>
        [JsonDataMember(Name = "sale_price")]
        public float SalePrice { get; set; }


        /// <summary>
        /// Coins price to pay
        /// </summary>
        [JsonDataMember(Name = "coins")]
        public int Coins { get; set; }

        /// <summary>
        /// Sale coins price to pay
        /// Note: new shop protocol
        /// </summary>
        [JsonDataMember(Name = "sale_coins")]
        public int SaleCoins { get; set; }


        /// <summary>
        /// Sale product coins discount
        /// </summary>
        [JsonDataMember(Name = "sale_free_percentage")]
        public int SaleFreePercentage { get; set; }

        /// <summary>
        /// Sale product state
        /// </summary>
        [JsonDataMemberIgnore]
        public SpecialSaleItemState ItemState { get; set; }

        /// <summary>
        /// Indicates if sale still on for current product
        /// </summary>
        [JsonDataMemberIgnore]
        public bool IsSale{ get; set; }


        /// <summary>
        /// Converts to string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("[InAppProduct]");
            sb.AppendLine("MarketId: " + MarketId);
            // Float values are joined using the current culture's formatting, so 0.99 may print as
            // "0,99" on some devices.
            sb.AppendLine("Price: " + Price);
            sb.AppendLine("SalePrice: " + SalePrice);
            sb.AppendLine("Coins: " + Coins);
            sb.AppendLine("SaleCoins: " + SaleCoins);
            // ItemState is marked to be ignored by the JSON mapping. It is never filled from the
            // server reply, so it prints its default until code assigns it.
            sb.AppendLine("ItemState: " + ItemState);

            return sb.ToString();
        }
    }

    /// <summary>
    /// Contains information about special purchase packages
    /// </summary>
    [JsonDataContract]
    public class Special
    {
     
        /// <summary>
        /// Inits new Special
        /// </summary>
        public Special()
        {

        }

        /// <summary>
        /// Title
        /// </summary>
        [JsonDataMember(Name = "title")]
        public string Title { get; set; }


        /// <summary>
        /// Special offer image
        /// </summary>
        [JsonDataMember(Name = "bg_url")]
        public string ImageUrl { get; set; }


        /// <summary>
        /// Special products
        /// </summary>
        [JsonDataMember(Name = "items")]
        public List<SpecialInAppProduct> SpecialInAppProducts { get; set; }

        /// <summary>
        /// Converts to string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("[Special]");
            sb.AppendLine("Title: " + Title);
            sb.AppendLine("ImageUrl: " + ImageUrl);
            // The items are written only when the list has entries. A null list prints just
            // the title and image url.
            if (!SpecialInAppProducts.IsNullOrEmpty())
            {
                foreach (var specialInAppProduct in SpecialInAppProducts)
                {
                    sb.AppendLine(specialInAppProduct.ToString());
                }
            }

            return sb.ToString();
        }
    }
    /// <summary>
    /// Contains information about special purchase packages
    /// </summary>
     [JsonDataContract]
    public class SpecialInAppProduct
    {
        /// <summary>
        /// Inits new SpecialInAppProduct
        /// </summary>
        public SpecialInAppProduct()
        {

        }

        /// <summary>
        /// Market id connected with market
        /// </summary>
        [JsonDataMember(Name = "market_id")]
        public string MarketId { get; set; }


        /// <summary>
        /// Price to pay (actual information regarding price in local currency will be taken from store)
        /// </summary>
        [JsonDataMember(Name = "price")]
        public float Price { get; set; }

        /// <summary>
        /// Old price
        /// </summary>
        [JsonDataMember(Name = "old_price")]
        public float OldPrice { get; set; }


        /// <summary>
        /// Coins price to pay
        /// </summary>
        [JsonDataMember(Name = "coins")]
        public int Coins { get; set; }

        /// <summary>
        /// Converts to string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("[SpecialInAppProduct]");
            sb.AppendLine("MarketId: " + MarketId);
            sb.AppendLine("Price: " + Price);
            sb.AppendLine("OldPrice: " + OldPrice);
            sb.AppendLine("Coins: " + Coins);

            return sb.ToString();
        }
    }
    /// <summary>
    /// PurchaseProgressState payload model
    /// </summary>
    public class PurchaseProgressPayload
    {

        /// <summary>
        /// transactionId and error are optional and default to null. Receipt, Price, Store and
        /// ExtraInfo are not set here and stay null until assigned afterwards.
        /// </summary>
        public PurchaseProgressPayload(PurchaseProgressState purchaseProgressState, string productId, string transactionId = null, string error = null)
        {
            ProductId = productId;
            TransactionId = transactionId;
            PurchaseProgressState = purchaseProgressState;
            Error = error;
        }


        /// <summary>
        /// Represents product id from Unity
        /// </summary>
        public string ProductId { get; set; }


        /// <summary>
        /// Represents transaction code
        /// </summary>
        public string TransactionId { get; set; }

        /// <summary>
        /// Represents purchase progress state
        /// </summary>
        public PurchaseProgressState PurchaseProgressState { get; set; }

        /// <summary>
        /// Represents error that occurs during purchase
        /// </summary>
        public string Error { get; set; }

        /// <summary>
        /// Represents receipt
        /// </summary>
        public string Receipt { get; set; }

        /// <summary>
        /// Represents price
        /// </summary>
        public string Price { get; set; }

        /// <summary>
        /// Represents store
        /// </summary>
        public string Store { get; set; }

        /// <summary>
        /// Represents extra info
        /// </summary>
        public string ExtraInfo { get; set; }

        /// <summary>
        /// Pretty print of object
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Only product id, transaction id, state and error are printed. Receipt, price, store
            // and extra info are left out of this text.
            var sb = new StringBuilder();
            sb.AppendLine("ProductId = " + ProductId);
            sb.AppendLine("TransactionId = " + TransactionId);
            sb.AppendLine("PurchaseProgressState = " + PurchaseProgressState);
            sb.AppendLine("Error = " + Error);
            return sb.ToString();
        }
    }
}
