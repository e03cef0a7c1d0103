/*
 * Shuffles a list in place (Fisher-Yates), for the rows that show channels and partner videos in a
 * random order.
 */
using System;
using System.Collections.Generic;

namespace MileTro
{
    public static class ShuffleExtension
    {
        private static readonly Random random = new Random();

        public static void Shuffle<T>(this IList<T> list)
        {
            for (int n = list.Count - 1; n > 0; n--)
            {
                int k = random.Next(n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }
    }
}
