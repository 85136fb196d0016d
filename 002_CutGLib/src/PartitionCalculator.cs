using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

[ComVisible(false)]
public sealed class PartitionCalculator : SheetSeriesBase
{
    int result;
    int largeCount, fittingCount, remainingSum, fittingSum, groupSum;
    public PartitionCalculator()
        : base()
    {
    }
    void ComputeAverageBound()
    {
        double total = 0;
        int index = Sheet.bvp();
        while (index != -1)
        {
            total += Sheet.bux().GetItem(index);
            index = Sheet.vu(index);
        }
        total /= Sheet.bwc();
        // Rounds up because a partial sheet still costs a whole one; total 23 on sheets of 10
        // gives 3, plus the used sheets from bwa.
        result = (int)(Math.Ceiling(total)) + Sheet.bwa();
    }
    void ComputeLargeItemsBound()
    {
        result = Sheet.bvx() + Sheet.bwa();
    }
    int SumRange(int index, int last, ref int count)
    {
        int sum = 0;
        count = 0;
        while (index != -1 && index <= last)
        {
            sum += Sheet.bux().GetItem(index);
            index = Sheet.vu(index);
            count = count + 1;
        }
        return sum;
    }
    int SumEqualSizes(ref int index)
    {
        int size = Sheet.bux().GetItem(index);
        int sum = 0;
        int current = index;
        while (current != -1)
        {
            if (Sheet.bux().GetItem(current) != size)
            {
                break;
            }
            sum += size;
            // Leaves index on the last part of the equal-size run, so the caller resumes after
            // that run.
            index = current;
            current = Sheet.vu(current);
        }
        return sum;
    }
    int EvaluateBound(int extra)
    {
        // Small parts beyond the room left beside the large parts force extra sheets, for example
        // (extra 14 + fitting 6) / 10 - 1 = 1.
        double bound = (double)(extra + fittingSum) / (double)Sheet.bwc() - fittingCount;
        bound = Math.Ceiling(bound);
        return largeCount + (int)(bound);
    }

    int FindLastAtMost(int index, int maxSize)
    {
        int found = index;
        for (; index != -1 && Sheet.bux().GetItem(index) <= maxSize; index = Sheet.vv(index))
        {
            found = index;
        }
        return found;
    }
    void ComputeSplitBound()
    {
        int remainingCount = 0;
        // Integer division halves the sheet before the cast, so for an odd capacity of 11 the
        // split threshold is 5.0, not 5.5.
        int split = Sheet.vh(Sheet.vp(), (double)(Sheet.bwc() / 2));
        if (split == -1)
        {
            split = Sheet.vh(Sheet.vp(), (double)(Sheet.bwc() / 2));
        }
        largeCount = Sheet.vx(split);
        remainingSum = SumRange(split, Sheet.vp() - 1, ref remainingCount);
        int candidate = FindLastAtMost(split, Sheet.bwc() - Sheet.bux().GetItem(split));
        fittingSum = SumRange(candidate, split - 1, ref fittingCount);
        int current = split;
        groupSum = SumEqualSizes(ref current);
        int best = largeCount;
        candidate = Sheet.vv(candidate);
        while (current != -1)
        {
            best = Math.Max(best, EvaluateBound(groupSum));
            current = Sheet.vu(current);
            if (current == -1)
            {
                break;
            }
            groupSum += SumEqualSizes(ref current);
            for (; candidate >= 0 && Sheet.bux().GetItem(candidate) <= Sheet.bwc() - Sheet.bux().GetItem(current);
                 candidate = Sheet.vv(candidate))
            {
                fittingCount = fittingCount + 1;
                fittingSum += Sheet.bux().GetItem(candidate);
            }
            // Stops once even the whole remaining sum cannot beat the best bound found so far.
            if (EvaluateBound(remainingSum) <= best)
            {
                break;
            }
        }
        result = best + Sheet.bwa();
    }

    protected override void Update()
    {
        // Zero is the answer when there are no parts.
        result = 0;
        if (Sheet.bvx() == 0)
        {
            return;
        }
        // If even the first part is at most half a sheet, every part is, so only the length bound
        // applies.
        if (Sheet.bux().GetItem(Sheet.bvp()) <= Sheet.bwc() / 2)
        {
            ComputeAverageBound();
            return;
        }
        // If even the part at LastItem() exceeds half a sheet, every part does, so each needs its own
        // sheet and the count alone is the bound.
        if (Sheet.bux().GetItem(Sheet.LastItem()) > Sheet.bwc() / 2)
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
