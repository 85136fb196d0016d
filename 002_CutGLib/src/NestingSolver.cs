/*
 * Finds cutting layouts for one sheet of the given width and height. It grows trees of LayoutSpec
 * rows and strips from the available items and scores each by the share of its region it covers.
 * It then measures each candidate spec, sorts them and runs a one-dimensional PathSearch over a
 * SolutionState to decide how the specs are spread over sheet slots. Solve resets state and
 * buckets items by area, then Optimize runs up to five planning variants, depending on depth and
 * mode, and BetterLayout keeps the best. Helpers share scratch state (currentItems, workValues,
 * workIndexes, search, orientation, candidates), so the calls must keep the order the plan methods
 * use.
 */
using System;
using System.Collections.Generic;

[System.Runtime.InteropServices.ComVisible(false)]
public class NestingSolver : NestingBase
{
    /// <summary>
    /// Filled by CountCandidates through the walker and then read by ValidateLayout in the same
    /// BuildLayout call; each CountCandidates call replaces the list.
    /// </summary>
    private List<Candidate> candidates;
    /// <summary>
    /// Sheet area (width times height) set at the start of Solve. Dividing a spec's area by it
    /// gives the utilisation ratio used by ComputeRatios, Shrink and EstimateSheets.
    /// </summary>
    protected double scale;
    /// <summary>
    /// Set by SortSpecs just before sorting so that CompareOrder, which the comparer delegate can
    /// only call with two indexes, can reach the keys.
    /// </summary>
    private IntList primaryKeys;
    private IntList secondaryKeys;
    /// <summary>
    /// One search engine is shared by FindPacking and CollectStrips; each call replaces its
    /// workspace before Run.
    /// </summary>
    private WorkspaceSearch search = new PathSearch();
    private TreeWalker walker = new TreeWalker();
    /// <summary>
    /// Indexed by group number and filled by PrepareItems: -1 means no item is recorded for that
    /// group.
    /// </summary>
    private IntList groupFirstItem = new IntList();
    /// <summary>
    /// Items keyed by their area, rebuilt in PrepareItems; BuildLargest walks it from the largest
    /// key down.
    /// </summary>
    protected BucketMap areaBuckets = new BucketMap();
    /// <summary>
    /// Scratch list of the items that BuildLevel turns into one row; BuildForItem and BuildRows
    /// overwrite it before each BuildLevel call.
    /// </summary>
    private IntList currentItems = new IntList();
    /// <summary>
    /// Final layout returned by GetLayout; Solve resets it first, so a failed solve leaves it
    /// empty.
    /// </summary>
    private SheetPatterns result = new SheetPatterns();
    /// <summary>
    /// Permutation of spec indexes built and sorted by SortSpecs, then applied to the specs and
    /// both strip size lists.
    /// </summary>
    private IntList order = new IntList();

    public NestingSolver() { }

    /// <summary>
    /// Rearranges the values at two positions so that the position with the larger key holds the
    /// smaller or equal value; equal keys are left alone. Example: keys 5 and 3 with values 7 and 2
    /// disagree (larger key, larger value), so the values are swapped to 2 and 7.
    /// </summary>
    private void OrderPair(int first, int second, IntList keys, IntList values)
    {
        if (keys.GetItem(first) == keys.GetItem(second))
        {
            return;
        }
        if (keys.GetItem(first) > keys.GetItem(second))
        {
            if (values.GetItem(first) <= values.GetItem(second))
            {
                return;
            }
        }
        else if (values.GetItem(first) >= values.GetItem(second))
        {
            return;
        }
        int tmp = values.GetItem(first);
        values.SetItem(first, values.GetItem(second));
        values.SetItem(second, tmp);
    }

    /// <summary>
    /// Runs OrderPair on every pair of positions in the group once, in index order (i before j), so
    /// a group of n positions costs n(n-1)/2 comparisons.
    /// </summary>
    private void OrderGroup(IntList group, IntList keys, IntList values)
    {
        for (int i = 0; i < group.Count(); i++)
        {
            for (int j = i + 1; j < group.Count(); j++)
            {
                this.OrderPair(group.GetItem(i), group.GetItem(j), keys, values);
            }
        }
    }

    /// <summary>
    /// Groups positions by equal primary key, then reorders the values only inside each group of
    /// two or more, using the second keys. Positions with a unique primary key keep their values.
    /// </summary>
    private void SortTies(IntList keys, IntList secondKeys, IntList values)
    {
        BucketMap buckets = new BucketMap();
        for (int i = 0; i < keys.Count(); i++)
        {
            buckets.Add(keys.GetItem(i), i);
        }
        IntList bucket;
        // NextKey is called with key + 1 so the walk moves past the bucket just handled; Sentinel
        // marks the end of the keys.
        int key = buckets.FirstKey();
        while (!Sentinel<int>.IsEnd(key))
        {
            bucket = buckets.GetBucket(key);
            if (bucket.Count() > 1)
            {
                this.OrderGroup(bucket, secondKeys, values);
            }
            key = buckets.NextKey(key + 1);
        }
    }

    /// <summary>
    /// Packs the measured strips along one axis of the sheet. The capacity is the width when
    /// useWidths is set, otherwise the height, and each strip adds its size on that same axis. The
    /// loop counts stripWidths but also reads stripHeights, so both lists must have the same
    /// length, which MeasureSpecs ensures. Returns 0 if the solver was stopped, otherwise the
    /// search's best value; callers treat a value above 0 as success.
    /// </summary>
    private int FindPacking(int width, int height, bool useWidths, IntList placement)
    {
        int capacity = height;
        if (useWidths)
        {
            capacity = width;
        }
        SolutionState state = new SolutionState(capacity);
        for (int i = 0; i < this.stripWidths.Count(); i++)
        {
            if (useWidths)
            {
                state.Add(this.stripWidths.GetItem(i));
            }
            else
            {
                state.Add(this.stripHeights.GetItem(i));
            }
        }
        state.SetKerf(this.kerf);
        this.search.workspace = state;
        // The time limit is applied here before the search runs.
        this.search.SetTimeLimit(this.GetTimeLimit());
        state.BeginSearch();
        this.search.Run();
        state.EndSearch();
        if (this.IsStopped())
        {
            return 0;
        }
        // One placement entry per strip, in the same order as the strip lists, which SortSpecs has
        // already aligned with the specs.
        placement.SetCount(state.Count());
        for (int i = 0; i < state.Count(); i++)
        {
            placement.SetItem(i, state.GetResult(i));
        }
        // Among strips with the same size on the packing axis, the placement values are rearranged
        // using the other dimension, so equal-size strips keep a steady order.
        this.SortTies(useWidths ? this.stripWidths : this.stripHeights, useWidths ? this.stripHeights : this.stripWidths, placement);
        return state.BestValue();
    }

    /// <summary>
    /// Each slot's ratio is its spec area divided by the sheet area. Example: 4,500,000 on a 3000 x
    /// 2000 sheet (6,000,000) gives 0.75.
    /// </summary>
    private void ComputeRatios(SheetPatterns layout)
    {
        layout.Ratios().SetCount(layout.Count());
        for (int i = 0; i < layout.Count(); i++)
        {
            layout.Ratios().SetValue(i, this.SpecArea(layout.GetSpec(i)) / this.scale);
        }
    }

    /// <summary>
    /// Goes down through nodes whose orientation differs from the one asked for (via Child) and
    /// along nodes that match it (via Next). It returns the last node it reaches: either the end of
    /// a matching chain or a differing node with no child.
    /// </summary>
    private LayoutSpec FindTail(LayoutSpec spec, bool horizontal)
    {
        if (spec.Horizontal != horizontal)
        {
            if (spec.Child() == null)
            {
                return spec;
            }
            return this.FindTail(spec.Child(), horizontal);
        }
        if (spec.Next() == null)
        {
            return spec;
        }
        return this.FindTail(spec.Next(), horizontal);
    }

