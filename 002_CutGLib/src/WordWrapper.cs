/*
 * Packs the workspace's item sizes into as few bins of the workspace capacity as it can, using a
 * branch-and-bound search with an optional cap on backtracks. Step copies the capacity, allocates
 * the scratch tables and has LoadLengths order the sizes so that position 1 is the heaviest item
 * and the last position the lightest. Solve then tries first fit against three lower bounds. If
 * they do not meet, it runs Reduce, which fixes dominant bins, and hands the items still free to
 * BranchAndBound. At each search node BranchAndBound calls SubproblemBound, Reduce,
 * BuildSubproblem and the fit heuristics, and Backtrack undoes what a reduction fixed. All tables
 * are used from index 1 and are passed between these methods, and StoreResult maps the sorted
 * positions back to the original items.
 */
using System.Runtime.InteropServices;

[ComVisible(false)]
public sealed partial class WordWrapper : WorkspaceSearch
{
	private sealed partial class LengthTable
	{
		private int[] entries;

		public LengthTable(int size)
		{
			entries = new int[size];
		}
	}

	/// <summary>
	/// Bin capacity, copied from the workspace at the start of each Step and read by every bound
	/// and packing method.
	/// </summary>
	private int capacity;

	/// <summary>
	/// Lower bound on the bin count that Solve returns through its ref parameter; Step resets it to
	/// zero before each run.
	/// </summary>
	private int lowerBound;

	/// <summary>
	/// Number of bins in the final packing; StoreResult creates this many workspace bins.
	/// </summary>
	private int binCount;

	/// <summary>
	/// Maps each sorted position (0-based) to the original workspace item, so position p in the
	/// 1-based tables is item order[p - 1].
	/// </summary>
	private IntList order = new IntList();

	/// <summary>
	/// Scratch keys for SortBins: bin residuals shifted to 0-based.
	/// </summary>
	private IntList sortKeys = new IntList();

	/// <summary>
	/// Scratch permutation for SortBins: bin numbers shifted to 0-based before the sort and back
	/// after it.
	/// </summary>
	private IntList sortIndices = new IntList();

	/// <summary>
	/// When true, Step passes a backtrack limit of -1, which the counter in BranchAndBound never
	/// equals, so the search runs to the end; when false the limit is 10.
	/// </summary>
	private bool enabled;

	/// <summary>
	/// Item lengths by sorted position, 1-based and non-increasing.
	/// </summary>
	private LengthTable lengths;

	/// <summary>
	/// Weights of the items left free after the top-level Reduce, compacted for BranchAndBound.
	/// </summary>
	private LengthTable reducedWeights;

	/// <summary>
	/// Final bin of each sorted position. Reduce also uses this table as its next-link list: after
	/// an item leaves the list, a positive value is its bin, and zero marks a free item.
	/// </summary>
	private LengthTable itemBins;

	/// <summary>
	/// Stage table of the top-level Reduce, which ends as a full heuristic bin assignment; it is
	/// then compacted and serves as the first best assignment for BranchAndBound.
	/// </summary>
	private LengthTable reducedBins;

	/// <summary>
	/// Serves as Reduce's previous-link list and as the working residuals of the fit heuristics.
	/// </summary>
	private LengthTable subWork;

	/// <summary>
	/// Bin residuals inside Reduce.
	/// </summary>
	private LengthTable subResiduals;

	/// <summary>
	/// Stack of the items that Reduce forces out of a stage.
	/// </summary>
	private LengthTable subForced;

	/// <summary>
	/// Bin of each item during the search.
	/// </summary>
	private LengthTable assignment;

	/// <summary>
	/// Free room per bin during first fit and the search.
	/// </summary>
	private LengthTable residuals;

	/// <summary>
	/// Weights of a subproblem: open-bin loads first, then free items.
	/// </summary>
	private LengthTable subWeights;

	/// <summary>
	/// For each subproblem position, the bin or item it stands for; the fit heuristics also write
	/// their bin choices here.
	/// </summary>
	private LengthTable subItems;

	/// <summary>
	/// For a branching item, the first item that a reduction fixed while that item was placed; zero
	/// when there is none.
	/// </summary>
	private LengthTable chainHeads;

	/// <summary>
	/// Next item in a fixed chain, -1 at the end of a chain, zero for a free item.
	/// </summary>
	private LengthTable fixedLinks;

	/// <summary>
	/// Reduce's next-link list inside the search, later reused to map compacted subproblem
	/// positions to items.
	/// </summary>
	private LengthTable subMap;

	/// <summary>
	/// Last item placed in each bin.
	/// </summary>
	private LengthTable lastItems;

	/// <summary>
	/// For a bin whose room fell below the smallest item, the item that was last before the one
	/// that closed it; itemCount + 1 means the bin is still open.
	/// </summary>
	private LengthTable closers;

	/// <summary>
	/// Stage at which Reduce fixed each subproblem position, which later becomes its heuristic bin.
	/// </summary>
	private LengthTable subStages;

	public WordWrapper()
	{
	}

	/// <summary>
	/// Builds the identity permutation 0..n-1, lets the size list sort it, then copies the sizes
	/// into lengths in that order starting at index 1. It must run after AllocateTables, which
	/// creates lengths. The rest of the solver reads lengths as non-increasing.
	/// </summary>
	private void LoadLengths()
	{
		order.SetCount(workspace.Sizes().Count());
		int i = 0;
		while (i < workspace.Sizes().Count())
		{
			order.SetItem(i, i);
			i++;
		}
		workspace.Sizes().SortByIndexOrder(this.order, false);
		i = 0;
		while (i < workspace.Sizes().Count())
		{
			// Position i + 1 is 1-based, while order keeps the 0-based original index for
			// StoreResult.
			lengths.SetItem(i + 1, workspace.Sizes().GetItem(order.GetItem(i)));
			i++;
		}
	}

	/// <summary>
	/// Sets every item's trim to zero and creates all scratch tables, each sized to the item count,
	/// replacing any tables left from an earlier run.
	/// </summary>
	private void AllocateTables()
	{
		int count = workspace.ItemCount();
		int i = 0;
		while (i < workspace.ItemCount())
		{
			workspace.Trims().SetItem(i, 0);
			i++;
		}
		lengths = new LengthTable(count);
		reducedWeights = new LengthTable(count);
		itemBins = new LengthTable(count);
		reducedBins = new LengthTable(count);
		subWork = new LengthTable(count);
		subResiduals = new LengthTable(count);
		subForced = new LengthTable(count);
		assignment = new LengthTable(count);
		residuals = new LengthTable(count);
		subWeights = new LengthTable(count);
		subItems = new LengthTable(count);
		chainHeads = new LengthTable(count);
		fixedLinks = new LengthTable(count);
		subMap = new LengthTable(count);
		lastItems = new LengthTable(count);
		closers = new LengthTable(count);
		subStages = new LengthTable(count);
	}

	/// <summary>
	/// Binary search over weights[1..count], which must be non-increasing, for how many items
	/// exceed limit. Example: weights 9,7,5,3 with limit 5. Middle 2 (7 &gt; 5) moves low to 3.
	/// Middle 3 (5 is not &gt; 5) moves high to 2. The loop ends with middle 3, and the result is 3
	/// - 1 = 2.
	/// </summary>
	private int CountGreater(int count, LengthTable weights, double limit)
	{
		int middle = 1;
		int low = 1;
		int high = count;
		while (low <= high)
		{
			// >> binds more loosely than +, so this is (low + high) / 2.
			middle = low + high >> 1;
			if (weights.GetItem(middle) > limit)
			{
				low = middle + 1;
			}
			else
			{
				high = middle - 1;
			}
		}
		int result;
		// The last middle probed is either the last heavy item or the first light one; this test
		// tells which.
		if (weights.GetItem(middle) > limit)
		{
			result = middle;
		}
		else
		{
			result = middle - 1;
		}
		return result;
	}

	/// <summary>
	/// Bound for the case where every item is at most half the capacity. An item of weight w allows
	/// capacity / w copies per bin, and this count rises as weights fall. The k items before each
	/// rise need ceil(k / previousPerBin) bins, and the largest such value is kept. Example:
	/// capacity 10, weights 5,5,5,3,3. perBin stays 2 until item 4 gives 3, so the candidate is (4
	/// - 2) / 2 + 1 = 2. Then ceil(5 / 3) = 2 is not above 2, so the result is 2.
	/// </summary>
	private int LowerBoundSmall(int count, LengthTable weights)
	{
		int bound = 0;
		int start = 2;
		int perBin = 0;
		int previousPerBin = this.capacity / weights.GetItem(1);
		int index = start;
		while (index <= count)
		{
			index = start;
			while (index <= count)
			{
				perBin = this.capacity / weights.GetItem(index);
				if (perBin > previousPerBin)
				{
					// Negating index marks that a rise was found while keeping where it was found.
					index = -index;
					break;
				}
				index++;
			}
			if (index < 0)
			{
				index = -index;
				int candidate = (index - 2) / previousPerBin + 1;
				if (bound < candidate)
				{
					bound = candidate;
				}
				// Every item allows at least perBin copies per bin, so ceil(count / perBin) caps
				// any later candidate; once that cap is not above bound, no later group can raise
				// it.
				if ((count - 1) / perBin + 1 <= bound)
				{
					break;
				}
			}
			else
			{
				// No rise up to the end, so all items from here on share previousPerBin, giving
				// ceil(count / previousPerBin). If that does not improve the bound, index is now
				// past count and the outer loop ends.
				int candidate = (count - 1) / previousPerBin + 1;
				if (bound < candidate)
				{
					bound = candidate;
					break;
				}
			}
			previousPerBin = perBin;
			start = index;
		}
		return bound;
	}

