// The JSON form of every message of ProtocolBuffers.Data (JsonFormatWriter/JsonFormatReader, as
// GameProperties saves GameData and UserDataManager saves User, and as DataFiles/Game is written): one
// object a message, keyed by the .proto field names below, which are lowerCamelCase, i.e. the C#
// property name with its first letter lowered (creditValue, browserURL, levelupXPAddition, idsList);
// repeated fields are arrays, message fields objects, enum values their names ("ANDROID").
//
// message GameData {
//   optional BonusData bonus = 1;
//   optional TournamentData tournament = 2;
//   optional JackpotData jackpot = 3;
//   repeated ProgressionData progression = 4;
//   repeated MachinesPlaylist playlists = 5;
//   repeated MachineData machines = 6;
//   optional int32 version = 7;
//   optional string minVersion = 8;
//   optional string recommendedUpdatedMinVersion = 9;
//   optional int32 facebookLoginDialogType = 10;
//   optional double xpBetRatio = 11;
//   optional int32 specialOfferSecondChanceDuration = 12;
// }
// message BonusData {
//   repeated int32 dailyBonusPrize = 1;
//   optional int32 hourlyBonusInterval = 2;
//   optional int32 hourlyBonusAmount = 3;
//   optional int32 hourlyBonusMax = 4;
//   optional int32 initialBonus = 5;
//   optional int32 facebookConnectBonus = 6;
//   optional int32 facebookLikeBonus = 7;
//   optional int32 version = 8;
// }
// message JackpotData {
//   repeated int32 jackpotAddMax = 1;
//   repeated int32 jackpotAddMin = 2;
//   repeated double jackpotOddsBetSteps = 3;
//   repeated int32 jackpotStartMax = 4;
//   repeated int32 jackpotStartMin = 5;
//   optional int32 jackpotResetTimeMaxHours = 6;
//   optional int32 jackpotMaxHours = 7;
//   optional float jackpotStartingChance = 8;
//   optional int32 version = 9;
// }
// message ProgressionData {
//   optional int32 level = 1;
//   optional int64 levelupXPAddition = 2;
//   optional int64 levelupXPMultiplier = 3;
//   optional int32 levelBonusAddition = 4;
//   optional int32 levelBonusMultiplier = 5;
//   optional int32 version = 6;
// }
using pb = global::Google.ProtocolBuffers;
using scg = System.Collections.Generic;

namespace ProtocolBuffers.Data {
  public sealed class GameData : pb::GeneratedMessageLite<GameData, GameData.Builder> {
    private static readonly pb::LiteField[] fields = {
      pb::LiteField.Optional<BonusData>(1, "bonus"),
      pb::LiteField.Optional<TournamentData>(2, "tournament"),
      pb::LiteField.Optional<JackpotData>(3, "jackpot"),
      pb::LiteField.Repeated<ProgressionData>(4, "progression"),
      pb::LiteField.Repeated<MachinesPlaylist>(5, "playlists"),
      pb::LiteField.Repeated<MachineData>(6, "machines"),
      pb::LiteField.Optional<int>(7, "version"),
      pb::LiteField.Optional<string>(8, "minVersion"),
      pb::LiteField.Optional<string>(9, "recommendedUpdatedMinVersion"),
      pb::LiteField.Optional<int>(10, "facebookLoginDialogType"),
      pb::LiteField.Optional<double>(11, "xpBetRatio"),
      pb::LiteField.Optional<int>(12, "specialOfferSecondChanceDuration"),
    };
    protected override pb::LiteField[] Fields { get { return fields; } }

    public BonusData Bonus { get { return Get<BonusData>(1); } }
    public TournamentData Tournament { get { return Get<TournamentData>(2); } }
    public JackpotData Jackpot { get { return Get<JackpotData>(3); } }
    public scg::IList<ProgressionData> ProgressionList { get { return GetList<ProgressionData>(4); } }
    public scg::IList<MachinesPlaylist> PlaylistsList { get { return GetList<MachinesPlaylist>(5); } }
    public int PlaylistsCount { get { return GetList<MachinesPlaylist>(5).Count; } }
    public scg::IList<MachineData> MachinesList { get { return GetList<MachineData>(6); } }
    public int Version { get { return Get<int>(7); } }
    public string MinVersion { get { return Get<string>(8); } }
    public string RecommendedUpdatedMinVersion { get { return Get<string>(9); } }
    public int FacebookLoginDialogType { get { return Get<int>(10); } }
    public double XpBetRatio { get { return Get<double>(11); } }
    public int SpecialOfferSecondChanceDuration { get { return Get<int>(12); } }