    /// <summary>
    /// Hangs the addition at the end of the tree found by FindTail. A node of the other orientation
    /// takes it as its child; a node of the same orientation takes it as Next.
    /// </summary>
    private void AttachAtTail(LayoutSpec spec, LayoutSpec addition, bool horizontal)
    {
        LayoutSpec tail = this.FindTail(spec, horizontal);
        if (tail.Horizontal != horizontal)
        {
            if (tail.Child() != null)
            {
                tail.Child().Last().SetNext(addition);
                return;
            }
            tail.SetChild(addition);
            return;
        }
        tail.SetNext(addition);
    }

    /// <summary>
    /// Builds a sheet layout from specs and the slot index FindPacking gave each one. A slot that
    /// gets several specs chains them in list order with AttachAtTail, and the list grows to slot +
    /// 1 whenever a higher slot appears. The slots are then scored and sorted, capped at
    /// maxPatterns and trimmed by minUtilization. The result is returned only if ValidateLayout
    /// accepts it together with the candidates just counted.
    /// </summary>
    private SheetPatterns BuildLayout(List<LayoutSpec> specs, IntList slots, bool horizontal)
    {
        SheetPatterns layout = new SheetPatterns();
        LayoutSpec spec;
        int slot;
        for (int i = 0; i < specs.Count; i++)
        {
            slot = slots.GetItem(i);
            spec = specs[i];
            if (layout.Count() <= slot)
            {
                layout.SetCount(slot + 1);
            }
            if (layout.GetSpec(slot) == null)
            {
                layout.SetSpec(slot, spec);
            }
            else
            {
                this.AttachAtTail(layout.GetSpec(slot), spec, horizontal);
            }
        }
        this.ComputeRatios(layout);
        layout.SortByRatio();
        if (layout.Count() > this.maxPatterns)
        {
            layout.SetCount(this.maxPatterns);
        }
        // Each ratio below minUtilization shortens the list by one from the end.
        for (int i = layout.Count() - 1; i >= 0; i--)
        {
            if (layout.Ratios().GetValue(i) < this.minUtilization)
            {
                layout.SetCount(layout.Count() - 1);
            }
        }
        layout.CandidateCount = this.CountCandidates(layout);
        // The orientation is only filled in when it is still None; Shrink may already have set it
        // during collection.
        if (this.orientation == Orientation.None)
        {
            this.orientation = horizontal ? Orientation.Horizontal : Orientation.Vertical;
        }
        if (this.ValidateLayout(layout, this.widthLimit, this.heightLimit, this.candidates))
        {
            return layout;
        }
        return null;
    }

    /// <summary>
    /// Rebuilds the per-solve item tables. A negative group code c is decoded as group -1 - c; for
    /// example, -3 becomes group 2. The item is recorded for that group only when groupFlags is
    /// set, and a later item overwrites an earlier one. Every item, whatever its group, goes into
    /// areaBuckets under width times height. OnItemsPrepared runs last, after both tables are
    /// filled.
    /// </summary>
    private void PrepareItems()
    {
        this.areaBuckets.Clear();
        this.groupFirstItem.SetCount(this.groupCount + 1);
        for (int i = 0; i < this.groupFirstItem.Count(); i++)
        {
            this.groupFirstItem.SetItem(i, -1);
        }
        int group;
        for (int i = 0; i < this.itemGroups.Count(); i++)
        {
            group = this.itemGroups.GetItem(i);
            if (group < 0)
            {
                group = -1 - group;
                if (this.groupFlags[group])
                {
                    this.groupFirstItem.SetItem(group, i);
                }
            }
            this.areaBuckets.Add(this.itemWidths.GetItem(i) * this.itemHeights.GetItem(i), i);
        }
        this.OnItemsPrepared();
    }

    /// <summary>
    /// Runs after areaBuckets and groupFirstItem are rebuilt, so an override sees the fresh tables;
    /// GetAreaBuckets is the matching override point for reading them.
    /// </summary>
    protected virtual void OnItemsPrepared()
    {
    }

    /// <summary>
    /// Returns the non-null spec when only one is present. Otherwise the higher score wins, and
    /// nearly equal scores go to the spec with lower Complexity, with first winning a full tie.
    /// </summary>
    private LayoutSpec Better(LayoutSpec first, LayoutSpec second, double firstScore, double secondScore)
    {
        if (first == null)
        {
            return second;
        }
        if (second == null)
        {
            return first;
        }
        if (Distance.NearlyEqual(firstScore, secondScore))
        {
            if (first.Complexity() > second.Complexity())
            {
                return second;
            }
            return first;
        }
        if (firstScore > secondScore)
        {
            return first;
        }
        return second;
    }

    /// <summary>
    /// Builds one row from currentItems, then tries to fill the space left next to it. size is the
    /// sheet extent across the row. A non-nested row takes its own width (horizontal) or height
    /// (vertical) out of remaining; a nested row takes all of remaining. The score is the spec area
    /// over the row's region. Example: horizontal, size 1000, width 400, area 300,000 gives 300,000
    /// / 400,000 = 0.75. Returns null beyond MaxDepth.
    /// </summary>
    private LayoutSpec BuildLevel(int depth, int size, bool horizontal, bool nested, ref int remaining, out double score)
    {
        score = 0d;
        if (depth > this.MaxDepth())
        {
            return null;
        }
        LayoutSpec spec = this.CreateSpec(this.currentItems, !horizontal);
        // A non-nested row has its group cleared and takes the requested orientation, so the
        // extensions built below hang under it as a child.
        if (!nested)
        {
            spec.Group.Clear();
            spec.Horizontal = horizontal;
        }
        this.Commit(spec, false);
        int specWidth = this.SpecWidth(spec, true);
        int specHeight = this.SpecHeight(spec, true);
        int width, height;
        if (horizontal)
        {
            if (nested)
            {
                width = remaining;
            }
            else
            {
                width = specWidth;
                remaining = remaining - specWidth;
            }
            // The free height beside a horizontal row is size minus the row's own height; the
            // vertical case below does the same for width.
            height = size - specHeight;
        }
        else
        {
            width = size - specWidth;
            if (nested)
            {
                height = remaining;
            }
            else
            {
                height = specHeight;
                remaining = remaining - specHeight;
            }
        }
        double horizontalScore = 0d;
        double verticalScore = 0d;
        LayoutSpec verticalSpec = null;
        LayoutSpec horizontalSpec = null;
        // A nested row that can still go deeper is extended in place: each trial works on a clone
        // and the better clone replaces the row. Otherwise fresh extensions are built in the free
        // area and the better one becomes the row's child.
        if (nested && depth < this.MaxDepth())
        {
            if (this.splitAlongHeight)
            {
                horizontalSpec = this.Extend(spec.Clone(), depth + 1, width, height, true, out horizontalScore);
                this.Commit(spec, false);
            }
            if (this.splitAlongWidth)
            {
                verticalSpec = this.Extend(spec.Clone(), depth + 1, width, height, false, out verticalScore);
            }
            spec = this.Better(verticalSpec, horizontalSpec, verticalScore, horizontalScore);
        }
        else
        {
            if (this.splitAlongHeight)
            {
                horizontalSpec = this.Extend(null, depth + 1, width, height, true, out horizontalScore);
            }
            if (this.splitAlongWidth)
            {
                verticalSpec = this.Extend(null, depth + 1, width, height, false, out verticalScore);
            }
            spec.SetChild(this.Better(verticalSpec, horizontalSpec, verticalScore, horizontalScore));
        }
        score = this.SpecArea(spec);
        if (horizontal)
        {
            score = score / ((double)width * (double)size);
        }
        else
        {
            score = score / ((double)height * (double)size);
        }
        this.Commit(spec, true);
        return spec;
    }

