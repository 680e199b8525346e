using UnityEngine;

namespace Assets.Scripts.ScriptableDataObjects
{
    /// <summary>
    /// Colours and sprites of one tournament bar style (Bronze, Silver, Gold or the completed
    /// state).
    /// </summary>
    public class TournamentVisualData : ScriptableObject
    {
        // Bar texts
        public Color Wins;
        public Color Credits;
        public Color Time;
        public Color TimeRemaining;

        // User rows
        public Color UserPosition;
        public Color UserPoints;
        public Color HighlightUsePosition;
        public Color HighlightUsePoints;

        public Sprite MainBackground;
        public Sprite User;
        public Sprite UserHighlight;

        // Completed-state row slots
        public Sprite FirstPlace;
        public Sprite SecondPlace;
        public Sprite ThirdPlace;
    }
}