    public sealed class Builder : pb::GeneratedBuilderLite<GameData, Builder> {
    }
  }

  public sealed class BonusData : pb::GeneratedMessageLite<BonusData, BonusData.Builder> {
    private static readonly pb::LiteField[] fields = {
      pb::LiteField.Repeated<int>(1, "dailyBonusPrize"),
      pb::LiteField.Optional<int>(2, "hourlyBonusInterval"),
      pb::LiteField.Optional<int>(3, "hourlyBonusAmount"),
      pb::LiteField.Optional<int>(4, "hourlyBonusMax"),
      pb::LiteField.Optional<int>(5, "initialBonus"),
      pb::LiteField.Optional<int>(6, "facebookConnectBonus"),
      pb::LiteField.Optional<int>(7, "facebookLikeBonus"),
      pb::LiteField.Optional<int>(8, "version"),
    };
    protected override pb::LiteField[] Fields { get { return fields; } }

    public scg::IList<int> DailyBonusPrizeList { get { return GetList<int>(1); } }
    public int DailyBonusPrizeCount { get { return GetList<int>(1).Count; } }
    public int HourlyBonusInterval { get { return Get<int>(2); } }
    public int HourlyBonusAmount { get { return Get<int>(3); } }
    public int HourlyBonusMax { get { return Get<int>(4); } }
    public int InitialBonus { get { return Get<int>(5); } }
    public int FacebookConnectBonus { get { return Get<int>(6); } }
    public int FacebookLikeBonus { get { return Get<int>(7); } }
    public int Version { get { return Get<int>(8); } }

    public sealed class Builder : pb::GeneratedBuilderLite<BonusData, Builder> {
    }
  }

  public sealed class JackpotData : pb::GeneratedMessageLite<JackpotData, JackpotData.Builder> {
    private static readonly pb::LiteField[] fields = {
      pb::LiteField.Repeated<int>(1, "jackpotAddMax"),
      pb::LiteField.Repeated<int>(2, "jackpotAddMin"),
      pb::LiteField.Repeated<double>(3, "jackpotOddsBetSteps"),
      pb::LiteField.Repeated<int>(4, "jackpotStartMax"),
      pb::LiteField.Repeated<int>(5, "jackpotStartMin"),
      pb::LiteField.Optional<int>(6, "jackpotResetTimeMaxHours"),
      pb::LiteField.Optional<int>(7, "jackpotMaxHours"),
      pb::LiteField.Optional<float>(8, "jackpotStartingChance"),
      pb::LiteField.Optional<int>(9, "version"),
    };
    protected override pb::LiteField[] Fields { get { return fields; } }

    public scg::IList<int> JackpotAddMaxList { get { return GetList<int>(1); } }
    public scg::IList<int> JackpotAddMinList { get { return GetList<int>(2); } }
    public scg::IList<double> JackpotOddsBetStepsList { get { return GetList<double>(3); } }
    public scg::IList<int> JackpotStartMaxList { get { return GetList<int>(4); } }
    public scg::IList<int> JackpotStartMinList { get { return GetList<int>(5); } }
    public int JackpotResetTimeMaxHours { get { return Get<int>(6); } }
    public int JackpotMaxHours { get { return Get<int>(7); } }
    public float JackpotStartingChance { get { return Get<float>(8); } }
    public int Version { get { return Get<int>(9); } }

    public sealed class Builder : pb::GeneratedBuilderLite<JackpotData, Builder> {
    }
  }

  public sealed class ProgressionData : pb::GeneratedMessageLite<ProgressionData, ProgressionData.Builder> {
    private static readonly pb::LiteField[] fields = {
      pb::LiteField.Optional<int>(1, "level"),
      pb::LiteField.Optional<long>(2, "levelupXPAddition"),
      pb::LiteField.Optional<long>(3, "levelupXPMultiplier"),
      pb::LiteField.Optional<int>(4, "levelBonusAddition"),
      pb::LiteField.Optional<int>(5, "levelBonusMultiplier"),
      pb::LiteField.Optional<int>(6, "version"),
    };
    protected override pb::LiteField[] Fields { get { return fields; } }

    public int Level { get { return Get<int>(1); } }
    public long LevelupXPAddition { get { return Get<long>(2); } }
    public long LevelupXPMultiplier { get { return Get<long>(3); } }
    public int LevelBonusAddition { get { return Get<int>(4); } }
    public int LevelBonusMultiplier { get { return Get<int>(5); } }
    public int Version { get { return Get<int>(6); } }

    public sealed class Builder : pb::GeneratedBuilderLite<ProgressionData, Builder> {
    }
  }
}
