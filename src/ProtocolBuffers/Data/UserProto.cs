// message User {
//   optional string uid = 1;
//   optional string sid = 2;
//   optional string fbId = 3;
//   optional string guestId = 4;
//   optional string appsflyerId = 5;
//   optional int64 credits = 6;
//   optional int64 xp = 7;
//   optional string lastUpdateTime = 8;
//   optional string lastDailyBonusCollectTime = 9;
//   optional string lastHourlyBonusCollectTime = 10;
//   optional int32 nextDailyBonusAmount = 11;
//   optional int32 nextHourlyBonusAmount = 12;
//   optional int32 syncNumber = 13;
//   optional UserStatistics statistics = 14;
// }
using pb = global::Google.ProtocolBuffers;
using scg = System.Collections.Generic;
namespace ProtocolBuffers.Data {
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class UserProto {
    
    #region Static variables
    internal static readonly object Descriptor;
    #endregion
    static UserProto() {
      Descriptor = null;
    }
    #region Extensions
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
  }

  public sealed class User : pb::GeneratedMessageLite<User, User.Builder> {
    /// <summary>
    /// Each entry pairs a field number from the schema comment above with its name and CLR type;
    /// every accessor in this class and its Builder passes these same numbers to Get, Set or Has,
    /// so changing a number or type here means changing the matching accessor calls too, or reads
    /// and writes will hit the wrong field.
    /// </summary>
    private static readonly pb::LiteField[] fields = {
      pb::LiteField.Optional<string>(1, "uid"),
      pb::LiteField.Optional<string>(2, "sid"),
      pb::LiteField.Optional<string>(3, "fbId"),
      pb::LiteField.Optional<string>(4, "guestId"),
      pb::LiteField.Optional<string>(5, "appsflyerId"),
      pb::LiteField.Optional<long>(6, "credits"),
      pb::LiteField.Optional<long>(7, "xp"),
      pb::LiteField.Optional<string>(8, "lastUpdateTime"),
      pb::LiteField.Optional<string>(9, "lastDailyBonusCollectTime"),
      pb::LiteField.Optional<string>(10, "lastHourlyBonusCollectTime"),
      pb::LiteField.Optional<int>(11, "nextDailyBonusAmount"),
      pb::LiteField.Optional<int>(12, "nextHourlyBonusAmount"),
      pb::LiteField.Optional<int>(13, "syncNumber"),
      pb::LiteField.Optional<UserStatistics>(14, "statistics"),
    };
    /// <summary>
    /// Hands the field table to the base class, which the Get, Set and Has calls below rely on to
    /// resolve field numbers.
    /// </summary>
    protected override pb::LiteField[] Fields { get { return fields; } }

    /// <summary>
    /// The message itself exposes read access to only four fields: credits, xp, lastUpdateTime and
    /// syncNumber; the other fields are reachable through the Builder.
    /// </summary>
    public long Credits { get { return Get<long>(6); } }
    public long Xp { get { return Get<long>(7); } }
    public string LastUpdateTime { get { return Get<string>(8); } }
    /// <summary>
    /// Lets callers check whether field 13 was set before relying on the value that SyncNumber
    /// returns.
    /// </summary>
    public bool HasSyncNumber { get { return Has(13); } }
    public int SyncNumber { get { return Get<int>(13); } }

    /// <summary>
    /// Mutable counterpart of User, keyed by the same field numbers as the table above.
    /// </summary>
    public sealed class Builder : pb::GeneratedBuilderLite<User, Builder> {
      public Builder() {
      }
      /// <summary>
      /// Starts the builder from an existing User by passing it to the base constructor.
      /// </summary>
      public Builder(User prototype) : base(prototype) {
      }

      public string Uid { get { return Get<string>(1); } set { Set(1, value); } }
      public string Sid { get { return Get<string>(2); } set { Set(2, value); } }
      public string FbId { get { return Get<string>(3); } set { Set(3, value); } }
      /// <summary>
      /// Only guestId, appsflyerId and lastUpdateTime get a presence check here; for the builder's
      /// other fields a set value and an unset one are not told apart through these properties.
      /// </summary>
      public bool HasGuestId { get { return Has(4); } }
      public string GuestId { get { return Get<string>(4); } set { Set(4, value); } }
      public bool HasAppsflyerId { get { return Has(5); } }
      public string AppsflyerId { get { return Get<string>(5); } set { Set(5, value); } }
      public long Credits { get { return Get<long>(6); } set { Set(6, value); } }
      public long Xp { get { return Get<long>(7); } set { Set(7, value); } }
      public bool HasLastUpdateTime { get { return Has(8); } }
      public string LastUpdateTime { get { return Get<string>(8); } set { Set(8, value); } }
      public string LastDailyBonusCollectTime { get { return Get<string>(9); } set { Set(9, value); } }
      public string LastHourlyBonusCollectTime { get { return Get<string>(10); } set { Set(10, value); } }
      public int NextDailyBonusAmount { get { return Get<int>(11); } set { Set(11, value); } }
      public int NextHourlyBonusAmount { get { return Get<int>(12); } set { Set(12, value); } }
      public int SyncNumber { get { return Get<int>(13); } set { Set(13, value); } }
      /// <summary>
      /// Field 14 holds a nested UserStatistics message rather than a scalar, so the getter and
      /// setter work with the whole object.
      /// </summary>
      public UserStatistics Statistics { get { return Get<UserStatistics>(14); } set { Set(14, value); } }
    }
  }
}
