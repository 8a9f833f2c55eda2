using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsLC.ExplodeWall
{
    public static class CombinationGenerator<T>
    {
        /// <summary>
        /// Adds to result every ordering of items[0..k] (the rest of the array stays in place),
        /// each as a copy of the whole array. The array is back in its first order afterwards.
        /// </summary>
        public static void Generate(List<T[]> result, T[] items, int k)
        {
            if (k <= 0)
            {
                result.Add((T[])items.Clone());
                return;
            }
            for (int i = 0; i <= k; i++)
            {
                Swap(items, i, k);
                Generate(result, items, k - 1);
                Swap(items, i, k);
            }
        }

        private static void Swap(T[] items, int i, int j)
        {
            T item = items[i];
            items[i] = items[j];
            items[j] = item;
        }
    }
}
