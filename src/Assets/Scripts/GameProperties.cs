/*
 * Keeps the game's configuration data and settings behind a lazily created singleton. GameData is
 * parsed from JSON saved in PlayerPrefs under "GameProperties", or from a bundled default
 * resource, and is then handed to MachinesManager. An assigned value is kept only if its bonus,
 * progression, tournament and jackpot lists are all present and non-empty. The resulting data is
 * pushed to MachinesManager and saved back to PlayerPrefs. Settings loads a GameSettings asset
 * from Resources on first access.
 */
using System;
using cyreno.Unity.Framework.Data;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Serialization;
using ProtocolBuffers.Data;
using UnityEngine;
using Assets.Scripts.Managers;
using Assets.Scripts.Infra;
using Assets.Scripts.ScriptableDataObjects;
using System.Collections.Generic;

namespace Assets.Scripts
{

    public class GameProperties : GenericSingleton<GameProperties>
    {
        private GameData _gameData;
        private GameSettings _settings;

        public bool IsFromDeepLink;
        public string DeepLinkUrl; 

        /// <summary>
        /// The first read parses local data and passes it to MachinesManager; later reads return
        /// the cached object.
        /// </summary>
        public GameData GameData
        {
            get 
            {
                if (_gameData != null)
                {
                    return _gameData;
                }
                else
                {
                    LoadLocalProperties();
                    GenericSingleton<MachinesManager>.Instance.LoadMachinesVisualData(_gameData);
                    GenericSingleton<MachinesManager>.Instance.UpdateMachinesData(_gameData);

                    return _gameData;
                }
            }
            // The value must not be null, because IsGameDataValid reads its members directly.
            // Invalid data keeps the current data, or loads local data if there is none yet.
            set
            {
                if (IsGameDataValid(value))
                {
                    _gameData = value;
                }
                else
                {
                    if (_gameData == null)
                    {
                        LoadLocalProperties();
                    }
                }

                try
                {
                    GenericSingleton<MachinesManager>.Instance.LoadMachinesVisualData(_gameData);
                    GenericSingleton<MachinesManager>.Instance.UpdateMachinesData(_gameData);
                    SaveLocalProperties();
                }
                catch (System.Exception e)
                {
                    LogMessage.LogCaughtException(e.Message, e.StackTrace);

                    LoadLocalProperties();
                    GenericSingleton<MachinesManager>.Instance.LoadMachinesVisualData(_gameData);
                    GenericSingleton<MachinesManager>.Instance.UpdateMachinesData(_gameData);
                }
            }
        }

        public GameSettings Settings
        {
            get
            {
                // Resources.Load returns null when the asset is missing, so in that case the load
                // repeats on every access.
                if (_settings == null)
                {
                    LoadSettings();
                }
                    return _settings;
            }
        }

        private void LoadSettings()
        {
            _settings = (GameSettings)Resources.Load("DataFiles/GameSettings");
        }

        private void LoadLocalProperties()
        {
            string gameJsonData;
            // Saved data takes priority over the bundled default.
            if (PlayerPrefs.HasKey("GameProperties"))
            {
                LogMessage.Log("Loading saved local game data...", LogMessage.LogType.Info);
                gameJsonData = PlayerPrefs.GetString("GameProperties");
            }
            else
            {
                LogMessage.Log("Loading default local game data...", LogMessage.LogType.Info);
                //Load Default
                TextAsset defaultGameData = (TextAsset)Resources.Load("DataFiles/Game");
                gameJsonData = defaultGameData.text;
            }

            // The JSON is merged into a fresh builder and built into an immutable message.
            JsonFormatReader reader = JsonFormatReader.CreateInstance(gameJsonData);
            GameData.Builder gameDataBuilder = GameData.CreateBuilder();
            reader.Merge(gameDataBuilder);
            _gameData = gameDataBuilder.Build();
        }

        private void SaveLocalProperties()
        {
            JsonFormatWriter jsonWriter = JsonFormatWriter.CreateInstance();
            jsonWriter.WriteMessage(_gameData);
            
            // PlayerPrefs.Save is not called here, so the write reaches disk when Unity next saves
            // preferences.
            PlayerPrefs.SetString("GameProperties", jsonWriter.ToString());
        }

        /// <summary>
        /// Rejects the data if any checked sub-message is null or any checked list is null or
        /// empty.
        /// </summary>
        private bool IsGameDataValid(ProtocolBuffers.Data.GameData data)
        {
            if (data.Bonus == null)
            {
                return false;
            }
            if (IsNullOrEmpty(data.Bonus.DailyBonusPrizeList))
            {
                return false;
            }

            if (IsNullOrEmpty(data.ProgressionList))
            {
                return false;
            }

            if (data.Tournament == null)
            {
                return false;
            }
            if (IsNullOrEmpty(data.Tournament.TournamentBotsBalanceList))
            {
                return false;
            }
            if (IsNullOrEmpty(data.Tournament.TournamentMinBetList))
            {
                return false;
            }
            if (IsNullOrEmpty(data.Tournament.TournamentPrizepoolContributionList))
            {
                return false;
            }
            if (IsNullOrEmpty(data.Tournament.TournamentWinList))
            {
                return false;
            }

            if (data.Jackpot == null)
            {
                return false;
            }
            if (IsNullOrEmpty(data.Jackpot.JackpotAddMaxList))
            {
                return false;
            }
            if (IsNullOrEmpty(data.Jackpot.JackpotAddMinList))
            {
                return false;
            }
            if (IsNullOrEmpty(data.Jackpot.JackpotOddsBetStepsList))
            {
                return false;
            }
            if (IsNullOrEmpty(data.Jackpot.JackpotStartMaxList))
            {
                return false;
            }
            if (IsNullOrEmpty(data.Jackpot.JackpotStartMinList))
            {
                return false;
            }

            return true;
        }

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
