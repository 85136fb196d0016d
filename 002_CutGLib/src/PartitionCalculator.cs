/*
 * Computes a lower bound on the sheets needed for the parts held by Sheet, plus the sheets
 * BinCount() reports as used. Update() clears the bound, then picks one of three methods by how
 * part sizes compare with half a sheet, and GetResult() returns what the last Update() stored. The
 * split method passes running sums and counts between its helpers through fields, so those helpers
 * must run in the order ComputeSplitBound calls them.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

[ComVisible(false)]
public sealed class PartitionCalculator : SheetSeriesBase
{
    int result;
    /// <summary>
    /// largeCount counts the free parts before the split point; fittingSum and fittingCount cover
    /// the ones among them that can share a sheet with the current small part; groupSum adds up the
    /// small parts handled so far.
    /// </summary>
    int largeCount, fittingCount, remainingSum, fittingSum, groupSum;
    public PartitionCalculator()
        : base()
    {
    }
    void ComputeAverageBound()
    {
        double total = 0;
        int index = Sheet.FirstItem();
        while (index != -1)
        {
            total += Sheet.Sizes().GetItem(index);
            index = Sheet.NextItem(index);
        }
        total /= Sheet.Capacity();
        // Rounds up because a partial sheet still costs a whole one; total 23 on sheets of 10
        // gives 3, plus the used sheets from BinCount().
        result = (int)(Math.Ceiling(total)) + Sheet.BinCount();
    }
    void ComputeLargeItemsBound()
    {
        result = Sheet.Unassigned() + Sheet.BinCount();
    }
    int SumRange(int index, int last, ref int count)
    {
        int sum = 0;
        count = 0;
        while (index != -1 && index <= last)
        {
            sum += Sheet.Sizes().GetItem(index);
            index = Sheet.NextItem(index);
            count = count + 1;
        }
        return sum;
    }
    /// <summary>
    /// Sums the run of parts whose size equals the one at index and leaves index on the last part
    /// of that run, so NextItem(index) starts the next size.
    /// </summary>
    int SumEqualSizes(ref int index)
    {
        int size = Sheet.Sizes().GetItem(index);
        int sum = 0;
        int current = index;
        while (current != -1)
        {
            if (Sheet.Sizes().GetItem(current) != size)
            {
                break;
            }
            sum += size;
            index = current;
            current = Sheet.NextItem(current);
        }
        return sum;
    }
    /// <summary>
    /// Each large part takes a sheet, and the fitting ones leave room for extra to fill. With
    /// capacity 10, largeCount 2, one fitting part of size 6 and extra 9: ceil(15/10 - 1) = 1,
    /// giving 3.
    /// </summary>
    int EvaluateBound(int extra)
    {
        double bound = (double)(extra + fittingSum) / (double)Sheet.Capacity() - fittingCount;
        bound = Math.Ceiling(bound);
        return largeCount + (int)(bound);
    }

    /// <summary>
    /// Walks back with PreviousItem while sizes stay at most maxSize and returns the furthest part
    /// reached; if the part at index is already too big, index itself is returned.
    /// </summary>
    int FindLastAtMost(int index, int maxSize)
    {
        int found = index;
        for (; index != -1 && Sheet.Sizes().GetItem(index) <= maxSize; index = Sheet.PreviousItem(index))
        {
            found = index;
        }
        return found;
    }
    void ComputeSplitBound()
    {
        int remainingCount = 0;
        int split = Sheet.FirstFreeAtMost(Sheet.ItemCount(), (double)(Sheet.Capacity() / 2));
        if (split == -1)
        {
            split = Sheet.FirstFreeAtMost(Sheet.ItemCount(), (double)(Sheet.Capacity() / 2));
        }
        largeCount = Sheet.FreeCountBefore(split);
        remainingSum = SumRange(split, Sheet.ItemCount() - 1, ref remainingCount);
        int candidate = FindLastAtMost(split, Sheet.Capacity() - Sheet.Sizes().GetItem(split));
        fittingSum = SumRange(candidate, split - 1, ref fittingCount);
        int current = split;
        groupSum = SumEqualSizes(ref current);
        int best = largeCount;
        // Steps past the parts already counted in fittingSum, so the inner loop adds only new
        // ones.
        candidate = Sheet.PreviousItem(candidate);
        while (current != -1)
        {
            best = Math.Max(best, EvaluateBound(groupSum));
            current = Sheet.NextItem(current);
            if (current == -1)
            {
                break;
            }
            groupSum += SumEqualSizes(ref current);
            for (; candidate >= 0 && Sheet.Sizes().GetItem(candidate) <= Sheet.Capacity() - Sheet.Sizes().GetItem(current);
                 candidate = Sheet.PreviousItem(candidate))
            {
                fittingCount = fittingCount + 1;
                fittingSum += Sheet.Sizes().GetItem(candidate);
            }
            // Each added fitting part can only lower the bound, and groupSum never exceeds
            // remainingSum, so once the bound with all remaining parts is no higher than best, no
            // later group can raise it.
            if (EvaluateBound(remainingSum) <= best)
            {
                break;
            }
        }
        result = best + Sheet.BinCount();
    }

    protected override void Update()
    {
        result = 0;
        if (Sheet.Unassigned() == 0)
        {
            return;
        }
        if (Sheet.Sizes().GetItem(Sheet.FirstItem()) <= Sheet.Capacity() / 2)
        {
            ComputeAverageBound();
            return;
        }
        // If even the part at LastItem() exceeds half a sheet, every part does, so each needs its own
        // sheet and the count alone is the bound.
        if (Sheet.Sizes().GetItem(Sheet.LastItem()) > Sheet.Capacity() / 2)
        {
            ComputeLargeItemsBound();
            return;
        }
        ComputeSplitBound();
    }
    public int GetResult()
    {
        return result;
    }
}
