// message UserStatistics {
//   optional int64 lifeTimeCreditsSpent = 1;
//   optional int64 lifeTimeCreditsWon = 2;
//   optional int64 lifeTimeCreditsBought = 3;
//   optional int32 lifeTimeSessionCount = 4;
//   optional int32 lifeTimePurchaseCount = 5;
//   optional double lifeTimeSpent = 6;
//   optional string dateOfLastPurchase = 7;
//   optional string lastPurchasePackageName = 8;
//   optional int32 lastPurchasePackageAmount = 9;
//   optional double lastPurchasePackagePrice = 10;
// }
using pb = global::Google.ProtocolBuffers;

namespace ProtocolBuffers.Data
{

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class UserStatisticsProto {
    #region Static variables
    /// <summary>
    /// The static constructor assigns null here and nothing else sets it, so any code that reads
    /// this field must handle a null value.
    /// </summary>
    internal static readonly object Descriptor;
    #endregion
    #region Extensions
    /// <summary>
    /// Leaves the registry unchanged: the message schema above declares no extensions, so there is
    /// nothing to add.
    /// </summary>
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    #region Static constructor
    static UserStatisticsProto() {
      Descriptor = null;
    }
    #endregion
  }

  #region Messages
  public sealed class UserStatistics : pb::GeneratedMessageLite<UserStatistics, UserStatistics.Builder> {
    /// <summary>
    /// Pairs each field number with its value type and wire name, following the schema in the
    /// header comment. The numbers and types here must match the Get and Set calls in both property
    /// sets below. For example, LifeTimeSpent uses number 6, which this table declares as a double.
    /// </summary>
    private static readonly pb::LiteField[] fields = {
      pb::LiteField.Optional<long>(1, "lifeTimeCreditsSpent"),
      pb::LiteField.Optional<long>(2, "lifeTimeCreditsWon"),
      pb::LiteField.Optional<long>(3, "lifeTimeCreditsBought"),
      pb::LiteField.Optional<int>(4, "lifeTimeSessionCount"),
      pb::LiteField.Optional<int>(5, "lifeTimePurchaseCount"),
      pb::LiteField.Optional<double>(6, "lifeTimeSpent"),
      pb::LiteField.Optional<string>(7, "dateOfLastPurchase"),
      pb::LiteField.Optional<string>(8, "lastPurchasePackageName"),
      pb::LiteField.Optional<int>(9, "lastPurchasePackageAmount"),
      pb::LiteField.Optional<double>(10, "lastPurchasePackagePrice"),
    };
    /// <summary>
    /// Gives the base class this one static array, so every instance shares the same ten-field
    /// table.
    /// </summary>
    protected override pb::LiteField[] Fields { get { return fields; } }

    /// <summary>
    /// Each read-only accessor looks up its value by field number. The type argument must be the
    /// type that this table declares for that number, and changing either one here means changing
    /// the matching Builder property too.
    /// </summary>
    public long LifeTimeCreditsSpent { get { return Get<long>(1); } }
    public long LifeTimeCreditsWon { get { return Get<long>(2); } }
    public long LifeTimeCreditsBought { get { return Get<long>(3); } }
    public int LifeTimeSessionCount { get { return Get<int>(4); } }
    public int LifeTimePurchaseCount { get { return Get<int>(5); } }
    public double LifeTimeSpent { get { return Get<double>(6); } }
    public string DateOfLastPurchase { get { return Get<string>(7); } }
    public string LastPurchasePackageName { get { return Get<string>(8); } }
    public int LastPurchasePackageAmount { get { return Get<int>(9); } }
    public double LastPurchasePackagePrice { get { return Get<double>(10); } }

    /// <summary>
    /// Exposes the same ten fields for writing. Each setter writes by the same number its getter
    /// reads, and that number is also the one the message's read-only accessor uses.
    /// </summary>
    public sealed class Builder : pb::GeneratedBuilderLite<UserStatistics, Builder> {
      public long LifeTimeCreditsSpent { get { return Get<long>(1); } set { Set(1, value); } }
      public long LifeTimeCreditsWon { get { return Get<long>(2); } set { Set(2, value); } }
      public long LifeTimeCreditsBought { get { return Get<long>(3); } set { Set(3, value); } }
      public int LifeTimeSessionCount { get { return Get<int>(4); } set { Set(4, value); } }
      public int LifeTimePurchaseCount { get { return Get<int>(5); } set { Set(5, value); } }
      public double LifeTimeSpent { get { return Get<double>(6); } set { Set(6, value); } }
      public string DateOfLastPurchase { get { return Get<string>(7); } set { Set(7, value); } }
      public string LastPurchasePackageName { get { return Get<string>(8); } set { Set(8, value); } }
      public int LastPurchasePackageAmount { get { return Get<int>(9); } set { Set(9, value); } }
      public double LastPurchasePackagePrice { get { return Get<double>(10); } set { Set(10, value); } }
    }
  }
  #endregion
  
  #region Services
  #endregion
  #region Generated extensions
  #endregion
}
