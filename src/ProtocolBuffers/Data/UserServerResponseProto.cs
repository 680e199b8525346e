// message UserServerMessageResponse {
//   optional bool success = 1;
//   optional string msg = 2;
//   optional string time = 3;
//   optional User user = 4;
//   optional CampaignBonusData campaignBonusData = 5;
//   optional SaleData saleData = 6;
//   repeated SpecialOfferData specialOffersData = 7;
// }
// message UserUpdateBundleResponse {
//   optional string time = 1;
//   repeated UserServerMessageResponse responses = 2;
// }
// message CampaignBonusData {
//   optional bool redeemed = 1;
//   optional int32 coins = 2;
// }
// message SaleData {
//   optional string themeID = 1;
//   optional string startTime = 2;
//   optional string endTime = 3;
//   repeated SaleOfferData offersData = 4;
// }
// message SaleOfferData {
//   optional int32 coins = 1;
//   optional int32 oldPrice = 2;
//   optional int32 newPrice = 3;
//   optional string packageId = 4;
// }
// message SpecialOfferData {
//   enum OfferType { DEFAULT = 0; SINGLE = 1; TRIPPLE0 = 2; TRIPPLE1 = 3; TRIPPLE2 = 4; }
//   optional int32 id = 1;
//   optional OfferType offerType = 2;
//   optional int32 coins = 3;
//   optional int32 duration = 4;
//   optional int32 newPrice = 5;
//   optional int32 oldPrice = 6;
//   optional string packageID = 7;
//   optional string openTime = 8;
//   optional string redeemTime = 9;
// }
using pb = global::Google.ProtocolBuffers;
using scg = System.Collections.Generic;

namespace ProtocolBuffers.Data {
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class UserServerResponseProto {
    internal static readonly object Descriptor;
    static UserServerResponseProto() {
      Descriptor = null;
    }
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
  }

  /// <summary>
  /// Typed read-only view of the UserServerMessageResponse schema message above, in which every
  /// property reads its value by wire number through the base class's Get, Has or GetList. For
  /// example, Msg asks for number 2, which the fields table registers as an optional string named
  /// "msg".
  /// </summary>
  public sealed class UserServerMessageResponse : pb::GeneratedMessageLite<UserServerMessageResponse, UserServerMessageResponse.Builder> {
    /// <summary>
    /// Each entry pairs a wire number with a value type and a schema name. The T in each
    /// Get&lt;T&gt;(n) below must match the type this table gives for n, and the numbers must stay
    /// in step with the schema comment.
    /// </summary>
    private static readonly pb::LiteField[] fields = {
      pb::LiteField.Optional<bool>(1, "success"),
      pb::LiteField.Optional<string>(2, "msg"),
      pb::LiteField.Optional<string>(3, "time"),
      pb::LiteField.Optional<User>(4, "user"),
      pb::LiteField.Optional<CampaignBonusData>(5, "campaignBonusData"),
      pb::LiteField.Optional<SaleData>(6, "saleData"),
      pb::LiteField.Repeated<SpecialOfferData>(7, "specialOffersData"),
    };
    /// <summary>
    /// Hands the static table to the base class, so all instances share one field layout.
    /// </summary>
    protected override pb::LiteField[] Fields { get { return fields; } }

    public bool Success { get { return Get<bool>(1); } }
    public string Msg { get { return Get<string>(2); } }
    public string Time { get { return Get<string>(3); } }
    public User User { get { return Get<User>(4); } }
    /// <summary>
    /// Presence of field 5 is only exposed for this nested message. For the other scalar and
    /// message fields, callers get Get's result with no separate set or unset check.
    /// </summary>
    public bool HasCampaignBonusData { get { return Has(5); } }
    public CampaignBonusData CampaignBonusData { get { return Get<CampaignBonusData>(5); } }
    public SaleData SaleData { get { return Get<SaleData>(6); } }
    /// <summary>
    /// Field 7 is repeated, so it is read through GetList instead of Get and arrives as a list of
    /// SpecialOfferData.
    /// </summary>
    public scg::IList<SpecialOfferData> SpecialOffersDataList { get { return GetList<SpecialOfferData>(7); } }

    /// <summary>
    /// Declares no members of its own, so building and setting values relies entirely on
    /// GeneratedBuilderLite.
    /// </summary>
    public sealed class Builder : pb::GeneratedBuilderLite<UserServerMessageResponse, Builder> {
    }
  }