	/// <summary>
	/// Bound for the case where the largest item exceeds half the capacity. Items above capacity /
	/// 2 each need their own bin. For each run of equal small weights, it counts the large bins
	/// that could take an item of that weight, assumes each takes as many as the largest room
	/// allows, and adds bins for the small items left over. Example: capacity 10, weights 6,6,3,3,3
	/// give large = 2 and room 4. Both 6s can take a 3, so fitting = 2 * (4 / 3) = 2. The third 3
	/// needs one more bin, so the result is 3.
	/// </summary>
	private int LowerBoundLarge(int count, LengthTable weights)
	{
		int large = this.CountGreater(count, weights, this.capacity / 2d);
		int bound = large;
		int result;
		if (bound == count)
		{
			result = bound;
		}
		else
		{
			int firstSmall = large + 1;
			int smallCount = count - large;
			// weights[large] is the lightest large item, so its leftover is the most room any
			// large bin offers.
			int room = this.capacity - weights.GetItem(large);
			int index = large;
			int position = firstSmall;
			int matched = 0;
			while (position <= count)
			{
				int weight = weights.GetItem(position);
				// Advances position past every small item equal to weight; groupSize then counts
				// all small items at least as heavy as current.
				while (position <= count)
				{
					if (weights.GetItem(position) < weight)
					{
						break;
					}
					position++;
				}
				int current = weights.GetItem(position - 1);
				int limit = this.capacity - current;
				int groupSize = position - firstSmall;
				// index only moves down from group to group, because limit grows as current falls
				// and fewer large items exceed it.
				while (index >= 1)
				{
					if (index == 1)
					{
						matched = large;
						break;
					}
					if (weights.GetItem(index) > limit)
					{
						matched = large - index;
						break;
					}
					index--;
				}
				// Upper estimate of how many of these small items the large bins can absorb.
				int fitting = matched * (room / current);
				int extra = 0;
				if (groupSize > fitting)
				{
					// Ceiling of the leftover items divided by capacity / current, the number of
					// items of weight current that share one bin.
					extra = (groupSize - fitting - 1) / (this.capacity / current) + 1;
				}
				int candidate = large + extra;
				if (bound < candidate)
				{
					bound = candidate;
				}
				// If every small item packed at current's density, large + rest bins would be
				// enough; once that cannot beat bound, lighter groups cannot either.
				int rest = (smallCount - fitting - 1) / (this.capacity / current) + 1;
				if (large + rest <= bound)
				{
					break;
				}
			}
			result = bound;
		}
		return result;
	}

	/// <summary>
	/// Picks the bound that matches the largest weight: the perBin scan when every item is at most
	/// half the capacity, the large-item matching otherwise. weights must be non-increasing from
	/// index 1.
	/// </summary>
	private int LowerBound(int count, LengthTable weights)
	{
		int result;
		if (weights.GetItem(1) <= workspace.Capacity() / 2)
		{
			result = this.LowerBoundSmall(count, weights);
		}
		else
		{
			result = this.LowerBoundLarge(count, weights);
		}
		return result;
	}

	/// <summary>
	/// Puts each item, in order, into the lowest-numbered bin with room, opening a bin when none
	/// fits; binCount, residuals and itemBins receive the packing. lastItems keeps each bin's last
	/// item. When a placement leaves less room than the smallest item weights[itemCount], closers
	/// keeps the item that was last before it; itemCount + 1 means there is no such item.
	/// BranchAndBound later reads both tables to skip bins.
	/// </summary>
	private void FirstFitDecreasing(int itemCount, LengthTable weights, ref int binCount, LengthTable residuals, LengthTable itemBins, LengthTable lastItems, LengthTable closers)
	{
		binCount = 1;
		residuals.SetItem(1, this.capacity - weights.GetItem(1));
		itemBins.SetItem(1, 1);
		lastItems.SetItem(1, 1);
		closers.SetItem(1, itemCount + 1);
		int item = 2;
		while (item <= itemCount)
		{
			int weight = weights.GetItem(item);
			int bin = 1;
			while (bin <= binCount)
			{
				if (weight <= residuals.GetItem(bin))
				{
					residuals.SetItem(bin, residuals.GetItem(bin) - weight);
					itemBins.SetItem(item, bin);
					if (residuals.GetItem(bin) < weights.GetItem(itemCount))
					{
						closers.SetItem(bin, lastItems.GetItem(bin));
						lastItems.SetItem(bin, item);
					}
					else
					{
						lastItems.SetItem(bin, item);
					}
					// Negating bin tells the test below that the item was placed.
					bin = -bin;
					break;
				}
				bin++;
			}
			if (bin > 0)
			{
				binCount++;
				residuals.SetItem(binCount, this.capacity - weight);
				itemBins.SetItem(item, binCount);
				lastItems.SetItem(binCount, item);
				closers.SetItem(binCount, itemCount + 1);
			}
			item++;
		}
	}

	/// <summary>
	/// Starts from binCount bins with the rooms in initialResiduals and places each item where it
	/// leaves the least room, opening a bin if none fits. bestRoom still equal to capacity after
	/// the scan is read as no bin fitting. bestBin from an earlier item is only read when a fit was
	/// found.
	/// </summary>
	private void BestFitDecreasing(int itemCount, LengthTable weights, ref int binCount, LengthTable initialResiduals, LengthTable residuals, LengthTable itemBins)
	{
		int bestBin = 0;
		int bin = 1;
		while (bin <= binCount)
		{
			residuals.SetItem(bin, initialResiduals.GetItem(bin));
			bin++;
		}
		for (int item = 1; item <= itemCount; item++)
		{
			int weight = weights.GetItem(item);
			int bestRoom = this.capacity;
			bin = 1;
			while (bin <= binCount)
			{
				int room = residuals.GetItem(bin) - weight;
				if (room >= 0 && room < bestRoom)
				{
					bestRoom = room;
					bestBin = bin;
				}
				bin++;
			}
			if (bestRoom >= this.capacity)
			{
				binCount++;
				residuals.SetItem(binCount, this.capacity - weight);
				itemBins.SetItem(item, binCount);
			}
			else
			{
				residuals.SetItem(bestBin, residuals.GetItem(bestBin) - weight);
				itemBins.SetItem(item, bestBin);
			}
		}
	}

	/// <summary>
	/// Like best fit, but places each item where it leaves the most room. If fewer than minimumBins
	/// bins exist, it first opens bins up to minimumBins, one for each of the next heaviest items;
	/// the remaining items then spread by largest room. Example: binCount 1 and minimumBins 3 put
	/// items 1 and 2 into new bins 2 and 3, and placement resumes at item 3.
	/// </summary>
	private void WorstFitDecreasing(int itemCount, LengthTable weights, ref int binCount, LengthTable initialResiduals, LengthTable residuals, ref int minimumBins, LengthTable itemBins)
	{
		int bestBin = 0;
		int item = 1;
		while (item <= binCount)
		{
			residuals.SetItem(item, initialResiduals.GetItem(item));
			item++;
		}
		int start = 1;
		if (binCount < minimumBins)
		{
			int firstNew = binCount + 1;
			item = 0;
			int bin = firstNew;
			while (bin <= minimumBins)
			{
				item++;
				residuals.SetItem(bin, this.capacity - weights.GetItem(item));
				itemBins.SetItem(item, bin);
				bin++;
			}
			binCount = minimumBins;
			start = item + 1;
			if (start > itemCount)
			{
				// Every item has already opened its own bin.
				return;
			}
		}
		item = start;
		while (item <= itemCount)
		{
			int weight = weights.GetItem(item);
			int largestRoom = -1;
			for (int bin = 1; bin <= binCount; bin++)
			{
				int room = residuals.GetItem(bin) - weight;
				if (room >= 0 && room > largestRoom)
				{
					largestRoom = room;
					bestBin = bin;
				}
			}
			if (largestRoom < 0)
			{
				binCount++;
				residuals.SetItem(binCount, this.capacity - weight);
				itemBins.SetItem(item, binCount);
			}
			else
			{
				residuals.SetItem(bestBin, residuals.GetItem(bestBin) - weight);
				itemBins.SetItem(item, bestBin);
			}
			item++;
		}
	}

