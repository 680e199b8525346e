using Assets.Scripts.Infra;

namespace Assets.Scripts.Managers
{
    /// <summary>
    /// Knows whether the reels are spinning: SlotManager sets it when a spin starts and clears it
    /// on the full stop.
    /// </summary>
    public class PreRollManager : GenericSingleton<PreRollManager>
    {
        public bool IsSpinning { get; set; }
    }
}
