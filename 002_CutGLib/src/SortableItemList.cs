/*
 * Keeps an ordered list of ScoredItem objects that can be filled, copied, summed by area and
 * reordered by one of five nested comparers or by a caller's comparer. Each comparer takes an
 * ascending flag and multiplies every sign it returns by a stored direction of +1 or -1.
 * ScanProcessor is a WorkspaceSearch step that clears isRunning and walks the workspace's items
 * from FirstItem(). For each item it places the item at the position FindPosition reports or at a
 * NewPosition(), then advances with SelectNext until the current index is -1.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using System.Reflection;
using System.Runtime.InteropServices; 


[ComVisibleAttribute(false)]
[DefaultMember("Item")]
public sealed class SortableItemList
{
    /// <summary>
    /// Insertion order holds until a Sort call reorders the list, so indices returned by Add stay
    /// valid only until the next Sort, RemoveAt or Clear.
    /// </summary>
    List<ScoredItem> items = new List<ScoredItem>();
    public SortableItemList()
    {
    }
    public void Clear()
    {
        items.Clear();
    }
    public int Add(ScoredItem item)
    {
        items.Add(item);
        // The new item's index is the count minus one, so the third Add on an empty list returns
        // 2.
        return items.Count-1;
    }
    public void RemoveAt(int index)
    {
        items.RemoveAt(index);
    }
    public SortableItemList Copy()
    {
        // Copy builds a fresh list and fills it through CopyFrom, so both paths duplicate items in
        // the same way.
        SortableItemList copy=new SortableItemList();
        copy.CopyFrom(this);
        return copy;
    }
    public void CopyFrom(SortableItemList source)
    {
        // The destination is emptied first, so afterwards it holds only duplicates of the source
        // items, in the source's order.
        Clear();
        // Each element goes through Duplicate() rather than being shared by reference, so later changes
        // to one list's items are kept apart from the other only as far as Duplicate() makes them so.
        foreach(ScoredItem item in source.items)
            Add(item.Duplicate());
    }
    public void SortByRoundedArea(bool ascending)
    {
        items.Sort(new RoundedDifferenceComparer(ascending));
    }
    public void SortByLongerSide(bool ascending)
    {
        items.Sort(new SignedDifferenceComparer(ascending));
    }
    public void SortByWidthThenHeight(bool ascending)
    {
        items.Sort(new WidthHeightIdComparer(ascending));
    }
    public void SortByHeightThenWidth(bool ascending)
    {
        items.Sort(new HeightWidthIdComparer(ascending));
    }
    public void SortByYThenX(bool ascending)
    {
        items.Sort(new YXIdComparer(ascending));
    }
    /// <summary>
    /// Any comparer can be passed in, and List.Sort gives elements that compare equal no fixed
    /// order.
    /// </summary>
    public void Sort(IComparer<ScoredItem> comparer)
    {
        items.Sort(comparer);
    }
    public ScoredItem GetAt(int index)
    {
        return items[index];
    }
    public int GetCount()
    {
        return items.Count;
    }
    public double SumAreas()
    {
        double
            sum=0.0;
        // An empty list yields 0.0.
        foreach (ScoredItem item in items)
            sum+=item.Area();
        return sum;
    }
    sealed class RoundedDifferenceComparer : IComparer<ScoredItem>
    {
        /// <summary>
        /// Multiplying by -1 reverses every result. With areas 3 and 5, ascending gives Sign(3-5) =
        /// -1 so 3 comes first, and descending gives +1 so 5 comes first.
        /// </summary>
        sbyte
            direction=+1;
        public RoundedDifferenceComparer(bool ascending)
        {
            if(!ascending)
                direction=-1;
        }
        public int Compare(ScoredItem first, ScoredItem second)
        {
            // Each value is rounded before they are compared, so values that round alike compare
            // equal and keep no fixed relative order under List.Sort, which is unstable.
            return Math.Sign(Math.Round(first.Area())-Math.Round(second.Area()))*direction;
        }
    }
    sealed class SignedDifferenceComparer : IComparer<ScoredItem>
    {
        sbyte
            direction=+1;
        public SignedDifferenceComparer(bool ascending)
        {
            if(!ascending)
                direction=-1;
        }
        public int Compare(ScoredItem first, ScoredItem second)
        {
            // Unlike the area comparer, the LongerSide values are compared without rounding, so
            // only exactly equal values tie.
            return Math.Sign(first.LongerSide()-second.LongerSide())*direction;
        }
    }
    sealed class WidthHeightIdComparer : IComparer<ScoredItem>
    {
        sbyte
            direction=+1;
        public WidthHeightIdComparer(bool ascending)
        {
            if(!ascending)
                direction=-1;
        }
        public int Compare(ScoredItem first, ScoredItem second)
        {
            // Width decides first, height breaks width ties and IdValue breaks the rest. The
            // direction applies to every key, so descending also reverses the tie-breaks. With
            // equal widths of 4 and heights 2 and 3, ascending returns -1.
            var
                result=Math.Sign(first.GetWidth()-second.GetWidth())*direction;
            if(result==0) {
                result=Math.Sign(first.GetHeight()-second.GetHeight())*direction;
                if(result==0)
                    result=Math.Sign(first.IdValue()-second.IdValue())*direction;
            }
            return result;
        }
    }
    sealed class YXIdComparer : IComparer<ScoredItem>
    {
        sbyte
            direction=+1;
        public YXIdComparer(bool ascending)
        {
            if(!ascending)
                direction=-1;
        }
        public int Compare(ScoredItem first, ScoredItem second)
        {
            // Y decides first, then X, then IdValue, with the same direction applied to all three
            // keys.
            var
                result=Math.Sign(first.GetY()-second.GetY())*direction;
            if(result==0) {
                result=Math.Sign(first.GetX()-second.GetX())*direction;
                if(result==0)
                    result=Math.Sign(first.IdValue()-second.IdValue())*direction;
            }
            return result;
        }
    }
    sealed class HeightWidthIdComparer : IComparer<ScoredItem>
    {
        sbyte
            direction=+1;
        public HeightWidthIdComparer(bool ascending)
        {
            if(!ascending)
                direction=-1;
        }
        public int Compare(ScoredItem first, ScoredItem second)
        {
            // Height decides first, then width, then IdValue, each scaled by the same direction.
            var
                result=Math.Sign(first.GetHeight()-second.GetHeight())*direction;
            if(result==0) {
                result=Math.Sign(first.GetWidth()-second.GetWidth())*direction;
                if(result==0)
                    result=Math.Sign(first.IdValue()-second.IdValue())*direction;
            }
            return result;
        }
    }
}
[ComVisibleAttribute(false)]
public sealed class ScanProcessor : WorkspaceSearch
{
    public ScanProcessor()
    {
    }
    protected override void Step()
    {
        isRunning=false;
        int
            current=workspace.FirstItem();
        // -1 marks the end of the walk, both from FirstItem() and from the SelectNext call that advances
        // current.
        while(current!=-1) {
            int
                next;
            bool
                firstFlag, secondFlag;

            // The item's size is looked up from Sizes() by its current index. FindPosition returns
            // a position or -1 and sets both flags through its out parameters.
            next=workspace.FindPosition(workspace.Sizes().GetItem(current), out firstFlag, out secondFlag);
            // A found fit is placed with the flags FindPosition reported; otherwise NewPosition() supplies the
            // placement and both flags are passed as false.
            if(next!=-1)
                workspace.Place(current, next, firstFlag, secondFlag);
            else
                workspace.Place(current, workspace.NewPosition(workspace.Sizes().GetItem(current)), false, false);
            // SelectNext receives both indices by reference and may change them. After the
            // NewPosition branch, next still holds -1 here.
            workspace.SelectNext(ref next, ref current);
        }
    }
}
