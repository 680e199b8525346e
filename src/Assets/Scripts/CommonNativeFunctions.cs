using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// Calls into the device that several screens share.
    /// </summary>
    public static class CommonNativeFunctions
    {
        public static void Vibrate()
        {
            Handheld.Vibrate();
        }
    }
}