    /// <summary>
    /// Makes a single-item, non-nested row. The cross size is the height for horizontal and the
    /// width for vertical; remaining starts at 0 because this row is not shared with siblings.
    /// </summary>
    private LayoutSpec BuildForItem(int item, int depth, int width, int height, bool horizontal, out double score)
    {
        this.currentItems.SetCount(0);
        this.currentItems.AddValue(item);
        int remaining = 0;
        return this.BuildLevel(depth, horizontal ? height : width, horizontal, false, ref remaining, out score);
    }

    /// <summary>
    /// Reserves the items, then reorders them by width (byWidth) or by height using workValues and
    /// workIndexes. Those scratch lists are shared with FillSizes and SelectItems, so this must run
    /// only after the selection no longer needs them.
    /// </summary>
    private void SortItemsBySize(IntList items, int size, bool byWidth)
    {
        this.ReserveItems(items, false);
        this.workValues.SetCount(items.Count());
        this.workIndexes.SetCount(items.Count());
        for (int i = 0; i < items.Count(); i++)
        {
            this.workValues.SetItem(i, byWidth ? this.ItemWidth(items.GetItem(i)) : this.ItemHeight(items.GetItem(i)));
            this.workIndexes.SetItem(i, i);
        }
        this.workValues.SortByIndexOrder(this.workIndexes, false);
        items.Permute(this.workIndexes);
    }

    /// <summary>
    /// Builds both a horizontal and a vertical extension at the same depth and returns one only if
    /// it beats bestScore, which is raised to the winner's score. Nearly equal scores go to the
    /// less complex spec, and to horizontal on equal complexity. Example: bestScore 0, horizontal
    /// 0.6, vertical 0.4 gives horizontal with bestScore 0.6; if neither beats bestScore, the
    /// result is null.
    /// </summary>
    private LayoutSpec ChooseFill(int depth, int height, int width, ref double bestScore)
    {
        if (depth > this.MaxDepth())
        {
            return null;
        }
        LayoutSpec horizontalSpec, verticalSpec;
        LayoutSpec chosen = null;
        double horizontalScore;
        horizontalSpec = this.Extend(null, depth, width, height, true, out horizontalScore);
        double verticalScore;
        verticalSpec = this.Extend(null, depth, width, height, false, out verticalScore);
        if (Distance.NearlyEqual(horizontalScore, verticalScore) && horizontalScore > bestScore)
        {
            if (horizontalSpec.Complexity() > verticalSpec.Complexity())
            {
                chosen = verticalSpec;
            }
            else
            {
                chosen = horizontalSpec;
            }
            bestScore = horizontalScore;
        }
        else if (horizontalScore > verticalScore && horizontalScore > bestScore)
        {
            chosen = horizontalSpec;
            bestScore = horizontalScore;
        }
        else if (verticalScore > horizontalScore && verticalScore > bestScore)
        {
            chosen = verticalSpec;
            bestScore = verticalScore;
        }
        return chosen;
    }

    /// <summary>
    /// Records the cross extent of each node in a sibling chain: heights for a horizontal chain,
    /// widths for a vertical one. The orientation is read from the head only.
    /// </summary>
    private void CollectExtents(LayoutSpec spec, IntList extents)
    {
        bool horizontal = spec.Horizontal;
        extents.SetCount(0);
        for (; spec != null; spec = spec.Next())
        {
            extents.AddValue(horizontal ? this.SpecHeight(spec, true) : this.SpecWidth(spec, true));
        }
    }

    /// <summary>
    /// The last extent is returned as it is. For an earlier one, if the difference to any later
    /// extent is a gap that IsValidGap rejects, the extent is widened by one kerf. Example: extents
    /// [500, 480, 300] at index 0 with the gap 20 rejected gives 500 + kerf.
    /// </summary>
    private int SnapExtent(IntList extents, int index)
    {
        if (index == extents.Count() - 1)
        {
            return extents.GetItem(index);
        }
        int gap;
        for (int i = index + 1; i < extents.Count(); i++)
        {
            gap = extents.GetItem(index) - extents.GetItem(i);
            if (!this.IsValidGap(gap))
            {
                return extents.GetItem(index) + this.kerf;
            }
        }
        return extents.GetItem(index);
    }

    /// <summary>
    /// Fills free space beside a sibling chain in two passes. In the first pass, each member's
    /// region spans from that member to the end of the chain (free shrinks after each member) and
    /// runs across to the sheet edge beyond its snapped extent. The filler with the highest score
    /// times region area is kept. In the second pass, every later member gets the step between its
    /// own extent and the previous one. Example, horizontal, height 1000, width 600, members
    /// 300x800, 200x600, 100x600, with raw extents: regions 200x600, 400x300, 400x100; if the first
    /// wins, member two gets 200 high by 200 wide.
    /// </summary>
    private void FillGaps(LayoutSpec spec, int depth, int width, int height)
    {
        // Stops at the depth limit or when the region is narrower or lower than minSize.
        if (depth > this.MaxDepth() || width < this.minSize || height < this.minSize)
        {
            return;
        }
        LayoutSpec current = spec;
        LayoutSpec filler;
        LayoutSpec bestFiller = null;
        int fillHeight, fillWidth;
        int extent;
        int bestIndex = 0;
        bool horizontal = spec.Horizontal;
        int free = horizontal ? width : height;
        double score;
        double weight;
        double bestWeight = 0d;
        LayoutSpec bestOwner = null;
        IntList extents = new IntList();
        this.CollectExtents(spec, extents);
        int index = 0;
        while (current != null)
        {
            extent = this.SnapExtent(extents, index);
            if (horizontal)
            {
                fillHeight = height - extent;
                fillWidth = free;
                free -= this.SpecWidth(current, true);
            }
            else
            {
                fillHeight = free;
                fillWidth = width - extent;
                free -= this.SpecHeight(current, true);
            }
            score = 0d;
            filler = this.ChooseFill(depth, fillHeight, fillWidth, ref score);
            if (filler != null)
            {
                weight = score * fillHeight * fillWidth;
                if (weight > bestWeight)
                {
                    bestFiller = filler;
                    bestOwner = current;
                    bestIndex = index;
                    bestWeight = weight;
                }
            }
            current = current.Next();
            index++;
        }
        if (bestFiller != null)
        {
            bestOwner.SetChild(bestFiller);
            this.Commit(bestFiller, false);
            current = bestOwner.Next();
            index = bestIndex + 1;
            while (current != null)
            {
                if (horizontal)
                {
                    // The second pass uses the raw extents, not the snapped ones.
                    fillHeight = extents.GetItem(index - 1) - extents.GetItem(index);
                    fillWidth = this.SpecWidth(current, true);
                }
                else
                {
                    fillWidth = extents.GetItem(index - 1) - extents.GetItem(index);
                    fillHeight = this.SpecHeight(current, true);
                }
                score = 0d;
                filler = this.ChooseFill(depth, fillHeight, fillWidth, ref score);
                if (filler != null)
                {
                    current.SetChild(filler);
                    this.Commit(filler, false);
                }
                current = current.Next();
                index++;
            }
        }
    }

