using UnityEngine;

namespace cyreno.Unity.Framework.Data
{
    /// <summary>
    /// Build settings asset, loaded from Resources/DataFiles/GameSettings.
    /// LatestCommitVersion holds the commit hash; readers take its first seven characters.
    /// </summary>
    public class GameSettings : ScriptableObject
    {
        public string GameVersion;
        public string LatestCommitVersion;
        public bool PrintDebugLogs;
    }
}
