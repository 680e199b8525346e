// message TournamentData {
//   optional int32 tournamentDuration = 1;
//   optional int32 tournamentInterval = 2;
//   optional int32 tournamentInitialBotsMin = 3;
//   optional int32 tournamentInitialBotsMax = 4;
//   optional int32 tournamentAddedBotsMin = 5;
//   optional int32 tournamentAddedBotsMax = 6;
//   optional double tournamentAddedBotsChance = 7;
//   optional int32 tournamentBotsThreshold = 8;
//   optional int32 tournamentLargestMinSpinInterval = 9;
//   optional int32 tournamentMaxSpinInterval = 10;
//   repeated double tournamentWin = 11;
//   repeated int32 tournamentBotsBalance = 12;
//   repeated int32 tournamentMinBet = 13;
//   repeated int32 tournamentPrizepoolContribution = 14;
//   optional int32 version = 15;
// }
using pb = global::Google.ProtocolBuffers;
using scg = System.Collections.Generic;

namespace ProtocolBuffers.Data {
  #region Messages

  /// <summary>
  /// Holds only static members and is marked so that debuggers step over its code.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class TournamentProto {
    #region Static variables

    /// <summary>
    /// Stays null after the static constructor runs, and nothing here assigns it again.
    /// </summary>
    internal static readonly object Descriptor;

    static TournamentProto() {
      Descriptor = null;
    }
    #endregion
    #region Extensions

    /// <summary>
    /// The body is empty, so calling this adds nothing to the given registry.
    /// </summary>
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
  }

  /// <summary>
  /// Stores and reads its values by protobuf field number through the generic base class, using the
  /// field table below to know each number's type and whether it repeats; values are set through
  /// the nested Builder.
  /// </summary>
  public sealed class TournamentData : pb::GeneratedMessageLite<TournamentData, TournamentData.Builder> {
    /// <summary>
    /// Lists all fifteen fields with the same numbers, names and optional or repeated kinds as the
    /// message schema above; the numbers here must match the ones the properties and Builder
    /// methods pass, or they would read or write the wrong slot.
    /// </summary>
    private static readonly pb::LiteField[] fields = {
      pb::LiteField.Optional<int>(1, "tournamentDuration"),
      pb::LiteField.Optional<int>(2, "tournamentInterval"),
      pb::LiteField.Optional<int>(3, "tournamentInitialBotsMin"),
      pb::LiteField.Optional<int>(4, "tournamentInitialBotsMax"),
      pb::LiteField.Optional<int>(5, "tournamentAddedBotsMin"),
      pb::LiteField.Optional<int>(6, "tournamentAddedBotsMax"),
      pb::LiteField.Optional<double>(7, "tournamentAddedBotsChance"),
      pb::LiteField.Optional<int>(8, "tournamentBotsThreshold"),
      pb::LiteField.Optional<int>(9, "tournamentLargestMinSpinInterval"),
      pb::LiteField.Optional<int>(10, "tournamentMaxSpinInterval"),
      pb::LiteField.Repeated<double>(11, "tournamentWin"),
      pb::LiteField.Repeated<int>(12, "tournamentBotsBalance"),
      pb::LiteField.Repeated<int>(13, "tournamentMinBet"),
      pb::LiteField.Repeated<int>(14, "tournamentPrizepoolContribution"),
      pb::LiteField.Optional<int>(15, "version"),
    };
    /// <summary>
    /// Hands the shared static table to the base class, so every instance uses the same field
    /// layout.
    /// </summary>
    protected override pb::LiteField[] Fields { get { return fields; } }

    /// <summary>
    /// Each scalar property reads its slot by field number, with the type argument matching the
    /// table entry, such as int for field 1 and double for field 7.
    /// </summary>
    public int TournamentDuration { get { return Get<int>(1); } }
    public int TournamentInterval { get { return Get<int>(2); } }
    public int TournamentInitialBotsMin { get { return Get<int>(3); } }
    public int TournamentInitialBotsMax { get { return Get<int>(4); } }
    public int TournamentAddedBotsMin { get { return Get<int>(5); } }
    public int TournamentAddedBotsMax { get { return Get<int>(6); } }
    public double TournamentAddedBotsChance { get { return Get<double>(7); } }
    public int TournamentBotsThreshold { get { return Get<int>(8); } }
    public int TournamentLargestMinSpinInterval { get { return Get<int>(9); } }
    public int TournamentMaxSpinInterval { get { return Get<int>(10); } }
    /// <summary>
    /// Repeated fields come back as lists from GetList, and the element type must match the table,
    /// double for field 11 and int for fields 12 to 14.
    /// </summary>
    public scg::IList<double> TournamentWinList { get { return GetList<double>(11); } }
    /// <summary>
    /// Gives the element count of field 11 by reading the list again; the other repeated fields
    /// have no such property, so use the list's Count for them.
    /// </summary>
    public int TournamentWinCount { get { return GetList<double>(11).Count; } }
    public scg::IList<int> TournamentBotsBalanceList { get { return GetList<int>(12); } }
    public scg::IList<int> TournamentMinBetList { get { return GetList<int>(13); } }
    public scg::IList<int> TournamentPrizepoolContributionList { get { return GetList<int>(14); } }
    public int Version { get { return Get<int>(15); } }

    /// <summary>
    /// Every method returns the Builder from Set or Add, so calls can be chained.
    /// </summary>
    public sealed class Builder : pb::GeneratedBuilderLite<TournamentData, Builder> {
      public Builder SetTournamentDuration(int value) { return Set(1, value); }
      public Builder SetTournamentInterval(int value) { return Set(2, value); }
      public Builder SetTournamentInitialBotsMin(int value) { return Set(3, value); }
      public Builder SetTournamentInitialBotsMax(int value) { return Set(4, value); }
      public Builder SetTournamentAddedBotsMin(int value) { return Set(5, value); }
      public Builder SetTournamentAddedBotsMax(int value) { return Set(6, value); }
      public Builder SetTournamentAddedBotsChance(double value) { return Set(7, value); }
      public Builder SetTournamentBotsThreshold(int value) { return Set(8, value); }
      public Builder SetTournamentLargestMinSpinInterval(int value) { return Set(9, value); }
      public Builder SetTournamentMaxSpinInterval(int value) { return Set(10, value); }
      /// <summary>
      /// Each Add call appends one value to the end of its repeated field, so the list order
      /// follows the call order.
      /// </summary>
      public Builder AddTournamentWin(double value) { return Add(11, value); }
      public Builder AddTournamentBotsBalance(int value) { return Add(12, value); }
      public Builder AddTournamentMinBet(int value) { return Add(13, value); }
      public Builder AddTournamentPrizepoolContribution(int value) { return Add(14, value); }
    }
  }
  #endregion
}