    /// <summary>
    /// Recursively places the addition: it descends into children while the orientation differs and
    /// follows Next while it matches, then attaches it as a child or as Next.
    /// </summary>
    private void Append(LayoutSpec spec, LayoutSpec addition)
    {
        if (spec.Horizontal != addition.Horizontal)
        {
            if (spec.Child() != null)
            {
                this.Append(spec.Child(), addition);
                return;
            }
            spec.SetChild(addition);
            return;
        }
        if (spec.Next() != null)
        {
            this.Append(spec.Next(), addition);
            return;
        }
        spec.SetNext(addition);
    }

    /// <summary>
    /// Builds a new strip of the requested orientation in a width x height region and merges it
    /// with an existing spec when one is given. A same-orientation spec is chained after the strip,
    /// and the region grows by the spec's size on that axis. A spec of the other orientation shifts
    /// the strip by offset, gets its own gaps filled, and is appended afterwards. The score is the
    /// area gained over baseArea divided by the final region area, or 1 once remainingCount is 0.
    /// Example: base 200,000, new 500,000, region 1000 x 600 gives 0.5.
    /// </summary>
    private LayoutSpec Extend(LayoutSpec spec, int depth, int width, int height, bool horizontal, out double score)
    {
        score = 0d;
        if (depth > this.MaxDepth())
        {
            return null;
        }
        double baseArea = spec != null ? this.SpecArea(spec) : 0d;
        if (spec != null)
        {
            // With an existing spec and no free space, the spec comes back as it is, with its raw
            // area (not a ratio) as the score.
            if (width == 0 || height == 0)
            {
                score = baseArea;
                return spec;
            }
        }
        int specWidth = this.SpecWidth(spec, true);
        int specHeight = this.SpecHeight(spec, true);
        int offset = 0;
        if (spec != null && spec.Horizontal != horizontal)
        {
            offset = horizontal ? specWidth : specHeight;
        }
        // BuildStrip is told when this is the last allowed level, so it does not plan further
        // nesting.
        LayoutSpec strip = this.BuildStrip(width, height, horizontal, depth == this.MaxDepth(), offset);
        if (strip != null)
        {
            // The clone is kept so that, if AdjustStrip discards the strip, the backup can be
            // committed with true and the original spec used instead.
            LayoutSpec backup = strip.Clone();
            if (spec != null && spec.Horizontal == horizontal)
            {
                if (horizontal)
                {
                    width += specWidth;
                }
                else
                {
                    height += specHeight;
                }
                if (strip.Next() != null)
                {
                    strip.Next().Last().SetNext(spec);
                }
                else
                {
                    strip.SetNext(spec);
                }
            }
            this.AdjustStrip(ref strip, horizontal, offset);
            if (strip != null)
            {
                // Gaps are filled on the first two levels always, and deeper only when splitting
                // across the strip's orientation is enabled.
                if (depth <= 2 || (horizontal && this.splitAlongWidth || !horizontal && this.splitAlongHeight))
                {
                    this.FillGaps(strip, depth + 1, width, height);
                }
                if (spec != null && spec.Horizontal != horizontal)
                {
                    if (spec.Horizontal)
                    {
                        // With a kerf the spec keeps its own width as the free width; otherwise
                        // the free width is whatever of the combined width the strip does not
                        // span.
                        int restWidth = this.kerf > 0 ? specWidth : width + specWidth - this.MeasureSpan(strip, false, 0, 0);
                        this.FillGaps(spec, depth + 1, restWidth, height);
                    }
                    else
                    {
                        int restHeight = this.kerf > 0 ? specHeight : height + specHeight - this.MeasureSpan(strip, true, 0, 0);
                        this.FillGaps(spec, depth + 1, width, restHeight);
                    }
                    if (horizontal)
                    {
                        height += specHeight;
                    }
                    else
                    {
                        width += specWidth;
                    }
                    this.Append(strip, spec);
                }
            }
            else
            {
                this.Commit(backup, true);
                strip = spec;
            }
        }
        else
        {
            strip = spec;
        }
        if (strip != null)
        {
            if (this.remainingCount > 0)
            {
                score = (this.SpecArea(strip) - baseArea) / ((double)width * (double)height);
            }
            else
            {
                score = 1d;
            }
            this.Commit(strip, true);
        }
        return strip;
    }

    /// <summary>
    /// Splits items into consecutive rows of the lengths given in counts; row i takes the next
    /// counts[i] items. All rows share remaining, so each non-nested row uses up space along the
    /// main axis. The last row is nested so it can fill what is left, unless only one split
    /// direction is enabled and there is a single row. Example: items [a,b,c,d] with counts [2,1,1]
    /// give rows {a,b}, {c} and a nested {d}. The score is the total area over the region.
    /// </summary>
    private LayoutSpec BuildRows(IntList items, IntList counts, int depth, int width, int height, bool horizontal, out double score)
    {
        LayoutSpec first = null;
        score = 0d;
        LayoutSpec row;
        double rowScore;
        int count;
        int itemIndex = 0;
        int remaining = horizontal ? width : height;
        bool nested;
        for (int i = 0; i < counts.Count(); i++)
        {
            this.currentItems.SetCount(0);
            count = counts.GetItem(i);
            while (count > 0)
            {
                this.currentItems.AddValue(items.GetItem(itemIndex));
                count--;
                itemIndex++;
            }
            nested = i == counts.Count() - 1;
            if (nested)
            {
                if (!this.splitAlongHeight || !this.splitAlongWidth)
                {
                    nested = counts.Count() > 1;
                }
            }
            row = this.BuildLevel(depth, horizontal ? height : width, horizontal, nested, ref remaining, out rowScore);
            this.Commit(row, false);
            if (first == null)
            {
                first = row;
            }
            else
            {
                first.Last().SetNext(row);
            }
        }
        double area = (double)width * (double)height;
        score = this.SpecArea(first) / area;
        return first;
    }

    /// <summary>
    /// Builds a group around a seed item, or without one when item is negative. Horizontally, the
    /// free band beside the seed is (width - item width) by item height; vertically, it is item
    /// width by (height - item height). Items are selected to fill that band's length, sorted, and
    /// placed after the seed. Example: region 2000 x 1000, seed 600 x 400, horizontal: the band is
    /// 1400 x 400. Returns null when nothing is placed.
    /// </summary>
    private LayoutSpec BuildFromItem(int item, int depth, int width, int height, bool horizontal, bool strict, out double score)
    {
        score = 0d;
        int freeWidth = width;
        int freeHeight = height;
        if (item >= 0)
        {
            if (horizontal)
            {
                freeWidth -= this.ItemWidth(item);
                freeHeight = this.ItemHeight(item);
            }
            else
            {
                freeWidth = this.ItemWidth(item);
                freeHeight -= this.ItemHeight(item);
            }
            this.ReserveItem(item, false);
        }
        this.PrepareCandidates(freeWidth, freeHeight, !horizontal, false);
        this.FillSizes(this.workValues, !horizontal, this.workIndexes);
        IntList selected;
        int selectedCount, selectedSize;
        if (this.SelectItems(this.workValues, horizontal ? freeWidth : freeHeight, !horizontal, strict, out selected, out selectedCount, out selectedSize))
        {
            this.SortItemsBySize(selected, horizontal ? freeHeight : freeWidth, !horizontal);
        }
        else
        {
            selected = new IntList();
        }
        if (item >= 0)
        {
            selected.InsertAt(0, item);
        }
        if (selected.Count() > 0)
        {
            return this.BuildGrouped(selected, depth, width, height, horizontal, out score);
        }
        return null;
    }

