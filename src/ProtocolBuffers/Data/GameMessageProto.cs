// message GameMessage {
//   optional string time = 1;
//   optional Command cmd = 2;
// }
// message GameServerMessageResponse {
//   optional bool success = 1;
//   optional GameData game = 2;
// }
using pb = global::Google.ProtocolBuffers;

namespace ProtocolBuffers.Data {
  public sealed class GameMessage : pb::GeneratedMessageLite<GameMessage, GameMessage.Builder> {
    /// <summary>
    /// A GameMessage wraps a whole Command message (field 2), built with Command.Builder, together
    /// with a time string (field 1).
    /// </summary>
    private static readonly pb::LiteField[] fields = {
      pb::LiteField.Optional<string>(1, "time"),
      pb::LiteField.Optional<Command>(2, "cmd"),
    };
    protected override pb::LiteField[] Fields { get { return fields; } }

    public sealed class Builder : pb::GeneratedBuilderLite<GameMessage, Builder> {
      public Builder SetTime(string value) { return Set(1, value); }
      public Builder SetCmd(Command value) { return Set(2, value); }
    }
  }

  public sealed class GameServerMessageResponse : pb::GeneratedMessageLite<GameServerMessageResponse, GameServerMessageResponse.Builder> {
    /// <summary>
    /// The reply carries a success flag in field 1 and a GameData in field 2; only readers are
    /// given, and its Builder adds no setters.
    /// </summary>
    private static readonly pb::LiteField[] fields = {
      pb::LiteField.Optional<bool>(1, "success"),
      pb::LiteField.Optional<GameData>(2, "game"),
    };
    protected override pb::LiteField[] Fields { get { return fields; } }

    public bool Success { get { return Get<bool>(1); } }
    /// <summary>
    /// Game reads field 2 as the GameData message; the numbers in these Get calls must match the
    /// fields table above, or they read the wrong field.
    /// </summary>
    public GameData Game { get { return Get<GameData>(2); } }

    public sealed class Builder : pb::GeneratedBuilderLite<GameServerMessageResponse, Builder> {
    }
  }
}
