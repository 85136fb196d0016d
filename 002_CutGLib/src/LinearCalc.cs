using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// The linear calculation that ExecuteLinear runs: the pieces (Items) go onto the bars (Layout)
/// through ParallelSolver, one PathSearch job per bar length, in integers of 1/unitX. A piece takes
/// its length plus the saw kerf; a bar offers its length less both trims plus one kerf (no cut after
/// the last piece). Afterwards each bar's pieces are chained so that neighbouring angled ends cut at
/// the same angle share one cut, which shortens the material used by the run of that cut. An angle
/// is that of the cut line to the bar, as ReportRow draws it: equal angles are parallel cuts.
/// </summary>
[ComVisible(false)]
internal sealed class LinearCalc : CalcSuccess
{
    private sealed class Piece
    {
        public int Row;
        public int Length;
        public int Shared;
        public double Start;
        public double End;
        public bool Turned;
        public bool Flipped;
    }

    private int Scale(double value)
    {
        return (int)Math.Round(value * unitX);
    }

    private double User(int value)
    {
        return value / unitX;
    }

    private static double Flip(double angle)
    {
        return angle <= 0.0 || angle == 90.0 ? angle : 180.0 - angle;
    }

    /// <summary>
    /// Length saved when a piece starting at angle follows a cut at previous: the run of the cut
    /// when both are angled and equal (within a degree unless ExactAngle).
    /// </summary>
    private int Saving(double previous, double angle)
    {
        int run = Math.Min(Run(angle), Run(previous));
        if (settings.ExactAngle ? !Distance.NearlyEqual(previous, angle) : Math.Abs(previous - angle) > 1.0)
            return 0;
        return run;
    }

    /// <summary>
    /// Length of an angled cut through the profile (CrossSection) along the bar, 0 for a square end.
    /// </summary>
    private int Run(double angle)
    {
        return Math.Abs(Scale(Distance.Run(angle, settings.CrossSection)));
    }

    /// <summary>
    /// The bar's pieces in cutting order: each next piece (turned and/or flipped where allowed) is
    /// the one that saves most at the previous cut, the longest first on a tie. Start and End are
    /// the angles as cut on the bar: turning end for end swaps the ends and flipping over the bar's
    /// axis slants them the other way, each giving 180 less the angle.
    /// </summary>
    private List<Piece> Chain(IntList rows)
    {
        List<Piece> result = new List<Piece>();
        List<int> left = new List<int>();
        for (int i = 0; i < rows.Count(); i++)
            left.Add(rows.GetItem(i));
        double previous = 0.0;
        while (left.Count > 0)
        {
            Piece best = null;
            int bestIndex = 0;
            for (int i = 0; i < left.Count; i++)
            {
                ReportRow row = (ReportRow)items.GetAt(left[i]);
                for (int variant = 0; variant < 4; variant++)
                {
                    bool turned = (variant & 1) != 0, flipped = (variant & 2) != 0;
                    if ((turned && !allowRotation) || (flipped && !settings.AllowFlipping))
                        continue;
                    double start = turned ? row.EndAngle : row.StartAngle, end = turned ? row.StartAngle : row.EndAngle;
                    Piece piece = new Piece
                    {
                        Row = left[i],
                        Length = Scale(row.GetLength()),
                        Turned = turned,
                        Flipped = flipped,
                        Start = turned != flipped ? Flip(start) : start,
                        End = turned != flipped ? Flip(end) : end
                    };
                    piece.Shared = result.Count == 0 ? 0 : Saving(previous, piece.Start);
                    if (best == null || piece.Shared > best.Shared)
                    {
                        best = piece;
                        bestIndex = i;
                    }
                }
            }
            result.Add(best);
            left.RemoveAt(bestIndex);
            previous = best.End;
        }
        return result;
    }

    private static string Signature(List<Piece> pieces)
    {
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        foreach (Piece p in pieces)
            text.Append(p.Length).Append('/').Append(p.Start).Append('/').Append(p.End).Append('/').Append(p.Turned).Append(p.Flipped).Append(';');
        return text.ToString();
    }

    /// <summary>
    /// The rows' pieces on the bars left (groupCounts per usable length), through ParallelSolver;
    /// the problem's Items() are indices into rows.
    /// </summary>
    private ProblemData Solve(List<int> rows, List<int> groupKeys, List<int> groupCounts, List<int> groupOrders, int kerf, SearchMonitor monitor)
    {
        ProblemData problem = new ProblemData();
        for (int g = 0; g < groupKeys.Count; g++)
            problem.AddGroup(groupKeys[g], groupCounts[g], groupOrders[g]);
        problem.SetLargeFirst(settings.UseLargeStockFirst);
        IntList counted = new IntList();
        foreach (int row in rows)
        {
            double length = items.GetAt(row).GetLength();
            problem.Add(Scale(length));
            counted.AddValue(settings.MaxSizePerStockThreshold <= 0.0 || length < settings.MaxSizePerStockThreshold ? 1 : 0);
        }
        problem.SetKerf(kerf);
        problem.LimitItems(maxCuts, counted);
        problem.BeginSearch();
        ParallelSolver search = new ParallelSolver();
        search.input = problem;
        search.Attach(monitor);
        search.RunTimed();
        if (problem.OverLimit())
        {
            // The exchanges of ChainSearch do not count pieces: keep to the limit with best fit alone.
            problem.ClearBins();
            CutPool pool = new CutPool();
            pool.workspace = problem;
            pool.Run();
        }
        return problem;
    }

