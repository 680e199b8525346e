/*
 * Maps a receipt given as two JSON strings, json and signature, and parses the nested json text
 * into a second contract with order, product and purchase fields. GetInnerData parses again on
 * each call and keeps no result, so Json must be set first.
 */
using UnityEngine;
using cyreno.Unity.Infrastructure.Serialization.Json;

namespace Assets.Scripts
{
    // For IAP
    [JsonDataContract]
    public class ReceiptJson {

        public ReceiptJson() {
        }

        [JsonDataMember(Name = "json")]
        public string Json { get; set; }

        [JsonDataMember(Name = "signature")]
        public string Signature { get; set; }
        public ReceiptJsonInner GetInnerData()
        {
            // The inner payload arrives as JSON text inside a string, so it needs a second parse
            // after the outer object is read.
            ReceiptJsonInner data = JsonMapper.Default.ToObject<ReceiptJsonInner>(Json);
            return data;
        }
    }

    [JsonDataContract]
    public class ReceiptJsonInner
    {
            public ReceiptJsonInner()
        {
        }

        [JsonDataMember(Name = "orderId")]
        public string OrderId { get; set; }

        [JsonDataMember(Name = "packageName")]
        public string PackageName { get; set; }

        [JsonDataMember(Name = "productId")]
        public string ProductId { get; set; }

        [JsonDataMember(Name = "purchaseTime")]
        public long PurchaseTime { get; set; }

        [JsonDataMember(Name = "purchaseState")]
        public int PurchaseState { get; set; }

        [JsonDataMember(Name = "purchaseToken")]
        public string PurchaseToken { get; set; }
    }
}
