/*
 * Computes an integer bin count for the Sheet's items from their sizes and Sheet.Capacity(),
 * recomputed on each Update and read through GetBound. ClassifyItems counts large and medium
 * items, PairItems removes medium items that fit beside a large one, and ComputeExcess adds the
 * largest surplus that small items force beyond those counts. The three steps must run in this
 * order, because each reads the counts and last positions that the previous one left in the
 * fields.
 */
using System;
using System.Runtime.InteropServices;

[ComVisibleAttribute(false)]
public sealed class BoundEstimator : SheetSeriesBase
{
  private int bound = 0;

  private double largeCount;
  /// <summary>
  /// Medium items not yet paired; PairItems halves this value, so it may end in .5.
  /// </summary>
  private double mediumCount;
  private double excess;
  private int mediumSum;
  /// <summary>
  /// Positions of the last large and last medium item found by the walk, or -1 if there is none;
  /// they bound the scans in PairItems and ComputeExcess.
  /// </summary>
  private int lastLarge;
  private int lastMedium;

	public BoundEstimator()
	{
  }

    /// <summary>
    /// Walks items from FirstItem through NextItem. A size above half the capacity counts as large,
    /// and a size above a third but not above half counts as medium; smaller sizes are skipped.
    /// With capacity 100, sizes 60, 40 and 33 fall into large, medium and neither. Returns false
    /// unless at least one large and one medium item were found.
    /// </summary>
    private bool ClassifyItems()
    {
        double dHalfWl = Sheet.Capacity() * 0.5;
        double dThird_WL = Sheet.Capacity() / 3d;

        largeCount = 0;
        mediumCount = 0;

        lastLarge = -1;
        lastMedium = -1;
        mediumSum = 0;

        int pos = Sheet.FirstItem();
        while (pos != -1)
        {
            if (Sheet.Sizes().GetItem(pos) > dHalfWl)
            {
                largeCount++;
                lastLarge = pos;
            }
            else if (Sheet.Sizes().GetItem(pos) > dThird_WL)
            {
                mediumCount++;
                mediumSum += Sheet.Sizes().GetItem(pos);
                lastMedium = pos;
            }
            pos = Sheet.NextItem(pos);
        }
        if (lastLarge == -1 || lastMedium == -1)
            return false;
        return true;
    }

    /// <summary>
    /// Right moves forward from the item after lastLarge while its position is numerically at most
    /// lastMedium. Each right item that fits with the current left item removes one medium from the
    /// count and moves left back. The medium items that remain are then halved, so 3 become 1.5.
    /// </summary>
    private void PairItems()
    {
        int left = lastLarge;
        int right = Sheet.NextItem(lastLarge);

        while (left != -1 && right != -1 && right <= lastMedium)
        {
            if (Sheet.Sizes().GetItem(left) + Sheet.Sizes().GetItem(right) <= Sheet.Capacity())
            {
                mediumCount--;
                left = Sheet.PreviousItem(left);
            }
            right = Sheet.NextItem(right);
        }
        mediumCount = mediumCount * 0.5;
    }

  private void ComputeExcess()
  {

    int rightSize;
    int sum_left = 0;
    int sum_right = 0;
    int count = 0;
    int i_left = lastLarge; 
    int i_right = Sheet.NextItem(lastMedium);
    excess = 0;

    // Each small item after lastMedium adds to sum_right. The current large item, which starts at
    // lastLarge and moves back, adds to sum_left and count only when it fits beside that small
    // item.
    while (i_left != -1 && i_right != -1 )
    {
        rightSize = Sheet.Sizes().GetItem(i_right);
        if (Sheet.Sizes().GetItem(i_left) <= Sheet.Capacity() - rightSize)
        {
            sum_left += Sheet.Sizes().GetItem(i_left);
           count ++;
            i_left = Sheet.PreviousItem(i_left);
        }
        sum_right += rightSize;
        i_right = Sheet.NextItem(i_right);
        
        // The integer sum is divided by Capacity() as an integer, so the fraction is dropped before count
        // and mediumCount are subtracted.
        double estimate = (sum_left+sum_right)/Sheet.Capacity() - count - mediumCount;
        // excess keeps the largest estimate seen and starts at 0, so it is never negative.
        if ( estimate> excess)
        excess = estimate;
    }
  }
  /// <summary>
  /// bound stays 0 when no item is unassigned, or when ClassifyItems finds no large item or no
  /// medium item.
  /// </summary>
  protected  override void Update()
  {
    bound = 0;
    if (Sheet.Unassigned()  == 0)
      return;
    
    if ( ClassifyItems() )
    {
       PairItems();
       ComputeExcess();
       // Example: 3 large items, 1.5 left in mediumCount and an excess of 0 give ceil(4.5) = 5.
       bound = (int)Math.Ceiling ( largeCount + mediumCount + excess);
    }
  }
  public int GetBound()
  {
    return bound;
  }
}
