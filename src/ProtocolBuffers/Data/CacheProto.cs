// message Cache {
//   enum Action { SET = 0; MOD = 1; APPEND = 2; PREPEND = 3; GET = 4; }
//   optional string uid = 1;
//   optional string sid = 2;
//   optional Action action = 3;
//   optional int32 expire = 4;
//   optional string key = 5;
//   optional int32 mod = 6;
//   optional string value = 7;
// }
using pb = global::Google.ProtocolBuffers;

namespace ProtocolBuffers.Data {
  /// <summary>
  /// Only the value field has a reader here (HasValue and Value); the other six fields are declared
  /// and can be set through the Builder.
  /// </summary>
  public sealed class Cache : pb::GeneratedMessageLite<Cache, Cache.Builder> {
    /// <summary>
    /// Each entry pairs a field number with its .proto name, and the getters and Builder setters
    /// pass those same numbers to Get, Has and Set, so renumbering one side alone makes them
    /// address a different field.
    /// </summary>
    private static readonly pb::LiteField[] fields = {
      pb::LiteField.Optional<string>(1, "uid"),
      pb::LiteField.Optional<string>(2, "sid"),
      pb::LiteField.Optional<Types.Action>(3, "action"),
      pb::LiteField.Optional<int>(4, "expire"),
      pb::LiteField.Optional<string>(5, "key"),
      pb::LiteField.Optional<int>(6, "mod"),
      pb::LiteField.Optional<string>(7, "value"),
    };
    protected override pb::LiteField[] Fields { get { return fields; } }

    /// <summary>
    /// Check HasValue before reading Value to learn whether field 7 was set at all.
    /// </summary>
    public bool HasValue { get { return Has(7); } }
    public string Value { get { return Get<string>(7); } }

    public static class Types {
      /// <summary>
      /// These numbers are the wire values of the proto enum Action; changing one would misread
      /// messages already encoded.
      /// </summary>
      public enum Action {
        SET = 0,
        MOD = 1,
        APPEND = 2,
        PREPEND = 3,
        GET = 4,
      }
    }

    /// <summary>
    /// Each setter returns the Builder, so calls chain, e.g. SetKey(k).SetAction(Types.Action.GET).
    /// </summary>
    public sealed class Builder : pb::GeneratedBuilderLite<Cache, Builder> {
      public Builder SetUid(string value) { return Set(1, value); }
      public Builder SetSid(string value) { return Set(2, value); }
      public Builder SetAction(Types.Action value) { return Set(3, value); }
      public Builder SetExpire(int value) { return Set(4, value); }
      public Builder SetKey(string value) { return Set(5, value); }
      public Builder SetMod(int value) { return Set(6, value); }
      public Builder SetValue(string value) { return Set(7, value); }
    }
  }
}