    /// <summary>
    /// Turns a sorted item list into row counts. While deeper levels are allowed and singleRows is
    /// off, each run of consecutive items with equal ItemSize forms one row; otherwise every item
    /// is its own row. Example: sizes [400,400,300,400] give counts [2,1,1], because only adjacent
    /// items merge.
    /// </summary>
    private LayoutSpec BuildGrouped(IntList items, int depth, int width, int height, bool horizontal, out double score)
    {
        int index = 0;
        int count, item, size;
        IntList counts = new IntList();
        while (index < items.Count())
        {
            count = 0;
            item = items.GetItem(index);
            size = this.ItemSize(item, horizontal);
            if (depth < this.MaxDepth() && !this.singleRows)
            {
                for (; index < items.Count() && this.ItemSize(items.GetItem(index), horizontal) == size; index++)
                {
                    count++;
                }
            }
            else
            {
                count++;
                index++;
            }
            counts.AddValue(count);
        }
        return this.BuildRows(items, counts, depth, width, height, horizontal, out score);
    }

    /// <summary>
    /// When both is set, builds a loose and a strict selection from the same seed and keeps the
    /// better one. The score is taken from whichever spec won, matched by reference. Otherwise it
    /// builds a single-item row. Returns false if the solver stops or nothing is built; on success
    /// the chosen spec is committed with true.
    /// </summary>
    private bool TryBuild(int item, int depth, int width, int height, bool both, bool horizontal, out LayoutSpec spec, out double score)
    {
        LayoutSpec looseSpec = null;
        LayoutSpec strictSpec = null;
        double looseScore = 0d;
        double strictScore = 0d;
        score = 0d;
        spec = null;
        if (both)
        {
            looseSpec = this.BuildFromItem(item, depth, width, height, horizontal, false, out looseScore);
            if (this.IsStopped())
            {
                return false;
            }
            this.Commit(looseSpec, true);
            strictSpec = this.BuildFromItem(item, depth, width, height, horizontal, true, out strictScore);
            if (this.IsStopped())
            {
                return false;
            }
            this.Commit(strictSpec, true);
            spec = this.Better(looseSpec, strictSpec, looseScore, strictScore);
            score = ReferenceEquals(spec, looseSpec) ? looseScore : strictScore;
        }
        else
        {
            spec = this.BuildForItem(item, depth, width, height, horizontal, out score);
        }
        if (this.IsStopped())
        {
            return false;
        }
        if (spec == null)
        {
            score = 0d;
            return false;
        }
        this.Commit(spec, true);
        return true;
    }

    /// <summary>
    /// Fills stripHeights and stripWidths with each spec's measured size, in the same order as
    /// specs. Horizontal uses MeasureSpan for the height and MeasureCross for the width; vertical
    /// swaps the two. Any size whose leftover gap against the sheet fails IsValidGap throws an
    /// exception whose message carries the measured and sheet sizes.
    /// </summary>
    private void MeasureSpecs(List<LayoutSpec> specs, int width, int height, bool horizontal)
    {
        this.stripHeights.Clear();
        this.stripWidths.Clear();
        int cross, span;
        LayoutSpec spec;
        for (int i = 0; i < specs.Count; i++)
        {
            spec = specs[i];
            if (horizontal)
            {
                span = this.MeasureSpan(spec, true, width, height);
            }
            else
            {
                span = this.MeasureCross(spec, true, width, height);
            }
            if (!this.IsValidGap(height - span))
            {
                throw new Exception(string.Format(StringTable.Get(-142427691), span, height));
            }
            this.stripHeights.AddValue(span);
            if (horizontal)
            {
                cross = this.MeasureCross(spec, false, width, height);
            }
            else
            {
                cross = this.MeasureSpan(spec, false, width, height);
            }
            if (!this.IsValidGap(width - cross))
            {
                cross = width;
                throw new Exception(string.Format(StringTable.Get(-142427736), cross, width));
            }
            this.stripWidths.AddValue(cross);
        }
    }

    /// <summary>
    /// Only when both split directions are enabled, a node that has a child but no Next sibling is
    /// replaced by its child via PromoteChild. The walk then continues through child and Next.
    /// </summary>
    private void Normalize(LayoutSpec spec)
    {
        if (!this.splitAlongWidth || !this.splitAlongHeight)
        {
            return;
        }
        if (spec == null)
        {
            return;
        }
        if (spec.Child() != null && spec.Next() == null)
        {
            spec.PromoteChild();
        }
        this.Normalize(spec.Child());
        this.Normalize(spec.Next());
    }

    /// <summary>
    /// Adds a normalized spec and then each variant that NextVariant yields, up to maxCandidates
    /// when that is positive. Without collect, every variant is still walked and committed, but the
    /// count stays 1. Hitting the cap stops the walk, so later variants are neither added nor
    /// committed.
    /// </summary>
    private int CollectVariants(LayoutSpec spec, List<LayoutSpec> specs, bool collect)
    {
        int count = 1;
        this.Normalize(spec);
        if (collect)
        {
            specs.Add(spec);
        }
        this.Commit(spec, false);
        for (LayoutSpec variant = this.NextVariant(spec); variant != null; variant = this.NextVariant(spec))
        {
            if (collect)
            {
                if (this.maxCandidates > 0 && count >= this.maxCandidates)
                {
                    break;
                }
                specs.Add(variant);
                count++;
            }
            this.Commit(variant, false);
        }
        return count;
    }

    private void CommitAll(List<LayoutSpec> specs, bool rollback)
    {
        for (int i = 0; i < specs.Count; i++)
        {
            this.Commit(specs[i], rollback);
        }
    }

    /// <summary>
    /// Builds from the item and, when tryGroup is set, also from the item recorded for its group if
    /// that item fits. Callers passing item -1 also pass tryGroup false, so itemGroups is never
    /// read at -1. A spec that places every remaining item wins outright, with the item's own spec
    /// checked first. Otherwise the higher score wins, and ties go to the item's spec.
    /// </summary>
    private LayoutSpec BuildBest(int item, int depth, int width, int height, bool tryGroup, bool both, bool horizontal, out double score)
    {
        LayoutSpec spec = null;
        LayoutSpec groupSpec = null;
        double specScore = 0d;
        double groupScore = 0d;
        score = 0d;
        // Simple mode always uses the loose and strict comparison in TryBuild.
        if (this.IsSimpleMode())
        {
            both = true;
        }
        this.TryBuild(item, depth, width, height, both, horizontal, out spec, out specScore);
        if (this.IsStopped())
        {
            return null;
        }
        if (tryGroup)
        {
            int group = this.itemGroups.GetItem(item);
            if (group >= 0)
            {
                int first = this.groupFirstItem.GetItem(group);
                if (first != -1 && this.Fits(first, width, height, horizontal))
                {
                    this.TryBuild(first, depth, width, height, both, horizontal, out groupSpec, out groupScore);
                }
                if (this.IsStopped())
                {
                    return null;
                }
            }
        }
        if (spec != null && spec.PlacedCount() == this.remainingCount)
        {
            score = specScore;
            return spec;
        }
        if (groupSpec != null && groupSpec.PlacedCount() == this.remainingCount)
        {
            score = groupScore;
            return groupSpec;
        }
        if (specScore >= groupScore)
        {
            score = specScore;
            return spec;
        }
        score = groupScore;
        return groupSpec;
    }

    protected virtual BucketMap GetAreaBuckets()
    {
        return this.areaBuckets;
    }