	/// <summary>
	/// Bounds the bins needed to finish a partial packing in which items up to item are placed. A
	/// bin whose room is below the smallest free item can take nothing more, so its load leaves
	/// freeWeight and it counts as one bin: bound = closed + ceil(freeWeight / capacity). Only if
	/// that is below bestCount does it build a subproblem. The bins' loads, ordered by SortBins,
	/// become its first binsUsed weights and the free items after item follow, with subItems naming
	/// the bin or item behind each position; LowerBound on it can then raise bound.
	/// </summary>
	private void SubproblemBound(int itemCount, LengthTable weights, int totalWeight, LengthTable residuals, LengthTable fixedLinks, int binsUsed, int bestCount, int item, ref int subCount, LengthTable subWeights, LengthTable subItems, ref int bound)
	{
		int index = itemCount;
		// Walks down from the last item to the last one not fixed by a reduction, which carries
		// the smallest free weight.
		while (fixedLinks.GetItem(index) != 0)
		{
			index--;
		}
		int smallest = weights.GetItem(index);
		int freeWeight = totalWeight;
		int closed = 0;
		int bin = 1;
		while (bin <= binsUsed)
		{
			subItems.SetItem(bin, bin);
			if (residuals.GetItem(bin) < smallest)
			{
				freeWeight -= this.capacity - residuals.GetItem(bin);
				closed++;
			}
			bin++;
		}
		// Example: capacity 10, two bins with rooms 1 and 6, smallest free item 2, total weight
		// 25. The room-1 bin closes with load 9, freeWeight becomes 16, and bound = 1 + 2 = 3.
		bound = closed + (freeWeight - 1) / this.capacity + 1;
		if (bound < bestCount)
		{
			this.SortBins(binsUsed, residuals, subItems);
			index = 1;
			while (index <= binsUsed)
			{
				int sortedBin = subItems.GetItem(index);
				subWeights.SetItem(index, this.capacity - residuals.GetItem(sortedBin));
				index++;
			}
			// Items up to item are all in bins, and later items that a reduction fixed are already
			// part of a bin's load, so only the free ones are copied.
			int start = item + 1;
			subCount = binsUsed;
			index = start;
			while (index <= itemCount)
			{
				if (fixedLinks.GetItem(index) == 0)
				{
					subCount++;
					subWeights.SetItem(subCount, weights.GetItem(index));
					subItems.SetItem(subCount, index);
				}
				index++;
			}
			int subLowerBound = this.LowerBound(subCount, subWeights);
			if (subLowerBound > bound)
			{
				bound = subLowerBound;
			}
		}
	}

	/// <summary>
	/// Sorts the first count bin numbers in binOrder by their residuals through
	/// IntList.SortByIndexOrder. The tables are 1-based and IntList is 0-based, so keys move down
	/// one slot, bin numbers minus one form the index list, and the result is shifted back.
	/// </summary>
	private void SortBins(int count, LengthTable residuals, LengthTable binOrder)
	{
		this.sortKeys.SetCount(residuals.Count());
		int index = 1;
		while (index <= residuals.Count())
		{
			this.sortKeys.SetItem(index - 1, residuals.GetItem(index));
			index++;
		}
		this.sortIndices.SetCount(count);
		index = 1;
		while (index <= count)
		{
			this.sortIndices.SetItem(index - 1, binOrder.GetItem(index) - 1);
			index++;
		}
		this.sortKeys.SortByIndexOrder(this.sortIndices, true);
		index = 1;
		while (index <= count)
		{
			binOrder.SetItem(index, this.sortIndices.GetItem(index - 1) + 1);
			index++;
		}
	}

	/// <summary>
	/// Records a new best packing. It copies the main assignment, then overwrites each subproblem
	/// item's bin with the heuristic's choice, using subMap to turn a subproblem position into an
	/// item index, and sets bestCount. The heuristics ran on the real residuals table, so their bin
	/// numbers are real bins.
	/// </summary>
	private void SaveSolution(int itemCount, ref int bestCount, LengthTable bestAssignment, int subCount, int count, LengthTable assignment, LengthTable subAssignment, LengthTable subMap)
	{
		int index = 1;
		while (index <= itemCount)
		{
			bestAssignment.SetItem(index, assignment.GetItem(index));
			index++;
		}
		index = 1;
		while (index <= subCount)
		{
			bestAssignment.SetItem(subMap.GetItem(index), subAssignment.GetItem(index));
			index++;
		}
		bestCount = count;
	}

	/// <summary>
	/// Removes item from Reduce's doubly linked list, where zero means no neighbour and first and
	/// last track the ends, then stores bin in item's next slot; from then on, next holds the
	/// item's bin rather than a link.
	/// </summary>
	private void Unlink(int item, int bin, ref int first, LengthTable next, ref int last, LengthTable previous)
	{
		int after = next.GetItem(item);
		int before = previous.GetItem(item);
		if (after > 0)
		{
			previous.SetItem(after, before);
		}
		else
		{
			last = before;
		}
		if (before > 0)
		{
			next.SetItem(before, after);
		}
		else
		{
			first = after;
		}
		next.SetItem(item, bin);
	}

