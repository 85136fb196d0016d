/*
 * Drives one cutting calculation through a session object and keeps its results for lookup
 * afterwards. Callers set the session, add parts and stocks through the TryAdd methods, which cap
 * distinct size pairs until Reset, then call RunCalculation. RunCalculation builds the solver
 * outcome, copies items and layout back into the session and indexes the locked rows. BuildLookups
 * and BuildGroups turn the flat item lists into signed lookups and per-sheet index groups;
 * NormalizeOrder runs only for linear stock and reorders positions among interchangeable pieces
 * before the groups are rebuilt. The getters and group accessors read those lists and fall back to
 * false, -1, null or an empty list when nothing is held or an index is past the end.
 */
using CommonLib;
using System.Collections.Generic;

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class ConstraintSolver
{
	/// <summary>
	/// Supplies input and receives output; null until SetSession, so it must be set before any
	/// method that goes through Session().
	/// </summary>
	private ICutTask session;
	/// <summary>
	/// Set only by a successful run; cleared at the start of each RunCalculation and by Reset.
	/// </summary>
	private CalcResult lastResult;
	private double elapsedSeconds;
	/// <summary>
	/// NormalizeOrder sizes its array by this count and expects that many locked rows across the
	/// primary groups.
	/// </summary>
	private int segmentCount;
	private Solver solver = new Solver();
	private Row calcCache = new Row();
	private SortableItemList items = new SortableItemList();
	private SortableItemList secondaryItems = new SortableItemList();
	private Layout layout = new Layout(0.0, 0.0);
	private List<Candidate> snapshots = new List<Candidate>();
	/// <summary>
	/// One list per sheet, holding indexes into items for locked rows, filed by each row's Kind;
	/// secondaryGroups does the same for secondaryItems.
	/// </summary>
	private List<IntList> primaryGroups = new List<IntList>();
	private List<IntList> secondaryGroups = new List<IntList>();
	/// <summary>
	/// The part methods, for both sheet and linear parts, are limited by maxPairCount; the stock
	/// method is limited by maxSecondaryPairCount.
	/// </summary>
	private int maxPairCount = 1000;
	private int maxSecondaryPairCount = 100;
	/// <summary>
	/// primaryLookup maps a row id to its item index i when locked, or to -1 - i when not, the same
	/// signed form TryGetDetails and TryGetElementInfo decode; secondaryLookup maps an item index
	/// back to its id, or to -1 - id.
	/// </summary>
	private IntList primaryLookup = new IntList();
	private IntList secondaryLookup = new IntList();
	private Dictionary<long, long> pairKeys = new Dictionary<long, long>();
	private Dictionary<long, long> secondaryPairKeys = new Dictionary<long, long>();
	/// <summary>
	/// Starts at 1.0 and is changed only by a successful run, not by Reset or a failed run.
	/// </summary>
	private double scale = 1.0;
	/// <summary>
	/// Read when RunCalculation starts; only a non-null callback is wrapped and handed to the
	/// outcome.
	/// </summary>
	public CommonLib.OnCalcState CalcCallback;
	public ConstraintSolver()
	{
	}
	/// <summary>
	/// Each row id must be below the item count, since ids index primaryLookup directly. Example:
	/// an unlocked row at index 3 with id 7 stores -4 at primaryLookup[7] and -8 at
	/// secondaryLookup[3]; -1 - (-4) gives back 3.
	/// </summary>
	private void BuildLookups()
	{
		this.primaryLookup.SetCount(this.items.GetCount());
		this.secondaryLookup.SetCount(this.items.GetCount());
		int i = 0;
		while (i < this.items.GetCount())
		{
			ReportRow row = (ReportRow)this.Items().GetAt(i);
			int id = (int)row.GetId();
			if (row.IsLocked())
			{
				this.primaryLookup.items[id] = i;
				this.secondaryLookup.SetItem(i, id);
			}
			else
			{
				this.primaryLookup.items[id] = -1 - i;
				this.secondaryLookup.SetItem(i, -1 - id);
			}
			i++;
		}
	}
	/// <summary>
	/// Keeps about six significant digits by dividing by ten to the power floor(log10(value)) - 5.
	/// Example: 2440 gives exponent -2 and 244000; 1.0 gives 100000. The decimal magnitude is lost,
	/// so 24.4 also gives 244000. The value must be positive, because Log10 of zero is -Infinity
	/// and of a negative number is NaN.
	/// </summary>
	private long Quantize(double value)
	{
		double exponent = System.Math.Floor(System.Math.Log10(value)) - 5.0;
		return (long)System.Math.Round(value / System.Math.Pow(10.0, exponent));
	}
	/// <summary>
	/// Packs the two quantized values into one key, with the second value in the low seven digits;
	/// it fits because a quantized value never exceeds 1000000. Example: 2440 by 1220 gives 244000
	/// * 10000000 + 122000 = 2440000122000, and 1220 by 2440 is a separate key. Returns the count
	/// of distinct keys after the call.
	/// </summary>
	private int RegisterPair(Dictionary<long, long> keys, double first, double second)
	{
		long key = this.Quantize(first) * 10000000L + this.Quantize(second);
		if (!keys.ContainsValue(key))
		{
			keys.Add(key, key);
		}
		return keys.Count;
	}
	/// <summary>
	/// Orders labels by length first, then by string.Compare. So A2 comes before A10 because it is
	/// shorter, and A10 comes before B10 by text.
	/// </summary>
	private int CompareLabels(string first, string second)
	{
		int result = System.Math.Sign(first.Length - second.Length);
		if (result == 0)
		{
			result = string.Compare(first, second);
		}
		return result;
	}
	/// <summary>
	/// Gathers locked rows sheet by sheet in group order, then compares every slot k with every
	/// slot j. When the two rows match in length, both angles, Mirrored and ShowSuffix, and the
	/// slot-k label sorts first, they trade X and Kind and also trade slots. Rows keep their ids
	/// and labels, so only positions move.
	/// </summary>
	private void NormalizeOrder()
	{
		// Scratch copy, needed because row's X and Kind are overwritten before other receives
		// them.
		ReportRow temp = new ReportRow(0.0, 0.0);
		ReportRow[] locked = new ReportRow[this.segmentCount];
		int count = 0;
		for (int i = 0; i < this.Layout().GetSheetCount(); i++)
		{
			IntList group = this.primaryGroups[i];
			for (int j = 0; j < group.Count(); j++)
			{
				ReportRow row = (ReportRow)this.items.GetAt(group.GetItem(j));
				if (row.IsLocked())
				{
					locked[count] = row;
					count++;
				}
			}
		}
		for (int k = 0; k < this.segmentCount; k++)
		{
			ReportRow row = locked[k];
			for (int j = 0; j < this.segmentCount; j++)
			{
				ReportRow other = locked[j];
				if (Distance.AreEqual(row.GetLength(), other.GetLength()) && Distance.AreEqual(row.StartAngle, other.StartAngle) && Distance.AreEqual(row.EndAngle, other.EndAngle) && row.Mirrored == other.Mirrored && row.ShowSuffix == other.ShowSuffix && this.CompareLabels(row.GetLabel(), other.GetLabel()) < 0)
				{
					temp.CopyFrom(row);
					row.SetX(other.GetX());
					row.SetKind(other.GetKind());
					other.SetX(temp.GetX());
					other.SetKind(temp.GetKind());
					// The part cuts (GetPartCut) follow the positions.
					this.lastResult.Swap((int)row.GetId(), (int)other.GetId());
					// Trading slots keeps each slot holding the row at that position; row then
					// refers to the row now at slot k for the rest of the inner loop.
					locked[j] = row;
					row = other;
					locked[k] = row;
				}
			}
		}
	}
	/// <summary>
	/// Creates one empty list per sheet and files each locked row's index under its Kind, so Kind
	/// must lie between 0 and the sheet count minus 1; unlocked rows appear in no group. Clearing
	/// first lets it run again after NormalizeOrder changes Kind values.
	/// </summary>
	private void BuildGroups()
	{
		this.primaryGroups.Clear();
		this.secondaryGroups.Clear();
		for (int i = 0; i < this.Layout().GetSheetCount(); i++)
		{
			this.primaryGroups.Add(new IntList());
			this.secondaryGroups.Add(new IntList());
		}
		int j = 0;
		while (j < this.items.GetCount())
		{
			ReportRow row = (ReportRow)this.items.GetAt(j);
			if (row.IsLocked())
			{
				this.primaryGroups[row.GetKind()].AddValue(j);
			}
			j++;
		}
		j = 0;
		while (j < this.secondaryItems.GetCount())
		{
			ReportRow row = (ReportRow)this.secondaryItems.GetAt(j);
			if (row.IsLocked())
			{
				this.secondaryGroups[row.GetKind()].AddValue(j);
			}
			j++;
		}
	}
	/// <summary>
	/// Returns an empty string on success and an error message otherwise. With no parts it returns
	/// a table string at once and leaves earlier results in place. The timer starts before
	/// PrepareInput and stops after the results are stored, so it does not include the indexing
	/// that follows.
	/// </summary>
	public string RunCalculation(bool normalize)
	{
		this.elapsedSeconds = 0.0;
		System.DateTime now = System.DateTime.Now;
		long ticks = now.Ticks;
		if (this.Session().GetParts().GetCount() == 0)
		{
			return StringTable.GetString(-142427448);
		}
		this.Session().PrepareInput();
		CalcOutcome outcome = CalcFactory.Create(normalize, this.Session().GetSettings(), this.Solver(), this.SecondaryItems(), this.Snapshots(), this.Session().GetUnitX(), this.Session().GetUnitY(), this.Session().GetSawKerf(), this.Session().GetMinRemnant(), this.Session().GetTrimLeft(), this.Session().GetTrimRight(), this.Session().GetMaxStockUse(), this.Session().AllowRotation, this.Session().GetStockWidth(), this.Session().GetPrecision(), this.Session().GetTimeLimit(), this.Session().GetMaxCuts(), this.Session().GetCutDirection(), this.Session().GetEdgeMode(), this.Session().GetGuillotine(), this.Session().GetPriority(), this.Session().GetMaxLayers());
		outcome.SetFixedLayouts(this.Session().GetFixedLayouts());
		this.SecondaryItems().Clear();
		this.Session().FillItems(this.Items());
		outcome.SetItems(this.Items());
		this.Session().FillLayout(this.Layout());
		outcome.SetLayout(this.Layout());
		// Cleared before Execute so that a failed run leaves no result from an earlier run.
		this.lastResult = null;
		this.Solver().Reset();
		outcome.SetMode(this.Session().GetCalcMode());
		outcome.SetOptimizationLevel(this.Session().GetOptimizationLevel());
		CalcCallbackArgs args = new CalcCallbackArgs();
		if (this.CalcCallback != null)
		{
			args.Callback = this.CalcCallback;
			outcome.SetCallback(args);
		}
		if (outcome.Execute())
		{
			// The cast relies on Execute returning true only for a CalcSuccess outcome.
			this.scale = ((CalcSuccess)outcome).GetScale();
			this.segmentCount = outcome.GetSegmentCount();
			this.Session().ClearResults();
			this.Session().StoreItems(this.Items(), normalize, false);
			this.Session().StoreItems(this.SecondaryItems(), normalize, true);
			this.Session().ApplyLayout(outcome.GetLayout());
			this.Solver().Apply(this.Session().GetUnitX(), this.Session().GetUnitY(), this.Session().GetPrecision(), outcome.GetLayout());
			if (outcome.GetResult() != null)
			{
				outcome.GetResult().Rescale(this.Session().GetUnitX(), this.Session().GetUnitY(), this.Session().GetPrecision());
			}
			if (outcome.GetBest() != null)
			{
				this.Session().GetStatistics().SetUsedWidth(outcome.GetBest().GetWidth());
			}
			else
			{
				this.Session().GetStatistics().SetUsedWidth(0.0);
			}
			this.Session().GetStatistics().SetWaste(outcome.GetWaste());
			this.Session().SetRemainder(outcome.GetRemainder());
			// Must be set before NormalizeOrder, which swaps entries in it.
			this.lastResult = outcome.GetResult();
			this.Session().StoreRows(outcome.GetLayout(), this.CalcCache(), this.Session().GetPrecision(), this.Session().GetCalcMode() == CalcMode.Strict);
			ticks = System.DateTime.Now.Ticks - ticks;
			this.elapsedSeconds = (double)ticks / System.TimeSpan.TicksPerSecond;
			// NormalizeOrder needs the groups to be built first so it can gather the locked rows.
			this.BuildLookups();
			this.BuildGroups();
			// Only linear stock, where the stock width is zero, is normalized; BuildGroups runs
			// again because NormalizeOrder moves rows between sheets by swapping Kind.
			if (normalize && this.Session().GetStockWidth() == 0.0)
			{
				this.NormalizeOrder();
				this.BuildGroups();
			}
			return string.Empty;
		}
		// After a failure, HasItems is false, so every detail getter returns false, and no count
		// keeps an earlier run's value.
		this.Items().Clear();
		this.SecondaryItems().Clear();
		this.Snapshots().Clear();
		this.CalcCache().Clear();
		this.primaryGroups.Clear();
		this.secondaryGroups.Clear();
		this.segmentCount = 0;
		return outcome.GetErrorMessage();
	}
	/// <summary>
	/// Also clears pairKeys and secondaryPairKeys, so both pair limits count from zero again; scale
	/// and elapsed time keep their last values.
	/// </summary>
	public void Reset()
	{
		this.Session().Clear();
		this.SecondaryItems().Clear();
		this.Items().Clear();
		this.Solver().Reset();
		this.CalcCache().Clear();
		this.Layout().Clear();
		this.Snapshots().Clear();
		this.primaryGroups.Clear();
		this.secondaryGroups.Clear();
		this.primaryLookup.Clear();
		this.secondaryLookup.Clear();
		this.lastResult = null;
		this.segmentCount = 0;
		this.pairKeys.Clear();
		this.secondaryPairKeys.Clear();
	}
	public bool TryAddConstraint(double width, double length, int quantity, string label, bool allowRotation)
	{
		return this.TryAddConstraintDetailed(width, length, quantity, label, string.Empty, string.Empty, allowRotation);
	}
	/// <summary>
	/// Rejects at 100000000 stored parts, on an invalid dimension, or when the distinct pair count
	/// goes past maxPairCount.
	/// </summary>
	public bool TryAddConstraintDetailed(double width, double length, int quantity, string label, string firstNote, string secondNote, bool allowRotation)
	{
		if (this.Session().GetParts().GetCount() >= 100000000)
		{
			return false;
		}
		if (Distance.IsInvalid(width) || Distance.IsInvalid(length))
		{
			return false;
		}
		// The key is stored before the limit test, so a rejected pair still counts. Once the count
		// is over the limit, every later call fails, even for pairs already registered, until
		// Reset.
		if (this.RegisterPair(this.pairKeys, width, length) > this.maxPairCount)
		{
			return false;
		}
		this.Session().AddPart(width, length, quantity, label, firstNote, secondNote, allowRotation);
		return true;
	}
	public bool TryAddSingleConstraint(double length, int quantity, double startAngle, double endAngle, string label, string firstNote, string secondNote)
	{
		if (this.Session().GetParts().GetCount() >= 100000000)
		{
			return false;
		}
		if (Distance.IsInvalid(length))
		{
			return false;
		}
		// Registers the length against 1.0 in the same pairKeys used for sheet parts, so a 1200
		// length gives key 120000 * 10000000 + 100000.
		if (this.RegisterPair(this.pairKeys, length, 1.0) > this.maxPairCount)
		{
			return false;
		}
		this.Session().AddLinearPart(length, quantity, startAngle, endAngle, label, firstNote, secondNote);
		return true;
	}
	public bool TryAddIndexedConstraint(double width, double length, int quantity, string label, int index)
	{
		if (this.Session().GetStocks().GetCount() >= 100000000)
		{
			return false;
		}
		if (Distance.IsInvalid(width) || Distance.IsInvalid(length))
		{
			return false;
		}
		// Stocks have their own key set and limit, 100 by default.
		if (this.RegisterPair(this.secondaryPairKeys, width, length) > this.maxSecondaryPairCount)
		{
			return false;
		}
		this.Session().AddStock(width, length, quantity, label, index);
		return true;
	}
	/// <summary>
	/// Takes the signed index form stored in primaryLookup. Returns true only for a placed row; an
	/// unplaced row still fills label and sizes, puts IsVisible into flipped, and leaves kind at
	/// -1.
	/// </summary>
	public bool TryGetDetails(int index, out int kind, out double width, out double length, out double x, out double y, out bool flipped, out string label)
	{
		flipped = false;
		kind = -1;
		x = 0.0;
		y = 0.0;
		length = 0.0;
		width = 0.0;
		label = string.Empty;
		bool placed = index >= 0;
		if (!placed)
		{
			// -1 - int.MinValue is int.MaxValue, so decoding cannot overflow; that value then
			// fails the count check.
			index = -1 - index;
		}
		if (!this.HasItems() || index < 0 || index >= this.items.GetCount())
		{
			return false;
		}
		ReportRow row = (ReportRow)this.items.GetAt(index);
		if (placed)
		{
			flipped = row.IsFlipped();
			kind = row.GetKind();
			x = row.GetX();
			y = row.GetY();
			label = row.GetLabel();
			// When flipped, width and length come straight from the row; otherwise, and for
			// unplaced rows, the row's width is reported as length and its length as width.
			if (flipped)
			{
				width = row.GetWidth();
				length = row.GetLength();
			}
			else
			{
				length = row.GetWidth();
				width = row.GetLength();
			}
		}
		else
		{
			label = row.GetLabel();
			length = row.GetWidth();
			width = row.GetLength();
			flipped = row.IsVisible();
		}
		return placed;
	}
	/// <summary>
	/// Uses the same signed index and return rule as TryGetDetails; an unplaced element fills only
	/// label, length and both angles.
	/// </summary>
	public bool TryGetElementInfo(int index, out int kind, out double length, out double startAngle, out double endAngle, out double x, out string label, out bool mirrored, out bool showSuffix)
	{
		kind = -1;
		x = 0.0;
		length = 0.0;
		startAngle = 0.0;
		endAngle = 0.0;
		label = string.Empty;
		mirrored = false;
		showSuffix = false;
		bool placed = index >= 0;
		if (!placed)
		{
			index = -1 - index;
		}
		if (!this.HasItems() || index < 0 || index >= this.items.GetCount())
		{
			return false;
		}
		ReportRow row = (ReportRow)this.items.GetAt(index);
		if (placed)
		{
			kind = row.GetKind();
			x = row.GetX();
			label = row.GetLabel();
			length = row.GetLength();
			startAngle = row.StartAngle;
			endAngle = row.EndAngle;
			mirrored = row.Mirrored;
			showSuffix = row.ShowSuffix;
		}
		else
		{
			label = row.GetLabel();
			length = row.GetLength();
			startAngle = row.StartAngle;
			endAngle = row.EndAngle;
		}
		return placed;
	}
	/// <summary>
	/// The index must be a valid sheet index. For linear stock the remainder is the length of the
	/// first secondary row grouped under that sheet, or 0 if there is none: a 6000 sheet with a
	/// 1500 remainder gives 0.75. Otherwise the areas of the sheet's locked rows are summed and
	/// divided by sheet length times stock width: 2400000 over 3000 by 1000 gives 0.8.
	/// </summary>
	public double ComputeUtilization(int index)
	{
		IntList group = this.secondaryGroups[index];
		double remainder = (group.Count() > 0) ? this.secondaryItems.GetAt(group.GetItem(0)).GetLength() : 0.0;
		double sheetLength = this.Layout().GetSheet(index).GetLength();
		if (this.Session().GetStockWidth() == 0.0)
		{
			return 1.0 - remainder / sheetLength;
		}
		IntList placed = new IntList();
		this.FillPrimaryGroup(index, placed);
		double area = 0.0;
		for (int i = 0; i < placed.Count(); i++)
		{
			ReportRow row = (ReportRow)this.items.GetAt(placed.GetItem(i));
			area += row.ComputeArea();
		}
		return area / (sheetLength * this.Session().GetStockWidth());
	}
	/// <summary>
	/// Secondary items take plain indexes with no signed form and return true for any index below
	/// the count.
	/// </summary>
	public bool TryGetSecondaryItem(int index, out int kind, out double length, out double startAngle, out double x, out string label)
	{
		kind = -1;
		length = 0.0;
		startAngle = 0.0;
		x = 0.0;
		label = string.Empty;
		if (!this.HasItems() || index >= this.secondaryItems.GetCount())
		{
			return false;
		}
		ReportRow row = (ReportRow)this.secondaryItems.GetAt(index);
		kind = row.GetKind();
		x = row.GetX();
		label = row.GetLabel();
		length = row.GetLength();
		startAngle = row.StartAngle;
		return true;
	}
	public bool TryGetSecondaryItemDetails(int index, out int kind, out double width, out double length, out double x, out double y, out string label)
	{
		kind = -1;
		x = 0.0;
		y = 0.0;
		length = 0.0;
		width = 0.0;
		label = string.Empty;
		if (!this.HasItems() || index >= this.secondaryItems.GetCount())
		{
			return false;
		}
		ReportRow row = (ReportRow)this.secondaryItems.GetAt(index);
		kind = row.GetKind();
		x = row.GetX();
		y = row.GetY();
		label = row.GetLabel();
		// The row's width is reported as length and its length as width, as for an unflipped
		// primary row.
		length = row.GetWidth();
		width = row.GetLength();
		return true;
	}
	/// <summary>
	/// Fills the caller's list from the group through AssignFrom, or clears it when the sheet index
	/// is out of range.
	/// </summary>
	public void FillPrimaryGroup(int index, IntList target)
	{
		if (index >= 0 && index < this.primaryGroups.Count)
		{
			target.AssignFrom(this.primaryGroups[index]);
			return;
		}
		target.Clear();
	}
	public void FillSecondaryGroup(int index, IntList target)
	{
		if (index >= 0 && index < this.secondaryGroups.Count)
		{
			target.AssignFrom(this.secondaryGroups[index]);
			return;
		}
		target.Clear();
	}
	/// <summary>
	/// Returns the stored list itself, so any change to it alters the group until the next
	/// BuildGroups; returns null when the index is out of range.
	/// </summary>
	public IntList PrimaryGroup(int index)
	{
		if (index >= 0 && index < this.primaryGroups.Count)
		{
			return this.primaryGroups[index];
		}
		return null;
	}
	public IntList SecondaryGroup(int index)
	{
		if (index >= 0 && index < this.secondaryGroups.Count)
		{
			return this.secondaryGroups[index];
		}
		return null;
	}
	public int PrimaryGroupCount(int index)
	{
		if (index >= 0 && index < this.primaryGroups.Count)
		{
			return this.primaryGroups[index].Count();
		}
		return 0;
	}
	/// <summary>
	/// Returns -1 both for a bad sheet index and for a bad position.
	/// </summary>
	public int GetPrimaryGroupItem(int index, int position)
	{
		if (index >= 0 && index < this.primaryGroups.Count)
		{
			IntList group = this.primaryGroups[index];
			if (position >= 0 && position < group.Count())
			{
				return group.GetItem(position);
			}
			return -1;
		}
		else
		{
			return -1;
		}
	}
	/// <summary>
	/// Zero before any successful run, after a failed run and after Reset.
	/// </summary>
	public int SegmentCount()
	{
		return this.segmentCount;
	}
	public int LayoutCount()
	{
		return this.Layout().GetCount();
	}
	public Solver Solver()
	{
		return this.solver;
	}
	public Row CalcCache()
	{
		return this.calcCache;
	}
	public SortableItemList Items()
	{
		return this.items;
	}
	public SortableItemList SecondaryItems()
	{
		return this.secondaryItems;
	}
	public Layout Layout()
	{
		return this.layout;
	}
	public List<Candidate> Snapshots()
	{
		return this.snapshots;
	}
	public ICutTask Session()
	{
		return this.session;
	}
	public void SetSession(ICutTask task)
	{
		this.session = task;
	}
	public CalcResult LastResult()
	{
		return this.lastResult;
	}
	/// <summary>
	/// Zeroed at the start of each run, so it stays 0 after a failed or empty-input run.
	/// </summary>
	public double ElapsedSeconds()
	{
		return this.elapsedSeconds;
	}
	public IntList PrimaryLookup()
	{
		return this.primaryLookup;
	}
	public IntList SecondaryLookup()
	{
		return this.secondaryLookup;
	}
	public int MaxPairCount()
	{
		return this.maxPairCount;
	}
	/// <summary>
	/// Lowering the limit keeps keys already registered, so calls can fail at once if the count is
	/// already above the new value.
	/// </summary>
	public void SetMaxPairCount(int value)
	{
		this.maxPairCount = value;
	}
	public int MaxSecondaryPairCount()
	{
		return this.maxSecondaryPairCount;
	}
	public void SetMaxSecondaryPairCount(int value)
	{
		this.maxSecondaryPairCount = value;
	}
	/// <summary>
	/// True only once a successful run has stored at least one item.
	/// </summary>
	public bool HasItems()
	{
		return this.Items().GetCount() > 0;
	}
	public double Scale()
	{
		return this.scale;
	}
}