  /// <summary>
  /// Bundles several UserServerMessageResponse messages under one shared time string (number 1),
  /// with the responses held as repeated field 2.
  /// </summary>
  public sealed class UserUpdateBundleResponse : pb::GeneratedMessageLite<UserUpdateBundleResponse, UserUpdateBundleResponse.Builder> {
    private static readonly pb::LiteField[] fields = {
      pb::LiteField.Optional<string>(1, "time"),
      pb::LiteField.Repeated<UserServerMessageResponse>(2, "responses"),
    };
    protected override pb::LiteField[] Fields { get { return fields; } }

    public string Time { get { return Get<string>(1); } }
    public scg::IList<UserServerMessageResponse> ResponsesList { get { return GetList<UserServerMessageResponse>(2); } }
    /// <summary>
    /// Calls GetList(2) again and returns its Count, so it always equals ResponsesList.Count.
    /// </summary>
    public int ResponsesCount { get { return GetList<UserServerMessageResponse>(2).Count; } }

    public sealed class Builder : pb::GeneratedBuilderLite<UserUpdateBundleResponse, Builder> {
    }
  }

  /// <summary>
  /// Two-field message pairing a redeemed flag (number 1) with a coin amount (number 2).
  /// </summary>
  public sealed class CampaignBonusData : pb::GeneratedMessageLite<CampaignBonusData, CampaignBonusData.Builder> {
    private static readonly pb::LiteField[] fields = {
      pb::LiteField.Optional<bool>(1, "redeemed"),
      pb::LiteField.Optional<int>(2, "coins"),
    };
    protected override pb::LiteField[] Fields { get { return fields; } }

    public bool Redeemed { get { return Get<bool>(1); } }
    public int Coins { get { return Get<int>(2); } }

    public sealed class Builder : pb::GeneratedBuilderLite<CampaignBonusData, Builder> {
    }
  }

  /// <summary>
  /// Here the typed accessors are declared on the Builder, not on the message class. Code holding
  /// only a SaleData reaches themeID, startTime, endTime and offersData through a Builder.
  /// </summary>
  public sealed class SaleData : pb::GeneratedMessageLite<SaleData, SaleData.Builder> {
    private static readonly pb::LiteField[] fields = {
      pb::LiteField.Optional<string>(1, "themeID"),
      pb::LiteField.Optional<string>(2, "startTime"),
      pb::LiteField.Optional<string>(3, "endTime"),
      pb::LiteField.Repeated<SaleOfferData>(4, "offersData"),
    };
    protected override pb::LiteField[] Fields { get { return fields; } }

    public sealed class Builder : pb::GeneratedBuilderLite<SaleData, Builder> {
      /// <summary>
      /// Reads and writes field 1 by number via Get and Set. ThemeID has no Has check, unlike the
      /// two time fields.
      /// </summary>
      public string ThemeID { get { return Get<string>(1); } set { Set(1, value); } }
      /// <summary>
      /// Lets callers test whether startTime (number 2) was set before trusting StartTime;
      /// HasEndTime does the same for number 3.
      /// </summary>
      public bool HasStartTime { get { return Has(2); } }
      public string StartTime { get { return Get<string>(2); } set { Set(2, value); } }
      public bool HasEndTime { get { return Has(3); } }
      public string EndTime { get { return Get<string>(3); } set { Set(3, value); } }
      /// <summary>
      /// Repeated field 4 of SaleOfferData entries. OffersDataCount re-reads the same list and
      /// returns its Count.
      /// </summary>
      public scg::IList<SaleOfferData> OffersDataList { get { return GetList<SaleOfferData>(4); } }
      public int OffersDataCount { get { return GetList<SaleOfferData>(4).Count; } }
    }
  }

  /// <summary>
  /// One priced coin package: coins, old price and new price as ints (numbers 1 to 3) plus a string
  /// packageId (number 4).
  /// </summary>
  public sealed class SaleOfferData : pb::GeneratedMessageLite<SaleOfferData, SaleOfferData.Builder> {
    private static readonly pb::LiteField[] fields = {
      pb::LiteField.Optional<int>(1, "coins"),
      pb::LiteField.Optional<int>(2, "oldPrice"),
      pb::LiteField.Optional<int>(3, "newPrice"),
      pb::LiteField.Optional<string>(4, "packageId"),
    };
    protected override pb::LiteField[] Fields { get { return fields; } }

