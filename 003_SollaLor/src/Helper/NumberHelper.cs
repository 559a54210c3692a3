using System;

namespace SollaLor.Helper
{
    public static class NumberHelper
    {
        private const float Epsilon = 0.00001f;
        /// <summary>
        /// The tolerance scales with x alone. x = 100000 allows a difference of 1, and x = 0
        /// requires y == 0, so swapping the arguments can change the result.
        /// </summary>
        public static bool NearlyEqual(double x, double y)
        {
            // Equal if they are within Epsilon percentage of each other
            var epsilon = Math.Abs(x * Epsilon);
            if (Math.Abs(x - y) > epsilon)
                return false; // not equal

            return true; // equal
        }
    }
}