	/// <summary>
	/// Reduction pass over the items linked from first to last in non-increasing weight. Heaviest
	/// first, each item is fixed in a bin: alone if even the smallest item cannot join it, or with
	/// the heaviest item that fits, or with two or three small items when the comparisons below
	/// accept that set. The first baseBins positions stand for bins already open in the search: as
	/// current they keep their own number as the bin, and as a partner they would merge two open
	/// bins, which conflictStage records. When a round cannot fix everything, the lightest item is
	/// forced out for the next stage and later reinserted by best fit. remainingCount returns -1
	/// for a conflict at stage 0.
	/// </summary>
	private void Reduce(int itemCount, LengthTable weights, ref int baseBins, ref int binCount, LengthTable previous, LengthTable next, ref int remainingCount, ref int bound, ref int upperBound, LengthTable stages, int totalWeight, ref int totalBins, LengthTable residuals, LengthTable forced)
	{
		// Actions for current: leave it, fix it alone, with partner, with partner and third, with
		// the three smallest, or switch to the exact-pair pass.
		const int SkipItem = 0;
		const int PackSingle = 1;
		const int PackPair = 2;
		const int PackTriple = 3;
		const int PackQuad = 4;
		const int PairPhase = 5;
		int sum = 0;
		int successor = 0;
		int predecessor = 0;
		int current;
		int thirdSuccessor = 0;
		int thirdPredecessor = 0;
		int quadSum = 0;
		int fourth = 0;
		int lastItem = 0;
		int low = 0;
		int high = 0;
		int bestPair = 0;
		int limit = 0;
		int highRoom = 0;
		int lowRoom = 0;
		int pairFirst = 0;
		int inner = 0;
		int innerPrevious = 0;
		int opener = 0;
		int halfCapacity = 0;
		int forcedItem = 0;
		int bestRoom = 0;
		int binIndex = 0;
		int bestBin = 0;
		int candidateBound = 0;
		int bin = 0;
		int following = 0;
		int after = 0;
		int before = 0;
		int secondLast = 0;
		int partner = 0;
		int previousItem = 0;
		int probe = 0;
		int space = 0;
		int third = 0;
		int thirdLast = 0;
		bound = 0;
		int remainingWeight = totalWeight;
		int closedBins = 0;
		// itemCount + 1 means no conflict yet; any smaller value is the earliest stage at which an
		// open bin would have had to join another.
		int conflictStage = itemCount + 1;
		current = 1;
		for (; current <= baseBins; current++)
		{
			residuals.SetItem(current, 0);
		}
		current = 1;
		for (; current <= itemCount; current++)
		{
			// Links items 1..itemCount in order; the forward link of the last item is cleared
			// below, so zero marks both ends.
			next.SetItem(current, current + 1);
			previous.SetItem(current, current - 1);
			stages.SetItem(current, 0);
		}
		int stage = 0;
		// Stays -1 until some stage completes; CompleteReduction reads it to tell which fixes
		// stand.
		int completedStage = -1;
		int forcedCount = 0;
		int first = 1;
		int remaining = itemCount;
		int last = itemCount;
		binCount = baseBins;
		remainingCount = itemCount;
		next.SetItem(itemCount, 0);
		// New bins are numbered after the baseBins open bins.
		int lastBin = baseBins;
		// With two items or fewer, the main scan is skipped and the items are packed directly.
		bool runMain = itemCount > 2;
		while (true)
		{
			bool packRest = true;
			bool pairPhase = false;
			if (runMain)
			{
				packRest = false;
				current = first;
				partner = last;
				while (true)
				{
					space = this.capacity - weights.GetItem(current);
					following = next.GetItem(current);
					int action = SkipItem;
					// If the lightest linked item cannot join current, nothing can, so current
					// goes alone.
					if (weights.GetItem(last) > space)
					{
						action = PackSingle;
					}
					else
					{
						// Walks back from partner toward current while items fit; probe stops on
						// current or on the first item too heavy, and its successor is the
						// heaviest item that fits.
						probe = partner;
						bool blocked = false;
						while (true)
						{
							if (probe == current)
							{
								break;
							}
							if (weights.GetItem(probe) > space)
							{
								blocked = true;
								break;
							}
							probe = previous.GetItem(probe);
						}
						bool dominated = false;
						// If the scan reached current and the item linked just before current also
						// fits in space, current is left unfixed; partner still moves to probe's
						// successor.
						if (!blocked && current != first)
						{
							previousItem = previous.GetItem(current);
							if (weights.GetItem(previousItem) <= space)
							{
								partner = next.GetItem(probe);
								dominated = true;
							}
						}
						if (!dominated)
						{
							partner = next.GetItem(probe);
							action = PackPair;
							// A partner that fills the bin exactly needs no further test;
							// otherwise two or more small items may fill it better.
							if (weights.GetItem(partner) != space)
							{
								secondLast = previous.GetItem(last);
								// current != secondLast keeps the triple from reusing current.
								if (weights.GetItem(last) + weights.GetItem(secondLast) <= space && current != secondLast)
								{
									third = last;
									thirdLast = previous.GetItem(secondLast);
									action = PackTriple;
									bool tryLarger = false;
									if (thirdLast != current)
									{
										// If the lightest and the third lightest also fit
										// together, a larger set is explored. Otherwise partner
										// alone wins when it weighs at least the two lightest
										// together, and current is skipped when partner is lighter
										// and differs from secondLast; with equal weights the
										// triple stays.
										if (weights.GetItem(last) + weights.GetItem(thirdLast) <= space)
										{
											tryLarger = true;
										}
										else if (weights.GetItem(partner) >= weights.GetItem(last) + weights.GetItem(secondLast))
										{
											action = PackPair;
										}
										else if (weights.GetItem(partner) != weights.GetItem(secondLast))
										{
											action = SkipItem;
										}
									}
									if (tryLarger)
									{
										quadSum = 0;
										bool searchPairs = true;
										// If the three lightest fit, packing all four is chosen,
										// unless a fourth light item also fits with the two
										// lightest, which starts the pair phase, or partner's
										// weight differs from thirdLast's, which sends quadSum
										// into the pair search.
										if (weights.GetItem(last) + weights.GetItem(secondLast) + weights.GetItem(thirdLast) <= space)
										{
											searchPairs = false;
											action = PackQuad;
											fourth = previous.GetItem(thirdLast);
											if (fourth != current)
											{
												if (weights.GetItem(last) + weights.GetItem(secondLast) + weights.GetItem(fourth) <= space)
												{
													action = PairPhase;
												}
												else if (weights.GetItem(partner) != weights.GetItem(thirdLast))
												{
													quadSum = weights.GetItem(last) + weights.GetItem(secondLast) + weights.GetItem(thirdLast);
													searchPairs = true;
												}
											}
										}
										// Two-pointer search between partner and last for the
										// heaviest pair low + high that fits in space. It stops
										// early, leaving current unfixed, once a pair outweighs
										// partner and its first item differs in weight from
										// partner.
										if (searchPairs)
										{
											low = previous.GetItem(partner);
											high = last;
											bestPair = 0;
											bool skipped = false;
											while (true)
											{
												limit = previous.GetItem(high);
												if (low >= limit)
												{
													break;
												}
												probe = low;
												highRoom = space - weights.GetItem(high);
												bool exhausted = false;
												do
												{
													probe = next.GetItem(probe);
													if (probe >= high)
													{
														exhausted = true;
														break;
													}
												}
												while (weights.GetItem(probe) > highRoom);
												if (exhausted)
												{
													break;
												}
												low = probe;
												probe = high;
												lowRoom = space - weights.GetItem(low);
												do
												{
													probe = previous.GetItem(probe);
												}
												while (probe > low && weights.GetItem(probe) <= lowRoom);
												high = next.GetItem(probe);
												if (weights.GetItem(low) + weights.GetItem(high) > bestPair)
												{
													bestPair = weights.GetItem(low) + weights.GetItem(high);
													pairFirst = low;
													third = high;
													if (weights.GetItem(partner) < bestPair && weights.GetItem(partner) != weights.GetItem(pairFirst))
													{
														skipped = true;
														break;
													}
												}
												high = previous.GetItem(high);
											}
											if (skipped)
											{
												action = SkipItem;
											}
											else if (weights.GetItem(partner) < bestPair || weights.GetItem(partner) < quadSum)
											{
												if (weights.GetItem(partner) != weights.GetItem(pairFirst))
												{
													action = SkipItem;
												}
												else
												{
													inner = previous.GetItem(third);
													innerPrevious = previous.GetItem(inner);
													bool compare = true;
													if (innerPrevious > partner)
													{
														if (weights.GetItem(inner) + weights.GetItem(innerPrevious) <= space)
														{
															compare = false;
															action = SkipItem;
														}
													}
													else if (quadSum == 0)
													{
														compare = false;
														action = PackTriple;
													}
													if (compare)
													{
														if (weights.GetItem(third) < weights.GetItem(secondLast) || weights.GetItem(pairFirst) + weights.GetItem(third) < quadSum)
														{
															action = SkipItem;
														}
														else
														{
															action = PackTriple;
														}
													}
												}
											}
											else
											{
												action = PackPair;
											}
										}
									}
								}
							}
						}
					}
					// Fixing alone: current leaves the list, next[current] becomes its bin, and
					// the bin counts as closed.
					if (action == PackSingle)
					{
						bin = current;
						if (current > baseBins)
						{
							lastBin++;
							bin = lastBin;
						}
						after = next.GetItem(current);
						before = previous.GetItem(current);
						previous.SetItem(after, before);
						if (before > 0)
						{
							next.SetItem(before, after);
						}
						else
						{
							first = after;
						}
						next.SetItem(current, bin);
						stages.SetItem(current, stage);
						closedBins++;
						residuals.SetItem(bin, this.capacity - weights.GetItem(current));
						remainingWeight -= weights.GetItem(current);
						remaining--;
					}
					else if (action == PackTriple)
					{
						// A partner among the open bins would merge two bins, so this stage is
						// noted as a conflict.
						if (partner <= baseBins && stage < conflictStage)
						{
							conflictStage = stage;
						}
						bin = current;
						if (current > baseBins)
						{
							lastBin++;
							bin = lastBin;
						}
						after = next.GetItem(current);
						before = previous.GetItem(current);
						previous.SetItem(after, before);
						if (before > 0)
						{
							next.SetItem(before, after);
						}
						else
						{
							first = after;
						}
						next.SetItem(current, bin);
						stages.SetItem(current, stage);
						closedBins++;
						sum = weights.GetItem(current) + weights.GetItem(partner) + weights.GetItem(third);
						residuals.SetItem(bin, this.capacity - sum);
						remainingWeight -= sum;
						// following must skip items removed here, so the scan resumes on a linked
						// item; zero falls back to last.
						if (partner == following)
						{
							following = next.GetItem(following);
						}
						if (following == 0)
						{
							following = last;
						}
						successor = next.GetItem(partner);
						predecessor = previous.GetItem(partner);
						if (predecessor > 0)
						{
							next.SetItem(predecessor, successor);
						}
						else
						{
							first = successor;
						}
						previous.SetItem(successor, predecessor);
						next.SetItem(partner, bin);
						stages.SetItem(partner, stage);
						partner = successor;
						if (third == following)
						{
							following = next.GetItem(following);
						}
						if (following == 0)
						{
							following = last;
						}
						thirdSuccessor = next.GetItem(third);
						thirdPredecessor = previous.GetItem(third);
						if (thirdPredecessor > 0)
						{
							next.SetItem(thirdPredecessor, thirdSuccessor);
						}
						else
						{
							first = thirdSuccessor;
						}
						if (thirdSuccessor > 0)
						{
							previous.SetItem(thirdSuccessor, thirdPredecessor);
						}
						else
						{
							last = thirdPredecessor;
						}
						next.SetItem(third, bin);
						stages.SetItem(third, stage);
						if (partner == third)
						{
							partner = thirdSuccessor;
						}
						if (thirdSuccessor == 0)
						{
							partner = last;
						}
						remaining -= 3;
					}
					else if (action == PackQuad)
					{
						// The bin takes current and the three lightest; Unlink keeps first and
						// last up to date as each item leaves.
						if (thirdLast <= baseBins && stage < conflictStage)
						{
							conflictStage = stage;
						}
						bin = current;
						if (current > baseBins)
						{
							lastBin++;
							bin = lastBin;
						}
						this.Unlink(current, bin, ref first, next, ref last, previous);
						this.Unlink(thirdLast, bin, ref first, next, ref last, previous);
						this.Unlink(secondLast, bin, ref first, next, ref last, previous);
						lastItem = last;
						this.Unlink(lastItem, bin, ref first, next, ref last, previous);
						stages.SetItem(current, stage);
						stages.SetItem(thirdLast, stage);
						stages.SetItem(secondLast, stage);
						stages.SetItem(lastItem, stage);
						closedBins++;
						sum = weights.GetItem(current) + weights.GetItem(thirdLast) + weights.GetItem(secondLast) + weights.GetItem(lastItem);
						residuals.SetItem(bin, this.capacity - sum);
						remainingWeight -= sum;
						if (partner == following)
						{
							following = last;
						}
						partner = last;
						remaining -= 4;
					}
					else if (action == PackPair)
					{
						if (partner <= baseBins && stage < conflictStage)
						{
							conflictStage = stage;
						}
						bin = current;
						if (current > baseBins)
						{
							lastBin++;
							bin = lastBin;
						}
						after = next.GetItem(current);
						before = previous.GetItem(current);
						previous.SetItem(after, before);
						if (before > 0)
						{
							next.SetItem(before, after);
						}
						else
						{
							first = after;
						}
						next.SetItem(current, bin);
						stages.SetItem(current, stage);
						closedBins++;
						sum = weights.GetItem(current) + weights.GetItem(partner);
						residuals.SetItem(bin, this.capacity - sum);
						remainingWeight -= sum;
						if (partner == following)
						{
							following = next.GetItem(following);
						}
						if (following == 0)
						{
							following = last;
						}
						successor = next.GetItem(partner);
						predecessor = previous.GetItem(partner);
						if (predecessor > 0)
						{
							next.SetItem(predecessor, successor);
						}
						else
						{
							first = successor;
						}
						if (successor > 0)
						{
							previous.SetItem(successor, predecessor);
						}
						else
						{
							last = predecessor;
						}
						next.SetItem(partner, bin);
						stages.SetItem(partner, stage);
						partner = successor;
						if (successor == 0)
						{
							partner = last;
						}
						remaining -= 2;
					}
					// PairPhase leaves the scan and runs the exact-pair pass below.
					if (action == PairPhase)
					{
						pairPhase = true;
						break;
					}
					// With two items or fewer left, the rest are packed directly.
					if (action != SkipItem && remaining <= 2)
					{
						packRest = true;
						break;
					}
					current = following;
					// The scan ends once it reaches the tail.
					if (current >= last)
					{
						break;
					}
				}
			}
			// Exact-pair pass, run only at stage 0. Each item of at least half the capacity, in
			// list order, is paired with an item that fills its bin exactly. probe keeps its place
			// across items and walks from the item before last toward heavier ones.
			if (pairPhase && stage <= 0)
			{
				probe = previous.GetItem(last);
				// Rounds half the capacity up: capacity 10 gives 5, and 11 gives 6.
				halfCapacity = (this.capacity + 1) / 2;
				while (true)
				{
					current = following;
					if (current == last || weights.GetItem(current) < halfCapacity)
					{
						break;
					}
					following = next.GetItem(current);
					space = this.capacity - weights.GetItem(current);
					bool stop = false;
					bool tooLarge = false;
					while (true)
					{
						if (probe == current)
						{
							stop = true;
							break;
						}
						if (weights.GetItem(probe) > space)
						{
							tooLarge = true;
							break;
						}
						if (weights.GetItem(probe) == space)
						{
							break;
						}
						probe = previous.GetItem(probe);
					}
					if (stop)
					{
						break;
					}
					if (tooLarge)
					{
						// No exact partner for this item; the next heavy item is tried with probe
						// kept where it is.
						continue;
					}
					if (probe <= baseBins && stage < conflictStage)
					{
						conflictStage = stage;
					}
					bin = current;
					if (current > baseBins)
					{
						lastBin++;
						bin = lastBin;
					}
					after = next.GetItem(current);
					before = previous.GetItem(current);
					previous.SetItem(after, before);
					if (before > 0)
					{
						next.SetItem(before, after);
					}
					else
					{
						first = after;
					}
					next.SetItem(current, bin);
					stages.SetItem(current, stage);
					closedBins++;
					sum = weights.GetItem(current) + weights.GetItem(probe);
					residuals.SetItem(bin, this.capacity - sum);
					remainingWeight -= sum;
					if (probe == following)
					{
						following = next.GetItem(following);
					}
					if (following == 0)
					{
						following = last;
					}
					successor = next.GetItem(probe);
					predecessor = previous.GetItem(probe);
					if (predecessor > 0)
					{
						next.SetItem(predecessor, successor);
					}
					else
					{
						first = successor;
					}
					if (successor > 0)
					{
						previous.SetItem(successor, predecessor);
					}
					else
					{
						last = predecessor;
					}
					next.SetItem(probe, bin);
					stages.SetItem(probe, stage);
					probe = predecessor;
					remaining -= 2;
					if (remaining <= 2)
					{
						packRest = true;
						break;
					}
				}
			}
			// Packs the last one or two linked items. The first opens a bin; the second joins that
			// bin only if it fits and is not itself an open bin, and otherwise opens its own.
			if (packRest && remaining != 0)
			{
				opener = 0;
				current = first;
				while (true)
				{
					following = next.GetItem(current);
					if (opener > 0)
					{
						if (weights.GetItem(current) <= this.capacity - weights.GetItem(opener) && current > baseBins)
						{
							next.SetItem(current, bin);
							stages.SetItem(current, stage);
							residuals.SetItem(bin, residuals.GetItem(bin) - weights.GetItem(current));
							remainingWeight -= weights.GetItem(current);
							break;
						}
						bin = current;
						if (current > baseBins)
						{
							lastBin++;
							bin = lastBin;
						}
						next.SetItem(current, bin);
						stages.SetItem(current, stage);
						closedBins++;
						residuals.SetItem(bin, this.capacity - weights.GetItem(current));
						remainingWeight -= weights.GetItem(current);
						break;
					}
					opener = current;
					bin = current;
					if (current > baseBins)
					{
						lastBin++;
						bin = lastBin;
					}
					next.SetItem(opener, bin);
					stages.SetItem(current, stage);
					closedBins++;
					residuals.SetItem(bin, this.capacity - weights.GetItem(opener));
					remainingWeight -= weights.GetItem(opener);
					if (remaining == 1)
					{
						break;
					}
					current = following;
				}
				// The list is now empty.
				remaining = 0;
				first = 0;
			}
			// If the heaviest and the lightest left cannot share a bin, the heaviest will go
			// alone, so the scan runs again at the same stage.
			if (remaining != 0 && weights.GetItem(first) + weights.GetItem(last) > this.capacity)
			{
				runMain = true;
				continue;
			}
			bool completed = true;
			// Reinserts the forced items, last forced first, each into the bin with the least
			// sufficient room; any failure, or a recorded conflict, leaves the stage uncompleted.
			while (true)
			{
				if (conflictStage <= itemCount)
				{
					completed = false;
					break;
				}
				if (forcedCount == 0)
				{
					break;
				}
				forcedItem = forced.GetItem(forcedCount);
				sum = weights.GetItem(forcedItem);
				// capacity + 1 exceeds any real room, so a value still above capacity after the
				// scan means no bin fits.
				bestRoom = this.capacity + 1;
				for (binIndex = 1; binIndex <= lastBin; binIndex++)
				{
					if (sum <= residuals.GetItem(binIndex) && residuals.GetItem(binIndex) < bestRoom)
					{
						bestRoom = residuals.GetItem(binIndex);
						bestBin = binIndex;
					}
				}
				if (bestRoom > this.capacity)
				{
					completed = false;
					break;
				}
				next.SetItem(forcedItem, bestBin);
				stages.SetItem(forcedItem, stage);
				residuals.SetItem(bestBin, residuals.GetItem(bestBin) - sum);
				forcedCount--;
			}
			// Keeps the bin count and the count of unfixed items as of the last completed stage;
			// these are the reduction's result.
			if (completed)
			{
				completedStage = stage;
				binCount = lastBin;
				remainingCount = remaining;
			}
			// Closed bins plus ceil(remaining weight / capacity). Example: 3 closed bins, 14 left,
			// capacity 10 gives 3 + 2 = 5.
			candidateBound = closedBins + (remainingWeight + this.capacity - 1) / this.capacity;
			// A conflict at stage 0 is reported as remainingCount -1, which BranchAndBound treats
			// as a dead branch.
			if (stage == 0 && conflictStage <= itemCount)
			{
				remainingCount = -1;
				return;
			}
			if (bound < candidateBound)
			{
				bound = candidateBound;
			}
			// bound already reaches upperBound, so no packing below it exists along this path.
			if (bound >= upperBound)
			{
				return;
			}
			// The lightest linked item is forced out: it is marked itemCount + 1, its weight is
			// dropped, it is pushed onto forced, and the list is shortened before the next stage.
			if (remaining != 0)
			{
				stage++;
				stages.SetItem(last, itemCount + 1);
				remainingWeight -= weights.GetItem(last);
				forcedCount++;
				forced.SetItem(forcedCount, last);
				last = previous.GetItem(last);
				next.SetItem(last, 0);
				remaining--;
				runMain = true;
				continue;
			}
			// Every item is out of the list, and CompleteReduction turns the stages into a full
			// packing.
			this.CompleteReduction(itemCount, weights, next, ref bound, lastBin, closedBins, completedStage, stages, ref totalBins, residuals);
			return;
		}
	}

