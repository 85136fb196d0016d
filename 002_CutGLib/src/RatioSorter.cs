/*
 * Reorders an index permutation of items, each with a value and a weight, by the ranking Compare
 * gives. It also finds where the running total of values crosses capacity. Partition works like
 * quickselect: it splits a range around a median-of-three pivot and keeps the half that holds the
 * crossing. The other half is recorded as a left range, whose values fit within capacity, or as a
 * right range, which lies beyond it. Callers set values, weights and capacity, call Sort, then
 * read the final indexes, the base value, the ranges and the order.
 */
using System.Runtime.InteropServices;

[ComVisibleAttribute(false)]
public sealed class RatioSorter
{
	private IntList values;
	private IntList weights;
	private int capacity;
	/// <summary>
	/// startIndex..endIndex is the final range of at most four positions reached by Partition, and
	/// baseValue is the value total carried into it.
	/// </summary>
	private int startIndex;
	private int endIndex;
	private int baseValue;
	/// <summary>
	/// Ranges are stored flat as start, end pairs, so pair k occupies entries 2k and 2k+1.
	/// </summary>
	private IntList leftRanges = new IntList();
	private IntList rightRanges = new IntList();
	/// <summary>
	/// order.GetItem(p) gives the index into values and weights of the item at sorted position p.
	/// Every comparison and swap acts on this list and never moves values or weights.
	/// </summary>
	private IntList order = new IntList();

	public RatioSorter()
	{
      
    }

    /// <summary>
    /// Both arguments are sorted positions, which are mapped through order to item indexes.
    /// </summary>
    private int Compare(int first, int second)
    {
      int firstIndex = order.GetItem(first);
      int secondIndex = order.GetItem(second);
      // Ranks items by the sign of Distance.CrossProduct on their weight and value pairs; equal ratios fall
      // back to the value difference, so ties are ordered by value alone.
      long cross = Distance.CrossProduct(weights.GetItem(firstIndex), values.GetItem(firstIndex), weights.GetItem(secondIndex), values.GetItem(secondIndex));
      if (cross < 0)
        return -1;
      if (cross > 0)
        return 1;
      return values.GetItem(firstIndex) - values.GetItem(secondIndex);
    }
    /// <summary>
    /// Compares the item at a position with a pivot given by its weight and value, so the pivot
    /// stays fixed while swaps move items around it.
    /// </summary>
    private int Compare(int position, int weight, int value)
    {
      int index = order.GetItem(position);
      long cross = Distance.CrossProduct(weights.GetItem(index), values.GetItem(index), weight, value);
      if (cross < 0)
        return -1;
      if (cross > 0)
        return 1;
      return values.GetItem(index) - value;
    }
    private void AddLeftRange(int start, int end)
    {
      leftRanges.AddValue(start);
      leftRanges.AddValue(end);
    }
    private void AddRightRange(int start, int end)
    {
      rightRanges.AddValue(start);
      rightRanges.AddValue(end);
    }
    /// <summary>
    /// Clears both range lists and fills order with the identity permutation 0..n-1.
    /// </summary>
    private void Initialize()
    {
      leftRanges.Reserve(values.Count());
      leftRanges.SetCount(0);
      rightRanges.Reserve(values.Count());
      rightRanges.SetCount(0);
      order.SetCount(values.Count());
      for (int i = 0; i < order.Count(); ++i)
        order.SetItem(i, i);
    }
    private void SwapOrder(int first, int second)
    {
      order.Swap(first, second);
    }
    private void Partition(int low, int high, int startValue)
    {
      // Addition binds tighter than the shift, so this is (low + high) / 2; low 0 and high 9 give
      // 4.
      int middle = low + high >> 1;
      // After these three swaps, the items at low, middle and high are in descending order under
      // Compare.
      if (Compare(low, high) < 0)
        SwapOrder(low, high);
      if (Compare(low, middle) < 0)
        SwapOrder(low, middle);
      if (Compare(middle, high) < 0)
        SwapOrder(middle, high);
      // A range of four or fewer positions ends the recursion and becomes the result.
      if (high - low < 3)
      {
        startIndex = low;
        endIndex = high;
        baseValue = startValue;
      }
      else
      {
        int left, right;
        // sum starts from the value total carried in and gains the value of each item that left
        // passes, so on exit it equals startValue plus the values at positions low..left-1.
        int sum = startValue;
        int pivotWeight = weights.GetItem(order.GetItem(middle));
        int pivotValue = values.GetItem(order.GetItem(middle));
        left = low;
        right = high;
        while (true)
        {
          sum += values.GetItem(order.GetItem(left));
          ++left;
          // Once left reaches an item not ranked above the pivot, right steps down past items
          // ranked below it, and the two items are swapped; the loop ends when left passes right.
          if (Compare(left, pivotWeight, pivotValue) <= 0)
          {
            do
            {
              --right;
            }
            while (Compare(right, pivotWeight, pivotValue) < 0);
            if (left < right)
              SwapOrder(left, right);
            if (left > right)
              break;
          }
        }
        // If the left part pushes the total over capacity, the crossing lies in it: the right part
        // is set aside and the search continues left with the same carried value. Otherwise the
        // left part is kept and its total is carried into the right part.
        if (sum > capacity)
        {
          AddRightRange(left, high);
          Partition(low, left - 1, startValue);
        }
        else
        {
          AddLeftRange(low, left - 1);
          Partition(left, high, sum);
        }
      }
    }	

