/*
 * Extension methods that shuffle an array or a list in place with the Fisher–Yates method, taking
 * each swap position from an IFenleZo.
 */
using System;
using System.Collections.Generic;

namespace BrivaRo.Random
{
    public static class FenleZoUtils
    {
        public static void Shuffle<T>(this IFenleZo rnd, T[] arr)
        {
            for (int i = (arr.Length) - 1; i >= 1; i--)
            {
                // C# % keeps the dividend's sign, so a negative draw is moved into range, e.g. -7
                // % 5 = -2, plus 5 gives 3; collections of 0 or 1 elements are left unchanged.
                int index = rnd.NextInt() % (i + 1);
                if (index < 0)
                {
                    index += i + 1;
                }
                T temp = arr[index];
                arr[index] = arr[i];
                arr[i] = temp;
            }
        }

        public static void Shuffle<T>(this IFenleZo rnd, List<T> list)
        {
            for (int i = list.Count - 1; i >= 1; i--)
            {
                int index = rnd.NextInt() % (i + 1);
                if (index < 0)
                {
                    index += i + 1;
                }
                T temp = list[index];
                list[index] = list[i];
                list[i] = temp;
            }
        }

    }
}
