// message MachineData {
//   optional int32 id = 1;
//   optional string name = 2;
//   optional int32 creditValue = 3;
//   repeated int32 creditMultipliers = 4;
//   repeated SymbolData symbols = 5;
//   repeated WinningLineData winningLines = 6;
//   repeated WinCombinationData winCombination = 7;
//   repeated VirtualReelData virtualReels = 8;
//   repeated PhysicalReelData physicalReels = 9;
//   repeated ReelSetData reelSets = 10;
// }
// message SymbolData {
//   optional string name = 1;
//   optional string spriteName = 2;
//   optional bool isWild = 3;
//   optional bool isScatter = 4;
//   optional bool isGroup = 5;
//   repeated string replacements = 6;
//   optional ActionObject symbolActionObject = 7;
// }
// message ActionObject {
//   optional string sound = 1;
// }
// message WinningLineData {
//   repeated int32 lineIndices = 1;
// }
// message WinCombinationData {
//   repeated string payingSymbols = 1;
//   optional ActionObject specialActionObject = 2;
//   optional int32 winAmount = 3;
// }
// message VirtualReelData {
//   repeated VirtualSymbolData symbols = 1;
// }
// message VirtualSymbolData {
//   optional string name = 1;
//   optional int32 nameIndexInPhysical = 2;
//   optional bool isWild = 3;
//   optional bool isScatter = 4;
// }
// message PhysicalReelData {
//   repeated SymbolData symbols = 1;
// }
// message ReelSetData {
//   repeated double probability = 1;
//   repeated double winAmount = 2;
//   repeated VirtualReelData virtualReels = 3;
//   repeated PhysicalReelData physicalReels = 4;
// }
// message MachinesPlaylist {
//   optional Enums.Platform playlistName = 1;
//   repeated int32 idsList = 2;
// }
using pb = global::Google.ProtocolBuffers;
using scg = System.Collections.Generic;

