using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace SollaLor.Helper
{
    public static class ShuffleHelper
    {
        /// <summary>
        /// This is an in-place Fisher–Yates shuffle. k is drawn from 0 to n - 1 before n drops, so
        /// the current last slot can keep its own element. The list must allow indexed writes.
        /// </summary>
        public static void ShuffleByCryptography<T>(this IList<T> list)
        {
            var n = list.Count;
            while (n > 1)
            {
                var k = RandomNumberGenerator.GetInt32(n);
                n--;
                var value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        /// <summary>Extension method. Shuffles the elements of the supplied IList.</summary>
        /// <typeparam name="T">Element type of the IList.</typeparam>
        /// <param name="list">The IList to shuffle, can not be null.</param>
        /// <returns>void.</returns>
        public static void Shuffle<T>(this IList<T> list)
        {
            var provider = new Random();
            var n = list.Count;
            while (n > 1)
            {
                n--;
                // Drawing after the decrement gives the same range of 0 to n as the cryptographic
                // version.
                var k = provider.Next(n + 1);
                var value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }
    }
}
