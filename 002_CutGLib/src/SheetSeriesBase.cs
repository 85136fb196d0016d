/*
 * Base for searches whose Compute just runs the subclass's Update against the shared State,
 * exposed as Sheet. Static binary searches locate a value in IntLists whose items greater than it
 * come first. The value -1 marks an entry as hidden: ResetAll writes it everywhere, and
 * FillVisibleIndices copies the Items entries whose state holds it.
 */
using System;

[System.Runtime.InteropServices.ComVisible(false)]
public abstract class SheetSeriesBase : SearchBase
{
    protected SolutionState Sheet
    {
        get { return State; }
    }

    protected abstract void Update();

    #region Binary search
    public static int IndexBefore(int count, IntList list, double value)
    {
        return IndexBeforeInRange(0, count, list, value);
    }

    /// <summary>
    /// Returns the last index in [first, last) whose item exceeds value, or first - 1 if there is
    /// none. Example: with items 9, 7, 5, 3 and value 6, the search probes mid 1 (7, so low becomes
    /// 2) then mid 2 (5, so high becomes 1), and returns 1.
    /// </summary>
    public static int IndexBeforeInRange(int first, int last, IntList list, double value)
    {
        int mid = first;
        int low = first;
        int high = last - 1;
        while (low <= high)
        {
            mid = (low + high) >> 1;
            if (list.GetItem(mid) > value)
                low = mid + 1;
            else
                high = mid - 1;           
        }
        // Uses the last mid that was probed. With an empty range, mid stays first and no item is
        // read.
        if (first < last && list.GetItem(mid) > value)
            return mid;
        else
            return mid - 1;
    }
    /// <summary>
    ///	Returns e.g. 3 when value is between index i == 2 and i + 1 == 3
    /// </summary>
    public static int IndexAfter(int count, IntList list, double value)
    {
        return IndexAfterInRange(0, count, list, value);
    }

    public static int IndexAfterInRange(int first, int last, IntList list, double value)
    {
        int mid = first;
        int low = first;
        int high = last - 1;
        while (low <= high)
        {
            mid = (low + high) >> 1;
            if (list.GetItem(mid) > value)
                low = mid + 1;
            else
                high = mid - 1;
            }
        
        // Gives one past IndexBeforeInRange's answer: 2 for the 9, 7, 5, 3 example, and first for
        // an empty range.
        if (first < last && list.GetItem(mid) > value)
            return mid + 1;
        else
            return mid;
    }
    #endregion

    /// <summary>
    /// Marks every entry hidden, since IsHidden tests for -1.
    /// </summary>
    public static void ResetAll(IntList list)
    {
        for (int i = 0; i < list.Count(); ++i)
            list.SetItem(i, -1);
    }

    protected void FillVisibleIndices(IntList list)
    {
        // The reserve follows Capacity() while the loop runs to Count().
        list.Reserve(Sheet.Items().Capacity());
        // Clears earlier contents so only this pass's entries remain.
        list.SetCount(0);
        for (int i = 0; i < Sheet.Items().Count(); ++i)
        {
            if (IsHidden(i))
                list.AddValue(Sheet.Items().GetItem(i));
        }
    }

    protected bool IsHidden(int i)
    {
        return Sheet.States().GetItem(i) == -1;
    }

    public override void Compute()
    {
        Update();
    }
}
