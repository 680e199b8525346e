/*
 * Builds the sprites for each machine and then filters the machine data into an ordered list that
 * holds only machines passing validation. LoadMachinesVisualData must run before
 * UpdateMachinesData, because validation reads the sprite dictionary it fills. When the dictionary
 * is still null, the validation lookup throws, every machine is rejected, and UpdateMachinesData
 * throws. Machines named in a mobile playlist come first in that playlist's order, followed by the
 * remaining machines in data order. CurrentMachine, set from outside, drives the wrap-around
 * navigation and the blank and wild symbol queries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using ProtocolBuffers.Data;
using Assets.Scripts.Infra;

namespace Assets.Scripts.Managers
{
    public class MachinesManager : GenericSingleton<MachinesManager>
    {
		/// <summary>
		/// Holds only machines that passed IsMachineValid, in playlist-then-data order; index 0 is
		/// the initial machine.
		/// </summary>
		private IList<MachineData> _machines;
		/// <summary>
		/// Keyed by machine Id and rebuilt from scratch on each LoadMachinesVisualData call.
		/// </summary>
		private Dictionary<int, MachineVisualData> _machineView;

		public IList<MachineData> Machines { get { return _machines; } }
		public Dictionary<int, MachineVisualData> MachineView { get { return _machineView; } }
		/// <summary>
		/// Read by GetNextMachine, IsBlankSymbol and IsWildSymbol, so it must be set before those
		/// are called.
		/// </summary>
		public MachineData CurrentMachine;

        /// <summary>
        /// Three shared sprites are loaded once and appended to the symbol list of every machine;
        /// each machine's own sprites come from the folder Sprites/{Name} and are sorted by
        /// substrings of their names.
        /// </summary>
        public void LoadMachinesVisualData(GameData gameData)
        {
            _machineView = new Dictionary<int, MachineVisualData>();

			//load reel base spirte
			Sprite baseSprite = Resources.Load<Sprite>("Sprites/Blank");
			if (baseSprite == null)
			{
				LogMessage.Log(String.Format("Visual data for the symbol 'Blank' could not be found"), LogMessage.LogType.Info);
			} else
			{
				// Renaming the shared sprite lets the name lookup in IsMachineSymbolsValid match
				// the '#' symbol, which GetBlankSymbolName reports as the blank for machines that
				// have no 'B' symbol.
				baseSprite.name = "#";
			}
			
			//load blank symbol sprite
			Sprite blankSymbolSprite = Resources.Load<Sprite>("Sprites/B");
			if(blankSymbolSprite == null)
			{
				LogMessage.Log("Visual data for the symbol 'B' could not be found", LogMessage.LogType.Info);
			}else
			{
				// Sets the name to match the 'B' symbol so the exact-name lookup during validation
				// finds it.
				blankSymbolSprite.name = "B";
			}

			//load jackpot symbol sprite
            Sprite jackpotSymbolSprite = Resources.Load<Sprite>("Sprites/JackpotAtlas");
            // This sprite keeps its loaded name; like the two above, a failed load still appends
            // null to every machine's symbol list.
            if (jackpotSymbolSprite == null)
            {
                LogMessage.Log("Visual data for the symbol 'JP' could not be found", LogMessage.LogType.Info);
            }

			//load the backround, desk and symbols of each machine
            foreach (MachineData machineData in gameData.MachinesList)
            {
                Sprite background = null;
                Sprite desk = null;
                List<Sprite> symbols = new List<Sprite>();

                // Loads every sprite under that folder, including sprites sliced from a sheet.
                Sprite[] machineSprites = Resources.LoadAll<Sprite>(String.Format("Sprites/{0}", machineData.Name));
                // A machine with no sprites gets no dictionary entry, so IsMachineValid later
                // rejects it as not found in view.
                if(machineSprites.Length == 0)
                {
                    LogMessage.Log(String.Format("Failed to load visual data from Sprites/{0}", machineData.Name), LogMessage.LogType.Info);
                    continue;
                }

                foreach(Sprite sprite in machineSprites)
                {
                    // The match is case-sensitive and 'back' is tested first, so a name containing
                    // both 'back' and 'main' becomes the background; with several matches the last
                    // one wins, and every other sprite counts as a symbol.
                    if(sprite.name.Contains("back"))
                    {
                        background = sprite;
                    }else if (sprite.name.Contains("main"))
                    {
                        desk = sprite;
                    }else
                    {
                        symbols.Add(sprite);
                    }
				}

				// Any of these three may be null after a failed load, which is why the sprite
				// lookup in IsMachineSymbolsValid skips null entries.
				symbols.Add(baseSprite);
                symbols.Add(blankSymbolSprite);
                symbols.Add(jackpotSymbolSprite);
				// Dictionary.Add throws ArgumentException if two machines in the game data share
				// an Id.
				_machineView.Add(machineData.Id, new MachineVisualData() { MachineMain = desk, MachineBackground = background, Symbols = symbols });
            }
        }

        /// <summary>
        /// Rebuilds the machine list from scratch and throws if no machine passes validation.
        /// </summary>
        public void UpdateMachinesData(GameData gameData)
        {
            _machines = new List<MachineData>();

            List<int> playlist = new List<int>();
            // If several playlists are named ANDROID or IOS, the last one in the list is the one
            // kept; with none, the playlist stays empty and only the second loop adds machines.
            if (gameData.PlaylistsCount > 0)
            {
                foreach (MachinesPlaylist machinePlaylist in gameData.PlaylistsList)
                {
                    if(machinePlaylist.PlaylistName == Enums.Types.Platform.ANDROID || machinePlaylist.PlaylistName == Enums.Types.Platform.IOS)
                    { 
                        playlist = machinePlaylist.IdsListList.ToList();
                    }                    
                }
            }

            // An id listed twice in the playlist adds the same machine twice, since this loop does
            // no duplicate check.
            foreach (int machineId in playlist)
            {
                // An id with no matching machine is logged as an error and skipped rather than
                // stopping the load.
                MachineData machineData = gameData.MachinesList.FirstOrDefault(machine => machine.Id.Equals(machineId));

                if (machineData == null)
                {
                    LogMessage.Log(String.Format("Could not load machine from playlist. Machine with id '{0}' was not found", machineId), LogMessage.LogType.Error);
                    continue;
                }
                
                if (IsMachineValid(machineData) == true)
                {
                    _machines.Add(machineData);
                }else
                {
                    LogMessage.Log(String.Format("Could not load machine '{0}', data is not valid", machineData.Name), LogMessage.LogType.Info);
				}          
            }

            // Appends the machines not named in the playlist; for example, playlist [7, 3] with
            // machine ids [1, 3, 5, 7], all valid, gives the order 7, 3, 1, 5.
            foreach (MachineData machineData in gameData.MachinesList)
            {
                if (playlist.Contains(machineData.Id) == true)
                {
                    continue;
                }

                if (IsMachineValid(machineData) == true)
                {
                    _machines.Add(machineData);
                }
                else
                {
                    LogMessage.Log(String.Format("Could not load machine '{0}', data is not valid", machineData.Name), LogMessage.LogType.Info);
                }             
            }

            // Throwing here guarantees that GetInitialMachine and GetNextMachine always have at
            // least one entry to return.
            if(_machines.Count == 0)
            {
                throw new Exception("All machines visual data is not valid");
            }
        }

        /// <summary>
        /// Wraps around to the first machine. With 3 machines and CurrentMachine at index 2, next
        /// is 3 and element 0 is returned. A null or unlisted CurrentMachine gives IndexOf -1, so
        /// next is 0 and the first machine is returned.
        /// </summary>
        public MachineData GetNextMachine()
        {
            int next = Machines.IndexOf(CurrentMachine) + 1;
            if (next >= Machines.Count)
                return Machines[0];
            else
                return Machines[next];
        }

        /// <summary>
        /// Requires a completed UpdateMachinesData call, which leaves at least one machine in the
        /// list.
        /// </summary>
        public MachineData GetInitialMachine()
        {
            return _machines[0];
        }

        public bool IsBlankSymbol(string symbolName)
        {
            // The blank name depends on CurrentMachine: 'B' if it defines a symbol named 'B',
            // otherwise '#'.
            return symbolName == GetBlankSymbolName(CurrentMachine);
        }

        public bool IsWildSymbol(string symbolName)
        {
            // A name not found among the machine's symbols is treated as not wild.
            SymbolData matchingSymbol = CurrentMachine.SymbolsList.FirstOrDefault(symbol => symbol.Name.Equals(symbolName));

            if (matchingSymbol == null)
            {
                return false;
            }

            return matchingSymbol.IsWild;
        }

        /// <summary>
        /// Returns 'B' when the machine defines a symbol named exactly 'B', and '#' otherwise;
        /// these are the names given to the two shared sprites.
        /// </summary>
        public string GetBlankSymbolName(MachineData machine)
        {
            SymbolData blankSymbol = machine.SymbolsList.FirstOrDefault(symbol => symbol.Name.Equals("B"));

            if (blankSymbol == null)
            {
                return "#";
            }
            else
            {
                return "B";
            }
        }

        /// <summary>
        /// Never returns false: each failure throws with a message, which IsMachineValid catches
        /// and logs. The caller has already confirmed that the machine's dictionary entry exists.
        /// </summary>
        private bool IsMachineSymbolsValid(MachineData machine)
        {
            List<Sprite> symbolsSprites = MachineView[machine.Id].Symbols;

            if(IsNullOrEmpty(machine.SymbolsList))
            {
                throw new Exception(String.Format("Machine[{0}]: Undefined symbols list", machine.Name));
            }

            foreach(SymbolData symbol in machine.SymbolsList)
            {
                if(symbol.Name == null)
                {
                    throw new Exception(String.Format("Machine[{0}]: Undefined symbol name", machine.Name));
                }

                // Group symbols and '*' skip the sprite lookup and every check below.
                if(symbol.IsGroup == true || symbol.Name == "*")
                {
                    continue;
                }

                // Sprite names must equal symbol names exactly; the list holds the machine's own
                // sprites plus the three shared ones.
                if(symbolsSprites.FirstOrDefault(s => s != null && s.name == symbol.Name) == null)
                {
                    throw new Exception(String.Format("Machine[{0}]: Could not find visual data for symbol {1}", machine.Name, symbol.Name));
                }

                if (symbol.SymbolActionObject == null)
                {
                    throw new Exception(String.Format("Machine[{0}]: Undefined action object for symbol {1}", machine.Name, symbol.Name));
                }

                if (symbol.SpriteName == null)
                {
                    throw new Exception(String.Format("Machine[{0}]: Undefined sprite name for symbol {1}", machine.Name, symbol.Name));
                }

                // Only null is rejected here, so an empty replacements list passes, unlike the
                // physical-reel check further down.
                if (symbol.ReplacementsList == null)
                {
                    throw new Exception(String.Format("Machine[{0}]: Undefined replacements list for symbol {1}", machine.Name, symbol.Name));
                }

                foreach(string replacement in symbol.ReplacementsList)
                {
                    if(replacement == null)
                    {
                        throw new Exception(String.Format("Machine[{0}]: Undefined replacement data for symbol {1}", machine.Name, symbol.Name));
                    }
                }
                
                if (symbol.SymbolActionObject.Sound == null)
                {
                    throw new Exception(String.Format("Machine[{0}]: Undefined ation object sound for symbol {1}", machine.Name, symbol.Name));
                }
            }

            return true;
        }

        ///Verify that all the machine data is valid
        private bool IsMachineValid(MachineData machine)
        {
            // Each check throws with a descriptive message, and the catch below turns any
            // exception, including ones raised inside IsMachineSymbolsValid, into a false result.
            // The first failed check therefore ends validation.
            try
            {
                if (machine.Name == null)
                {
                    throw new Exception(String.Format("Machine[{0}]: Undefined machine name", machine.Id));
                }

                // Checked before the lines that index MachineView directly, so a missing entry
                // gets this message instead of a lookup exception.
                if (MachineView.ContainsKey(machine.Id) == false)
                {
                    throw new Exception(String.Format("Machine[{0}]: Machine not found in view", machine.Name));
                }

                if (MachineView[machine.Id].MachineBackground == null)
                {
                    throw new Exception(String.Format("Machine[{0}]: Machine background undefined", machine.Name));
                }

                if (MachineView[machine.Id].MachineMain == null)
                {
                    throw new Exception(String.Format("Machine[{0}]: Machine main image undefined", machine.Name));
                }
                
                if (IsMachineSymbolsValid(machine) == false)
                {
                    throw new Exception(String.Format("Machine[{0}]: Machine symbols invalid", machine.Name));
                }

                // Winning lines and win combinations must be non-empty, while virtual and physical
                // reel lists need only be non-null and may be empty.
                if (IsNullOrEmpty(machine.WinningLinesList) == true)
                {
                    throw new Exception(String.Format("Machine[{0}]: Undefined winning lines list", machine.Name));
                }

                if (IsNullOrEmpty(machine.WinCombinationList) == true)
                {
                    throw new Exception(String.Format("Machine[{0}]: Undefined win combinations list", machine.Name));
                }

                if (machine.VirtualReelsList == null)
                {
                    throw new Exception(String.Format("Machine[{0}]: Undefined virtual reels list", machine.Name));
                }

                if (machine.PhysicalReelsList == null)
                {
                    throw new Exception(String.Format("Machine[{0}]: Undefined physical reels list", machine.Name));
                }

                foreach (WinningLineData winningLine in machine.WinningLinesList)
                {
                    if (winningLine == null)
                    {
                        throw new Exception(String.Format("Machine[{0}]: Undefined winning line", machine.Name));
                    }

                    if (IsNullOrEmpty(winningLine.LineIndicesList) == true)
                    {
                        throw new Exception(String.Format("Machine[{0}]: Undefined line indices list", machine.Name));
                    }
                }

                foreach (WinCombinationData winCombinationData in machine.WinCombinationList)
                {
                    if (winCombinationData == null)
                    {
                        throw new Exception(String.Format("Machine[{0}]: Undefined win combination data", machine.Name));
                    }

                    if (IsNullOrEmpty(winCombinationData.PayingSymbolsList) == true)
                    {
                        throw new Exception(String.Format("Machine[{0}]: Undefined paying symbols list", machine.Name));
                    }

                    if (winCombinationData.SpecialActionObject == null)
                    {
                        throw new Exception(String.Format("Machine[{0}]: Undefined special action object", machine.Name));
                    }

                    foreach (string symbolName in winCombinationData.PayingSymbolsList)
                    {
                        if(symbolName == null)
                        {
                            throw new Exception(String.Format("Machine[{0}]: Undefined paying symbol", machine.Name));
                        }
                    }
                }

                // Each virtual reel needs at least one symbol, and every symbol needs a name.
                foreach (VirtualReelData virtualReel in machine.VirtualReelsList)
                {
                    if (IsNullOrEmpty(virtualReel.SymbolsList) == true)
                    {
                        throw new Exception(String.Format("Machine[{0}]: Undefined virtual symbols list", machine.Name));
                    }

                    foreach (VirtualSymbolData virtualSymbol in virtualReel.SymbolsList)
                    {
                        if (virtualSymbol.Name == null)
                        {
                            throw new Exception(String.Format("Machine[{0}]: Undefined virtual symbol data", machine.Name));
                        }
                    }
                }

                // Physical reel symbols get stricter checks than the machine's symbol list: no
                // group or '*' exemption, and their replacements list must be non-empty.
                foreach (PhysicalReelData physicalReel in machine.PhysicalReelsList)
                {
                    if (physicalReel.SymbolsList == null)
                    {
                        throw new Exception(String.Format("Machine[{0}]: Undefined physical symbols list", machine.Name));
                    }

                    foreach (SymbolData Symbol in physicalReel.SymbolsList)
                    {
                        if (Symbol == null)
                        {
                            throw new Exception(String.Format("Machine[{0}]: Undefined physical symbol data", machine.Name));
                        }

                        if (Symbol.Name == null)
                        {
                            throw new Exception(String.Format("Machine[{0}]: Undefined physical symbol name", machine.Name));
                        }

                        if (Symbol.SymbolActionObject == null)
                        {
                            throw new Exception(String.Format("Machine[{0}]: Undefined physical symbol action object", machine.Name));
                        }

                        if (Symbol.SpriteName == null)
                        {
                            throw new Exception(String.Format("Machine[{0}]: Undefined physical symbol sprite name", machine.Name));
                        }

                        if (IsNullOrEmpty(Symbol.ReplacementsList) == true)
                        {
                            throw new Exception(String.Format("Machine[{0}]: Undefined physical symbol replacements list", machine.Name));
                        }

                        foreach (string replacementData in Symbol.ReplacementsList)
                        {
                            if(replacementData == null)
                            {
                                throw new Exception(String.Format("Machine[{0}]: Undefined physical symbol replacement data", machine.Name));
                            }
                        }

                        if (Symbol.SymbolActionObject.Sound == null)
                        {
                            throw new Exception(String.Format("Machine[{0}]: Undefined physical symbol action object sound", machine.Name));
                        }
                    }
                }

                // Reel sets must be non-empty, and each one needs non-empty probability, virtual
                // reel and physical reel lists.
                if (IsNullOrEmpty(machine.ReelSetsList) == true)
                {
                    throw new Exception(String.Format("Machine[{0}]: Undefined reel sets list", machine.Name));
                }

                foreach (ReelSetData reelSet in machine.ReelSetsList)
                {
                    if (IsNullOrEmpty(reelSet.ProbabilityList) == true)
                    {
                        throw new Exception(String.Format("Machine[{0}]: Undefined reel set probability list", machine.Name));
                    }

                    if (IsNullOrEmpty(reelSet.VirtualReelsList) == true)
                    {
                        throw new Exception(String.Format("Machine[{0}]: Undefined reel set virtual reels list", machine.Name));
                    }

                    if (IsNullOrEmpty(reelSet.PhysicalReelsList) == true)
                    {
                        throw new Exception(String.Format("Machine[{0}]: Undefined reel set physical reels list", machine.Name));
                    }
                }
            }
            catch (Exception e)
            {
                // The failure reason is logged here; the caller then logs a second, generic
                // message and skips the machine.
                LogMessage.LogCaughtException(e.Message, e.StackTrace);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Treats a null list and a list with zero items alike, so callers need a single check.
        /// </summary>
        private bool IsNullOrEmpty<T>(IList<T> list)
        {
            if (list == null)
            {
                return true;
            }

            if (list.Count == 0)
            {
                return true;
            }

            return false;
        }
    }
}