    /// <summary>
    /// Walks the area buckets from the largest area down and builds from the first item that is
    /// available and fits. Only that first item is tried; null means no item fits.
    /// </summary>
    private LayoutSpec BuildLargest(int depth, int width, int height, bool tryGroup, bool both, bool horizontal, out double score)
    {
        BucketMap map = this.GetAreaBuckets();
        IntList bucket;
        int item, i;
        score = 0d;
        int key = map.Last(out item);
        while (!Sentinel<int>.IsEnd(key))
        {
            bucket = map.GetBucket(key);
            for (i = 0; i < bucket.Count(); i++)
            {
                item = bucket.GetItem(i);
                if (this.IsAvailable(item) && this.Fits(item, width, height, horizontal))
                {
                    return this.BuildBest(item, depth, width, height, tryGroup, both, horizontal, out score);
                }
            }
            key = map.Previous(key - 1, out item);
        }
        return null;
    }

    /// <summary>
    /// Lowers size to the smallest span of a non-leaf group along the chosen axis: the length for
    /// alongWidth, otherwise the breadth. When the part can rotate, the smaller of both sides is
    /// used. Null and leaf groups leave size unchanged.
    /// </summary>
    private void MinGroupSize(NodeGroup group, bool alongWidth, ref int size)
    {
        if (group == null || group.IsLeaf())
        {
            return;
        }
        int value;
        if (alongWidth)
        {
            value = this.GroupLength(group);
            if (this.CanRotate(group.Part()))
            {
                value = Math.Min(value, this.GroupBreadth(group));
            }
            size = Math.Min(size, value);
            return;
        }
        value = this.GroupBreadth(group);
        if (this.CanRotate(group.Part()))
        {
            value = Math.Min(value, this.GroupLength(group));
        }
        size = Math.Min(size, value);
    }

    /// <summary>
    /// Applies the group check to this node's group, then recursively to its child tree and its
    /// Next chain.
    /// </summary>
    private void MinGroupSize(LayoutSpec spec, bool alongWidth, ref int size)
    {
        if (spec == null)
        {
            return;
        }
        this.MinGroupSize(spec.Group, alongWidth, ref size);
        this.MinGroupSize(spec.Child(), alongWidth, ref size);
        this.MinGroupSize(spec.Next(), alongWidth, ref size);
    }

    /// <summary>
    /// Tries smaller regions along one axis that still place as many items as spec, and keeps one
    /// only if it scores better. The trial starts at ceil(size x fill), where fill is the area over
    /// the sheet area. The step is the smallest group size, but at least 1/20 of the slack.
    /// Example: width 2000, fill 0.6, smallest group 300: trials at 1200, 1500 and 1800, then 2100
    /// exceeds 2000. The first trial that places as many items ends the search, whether or not it
    /// scored better.
    /// </summary>
    private void Shrink(ref LayoutSpec spec, int depth, int width, int height, bool both, bool alongWidth, ref double bestScore)
    {
        if (!this.splitAlongWidth && alongWidth || !this.splitAlongHeight && !alongWidth)
        {
            return;
        }
        double fill = this.SpecArea(spec) / this.scale;
        int trialWidth = alongWidth ? (int)Math.Ceiling(width * fill) : width;
        int trialHeight = alongWidth ? height : (int)Math.Ceiling(height * fill);
        int step = alongWidth ? width : height;
        this.MinGroupSize(spec, alongWidth, ref step);
        int parts = 20;
        int widthStep = alongWidth ? (width - trialWidth) / parts : 0;
        int heightStep = alongWidth ? 0 : (height - trialHeight) / parts;
        step = Math.Max(step, Math.Max(widthStep, heightStep));
        widthStep = alongWidth ? step : 0;
        heightStep = alongWidth ? 0 : step;
        while (width >= trialWidth && height >= trialHeight)
        {
            // An invalid leftover gap on either axis ends the search.
            if (!this.IsValidGap(width - trialWidth))
            {
                break;
            }
            if (!this.IsValidGap(height - trialHeight))
            {
                return;
            }
            LayoutSpec candidate;
            double candidateScore;
            if (!both)
            {
                candidate = this.BuildLargest(depth, trialWidth, trialHeight, true, both, alongWidth, out candidateScore);
            }
            else
            {
                candidate = this.BuildBest(-1, depth, trialWidth, trialHeight, false, both, alongWidth, out candidateScore);
            }
            if (candidate != null && candidate.PlacedCount() == spec.PlacedCount())
            {
                if (candidateScore > bestScore)
                {
                    spec = candidate;
                    bestScore = candidateScore;
                    this.orientation = alongWidth ? Orientation.Horizontal : Orientation.Vertical;
                }
                return;
            }
            trialWidth += widthStep;
            trialHeight += heightStep;
        }
    }

    /// <summary>
    /// Builds one spec after another for the remaining items and adds each, with its variants, to
    /// specs. The loop stops when nothing is built, or when the score is below minUtilization; a
    /// NaN score also stops it, since every comparison with NaN is false. With both unset it stops
    /// once the estimated sheet count reaches maxPatterns + 5; with both set, once the list holds
    /// that many specs. Returns the number of base specs, or 0 if the solver was stopped.
    /// </summary>
    private int CollectPatterns(int depth, int width, int height, bool both, bool horizontal, List<LayoutSpec> specs)
    {
        double score = 0d;
        int count = 0;
        LayoutSpec spec;
        int limit = this.maxPatterns + 5;
        while (this.remainingCount > 0)
        {
            if (!both)
            {
                spec = this.BuildLargest(depth, width, height, true, both, horizontal, out score);
            }
            else
            {
                spec = this.BuildBest(-1, depth, width, height, false, both, horizontal, out score);
            }
            if (spec == null)
            {
                break;
            }
            if (this.IsStopped())
            {
                return 0;
            }
            if (!(score >= this.minUtilization))
            {
                break;
            }
            this.orientation = Orientation.None;
            // A spec that places every remaining item but covers less than 75% is measured and
            // then shrunk first along the width, then along the height.
            if (spec.PlacedCount() == this.remainingCount && score < 0.75)
            {
                // TreeLayout's first limit bounds the height, its second the width.
                LayoutNode node = this.nodeBuilder.Layout(spec, false, height, width, this.kerf);
                int usedWidth = this.nodeBuilder.GetRightExtent(node);
                int usedHeight = this.nodeBuilder.GetLeftExtent(node);
                this.Shrink(ref spec, depth, usedWidth, height, both, true, ref score);
                this.Shrink(ref spec, depth, width, usedHeight, both, false, ref score);
            }
            this.CollectVariants(spec, specs, true);
            count++;
            if (!both)
            {
                if (this.EstimateSheets(specs) < limit)
                {
                    continue;
                }
                break;
            }
            if (specs.Count >= limit)
            {
                break;
            }
        }
        return count;
    }

    /// <summary>
    /// For one size bucket, collects the available fitting items and packs their cross sizes into a
    /// line of the sheet's cross size. workValues maps each search index back to its item. Every
    /// search solution is translated in place to item ids and made into a spec, which is kept only
    /// if its fill over capacity reaches threshold. Example: capacity 2000, fill 1800 gives 0.9,
    /// which passes 0.85.
    /// </summary>
    private void CollectStrips(int width, int height, bool horizontal, int key, List<LayoutSpec> specs, double threshold)
    {
        IntList bucket = horizontal ? this.widthBuckets.GetBucket(key) : this.heightBuckets.GetBucket(key);
        int item;
        SolutionState state = new SolutionState(horizontal ? height : width);
        state.SetKerf(this.kerf);
        this.workValues.SetCount(0);
        for (int i = 0; i < bucket.Count(); i++)
        {
            item = bucket.GetItem(i);
            if (this.IsAvailable(item) && this.Fits(item, width, height, horizontal))
            {
                state.Add(horizontal ? this.ItemHeight(item) : this.ItemWidth(item));
                this.workValues.AddValue(item);
            }
        }
        if (state.Count() == 0)
        {
            return;
        }
        this.search.workspace = state;
        state.BeginSearch();
        this.search.Run();
        state.EndSearch();
        LayoutSpec spec;
        double fill;
        for (int i = 0; i < this.search.SolutionCount(); i++)
        {
            bucket = this.search.workspace.GetSolution(i);
            for (int j = 0; j < bucket.Count(); j++)
            {
                bucket.SetItem(j, this.workValues.GetItem(bucket.GetItem(j)));
            }
            spec = this.CreateSpec(bucket, horizontal);
            fill = horizontal ? this.SpecFillX(spec) : this.SpecFillY(spec);
            fill /= state.Capacity();
            if (fill >= threshold)
            {
                this.Commit(spec, false);
                specs.Add(spec);
            }
        }
    }