	/// <summary>
	/// Splits items by stage. Items fixed at or before lastStage keep their bin in assignment and
	/// copy it into stages. Items fixed later get a zero assignment, marking them free, while
	/// stages keeps their bin. Items still forced (stage above itemCount) are first placed by best
	/// fit, opening bins after usedBins when none fits. stages thus ends as a full packing with
	/// binCount bins, and assignment keeps only the completed fixes. With lastStage -1 every item
	/// is left free.
	/// </summary>
	private void CompleteReduction(int itemCount, LengthTable weights, LengthTable assignment, ref int bound, int usedBins, int filledBins, int lastStage, LengthTable stages, ref int binCount, LengthTable residuals)
	{
		int bestBin = 0;
		if (bound < filledBins)
		{
			bound = filledBins;
		}
		binCount = usedBins;
		for (int item = 1; item <= itemCount; item++)
		{
			if (stages.GetItem(item) > lastStage)
			{
				if (stages.GetItem(item) > itemCount)
				{
					int weight = weights.GetItem(item);
					int bestRoom = this.capacity + 1;
					for (int bin = 1; bin <= binCount; bin++)
					{
						if (weight <= residuals.GetItem(bin) && bestRoom > residuals.GetItem(bin))
						{
							bestRoom = residuals.GetItem(bin);
							bestBin = bin;
						}
					}
					if (bestRoom <= this.capacity)
					{
						stages.SetItem(item, bestBin);
						assignment.SetItem(item, 0);
						residuals.SetItem(bestBin, residuals.GetItem(bestBin) - weights.GetItem(item));
					}
					else
					{
						binCount++;
						stages.SetItem(item, binCount);
						assignment.SetItem(item, 0);
						residuals.SetItem(binCount, this.capacity - weights.GetItem(item));
					}
				}
				else
				{
					stages.SetItem(item, assignment.GetItem(item));
					assignment.SetItem(item, 0);
				}
			}
			else
			{
				stages.SetItem(item, assignment.GetItem(item));
			}
		}
	}

