// Working replacement of the BRIRENEX.Common (also known as TMS.Common) library, written from the
// callers: the easing functions the game uses. Each takes (time, startValue, endValue, duration),
// endValue absolute, and gives the value at that time for 0 <= time <= duration.
using System;
using System.Collections.Generic;

namespace BRIRENEX.Common.Helpers
{
    public enum EasingFunctionType
    {
        Linear,
        CircularIn
    }

    public static class EasingFunctions
    {
        public static readonly IDictionary<EasingFunctionType, Func<float, long, long, float, float>> EasingFuncByType =
            new Dictionary<EasingFunctionType, Func<float, long, long, float, float>>
            {
                { EasingFunctionType.Linear, Linear },
                { EasingFunctionType.CircularIn, CircularIn }
            };

        private static float Linear(float time, long startValue, long endValue, float duration)
        {
            return (endValue - startValue) * time / duration + startValue;
        }

        private static float CircularIn(float time, long startValue, long endValue, float duration)
        {
            time /= duration;
            return -(endValue - startValue) * ((float)Math.Sqrt(1 - time * time) - 1) + startValue;
        }
    }
}
