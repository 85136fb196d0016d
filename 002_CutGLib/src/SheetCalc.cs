using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// The sheet calculation that Execute runs: places the parts on the sheets through NestingSolver and TreeLayout.
/// Stocks of one AddStock line are tried in turn (waste stocks first, then the largest first when
/// UseLargeStockFirst is set); NestingSolver builds the patterns for the parts still free, and every
/// pattern is cut guillotine fashion on its own sheet.
/// </summary>
[ComVisible(false)]
internal sealed class SheetCalc : CalcSuccess
{
    private readonly Stopwatch clock = new Stopwatch();
    private readonly List<int> free = new List<int>();

    public override bool Execute()
    {
        this.clock.Restart();
        this.snapshots.Clear();
        this.result = new CalcResult();
        this.segmentCount = 0;
        this.waste = 0d;
        this.remainder = 0d;
        this.free.Clear();
        for (int i = 0; i < this.items.GetCount(); i++)
        {
            this.free.Add(i);
        }
        foreach (int[] entry in this.StockEntries())
        {
            int used = 0;
            while (this.free.Count > 0 && used < entry[1])
            {
                int sheets = this.FillSheets(entry[0] + used, entry[1] - used);
                if (sheets == 0)
                {
                    break;
                }
                used += sheets;
            }
        }
        this.snapshots.Sort((a, b) => a.FirstSheetIndex.CompareTo(b.FirstSheetIndex));
        if (this.mode == CalcMode.Strict && this.free.Count > 0)
        {
            this.errorMessage = StringTable.GetString(-142427448);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Parts, kerf and remnant round up and the sheet rounds down, so a size finer than the unit
    /// never lets parts overlap or leave the sheet.
    /// </summary>
    private int Scale(double value, bool up = true)
    {
        return (int)(up ? Math.Ceiling(value * this.unitX - 1e-6) : Math.Floor(value * this.unitX + 1e-6));
    }

    /// <summary>
    /// Runs of identical stocks {first sheet, count}: waste stocks first, then by area when
    /// UseLargeStockFirst is set, else in AddStock order.
    /// </summary>
    private List<int[]> StockEntries()
    {
        List<int[]> entries = new List<int[]>();
        for (int i = 0; i < this.layout.GetSheetCount(); i++)
        {
            StockSheet sheet = this.layout.GetSheet(i);
            StockSheet first = entries.Count > 0 ? this.layout.GetSheet(entries[entries.Count - 1][0]) : null;
            if (first != null && first.GetWidth() == sheet.GetWidth() && first.GetHeight() == sheet.GetHeight() && first.GetKind() == sheet.GetKind() && first.GetID() == sheet.GetID())
            {
                entries[entries.Count - 1][1]++;
            }
            else
            {
                entries.Add(new int[] { i, 1 });
            }
        }
        List<int[]> ordered = new List<int[]>();
        foreach (int[] entry in entries)
        {
            // Insertion keeps AddStock order among equals.
            int at = ordered.Count;
            while (at > 0 && this.Before(entry, ordered[at - 1]))
            {
                at--;
            }
            ordered.Insert(at, entry);
        }
        return ordered;
    }

    private bool Before(int[] entry, int[] other)
    {
        StockSheet a = this.layout.GetSheet(entry[0]);
        StockSheet b = this.layout.GetSheet(other[0]);
        if (a.GetKind() != b.GetKind())
        {
            return a.GetKind() > b.GetKind();
        }
        return this.settings.UseLargeStockFirst && a.GetWidth() * a.GetHeight() > b.GetWidth() * b.GetHeight();
    }

    /// <summary>
    /// Places free parts on up to count sheets from firstSheet on and returns the sheets used.
    /// </summary>
    private int FillSheets(int firstSheet, int count)
    {
        StockSheet stock = this.layout.GetSheet(firstSheet);
        int width = this.Scale(stock.GetWidth() - this.trimLeft - this.trimRight, false);
        int height = this.Scale(stock.GetHeight() - this.settings.TrimTop - this.settings.TrimBottom, false);
        int kerf = this.Scale(this.sawKerf);
        List<int> rows = new List<int>();
        Dictionary<string, int> types = new Dictionary<string, int>();
        NestingSolver[] solvers = new NestingSolver[this.cutDirection == CalcMode.Automatic ? 2 : 1];
        for (int s = 0; s < solvers.Length; s++)
        {
            solvers[s] = new NestingSolver();
        }
        foreach (int index in this.free)
        {
            ReportRow row = (ReportRow)this.items.GetAt(index);
            // As added: GetLength() is the X side, GetWidth() the Y side; IsVisible() = rotatable.
            int w = this.Scale(row.GetLength());
            int h = this.Scale(row.GetWidth());
            if (!(w <= width && h <= height || row.IsVisible() && h <= width && w <= height))
            {
                continue;
            }
            string key = w + "x" + h + (row.IsVisible() ? "r" : "");
            if (!types.ContainsKey(key))
            {
                types.Add(key, types.Count);
            }
            rows.Add(index);
            foreach (NestingSolver nesting in solvers)
            {
                nesting.AddItem(w, h, types[key], row.IsVisible());
            }
        }
        if (rows.Count == 0)
        {
            return 0;
        }
        // MaxCutLevel 0 leaves the levels open; 8 is deeper than sheets of real parts go. More
        // than two levels need turning the sheet more than once (MinimizeSheetRotation).
        int depth = this.maxLayers > 0 ? this.maxLayers : 8;
        if (this.guillotine)
        {
            depth = Math.Min(depth, 2);
        }
        SheetPatterns best = null;
        NestingSolver chosen = null;
        bool verticalFirst = true;
        for (int s = 0; s < solvers.Length; s++)
        {
            // A horizontal plan packs columns side by side: its first cuts are vertical.
            bool columns = this.cutDirection == CalcMode.Automatic ? s == 0 : this.cutDirection == CalcMode.Vertical;
            // Simple mode (fewer layouts) runs only the aligned plans, which need more than two levels.
            solvers[s].Setup(kerf, this.Scale(this.minRemnant), true, true, columns, depth, count, this.maxStockUse, this.priority > 0 && depth > 2, false,
                (int)Math.Max(1L, this.timeLimit - this.clock.ElapsedMilliseconds), this.callback);
            // NestingSolver throws when a strip leaves a leftover on the sheet that IsValidGap
            // rejects, which the plans of more than two levels can build: the direction is planned
            // again in two levels, and places nothing if that throws too.
            try
            {
                try
                {
                    solvers[s].Run(width, height);
                }
                catch (Exception e) when (e.GetType() == typeof(Exception) && depth > 2)
                {
                    solvers[s].Setup(kerf, this.Scale(this.minRemnant), true, true, columns, 2, count, this.maxStockUse, false, false,
                        (int)Math.Max(1L, this.timeLimit - this.clock.ElapsedMilliseconds), this.callback);
                    solvers[s].Run(width, height);
                }
            }
            catch (Exception e) when (e.GetType() == typeof(Exception))
            {
                continue;
            }
            SheetPatterns found = solvers[s].GetLayout();
            if (best == null || Placed(found) > Placed(best) || Placed(found) == Placed(best) && found.Count() < best.Count())
            {
                best = found;
                chosen = solvers[s];
                verticalFirst = columns;
            }
        }
        if (best == null || Placed(best) == 0)
        {
            return 0;
        }
        for (int i = 0; i < best.Count(); i++)
        {
            this.CutSheet(chosen, best.GetSpec(i), firstSheet + i, width, height, verticalFirst, rows);
        }
        TreeWalker walker = new TreeWalker();
        List<Candidate> candidates = new List<Candidate>();
        walker.Layout = best;
        walker.SetOutput(candidates);
        walker.Limit = this.maxStockUse;
        walker.Walk(0, false);
        foreach (Candidate candidate in candidates)
        {
            candidate.FirstSheetIndex += firstSheet;
            this.snapshots.Add(candidate);
        }
        return best.Count();
    }

    private static int Placed(SheetPatterns found)
    {
        int placed = 0;
        for (int i = 0; i < found.Count(); i++)
        {
            placed += found.GetSpec(i).PlacedCount();
        }
        return placed;
    }

    /// <summary>
    /// Writes one pattern onto its sheet: part rows, offcut rows, the cuts and the cuts that free
    /// each part, all in user units and absolute on the stock.
    /// </summary>
    private void CutSheet(NestingSolver nesting, LayoutSpec spec, int sheet, int width, int height, bool verticalFirst, List<int> rows)
    {
        List<int[]> parts = new List<int[]>();
        List<int[]> cuts = new List<int[]>();
        List<int[]> offcuts = new List<int[]>();
        nesting.Place(spec, width, height, verticalFirst, parts, cuts, offcuts);
        double left = this.trimLeft;
        double top = this.settings.TrimTop;
        StockSheet stock = this.layout.GetSheet(sheet);
        stock.SetActive(true);
        foreach (int[] cut in cuts)
        {
            this.solver.AddLine(sheet, left + cut[0] / this.unitX, top + cut[1] / this.unitY, left + cut[2] / this.unitX, top + cut[3] / this.unitY);
        }
        double area = 0d;
        foreach (int[] part in parts)
        {
            int index = rows[part[0]];
            ReportRow row = (ReportRow)this.items.GetAt(index);
            row.SetLocked(true);
            row.SetKind(sheet);
            row.SetX(left + part[1] / this.unitX);
            row.SetY(top + part[2] / this.unitY);
            if (part[5] != 0)
            {
                row.Flip();
            }
            area += row.GetLength() * row.GetWidth();
            for (int side = 6; side < 10; side++)
            {
                if (part[side] >= 0)
                {
                    int[] cut = cuts[part[side]];
                    this.result.Add(index, sheet, left + cut[0] / this.unitX, top + cut[1] / this.unitY, left + cut[2] / this.unitX, top + cut[3] / this.unitY);
                }
            }
            this.free.Remove(index);
            this.segmentCount++;
        }
        foreach (int[] offcut in offcuts)
        {
            ReportRow row = new ReportRow(offcut[3] / this.unitY, offcut[2] / this.unitX);
            row.SetLocked(true);
            row.SetKind(sheet);
            row.SetX(left + offcut[0] / this.unitX);
            row.SetY(top + offcut[1] / this.unitY);
            this.secondaryItems.Add(row);
            this.remainder += row.GetLength() * row.GetWidth();
        }
        this.waste += stock.GetWidth() * stock.GetHeight() - area;
        this.best = stock;
    }
}