    /// <summary>
    /// Each int field has a Has check beside its getter, so a set value can be told apart from an
    /// absent one. PackageId has only the getter.
    /// </summary>
    public bool HasCoins { get { return Has(1); } }
    public int Coins { get { return Get<int>(1); } }
    public bool HasOldPrice { get { return Has(2); } }
    public int OldPrice { get { return Get<int>(2); } }
    public bool HasNewPrice { get { return Has(3); } }
    public int NewPrice { get { return Get<int>(3); } }
    public string PackageId { get { return Get<string>(4); } }

    /// <summary>
    /// Exposes all four fields read-write, each setter writing through Set with the same number its
    /// getter reads.
    /// </summary>
    public sealed class Builder : pb::GeneratedBuilderLite<SaleOfferData, Builder> {
      public int Coins { get { return Get<int>(1); } set { Set(1, value); } }
      public int OldPrice { get { return Get<int>(2); } set { Set(2, value); } }
      public int NewPrice { get { return Get<int>(3); } set { Set(3, value); } }
      public string PackageId { get { return Get<string>(4); } set { Set(4, value); } }
    }
  }

  /// <summary>
  /// Describes one special offer: an id, an OfferType, coin amount, duration, prices, a package ID
  /// and two time strings, numbered 1 to 9 as in the schema.
  /// </summary>
  public sealed class SpecialOfferData : pb::GeneratedMessageLite<SpecialOfferData, SpecialOfferData.Builder> {
    /// <summary>
    /// Field 2 is typed as the nested OfferType enum, so Get&lt;Types.OfferType&gt;(2) below must
    /// use that same type.
    /// </summary>
    private static readonly pb::LiteField[] fields = {
      pb::LiteField.Optional<int>(1, "id"),
      pb::LiteField.Optional<Types.OfferType>(2, "offerType"),
      pb::LiteField.Optional<int>(3, "coins"),
      pb::LiteField.Optional<int>(4, "duration"),
      pb::LiteField.Optional<int>(5, "newPrice"),
      pb::LiteField.Optional<int>(6, "oldPrice"),
      pb::LiteField.Optional<string>(7, "packageID"),
      pb::LiteField.Optional<string>(8, "openTime"),
      pb::LiteField.Optional<string>(9, "redeemTime"),
    };
    protected override pb::LiteField[] Fields { get { return fields; } }

    /// <summary>
    /// Holds the schema's nested OfferType enum. Its member values 0 to 4 copy the schema numbers,
    /// so reordering or renumbering them would change which value maps to which offer kind.
    /// </summary>
    public static class Types {
      public enum OfferType {
        DEFAULT = 0,
        SINGLE = 1,
        TRIPPLE0 = 2,
        TRIPPLE1 = 3,
        TRIPPLE2 = 4,
      }
    }

    /// <summary>
    /// Of this builder's typed members, only OpenTime (number 8) and RedeemTime (number 9) have
    /// setters; the rest are getters and Has checks keyed by number.
    /// </summary>
    public sealed class Builder : pb::GeneratedBuilderLite<SpecialOfferData, Builder> {
      public Builder() {
      }
      /// <summary>
      /// Passes an existing SpecialOfferData to the base builder constructor as its starting point.
      /// </summary>
      public Builder(SpecialOfferData prototype) : base(prototype) {
      }

      /// <summary>
      /// HasId tests presence of number 1 only; this builder declares no typed getter for the id
      /// value itself.
      /// </summary>
      public bool HasId { get { return Has(1); } }
      public bool HasOfferType { get { return Has(2); } }
      public Types.OfferType OfferType { get { return Get<Types.OfferType>(2); } }
      public bool HasCoins { get { return Has(3); } }
      public int Coins { get { return Get<int>(3); } }
      public bool HasDuration { get { return Has(4); } }
      public int Duration { get { return Get<int>(4); } }
      public bool HasNewPrice { get { return Has(5); } }
      public int NewPrice { get { return Get<int>(5); } }
      public bool HasOldPrice { get { return Has(6); } }
      public int OldPrice { get { return Get<int>(6); } }
      public bool HasPackageID { get { return Has(7); } }
      public string PackageID { get { return Get<string>(7); } }
      /// <summary>
      /// Read-write through Get and Set on number 8. Unlike RedeemTime on number 9, it has no Has
      /// check here.
      /// </summary>
      public string OpenTime { get { return Get<string>(8); } set { Set(8, value); } }
      public bool HasRedeemTime { get { return Has(9); } }
      public string RedeemTime { get { return Get<string>(9); } set { Set(9, value); } }
    }
  }
}
