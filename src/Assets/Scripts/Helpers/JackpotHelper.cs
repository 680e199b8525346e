using Assets.Scripts.Infra;
using Assets.Scripts.JsonDataObjects;
using ProtocolBuffers.Data;

namespace Assets.Scripts.Helpers
{
    public static class JackpotHelper
    {
        /// <summary>
        /// How much a jackpot grows in the given seconds. JackpotAddMin and JackpotAddMax hold, per
        /// rank, the bounds of the growth per second; the rate is drawn between them, e.g. 10 to 20
        /// per second over 5 seconds gives 50 to 100.
        /// </summary>
        public static long GenerateIncreaseAmountForJackpot(LiveJackpotData jackpot, float seconds)
        {
            JackpotData jackpotData = GenericSingleton<GameProperties>.Instance.GameData.Jackpot;

            double addMin = jackpotData.JackpotAddMinList[jackpot.Rank];
            double addMax = jackpotData.JackpotAddMaxList[jackpot.Rank];
            double perSecond = addMin + (addMax - addMin) * UnityEngine.Random.value;

            return (long)System.Math.Round(perSecond * seconds);
        }
    }
}
