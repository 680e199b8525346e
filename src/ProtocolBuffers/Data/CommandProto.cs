// message Enums {
//   enum CommandType { NONE = 0; LOGIN = 1; UPDATE = 2; GETUSERDATA = 3; INSTALL = 4;
//                      SPECIALOFFERSOPENED = 5; SPECIALOFFERREDEEMED = 6; DELETEUSER = 7; }
//   enum Platform { ANDROID = 0; IOS = 1; WP8Player = 2; }
// }
// message Command {
//   optional Enums.CommandType type = 1;
//   optional Enums.Platform platform = 2;
//   optional string clientVersion = 3;
//   optional string uid = 4;
//   optional string sid = 5;
// }
using pb = global::Google.ProtocolBuffers;

namespace ProtocolBuffers.Data {
  /// <summary>
  /// A message with no fields that holds the enums shared by the other messages.
  /// </summary>
  public sealed class Enums : pb::GeneratedMessageLite<Enums, Enums.Builder> {
    private static readonly pb::LiteField[] fields = { };
    protected override pb::LiteField[] Fields { get { return fields; } }

    public static class Types {
      public enum CommandType {
        NONE = 0,
        LOGIN = 1,
        UPDATE = 2,
        GETUSERDATA = 3,
        INSTALL = 4,
        SPECIALOFFERSOPENED = 5,
        SPECIALOFFERREDEEMED = 6,
        DELETEUSER = 7,
      }

      public enum Platform {
        ANDROID = 0,
        IOS = 1,
        WP8Player = 2,
      }
    }

    public sealed class Builder : pb::GeneratedBuilderLite<Enums, Builder> {
    }
  }

  public sealed class Command : pb::GeneratedMessageLite<Command, Command.Builder> {
    private static readonly pb::LiteField[] fields = {
      pb::LiteField.Optional<Enums.Types.CommandType>(1, "type"),
      pb::LiteField.Optional<Enums.Types.Platform>(2, "platform"),
      pb::LiteField.Optional<string>(3, "clientVersion"),
      pb::LiteField.Optional<string>(4, "uid"),
      pb::LiteField.Optional<string>(5, "sid"),
    };
    protected override pb::LiteField[] Fields { get { return fields; } }

    public sealed class Builder : pb::GeneratedBuilderLite<Command, Builder> {
      public Builder SetType(Enums.Types.CommandType value) { return Set(1, value); }
      public Builder SetPlatform(Enums.Types.Platform value) { return Set(2, value); }
      public Builder SetClientVersion(string value) { return Set(3, value); }
      public Builder SetUid(string value) { return Set(4, value); }
      public Builder SetSid(string value) { return Set(5, value); }
    }
  }
}