    /// <summary>
    /// Collects strips for every width key (horizontal) or height key, each with a 0.85 fill
    /// threshold, then adds pattern specs to the same list. With reset, the shared key list is
    /// sorted in place first, so later calls see that order.
    /// </summary>
    private void CollectAll(int depth, int width, int height, bool horizontal, List<LayoutSpec> specs, bool reset)
    {
        IntList keys = horizontal ? this.widthKeys : this.heightKeys;
        if (reset)
        {
            keys.SortDirectional(false);
        }
        for (int i = 0; i < keys.Count(); i++)
        {
            this.CollectStrips(width, height, horizontal, keys.GetItem(i), specs, 0.85);
        }
        this.CollectPatterns(depth, width, height, false, horizontal, specs);
    }

    /// <summary>
    /// Walks the layout with the configured walker into a fresh candidate list capped at
    /// maxCandidates and returns how many were found. BuildLayout reads the list straight
    /// afterwards.
    /// </summary>
    private int CountCandidates(SheetPatterns layout)
    {
        this.walker.Layout = layout;
        this.walker.Configure(this.walkerSettings);
        this.candidates = new List<Candidate>();
        this.walker.SetOutput(this.candidates);
        this.walker.Limit = this.maxCandidates;
        this.walker.Walk(0, false);
        return this.candidates.Count;
    }

    /// <summary>
    /// Compares two entries by primaryKeys and then secondaryKeys, using second minus first. Under
    /// the usual comparer convention, larger keys sort first. Example: primary 300 against 500
    /// gives sign(200) = 1, so the 500 entry comes first.
    /// </summary>
    private int CompareOrder(int first, int second)
    {
        first = this.order.GetItem(first);
        second = this.order.GetItem(second);
        int result = Math.Sign(this.primaryKeys.GetItem(second) - this.primaryKeys.GetItem(first));
        if (result == 0)
        {
            result = Math.Sign(this.secondaryKeys.GetItem(second) - this.secondaryKeys.GetItem(first));
        }
        return result;
    }

    /// <summary>
    /// Sorts specs by the two key lists and then permutes stripWidths and stripHeights with the
    /// same order, so index i still refers to the same spec in all three. The keys are read during
    /// the sort only, before the strip lists are permuted.
    /// </summary>
    private void SortSpecs(List<LayoutSpec> specs, IntList primary, IntList secondary)
    {
        this.order.FillIdentity(primary.Count());
        this.primaryKeys = primary;
        this.secondaryKeys = secondary;
        this.order.SortWithComparer(new SizeComparer(this.CompareOrder));
        LayoutSpec[] sorted = new LayoutSpec[specs.Count];
        for (int i = 0; i < this.order.Count(); i++)
        {
            sorted[i] = specs[this.order.GetItem(i)];
        }
        for (int i = 0; i < this.order.Count(); i++)
        {
            specs[i] = sorted[i];
        }
        this.stripWidths.Permute(this.order);
        this.stripHeights.Permute(this.order);
    }

    /// <summary>
    /// Collects pattern specs at depth 1 with the given alignedMode, measures and sorts them, rolls
    /// back their commits and packs them. placement receives the slot for each sorted spec. Returns
    /// false when nothing was collected or the packing value is not positive.
    /// </summary>
    private bool PlanAligned(int width, int height, bool both, bool aligned, bool horizontal, List<LayoutSpec> specs, IntList placement)
    {
        this.alignedMode = aligned;
        specs.Clear();
        this.CollectPatterns(1, width, height, both, horizontal, specs);
        if (specs.Count == 0)
        {
            return false;
        }
        this.MeasureSpecs(specs, width, height, horizontal);
        this.SortSpecs(specs, horizontal ? this.stripHeights : this.stripWidths, horizontal ? this.stripWidths : this.stripHeights);
        this.CommitAll(specs, true);
        return this.FindPacking(width, height, horizontal, placement) > 0;
    }

    /// <summary>
    /// Same pipeline as PlanAligned, but with strip specs from CollectAll and alignedMode off.
    /// </summary>
    private bool PlanStrips(int width, int height, bool horizontal, bool reset, List<LayoutSpec> specs, IntList placement)
    {
        this.alignedMode = false;
        specs.Clear();
        this.CollectAll(1, width, height, horizontal, specs, reset);
        if (specs.Count == 0)
        {
            return false;
        }
        this.MeasureSpecs(specs, width, height, horizontal);
        this.SortSpecs(specs, horizontal ? this.stripHeights : this.stripWidths, horizontal ? this.stripWidths : this.stripHeights);
        this.CommitAll(specs, true);
        return this.FindPacking(width, height, horizontal, placement) > 0;
    }

    /// <summary>
    /// With lastOnly, returns the inverse of the last slot's ratio, so a smaller last sheet scores
    /// higher; a ratio of 0 gives positive infinity. Otherwise it averages all ratios, or all but
    /// the last when countLast is off. A single ratio is returned as it is. Example: [0.9, 0.8,
    /// 0.3] gives 0.85 without countLast, about 0.667 with it, and about 3.33 for lastOnly.
    /// </summary>
    private double AverageRatio(SheetPatterns layout, bool lastOnly)
    {
        double value = 0d;
        if (lastOnly)
        {
            value = 1d / layout.Ratios().GetValue(layout.Count() - 1);
        }
        else if (layout.Ratios().Count() == 1)
        {
            value = layout.Ratios().GetValue(0);
        }
        else
        {
            int count = this.countLast ? layout.Ratios().Count() : layout.Ratios().Count() - 1;
            for (int i = 0; i < count; i++)
            {
                value += layout.Ratios().GetValue(i);
            }
            value /= count;
        }
        return value;
    }

    /// <summary>
    /// Tracks the largest offcut area among the leaves of a group tree. Leaves are cast to
    /// RectPart, so a leaf of another type would throw InvalidCastException.
    /// </summary>
    private void LargestOffcut(NodeGroup group, ref double largest)
    {
        if (group == null)
        {
            return;
        }
        if (group.IsLeaf())
        {
            RectPart part = (RectPart)group;
            if (part.IsOffcut && part.OffcutArea() > largest)
            {
                largest = part.OffcutArea();
            }
        }
        this.LargestOffcut(group.Left(), ref largest);
        this.LargestOffcut(group.Right(), ref largest);
    }

    private void LargestOffcut(LayoutSpec spec, ref double largest)
    {
        if (spec == null)
        {
            return;
        }
        this.LargestOffcut(spec.Group, ref largest);
        this.LargestOffcut(spec.Child(), ref largest);
        this.LargestOffcut(spec.Next(), ref largest);
    }

    /// <summary>
    /// Only the last slot's tree is searched.
    /// </summary>
    private double LargestOffcut(SheetPatterns layout)
    {
        double largest = 0d;
        this.LargestOffcut(layout.GetSpec(layout.Count() - 1), ref largest);
        return largest;
    }