namespace ProtocolBuffers.Data {
    /// <summary>
    /// The DebuggerNonUserCode attribute makes the debugger treat MachineProto as non-user code, so
    /// with Just My Code enabled, stepping passes over its members.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static class MachineProto {
        #region Static variables
        internal static readonly object Descriptor;
        #endregion
        #region Static constructor
        static MachineProto() {
            Descriptor = null;
        }
        #endregion
        /// <summary>
        /// The body is empty, so calling this adds nothing to the given registry; the messages
        /// below declare no extensions to register.
        /// </summary>
        public static void RegisterAllExtensions(Google.ProtocolBuffers.ExtensionRegistry registry) {
        }
    }

    /// <summary>
    /// MachineData is the root of the message tree: symbols, lines, win combinations, reels and
    /// reel sets all hang off it through repeated fields 5 to 10.
    /// </summary>
    public sealed class MachineData : pb::GeneratedMessageLite<MachineData, MachineData.Builder> {
        /// <summary>
        /// Each entry pairs a field number with its schema name and says whether it is optional or
        /// repeated. The numbers match the MachineData schema above and the accessors below, so
        /// renumbering one entry means changing its accessor too. It would also stop matching data
        /// encoded under the old number.
        /// </summary>
        private static readonly pb::LiteField[] fields = {
            pb::LiteField.Optional<int>(1, "id"),
            pb::LiteField.Optional<string>(2, "name"),
            pb::LiteField.Optional<int>(3, "creditValue"),
            pb::LiteField.Repeated<int>(4, "creditMultipliers"),
            pb::LiteField.Repeated<SymbolData>(5, "symbols"),
            pb::LiteField.Repeated<WinningLineData>(6, "winningLines"),
            pb::LiteField.Repeated<WinCombinationData>(7, "winCombination"),
            pb::LiteField.Repeated<VirtualReelData>(8, "virtualReels"),
            pb::LiteField.Repeated<PhysicalReelData>(9, "physicalReels"),
            pb::LiteField.Repeated<ReelSetData>(10, "reelSets"),
        };
        /// <summary>
        /// Fields hands the base class this static table, so all MachineData instances share one
        /// array instead of building one per object.
        /// </summary>
        protected override pb::LiteField[] Fields { get { return fields; } }

        /// <summary>
        /// Each getter reads by field number, and the type argument must match the one declared for
        /// that number in the table: Id is field 1 as int, Name field 2 as string.
        /// </summary>
        public int Id { get { return Get<int>(1); } }
        public string Name { get { return Get<string>(2); } }
        public int CreditValue { get { return Get<int>(3); } }
        /// <summary>
        /// Repeated fields are read through GetList rather than Get. Every list accessor carries a
        /// List suffix after the schema name.
        /// </summary>
        public scg::IList<int> CreditMultipliersList { get { return GetList<int>(4); } }
        public scg::IList<SymbolData> SymbolsList { get { return GetList<SymbolData>(5); } }
        public scg::IList<WinningLineData> WinningLinesList { get { return GetList<WinningLineData>(6); } }
        /// <summary>
        /// WinningLinesCount calls GetList on field 6 a second time and takes Count, so it is
        /// always the Count of the list WinningLinesList returns.
        /// </summary>
        public int WinningLinesCount { get { return GetList<WinningLineData>(6).Count; } }
        public scg::IList<WinCombinationData> WinCombinationList { get { return GetList<WinCombinationData>(7); } }
        /// <summary>
        /// The machine holds its own virtual and physical reel lists (fields 8 and 9). Each
        /// ReelSetData in field 10 carries separate lists of the same two types.
        /// </summary>
        public scg::IList<VirtualReelData> VirtualReelsList { get { return GetList<VirtualReelData>(8); } }
        public scg::IList<PhysicalReelData> PhysicalReelsList { get { return GetList<PhysicalReelData>(9); } }
        public scg::IList<ReelSetData> ReelSetsList { get { return GetList<ReelSetData>(10); } }

        /// <summary>
        /// Builder declares no members of its own; any building behaviour comes from
        /// GeneratedBuilderLite with these type arguments.
        /// </summary>
        public sealed class Builder : pb::GeneratedBuilderLite<MachineData, Builder> {
        }
    }

    /// <summary>
    /// SymbolData is reached from two places: MachineData field 5 and PhysicalReelData field 1. A
    /// change to its table affects symbols at both levels.
    /// </summary>
    public sealed class SymbolData : pb::GeneratedMessageLite<SymbolData, SymbolData.Builder> {
        private static readonly pb::LiteField[] fields = {
            pb::LiteField.Optional<string>(1, "name"),
            pb::LiteField.Optional<string>(2, "spriteName"),
            pb::LiteField.Optional<bool>(3, "isWild"),
            pb::LiteField.Optional<bool>(4, "isScatter"),
            pb::LiteField.Optional<bool>(5, "isGroup"),
            pb::LiteField.Repeated<string>(6, "replacements"),
            pb::LiteField.Optional<ActionObject>(7, "symbolActionObject"),
        };
        protected override pb::LiteField[] Fields { get { return fields; } }

        public string Name { get { return Get<string>(1); } }
        public string SpriteName { get { return Get<string>(2); } }
        public bool IsWild { get { return Get<bool>(3); } }
        public bool IsScatter { get { return Get<bool>(4); } }
        /// <summary>
        /// IsWild, IsScatter and IsGroup are independent optional bools; nothing here stops one
        /// symbol from having more than one of them set.
        /// </summary>
        public bool IsGroup { get { return Get<bool>(5); } }
        /// <summary>
        /// Replacements are held as plain strings, not SymbolData references, so the link to any
        /// symbol is by name text only.
        /// </summary>
        public scg::IList<string> ReplacementsList { get { return GetList<string>(6); } }
        /// <summary>
        /// The nested ActionObject is read through the same Get call as scalar fields, using the
        /// type from entry 7.
        /// </summary>
        public ActionObject SymbolActionObject { get { return Get<ActionObject>(7); } }

        public sealed class Builder : pb::GeneratedBuilderLite<SymbolData, Builder> {
        }
    }

    /// <summary>
    /// ActionObject is shared by SymbolData field 7 and WinCombinationData field 2, and carries
    /// only a sound string.
    /// </summary>
    public sealed class ActionObject : pb::GeneratedMessageLite<ActionObject, ActionObject.Builder> {
        private static readonly pb::LiteField[] fields = {
            pb::LiteField.Optional<string>(1, "sound"),
        };
        protected override pb::LiteField[] Fields { get { return fields; } }

        public string Sound { get { return Get<string>(1); } }

        public sealed class Builder : pb::GeneratedBuilderLite<ActionObject, Builder> {
        }
    }

    /// <summary>
    /// A WinningLineData holds nothing but a list of int indices (field 1); no length or range is
    /// enforced here.
    /// </summary>
    public sealed class WinningLineData : pb::GeneratedMessageLite<WinningLineData, WinningLineData.Builder> {
        private static readonly pb::LiteField[] fields = {
            pb::LiteField.Repeated<int>(1, "lineIndices"),
        };
        protected override pb::LiteField[] Fields { get { return fields; } }

        public scg::IList<int> LineIndicesList { get { return GetList<int>(1); } }

        public sealed class Builder : pb::GeneratedBuilderLite<WinningLineData, Builder> {
        }
    }

    /// <summary>
    /// Win combinations name their paying symbols as strings (field 1) rather than embedding
    /// SymbolData.
    /// </summary>
    public sealed class WinCombinationData : pb::GeneratedMessageLite<WinCombinationData, WinCombinationData.Builder> {
        private static readonly pb::LiteField[] fields = {
            pb::LiteField.Repeated<string>(1, "payingSymbols"),
            pb::LiteField.Optional<ActionObject>(2, "specialActionObject"),
            pb::LiteField.Optional<int>(3, "winAmount"),
        };
        protected override pb::LiteField[] Fields { get { return fields; } }

        public scg::IList<string> PayingSymbolsList { get { return GetList<string>(1); } }
        public ActionObject SpecialActionObject { get { return Get<ActionObject>(2); } }
        /// <summary>
        /// WinAmount here is a single int, unlike ReelSetData, whose winAmount is a repeated
        /// double; code reading both must convert between them.
        /// </summary>
        public int WinAmount { get { return Get<int>(3); } }

        public sealed class Builder : pb::GeneratedBuilderLite<WinCombinationData, Builder> {
        }
    }

    /// <summary>
    /// A virtual reel is an ordered list of VirtualSymbolData rather than full SymbolData.
    /// </summary>
    public sealed class VirtualReelData : pb::GeneratedMessageLite<VirtualReelData, VirtualReelData.Builder> {
        private static readonly pb::LiteField[] fields = {
            pb::LiteField.Repeated<VirtualSymbolData>(1, "symbols"),
        };
        protected override pb::LiteField[] Fields { get { return fields; } }

        public scg::IList<VirtualSymbolData> SymbolsList { get { return GetList<VirtualSymbolData>(1); } }

        public sealed class Builder : pb::GeneratedBuilderLite<VirtualReelData, Builder> {
        }
    }

    /// <summary>
    /// VirtualSymbolData keeps only a name, an int index and the wild and scatter flags. It has no
    /// sprite, group flag, replacements or action object, so these must come from a full
    /// SymbolData.
    /// </summary>
    public sealed class VirtualSymbolData : pb::GeneratedMessageLite<VirtualSymbolData, VirtualSymbolData.Builder> {
        private static readonly pb::LiteField[] fields = {
            pb::LiteField.Optional<string>(1, "name"),
            pb::LiteField.Optional<int>(2, "nameIndexInPhysical"),
            pb::LiteField.Optional<bool>(3, "isWild"),
            pb::LiteField.Optional<bool>(4, "isScatter"),
        };
        protected override pb::LiteField[] Fields { get { return fields; } }

        public string Name { get { return Get<string>(1); } }
        /// <summary>
        /// NameIndexInPhysical is an optional int at field 2; nothing here checks it against the
        /// size of any list.
        /// </summary>
        public int NameIndexInPhysical { get { return Get<int>(2); } }
        public bool IsWild { get { return Get<bool>(3); } }
        public bool IsScatter { get { return Get<bool>(4); } }

        public sealed class Builder : pb::GeneratedBuilderLite<VirtualSymbolData, Builder> {
        }
    }

    public sealed class PhysicalReelData : pb::GeneratedMessageLite<PhysicalReelData, PhysicalReelData.Builder> {
        private static readonly pb::LiteField[] fields = {
            pb::LiteField.Repeated<SymbolData>(1, "symbols"),
        };
        protected override pb::LiteField[] Fields { get { return fields; } }

        /// <summary>
        /// Physical reels hold full SymbolData, so each entry carries sprite, replacements and
        /// action object.
        /// </summary>
        public scg::IList<SymbolData> SymbolsList { get { return GetList<SymbolData>(1); } }
        /// <summary>
        /// SymbolsCount re-reads field 1 and returns its Count, in step with SymbolsList.
        /// </summary>
        public int SymbolsCount { get { return GetList<SymbolData>(1).Count; } }

        public sealed class Builder : pb::GeneratedBuilderLite<PhysicalReelData, Builder> {
        }
    }

    /// <summary>
    /// ReelSetData groups two double lists with its own virtual and physical reels. Nothing here
    /// ties the lengths of probability and winAmount to each other or to the reel counts.
    /// </summary>
    public sealed class ReelSetData : pb::GeneratedMessageLite<ReelSetData, ReelSetData.Builder> {
        private static readonly pb::LiteField[] fields = {
            pb::LiteField.Repeated<double>(1, "probability"),
            pb::LiteField.Repeated<double>(2, "winAmount"),
            pb::LiteField.Repeated<VirtualReelData>(3, "virtualReels"),
            pb::LiteField.Repeated<PhysicalReelData>(4, "physicalReels"),
        };
        protected override pb::LiteField[] Fields { get { return fields; } }

        /// <summary>
        /// Probabilities are held as doubles with no check that they fall between 0 and 1 or add up
        /// to any total.
        /// </summary>
        public scg::IList<double> ProbabilityList { get { return GetList<double>(1); } }
        public scg::IList<double> WinAmountList { get { return GetList<double>(2); } }
        public scg::IList<VirtualReelData> VirtualReelsList { get { return GetList<VirtualReelData>(3); } }
        /// <summary>
        /// VirtualReelsCount reads field 3 again and takes Count, so it equals
        /// VirtualReelsList.Count.
        /// </summary>
        public int VirtualReelsCount { get { return GetList<VirtualReelData>(3).Count; } }
        public scg::IList<PhysicalReelData> PhysicalReelsList { get { return GetList<PhysicalReelData>(4); } }

        public sealed class Builder : pb::GeneratedBuilderLite<ReelSetData, Builder> {
        }
    }

    /// <summary>
    /// MachinesPlaylist pairs one platform value (field 1) with a list of int ids (field 2).
    /// </summary>
    public sealed class MachinesPlaylist : pb::GeneratedMessageLite<MachinesPlaylist, MachinesPlaylist.Builder> {
        private static readonly pb::LiteField[] fields = {
            pb::LiteField.Optional<Enums.Types.Platform>(1, "playlistName"),
            pb::LiteField.Repeated<int>(2, "idsList"),
        };
        protected override pb::LiteField[] Fields { get { return fields; } }

        public Enums.Types.Platform PlaylistName { get { return Get<Enums.Types.Platform>(1); } }
        /// <summary>
        /// IdsListList is the schema field idsList plus the List suffix that every repeated
        /// accessor here carries.
        /// </summary>
        public scg::IList<int> IdsListList { get { return GetList<int>(2); } }

        public sealed class Builder : pb::GeneratedBuilderLite<MachinesPlaylist, Builder> {
        }
    }
}
