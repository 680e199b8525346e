using UnityEngine;

namespace Assets.Scripts.ScriptableDataObjects
{
    /// <summary>
    /// Visual style of one jackpot rank, listed on JackpotBarManager.RankVisuls.
    /// </summary>
    public class JackpotVisualData : ScriptableObject
    {
    }
}
