/*
 * Hands out the indices 0 to count−1 in shuffled order, each once per round, and reshuffles when a
 * round runs out.
 */
using UnityEngine;

public class Sequence
{
    private int[] order;
    private int next;
    
    public Sequence(int count)
    {
        order = new int[count];
        for (int i = 0; i < count; i++)
        {
            order[i] = i;
        }
        Shuffle();
    }
    
    public int GetNext()
    {
        // After a reshuffle, the last value of one round can come up first in the next.
        if (next >= order.Length)
        {
            Shuffle();
        }
        return order[next++];
    }
    
    private void Shuffle()
    {
        for (int i = order.Length - 1; i > 0; i--)
        {
            // This is a Fisher–Yates shuffle: the int Random.Range leaves out its upper bound, so
            // j runs from 0 to i inclusive.
            int j = Random.Range(0, i + 1);
            int tmp = order[i];
            order[i] = order[j];
            order[j] = tmp;
        }
        next = 0;
    }
}