	/// <summary>
	/// Depth-first search for a packing in fewer than bestCount bins, with bestAssignment holding
	/// the best one found. It starts with first fit, three lower bounds and best-fit and worst-fit
	/// tries, returning as soon as bestCount meets lowerBound. Each round empties the last bin of
	/// the current packing, backs up to the latest item that can move to a later bin, and places
	/// items forward, each in the next bin that passes the tests on lastItems and closers. After
	/// each placement, SubproblemBound and Reduce prune the branch or fix items, and the heuristics
	/// try to finish. backtracks enters as the limit and leaves as the count used.
	/// </summary>
	private void BranchAndBound(int itemCount, LengthTable weights, LengthTable bestAssignment, ref int bestCount, int lowerBound, ref int backtracks, LengthTable assignment, LengthTable residuals, LengthTable subWeights, LengthTable subItems, LengthTable chainHeads, LengthTable fixedLinks, LengthTable subMap, LengthTable lastItems, LengthTable closers, LengthTable subWork, LengthTable subStages, LengthTable subResiduals, LengthTable subForced)
	{
		int i;
		int bin = 0;
		int binsUsed = 0;
		int item;
		int other = 0;
		int prior = 0;
		int index;
		int subCount = 0;
		int subBound = 0;
		int subBins = 0;
		int subRemaining = 0;
		int subLower = 0;
		int subTotal = 0;
		// A limit of -1 is never reached, since the count starts at 0 and only rises.
		int backtrackLimit = backtracks;
		backtracks = 0;
		int direction = 1;
		this.FirstFitDecreasing(itemCount, weights, ref binsUsed, residuals, assignment, lastItems, closers);
		if (binsUsed < bestCount)
		{
			i = 1;
			for (; i <= itemCount; i++)
			{
				bestAssignment.SetItem(i, assignment.GetItem(i));
			}
			bestCount = binsUsed;
		}
		i = 1;
		for (; i <= itemCount; i++)
		{
			fixedLinks.SetItem(i, 0);
			chainHeads.SetItem(i, 0);
		}
		int smallest = weights.GetItem(itemCount);
		int freeSpace = 0;
		for (bin = 1; bin <= binsUsed; bin++)
		{
			freeSpace += residuals.GetItem(bin);
		}
		// The used room of the bins adds up to the total item weight.
		int totalWeight = binsUsed * this.capacity - freeSpace;
		int firstBound = (totalWeight - 1) / this.capacity + 1;
		if (firstBound > lowerBound)
		{
			lowerBound = firstBound;
		}
		if (lowerBound == bestCount)
		{
			return;
		}
		int largeWeight = 0;
		i = 1;
		// Counts the leading items that cannot share a bin even with the smallest; each needs its
		// own bin, and the remaining weight needs ceil(rest / capacity) more. Example: capacity
		// 10, weights 9,9,4,2. The two 9s cannot take the 2, giving 2 + ceil(6 / 10) = 3.
		for (; i <= itemCount; i++)
		{
			if (weights.GetItem(i) + weights.GetItem(itemCount) <= this.capacity)
			{
				break;
			}
			largeWeight += weights.GetItem(i);
		}
		largeWeight = totalWeight - largeWeight;
		int secondBound = i - 1 + (largeWeight - 1) / this.capacity + 1;
		if (secondBound > lowerBound)
		{
			lowerBound = secondBound;
		}
		if (lowerBound == bestCount)
		{
			return;
		}
		int thirdBound = this.LowerBound(itemCount, weights);
		if (thirdBound > lowerBound)
		{
			lowerBound = thirdBound;
		}
		if (lowerBound == bestCount)
		{
			return;
		}
		int lastBin = binsUsed;
		int worstFitBins = 1;
		int bestFitBins = 1;
		// A single empty bin seeds the heuristics, so they pack from scratch.
		subWeights.SetItem(1, this.capacity);
		this.BestFitDecreasing(itemCount, weights, ref bestFitBins, subWeights, subWork, subItems);
		if (bestFitBins < bestCount)
		{
			i = 1;
			for (; i <= itemCount; i++)
			{
				bestAssignment.SetItem(i, subItems.GetItem(i));
			}
			bestCount = bestFitBins;
			if (bestCount == lowerBound)
			{
				return;
			}
		}
		// Worst fit opens at least lowerBound bins before spreading the rest.
		this.WorstFitDecreasing(itemCount, weights, ref worstFitBins, subWeights, subWork, ref lowerBound, subItems);
		if (worstFitBins < bestCount)
		{
			i = 1;
			for (; i <= itemCount; i++)
			{
				bestAssignment.SetItem(i, subItems.GetItem(i));
			}
			bestCount = worstFitBins;
			if (bestCount == lowerBound)
			{
				return;
			}
		}
		do
		{
			// Removes items from the end until the top bin, lastBin, is empty, releasing any items
			// a reduction fixed under them; the round then searches for a packing without that
			// bin.
			item = itemCount;
			binsUsed = lastBin - 1;
			while (true)
			{
				if (fixedLinks.GetItem(item) == 0)
				{
					bin = assignment.GetItem(item);
					residuals.SetItem(bin, residuals.GetItem(bin) + weights.GetItem(item));
					if (chainHeads.GetItem(item) != 0)
					{
						this.Backtrack(item, ref binsUsed, itemCount, chainHeads, fixedLinks, weights, assignment, residuals, ref smallest);
					}
					if (residuals.GetItem(lastBin) == this.capacity)
					{
						break;
					}
				}
				item--;
				direction = -1;
			}
			// Keeps backing up past items in the top bins; the first item in a lower bin is where
			// branching resumes.
			while (true)
			{
				item--;
				direction = -1;
				if (fixedLinks.GetItem(item) == 0)
				{
					bin = assignment.GetItem(item);
					if (bin < binsUsed)
					{
						break;
					}
					residuals.SetItem(bin, residuals.GetItem(bin) + weights.GetItem(item));
					if (chainHeads.GetItem(item) != 0)
					{
						this.Backtrack(item, ref binsUsed, itemCount, chainHeads, fixedLinks, weights, assignment, residuals, ref smallest);
					}
				}
			}
			if (residuals.GetItem(binsUsed) == this.capacity)
			{
				binsUsed--;
			}
			// Item 1 always sits in bin 1, so reaching it ends the search; fixed items are stepped
			// over.
			while (true)
			{
				if (item == 1)
				{
					return;
				}
				bool forward = false;
				if (fixedLinks.GetItem(item) == 0)
				{
					// Each move of an item counts against the limit.
					if (backtracks == backtrackLimit)
					{
						return;
					}
					backtracks++;
					bin = assignment.GetItem(item);
					residuals.SetItem(bin, residuals.GetItem(bin) + weights.GetItem(item));
					// If removing the item left the top used bin empty, moving the item to any
					// later bin would be just as empty, so that bin is dropped and the search
					// backs up further.
					if (chainHeads.GetItem(item) == 0)
					{
						if (residuals.GetItem(binsUsed) < this.capacity)
						{
							forward = true;
						}
						else
						{
							closers.SetItem(binsUsed, itemCount + 1);
							binsUsed--;
						}
					}
					else
					{
						// Releases the items a reduction fixed under this item before trying the
						// item elsewhere.
						this.Backtrack(item, ref binsUsed, itemCount, chainHeads, fixedLinks, weights, assignment, residuals, ref smallest);
						if (residuals.GetItem(bin) < this.capacity)
						{
							forward = true;
						}
					}
				}
				if (!forward)
				{
					item--;
					direction = -1;
					continue;
				}
				bool restart = false;
				while (true)
				{
					prior = 0;
					bool skipBin = false;
					do
					{
						// The next bin would be numbered bestCount or higher, which cannot beat
						// bestCount, so the search backs up one item.
						if (bin >= bestCount - 1)
						{
							item--;
							direction = -1;
							restart = true;
							break;
						}
						bin++;
						// Too little room, so the next bin is tried.
						if (residuals.GetItem(bin) < weights.GetItem(item))
						{
							skipBin = true;
							break;
						}
						// An open bin with no recorded closer, or a new bin, takes the item.
						if (closers.GetItem(bin) > itemCount || bin > binsUsed)
						{
							break;
						}
						other = lastItems.GetItem(bin);
						// An item no heavier than the bin's last item is accepted, unless it would
						// leave room for no further item, in which case the bin is skipped.
						if (weights.GetItem(item) <= weights.GetItem(other))
						{
							if (weights.GetItem(item) + smallest > residuals.GetItem(bin))
							{
								skipBin = true;
							}
							break;
						}
						other = closers.GetItem(bin);
						// An item heavier than the bin's recorded closer is accepted.
						if (weights.GetItem(item) > weights.GetItem(other))
						{
							break;
						}
						// Otherwise it looks below the bin's last item for a free item heavier
						// than that last item. With none, the bin is skipped. With one, the bin is
						// taken only if this item and that one fit together there; otherwise the
						// next bin is tried.
						prior = lastItems.GetItem(bin) - 1;
						other = lastItems.GetItem(bin);
						while (true)
						{
							if (prior <= item)
							{
								skipBin = true;
								break;
							}
							if (fixedLinks.GetItem(prior) == 0 && weights.GetItem(prior) > weights.GetItem(other))
							{
								break;
							}
							prior--;
						}
						if (skipBin)
						{
							break;
						}
					}
					while (weights.GetItem(item) + weights.GetItem(prior) > residuals.GetItem(bin));
					if (restart)
					{
						break;
					}
					if (skipBin)
					{
						continue;
					}
					// Places the item and updates lastItems and closers as first fit does; a bin
					// that stays open loses its closer.
					assignment.SetItem(item, bin);
					residuals.SetItem(bin, residuals.GetItem(bin) - weights.GetItem(item));
					if (residuals.GetItem(bin) < smallest)
					{
						closers.SetItem(bin, lastItems.GetItem(bin));
						lastItems.SetItem(bin, item);
					}
					else
					{
						lastItems.SetItem(bin, item);
						closers.SetItem(bin, itemCount + 1);
					}
					if (bin > binsUsed)
					{
						binsUsed++;
					}
					// The last item is placed, which gives a full packing with binsUsed bins.
					if (item == itemCount)
					{
						break;
					}
					// Bounds the rest; at or above bestCount, this placement is dropped and the
					// item tries its next bin.
					this.SubproblemBound(itemCount, weights, totalWeight, residuals, fixedLinks, binsUsed, bestCount, item, ref subCount, subWeights, subItems, ref subBound);
					if (subBound >= bestCount)
					{
						restart = true;
						break;
					}
					// Reduces the subproblem with bestCount as the cutoff and the full total
					// weight, which the open-bin loads plus the free items add up to.
					this.Reduce(subCount, subWeights, ref binsUsed, ref subBins, subWork, subMap, ref subRemaining, ref subLower, ref bestCount, subStages, totalWeight, ref subTotal, subResiduals, subForced);
					if (subRemaining < 0)
					{
						restart = true;
						break;
					}
					// The reduction left items free: prune on its bound, record its heuristic
					// packing if it is better, then fix what it reduced.
					if (subRemaining != 0)
					{
						if (subLower >= bestCount)
						{
							restart = true;
							break;
						}
						if (subTotal < bestCount)
						{
							bestCount = subTotal;
							i = 1;
							for (; i <= itemCount; i++)
							{
								bestAssignment.SetItem(i, assignment.GetItem(i));
							}
							// Free positions follow the binsUsed bin positions; a heuristic bin
							// within binsUsed is a sorted position that subItems turns back into a
							// real bin.
							index = binsUsed + 1;
							for (; index <= subCount; index++)
							{
								i = subItems.GetItem(index);
								bin = subStages.GetItem(index);
								if (bin <= binsUsed)
								{
									bestAssignment.SetItem(i, subItems.GetItem(bin));
								}
								else
								{
									bestAssignment.SetItem(i, bin);
								}
							}
							if (bestCount == lowerBound)
							{
								return;
							}
							if (subLower >= bestCount)
							{
								restart = true;
								break;
							}
						}
						// Fixes the reduced items into real bins, chains them under item for
						// Backtrack and compacts the free ones; smallest becomes the lightest free
						// weight.
						this.BuildSubproblem(weights, residuals, ref subCount, subWeights, subItems, ref binsUsed, assignment, subBins, subMap, item, chainHeads, fixedLinks);
						smallest = subWeights.GetItem(subCount);
					}
					else
					{
						if (subBins >= bestCount)
						{
							restart = true;
							break;
						}
						bestCount = subBins;
						i = 1;
						for (; i <= itemCount; i++)
						{
							bestAssignment.SetItem(i, assignment.GetItem(i));
						}
						index = binsUsed + 1;
						for (; index <= subCount; index++)
						{
							i = subItems.GetItem(index);
							// With nothing left free, subMap holds each position's bin.
							bin = subMap.GetItem(index);
							if (bin <= binsUsed)
							{
								bestAssignment.SetItem(i, subItems.GetItem(bin));
							}
							else
							{
								bestAssignment.SetItem(i, bin);
							}
						}
						if (bestCount != lowerBound)
						{
							restart = true;
							break;
						}
						return;
					}
					bool leave = false;
					// Best fit and worst fit try to finish from the current bins; a better result
					// is saved and may end the search or cut this branch.
					do
					{
						bestFitBins = binsUsed;
						this.BestFitDecreasing(subCount, subWeights, ref bestFitBins, residuals, subWork, subItems);
						if (bestFitBins < bestCount)
						{
							this.SaveSolution(itemCount, ref bestCount, bestAssignment, subCount, bestFitBins, assignment, subItems, subMap);
							if (bestCount == lowerBound)
							{
								return;
							}
							if (subBound >= bestCount)
							{
								leave = true;
								break;
							}
						}
						worstFitBins = binsUsed;
						// Worst fit opens bins up to subBound first.
						this.WorstFitDecreasing(subCount, subWeights, ref worstFitBins, residuals, subWork, ref subBound, subItems);
						if (worstFitBins < bestCount)
						{
							this.SaveSolution(itemCount, ref bestCount, bestAssignment, subCount, worstFitBins, assignment, subItems, subMap);
							if (bestCount == lowerBound)
							{
								return;
							}
							if (subBound >= bestCount)
							{
								leave = true;
								break;
							}
						}
						// Moves to the next free item; the heuristics run again for each fixed
						// item stepped over.
						item++;
						// Once any backward step has happened, each bin whose last item is at or
						// past the new item reverts lastItems to its closer and is marked open.
						if (direction != 1)
						{
							index = 1;
							for (; index <= binsUsed; index++)
							{
								if (lastItems.GetItem(index) >= item)
								{
									lastItems.SetItem(index, closers.GetItem(index));
									closers.SetItem(index, itemCount + 1);
								}
							}
						}
					}
					while (fixedLinks.GetItem(item) != 0);
					if (leave)
					{
						restart = true;
						break;
					}
					// The new item starts its bin search from bin 1.
					bin = 0;
				}
				if (restart)
				{
					continue;
				}
				break;
			}
			// A full packing was reached. It becomes the best, and the next round tries to do
			// without its last bin.
			bestCount = binsUsed;
			i = 1;
			for (; i <= itemCount; i++)
			{
				bestAssignment.SetItem(i, assignment.GetItem(i));
			}
			lastBin = bestCount;
		}
		while (bestCount > lowerBound);
	}