    private void CountParts(NodeGroup group, ref double count)
    {
        if (group == null)
        {
            return;
        }
        if (group.IsLeaf())
        {
            count = count + 1d;
        }
        this.CountParts(group.Left(), ref count);
        this.CountParts(group.Right(), ref count);
    }

    private void CountParts(LayoutSpec spec, ref double count)
    {
        if (spec == null)
        {
            return;
        }
        this.CountParts(spec.Group, ref count);
        this.CountParts(spec.Child(), ref count);
        this.CountParts(spec.Next(), ref count);
    }

    /// <summary>
    /// Counts the leaves in the last slot's tree and returns one over that count, so fewer parts
    /// score higher. An empty tree returns 1e+10 so that it wins.
    /// </summary>
    private double InversePartCount(SheetPatterns layout)
    {
        double count = 0d;
        this.CountParts(layout.GetSpec(layout.Count() - 1), ref count);
        if (count > 0d)
        {
            return 1d / count;
        }
        return 1e+10;
    }

    /// <summary>
    /// A null layout loses to the other; an empty one loses too. A complete layout wins, with first
    /// checked first. In simple mode the layout with fewer candidates wins, and the second wins
    /// ties. Otherwise the higher average ratio wins, with nearly equal values falling through in
    /// turn to the last-sheet ratio, the largest offcut on the last sheet and then the inverse part
    /// count. A final tie goes to second.
    /// </summary>
    private SheetPatterns BetterLayout(SheetPatterns first, SheetPatterns second)
    {
        if (first != null && second != null)
        {
            if (first.Count() == 0)
            {
                return second;
            }
            if (second.Count() == 0)
            {
                return first;
            }
            if (first.IsComplete())
            {
                return first;
            }
            if (second.IsComplete())
            {
                return second;
            }
            if (this.IsSimpleMode())
            {
                if (first.CandidateCount >= second.CandidateCount)
                {
                    return second;
                }
                return first;
            }
            double firstValue = this.AverageRatio(first, false);
            double secondValue = this.AverageRatio(second, false);
            if (Distance.NearlyEqual(firstValue, secondValue))
            {
                firstValue = this.AverageRatio(first, true);
                secondValue = this.AverageRatio(second, true);
                if (Distance.NearlyEqual(firstValue, secondValue))
                {
                    firstValue = this.LargestOffcut(first);
                    secondValue = this.LargestOffcut(second);
                    if (Distance.NearlyEqual(firstValue, secondValue))
                    {
                        firstValue = this.InversePartCount(first);
                        secondValue = this.InversePartCount(second);
                    }
                }
            }
            if (firstValue > secondValue)
            {
                return first;
            }
            return second;
        }
        if (first == null)
        {
            return second;
        }
        return first;
    }

    /// <summary>
    /// Runs the planning variants in turn and keeps the best by BetterLayout. When MaxDepth is
    /// above 2, it tries the aligned plan and, outside quick mode, the loose plan. Outside simple
    /// and quick modes it also tries the pattern plan and the plain and reset strip plans. Any stop
    /// returns null right away. The winner's ratios are recomputed and sorted before it is
    /// returned.
    /// </summary>
    private SheetPatterns Optimize(int width, int height, bool horizontal)
    {
        SheetPatterns best = null;
        List<LayoutSpec> alignedSpecs = new List<LayoutSpec>();
        IntList alignedPlacement = new IntList();
        List<LayoutSpec> looseSpecs = new List<LayoutSpec>();
        IntList loosePlacement = new IntList();
        SheetPatterns alignedLayout = null;
        SheetPatterns looseLayout = null;
        if (this.MaxDepth() > 2)
        {
            if (this.PlanAligned(width, height, !this.IsSimpleMode(), true, horizontal, alignedSpecs, alignedPlacement))
            {
                alignedLayout = this.BuildLayout(alignedSpecs, alignedPlacement, horizontal);
            }
            if (this.IsStopped())
            {
                return null;
            }
            if (!this.IsQuickMode())
            {
                if (this.PlanAligned(width, height, !this.IsSimpleMode(), false, horizontal, looseSpecs, loosePlacement))
                {
                    looseLayout = this.BuildLayout(looseSpecs, loosePlacement, horizontal);
                }
                if (this.IsStopped())
                {
                    return null;
                }
            }
        }
        List<LayoutSpec> patternSpecs = new List<LayoutSpec>();
        IntList patternPlacement = new IntList();
        SheetPatterns patternLayout = null;
        if (!this.IsSimpleMode() && !this.IsQuickMode())
        {
            if (this.PlanAligned(width, height, false, false, horizontal, patternSpecs, patternPlacement))
            {
                patternLayout = this.BuildLayout(patternSpecs, patternPlacement, horizontal);
            }
            if (this.IsStopped())
            {
                return null;
            }
            List<LayoutSpec> stripSpecs = new List<LayoutSpec>();
            IntList stripPlacement = new IntList();
            SheetPatterns stripLayout = null;
            // The plain strip plan runs before the reset one, because the reset plan sorts the
            // shared key list in place.
            if (this.PlanStrips(width, height, horizontal, false, stripSpecs, stripPlacement))
            {
                stripLayout = this.BuildLayout(stripSpecs, stripPlacement, horizontal);
            }
            if (this.IsStopped())
            {
                return null;
            }
            List<LayoutSpec> sortedSpecs = new List<LayoutSpec>();
            IntList sortedPlacement = new IntList();
            SheetPatterns sortedLayout = null;
            if (this.PlanStrips(width, height, horizontal, true, sortedSpecs, sortedPlacement))
            {
                sortedLayout = this.BuildLayout(sortedSpecs, sortedPlacement, horizontal);
            }
            if (this.IsStopped())
            {
                return null;
            }
            patternLayout = this.BetterLayout(patternLayout, this.BetterLayout(stripLayout, sortedLayout));
        }
        best = this.BetterLayout(alignedLayout, this.BetterLayout(looseLayout, patternLayout));
        if (best == null)
        {
            return null;
        }
        this.ComputeRatios(best);
        best.SortByRatio();
        return best;
    }

    /// <summary>
    /// Floor of the total spec area over the sheet area. Example: 13,000,000 on a 6,000,000 sheet
    /// gives 2.
    /// </summary>
    private int EstimateSheets(List<LayoutSpec> specs)
    {
        double area = 0d;
        for (int i = 0; i < specs.Count; i++)
        {
            area += this.SpecArea(specs[i]);
        }
        return (int)Math.Floor(area / this.scale);
    }

    /// <summary>
    /// A split direction counts only when it is enabled and the kerf is smaller than the sheet's
    /// size on that axis. With both directions, preferHorizontal picks the main axis; otherwise the
    /// only usable direction decides, and with neither the vertical case is used. The result
    /// changes only when a layout is found.
    /// </summary>
    protected override void Solve(int width, int height)
    {
        this.scale = (double)width * (double)height;
        this.PrepareItems();
        this.result.Reset();
        SheetPatterns layout;
        bool alongWidth = this.splitAlongWidth && this.kerf < width;
        bool alongHeight = this.splitAlongHeight && this.kerf < height;
        if (alongWidth && alongHeight)
        {
            layout = this.Optimize(width, height, this.preferHorizontal);
        }
        else
        {
            layout = this.Optimize(width, height, alongWidth);
        }
        if (layout != null)
        {
            this.result.Assign(layout, true);
        }
    }

    /// <summary>
    /// Returns the same object on every call; the next Solve resets and refills it.
    /// </summary>
    public SheetPatterns GetLayout()
    {
        return this.result;
    }
}