    /// <summary>
    /// values must hold at least one item. With exactly one item the result range is 0..0 and
    /// baseValue is that item's value.
    /// </summary>
    public void Sort()
    {
      Initialize();
      baseValue = 0;
      startIndex = 0;
      endIndex = 0;
      if (order.Count() > 1)
        Partition(0, order.Count() - 1, 0);
      else
        baseValue = values.GetItem(0);
    }
    /// <summary>
    /// Partitions a subrange of the existing order and appends to the range lists without clearing
    /// them; order must already have been filled by Sort.
    /// </summary>
    public void SortRange(int low, int high, int startValue)
    {
      this.baseValue = 0;
      Partition(low, high, startValue);
    }
    public IntList GetValues()
    {
      return values;
    }
    public void SetValues(IntList list){this.values = list;}    
    public IntList GetWeights()
    {
      return weights;
    }
    public void SetWeights(IntList list){this.weights = list;}
    public int GetCapacity()
    {
      return capacity;
    }
    public void SetCapacity(int value){this.capacity = value;}
    public int GetBaseValue()
    {
      return baseValue;
    }
    public int GetStartIndex()
    {
      return startIndex;
    }
    public int GetEndIndex()
    {
      return endIndex;
    }
    /// <summary>
    /// Each range takes two entries, hence the halving.
    /// </summary>
    public int GetLeftRangeCount()
    {
      return leftRanges.Count() / 2;
    }
    public void GetLeftRange(int index, ref int start, ref int end)
    {
      index *= 2;
      start = leftRanges.GetItem(index);
      end = leftRanges.GetItem(index + 1);
    }
    /// <summary>
    /// RemoveAt is called twice at the same index to drop both the start and the end of the pair.
    /// </summary>
    public void RemoveLeftRange(int index)
    {
      index *= 2;
      leftRanges.RemoveAt(index);
      leftRanges.RemoveAt(index);
    }
    public int GetRightRangeCount()
    {
      return rightRanges.Count() / 2;
    }
    public void GetRightRange(int index, ref int start, ref int end)
    {
      index *= 2;
      start = rightRanges.GetItem(index);
      end = rightRanges.GetItem(index + 1);
    }
    public void RemoveRightRange(int index)
    {
      index *= 2;
      rightRanges.RemoveAt(index);
      rightRanges.RemoveAt(index);
    }
    public IntList GetOrder()
    {
      return order;
    }
}