	/// <summary>
	/// After Reduce on a subproblem, subMap holds, for each position past the binsUsed bin
	/// positions, the bin Reduce fixed it in, or zero if it is free. Free positions are compacted
	/// to the front of subWeights, and subMap is reused for their item index. Each fixed item gets
	/// its assignment and lowers its bin's room; a bin up to binsUsed is a sorted position that
	/// subItems turns into a real bin. Fixed items form a chain from chainHeads[item] through
	/// fixedLinks, ended by -1. binsUsed becomes subBins.
	/// </summary>
	private void BuildSubproblem(LengthTable weights, LengthTable residuals, ref int subCount, LengthTable subWeights, LengthTable subItems, ref int binsUsed, LengthTable assignment, int subBins, LengthTable subMap, int item, LengthTable chainHeads, LengthTable fixedLinks)
	{
		int start = binsUsed + 1;
		int count = 0;
		int index = start;
		bool found = false;
		for (; index <= subCount; index++)
		{
			if (subMap.GetItem(index) > 0)
			{
				found = true;
				break;
			}
			count++;
			// count never passes index, so compacting in place reads each entry before it can be
			// overwritten.
			subWeights.SetItem(count, subWeights.GetItem(index));
			subMap.SetItem(count, subItems.GetItem(index));
		}
		// No fixed item, so only the compaction applies and binsUsed stays unchanged.
		if (!found)
		{
			subCount = count;
			return;
		}
		int current = subItems.GetItem(index);
		chainHeads.SetItem(item, current);
		int previousItem;
		while (true)
		{
			previousItem = current;
			int bin = subMap.GetItem(index);
			if (bin <= binsUsed)
			{
				assignment.SetItem(current, subItems.GetItem(bin));
				int target = subItems.GetItem(bin);
				residuals.SetItem(target, residuals.GetItem(target) - weights.GetItem(current));
			}
			else
			{
				assignment.SetItem(current, bin);
				residuals.SetItem(bin, residuals.GetItem(bin) - weights.GetItem(current));
			}
			bool done = false;
			while (true)
			{
				if (index == subCount)
				{
					done = true;
					break;
				}
				index++;
				if (subMap.GetItem(index) > 0)
				{
					break;
				}
				count++;
				subWeights.SetItem(count, subWeights.GetItem(index));
				subMap.SetItem(count, subItems.GetItem(index));
			}
			if (done)
			{
				break;
			}
			current = subItems.GetItem(index);
			fixedLinks.SetItem(previousItem, current);
		}
		fixedLinks.SetItem(previousItem, -1);
		binsUsed = subBins;
		subCount = count;
	}