    /// <summary>
    /// How many bars like bin b the problem's pieces and the bars left give.
    /// </summary>
    private static int Copies(ProblemData problem, int b, int bars)
    {
        IntList pattern = problem.BinItems(b);
        int result = bars;
        for (int i = 0; i < pattern.Count(); i++)
        {
            int size = problem.Sizes().GetItem(pattern.GetItem(i)), need = 0, have = 0;
            for (int j = 0; j < pattern.Count(); j++)
                if (problem.Sizes().GetItem(pattern.GetItem(j)) == size)
                    need++;
            for (int j = 0; j < problem.ItemCount(); j++)
                if (problem.Sizes().GetItem(j) == size)
                    have++;
            result = Math.Min(result, have / need);
        }
        return result;
    }

    public override bool Execute()
    {
        snapshots.Clear();
        int kerf = Scale(sawKerf), left = Scale(trimLeft), right = Scale(trimRight);
        int sheetCount = layout.GetSheetCount();
        // One stock group per usable length; a group holding waste stock is offered first.
        IntList keys = new IntList();
        List<int> groupKeys = new List<int>();
        List<int> groupCounts = new List<int>();
        List<int> groupOrders = new List<int>();
        for (int s = 0; s < sheetCount; s++)
        {
            int key = Scale(layout.GetSheet(s).GetWidth()) - left - right + kerf;
            keys.AddValue(key);
            int g = groupKeys.IndexOf(key);
            if (g == -1)
            {
                g = groupKeys.Count;
                groupKeys.Add(key);
                groupCounts.Add(0);
                groupOrders.Add(1);
            }
            groupCounts[g]++;
            if (layout.GetSheet(s).GetKind() == 1)
                groupOrders[g] = 0;
        }
        SearchMonitor monitor = new SearchMonitor();
        monitor.SetTimeLimit(timeLimit);
        monitor.SetCallback(callback);
        // The caller is asked once before the search; the jobs' threads only read its answer.
        monitor.IsCancelled();
        List<int> free = new List<int>();
        for (int i = 0; i < items.GetCount(); i++)
            free.Add(i);
        List<int> binKeys = new List<int>();
        List<IntList> binRows = new List<IntList>();
        // Layout minimisation: keep as many copies of one well filled bar of the solution as the pieces
        // and bars allow, then solve what is left again. Otherwise the solution is kept as it is.
        while (free.Count > 0)
        {
            ProblemData problem = Solve(free, groupKeys, groupCounts, groupOrders, kerf, monitor);
            int chosen = -1, copies = 0, fullest = 0;
            for (int b = 0; b < problem.BinCount(); b++)
                fullest = Math.Max(fullest, problem.BinLoads().GetItem(b));
            for (int b = 0; b < problem.BinCount() && priority > 0 && !monitor.IsCancelled(); b++)
            {
                // Among the bars filled within 5% of the fullest, the one with most copies.
                int count = Copies(problem, b, groupCounts[groupKeys.IndexOf(problem.BinCapacities().GetItem(b))]);
                if (problem.BinLoads().GetItem(b) * 20L >= fullest * 19L && count > copies)
                {
                    chosen = b;
                    copies = count;
                }
            }
            for (int b = 0; b < problem.BinCount(); b++)
            {
                if (chosen != -1 && b != chosen)
                    continue;
                IntList pattern = problem.BinItems(b);
                for (int copy = 0; copy < (chosen == -1 ? 1 : copies); copy++)
                {
                    IntList rows = new IntList();
                    for (int i = 0; i < pattern.Count(); i++)
                    {
                        int size = problem.Sizes().GetItem(pattern.GetItem(i)) - kerf;
                        rows.AddValue(chosen == -1 ? free[problem.Items().GetItem(pattern.GetItem(i))] : free.Find(r => Scale(items.GetAt(r).GetLength()) == size));
                        if (chosen != -1)
                            free.Remove(rows.GetItem(i));
                    }
                    binKeys.Add(problem.BinCapacities().GetItem(b));
                    binRows.Add(rows);
                    groupCounts[groupKeys.IndexOf(problem.BinCapacities().GetItem(b))]--;
                }
            }
            foreach (IntList rows in binRows)
                for (int i = 0; i < rows.Count(); i++)
                    free.Remove(rows.GetItem(i));
            if (chosen == -1)
                break;
        }

        if (free.Count > 0 && mode == CalcMode.Strict)
        {
            int longest = 0;
            for (int g = 0; g < groupKeys.Count; g++)
                longest = Math.Max(longest, groupKeys[g] - kerf);
            errorMessage = string.Format(StringTable.GetString(-142427691), items.GetAt(free[0]).GetLength(), User(longest));
            return false;
        }

        // Bars of one length take the sheets of that length in order (waste stock first), grouped by pattern.
        List<List<Piece>> chains = new List<List<Piece>>();
        List<string> signatures = new List<string>();
        for (int b = 0; b < binRows.Count; b++)
        {
            chains.Add(Chain(binRows[b]));
            signatures.Add(Signature(chains[b]));
        }
        List<int> bins = new List<int>();
        for (int b = 0; b < chains.Count; b++)
            bins.Add(b);
        bins.Sort((x, y) => string.CompareOrdinal(signatures[x], signatures[y]) != 0 ? string.CompareOrdinal(signatures[x], signatures[y]) : x.CompareTo(y));
        int[] sheetOfBin = new int[chains.Count];
        bool[] used = new bool[sheetCount];
        foreach (int b in bins)
        {
            int sheet = -1;
            for (int s = 0; s < sheetCount; s++)
                if (!used[s] && keys.GetItem(s) == binKeys[b]
                    && (sheet == -1 || layout.GetSheet(s).GetKind() == 1 && layout.GetSheet(sheet).GetKind() != 1))
                    sheet = s;
            used[sheet] = true;
            sheetOfBin[b] = sheet;
        }

        result = new CalcResult();
        segmentCount = 0;
        waste = 0.0;
        remainder = 0.0;
        string[] sheetSignatures = new string[sheetCount];
        double height = settings.CrossSection > 0.0 ? settings.CrossSection : 1.0;
        for (int b = 0; b < chains.Count; b++)
        {
            int sheet = sheetOfBin[b];
            StockSheet stock = layout.GetSheet(sheet);
            stock.SetActive(true);
            sheetSignatures[sheet] = signatures[b];
            best = stock;
            int position = left, end = left, endRun = 0;
            double endAngle = 0.0;
            for (int i = 0; i < chains[b].Count; i++)
            {
                Piece piece = chains[b][i];
                if (i > 0)
                    position = end + kerf - piece.Shared;
                ReportRow row = (ReportRow)items.GetAt(piece.Row);
                row.SetLocked(true);
                row.SetKind(sheet);
                row.SetX(User(position));
                row.SetY(0.0);
                // A turned (Mirrored) row is drawn and labelled with 180 less its angles.
                row.StartAngle = piece.Turned ? Flip(piece.Start) : piece.Start;
                row.EndAngle = piece.Turned ? Flip(piece.End) : piece.End;
                row.Mirrored = piece.Turned;
                row.ShowSuffix = piece.Flipped;
                segmentCount++;
                end = position + piece.Length;
                if (piece.Shared == 0 && (Run(piece.Start) != 0 || endRun != 0))
                    solver.AddPoint(sheet, User(position), piece.Start);
                endRun = Run(piece.End);
                solver.AddPoint(sheet, User(end), piece.End);
                // Each cut runs from the piece's long point inward: its y = 0 end lies the run further along the bar.
                double startRun = Distance.Run(piece.Start, settings.CrossSection), cutRun = Distance.Run(piece.End, settings.CrossSection);
                result.Add(piece.Row, sheet, User(position) + Math.Max(0.0, startRun), 0.0, User(position) + Math.Max(0.0, -startRun), height);
                result.Add(piece.Row, sheet, User(end) - Math.Max(0.0, -cutRun), 0.0, User(end) - Math.Max(0.0, cutRun), height);
                endAngle = piece.End;
            }
            // The end remainder starts one kerf after the short point of the last cut.
            int start = end + kerf - endRun;
            int length = Scale(stock.GetWidth()) - right - start;
            if (length <= 0)
                continue;
            if (length < Scale(minRemnant))
            {
                waste += User(length);
                continue;
            }
            ReportRow rest = new ReportRow(1.0, User(length));
            rest.SetLocked(true);
            rest.SetKind(sheet);
            rest.SetX(User(start));
            rest.StartAngle = endAngle;
            secondaryItems.Add(rest);
            remainder += User(length);
        }

        // One Candidate per run of consecutive used sheets of one stock with one pattern.
        Candidate current = null;
        for (int s = 0; s < sheetCount; s++)
        {
            StockSheet stock = layout.GetSheet(s);
            if (!stock.IsActive())
            {
                current = null;
                continue;
            }
            StockSheet previous = s > 0 ? layout.GetSheet(s - 1) : null;
            if (current != null && sheetSignatures[s] == sheetSignatures[s - 1] && previous.GetWidth() == stock.GetWidth()
                && previous.GetKind() == stock.GetKind() && previous.GetID() == stock.GetID()
                && (maxStockUse <= 0 || current.SheetCount < maxStockUse))
            {
                current.SheetCount++;
                continue;
            }
            current = new Candidate();
            current.FirstSheetIndex = s;
            current.SheetCount = 1;
            snapshots.Add(current);
        }
        return true;
    }
}
