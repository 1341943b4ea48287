/*
 * Shuffles any IList in place with a Fisher–Yates pass, and one variant also reports where each
 * element came from.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public static class ListExt
{
    public static void Shuffle<T>(this IList<T> list)
    {
        int n = list.Count;
        System.Random rnd = new System.Random();
        while (n > 1)
        {
            // k is drawn from 0..n-1 before n shrinks, so the last unshuffled slot may swap with
            // itself, and the % n leaves k unchanged.
            int k = (rnd.Next(0, n) % n);
            n--;
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }



    public static List<int> ShuffleWithIndexRef<T>(this IList<T> list)
    {
        // result[i] ends up as the original index of the element now at position i; shuffling
        // [a,b,c] to [c,b,a] gives [2,1,0].
        List<int> result = new List<int>();
        int n = list.Count;
        for (int i =0;n > i;i++) {result.Add(i);}
        System.Random rnd = new System.Random();
        while (n > 1)
        {
            int k = (rnd.Next(0, n) % n);
            n--;
            T valueA = list[k];
            list[k] = list[n];
            list[n] = valueA;
            int valueB = result[k];
            result[k] = result[n];
            result[n] = valueB;
        }
        return result;
    }
}