	/// <summary>
	/// Undoes the fixes made under item. It walks the chain from chainHeads[item], clearing each
	/// link and giving each weight back to its bin until the -1 end. It then drops empty bins from
	/// the top of binsUsed and resets smallest to the weight of the last free item, since the set
	/// of free items has changed. The assignment entries of released items are left as they were
	/// and are rewritten when the search places those items.
	/// </summary>
	private void Backtrack(int item, ref int binsUsed, int itemCount, LengthTable chainHeads, LengthTable fixedLinks, LengthTable weights, LengthTable assignment, LengthTable residuals, ref int smallest)
	{
		int current = chainHeads.GetItem(item);
		chainHeads.SetItem(item, 0);
		while (true)
		{
			int following = fixedLinks.GetItem(current);
			fixedLinks.SetItem(current, 0);
			int bin = assignment.GetItem(current);
			residuals.SetItem(bin, residuals.GetItem(bin) + weights.GetItem(current));
			if (following == -1)
			{
				break;
			}
			current = following;
		}
		while (residuals.GetItem(binsUsed) >= this.capacity)
		{
			binsUsed--;
		}
		for (int index = 1; index <= itemCount; index++)
		{
			current = itemCount - index + 1;
			if (fixedLinks.GetItem(current) == 0)
			{
				break;
			}
		}
		smallest = weights.GetItem(current);
	}

	/// <summary>
	/// When the largest item and the item at 90% of the order together stay under capacity, first
	/// fit and the three bounds are tried first. The reduction and search run only if first fit
	/// does not meet the bound. Example: 20 items put the probe at item 18, and a single item at
	/// item 1. Otherwise only the total weight is summed, and the reduction runs at once.
	/// </summary>
	private void Solve(int itemCount, LengthTable weights, ref int binCount, LengthTable itemBins, int backtrackLimit, ref int lowerBound, LengthTable reducedWeights, LengthTable reducedBins, LengthTable subWork, LengthTable subResiduals, LengthTable subForced, LengthTable assignment, LengthTable residuals, LengthTable subWeights, LengthTable subItems, LengthTable chainHeads, LengthTable fixedLinks, LengthTable subMap, LengthTable lastItems, LengthTable closers, LengthTable subStages)
	{
		binCount = 0;
		int i;
		int totalWeight;
		int lower = 0;
		// 9 * itemCount / 10 rounds down, and Max keeps it at least 1 for a single item.
		int probeIndex = System.Math.Max(1, 9 * itemCount / 10);
		bool search = true;
		if (weights.GetItem(1) + weights.GetItem(probeIndex) < this.capacity)
		{
			this.FirstFitDecreasing(itemCount, weights, ref binCount, residuals, itemBins, lastItems, closers);
			int freeSpace = 0;
			for (int bin = 1; bin <= binCount; bin++)
			{
				freeSpace += residuals.GetItem(bin);
			}
			// First fit's residuals give the total weight without a separate sum.
			totalWeight = binCount * this.capacity - freeSpace;
			lower = (totalWeight - 1) / this.capacity + 1;
			search = false;
			// If ceil(total / capacity) equals first fit's count, first fit cannot be beaten.
			if (lower != binCount)
			{
				int largeWeight = 0;
				i = 1;
				for (; i <= itemCount; i++)
				{
					if (weights.GetItem(i) + weights.GetItem(itemCount) <= this.capacity)
					{
						search = true;
						break;
					}
					largeWeight += weights.GetItem(i);
				}
				if (search)
				{
					largeWeight = totalWeight - largeWeight;
					// Same second bound as in BranchAndBound: items before i each need their own
					// bin.
					lower = i - 1 + (largeWeight - 1) / this.capacity + 1;
					if (lower == binCount)
					{
						search = false;
					}
					else
					{
						int bound = this.LowerBound(itemCount, weights);
						if (bound > lower)
						{
							lower = bound;
							if (lower == binCount)
							{
								search = false;
							}
						}
					}
				}
			}
		}
		else
		{
			totalWeight = 0;
			i = 1;
			for (; i <= itemCount; i++)
			{
				totalWeight += weights.GetItem(i);
			}
		}
		if (search)
		{
			binCount = 0;
			int baseBins = 0;
			int upper = itemCount + 1;
			int reducedCount = 0;
			int remaining = 0;
			int reducedBound = 0;
			// Top-level reduction with no open bins and no real cutoff, since the bound never
			// exceeds itemCount. It returns the bins its completed stages fixed in reducedCount
			// and the free items in remaining. binCount receives a full heuristic packing,
			// reducedBins every item's bin, and itemBins the fixed items' bins, with zero for free
			// ones.
			this.Reduce(itemCount, weights, ref baseBins, ref reducedCount, subWork, itemBins, ref remaining, ref reducedBound, ref upper, reducedBins, totalWeight, ref binCount, subResiduals, subForced);
			if (reducedBound > lower)
			{
				lower = reducedBound;
			}
			if (remaining > 0)
			{
				int index;
				if (remaining != itemCount)
				{
					// Compacts the free items in place, shifting their heuristic bins down by
					// reducedCount so the search numbers its bins from 1; index never passes i, so
					// each entry is read before it can be overwritten.
					index = 0;
					i = 1;
					for (; i <= itemCount; i++)
					{
						if (itemBins.GetItem(i) <= 0)
						{
							index++;
							reducedWeights.SetItem(index, weights.GetItem(i));
							reducedBins.SetItem(index, reducedBins.GetItem(i) - reducedCount);
						}
					}
				}
				else
				{
					i = 1;
					for (; i <= itemCount; i++)
					{
						reducedWeights.SetItem(i, weights.GetItem(i));
					}
				}
				// The heuristic packing minus the fixed bins is the search's first best count, and
				// the bound is shifted the same way.
				int subBins = binCount - reducedCount;
				lowerBound = lower - reducedCount;
				this.BranchAndBound(remaining, reducedWeights, reducedBins, ref subBins, lowerBound, ref backtrackLimit, assignment, residuals, subWeights, subItems, chainHeads, fixedLinks, subMap, lastItems, closers, subWork, subStages, subResiduals, subForced);
				// Shifts back: the search's bins follow the reducedCount fixed ones, so each free
				// item gets its best bin plus that offset.
				binCount = subBins + reducedCount;
				lowerBound = lowerBound + reducedCount;
				index = 0;
				i = 1;
				for (; i <= itemCount; i++)
				{
					if (itemBins.GetItem(i) <= 0)
					{
						index++;
						itemBins.SetItem(i, reducedBins.GetItem(index) + reducedCount);
					}
				}
				return;
			}
		}
		// Reached when first fit stands or the reduction left nothing free.
		lowerBound = lower;
	}

	/// <summary>
	/// Rebuilds the workspace packing. It clears the bins, adds binCount empty ones, then assigns
	/// each original item to its bin, converting the 1-based bin in itemBins to 0-based and the
	/// sorted position back through order.
	/// </summary>
	private void StoreResult()
	{
		workspace.ClearBins();
		int bin = 0;
		for (; bin < this.binCount; bin++)
		{
			workspace.NewPosition(0);
		}
		for (int index = 0; index < this.order.Count(); index++)
		{
			int item = this.order.GetItem(index);
			bin = this.itemBins.GetItem(index + 1) - 1;
			workspace.Assign(item, bin);
		}
	}

	/// <summary>
	/// The order of steps matters: capacity must be set before any bound is computed,
	/// AllocateTables must create lengths before LoadLengths fills it, and binCount must be zeroed
	/// before Solve fills it.
	/// </summary>
	protected override void Step()
	{
		// Solve runs to the end, so one Step is the whole run.
		isRunning = false;
		this.capacity = workspace.Capacity();
		this.lowerBound = 0;
		this.AllocateTables();
		this.LoadLengths();
		// -1 leaves the number of backtracks unlimited; when disabled, the search stops after 10
		// moves and keeps the best packing found so far.
		int limit = -1;
		if (!IsEnabled())
		{
			limit = 10;
		}
		this.binCount = 0;
		int count = workspace.ItemCount();
		Solve(count, this.lengths, ref this.binCount, this.itemBins, limit, ref lowerBound, this.reducedWeights, this.reducedBins, this.subWork, this.subResiduals, this.subForced, this.assignment, this.residuals, this.subWeights, this.subItems, this.chainHeads, this.fixedLinks, this.subMap, this.lastItems, this.closers, this.subStages);
		this.StoreResult();
	}

	public bool IsEnabled()
	{
		return this.enabled;
	}

	public void SetEnabled(bool value)
	{
		this.enabled = value;
	}
}
