using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using CutGLib;
using Xunit;
using static Behind;

/// <summary>
/// ExecuteLinear's jobs, run behind the licence check through the engine's own
/// ConstraintSolver (RunCalculation(true) in place of ExecuteLinear).
/// </summary>
public class LinearTests
{
    private static string Run(CutEngine engine)
    {
        return Manager(engine).RunCalculation(true);
    }

    [Fact]
    public void BarsGetEveryPieceOnceWithKerfAndTrims()
    {
        CutEngine engine = Engine();
        engine.SawWidth = 5;
        engine.TrimLeft = 10;
        engine.TrimRight = 10;
        engine.AddLinearStock(6000, 3);
        engine.AddLinearPart(2500, 2);
        engine.AddLinearPart(1200, 3);
        engine.AddLinearPart(800, 3);
        Assert.Equal("", Run(engine));
        Assert.Equal(8, engine.PlacedPartCount);
        Assert.Equal(2, engine.UsedLinearStockCount);

        var cuts = new List<string>();
        for (int i = 0; i < engine.GetLinearCutsCount(); i++)
        {
            Assert.True(engine.GetLinearCut(i, out int stock, out double location));
            cuts.Add(stock + ":" + location);
        }
        var stockCuts = new List<string>();
        for (int stock = 0; stock < engine.LinearStockCount; stock++)
            for (int k = 0; engine.GetLinearStockCut(stock, k, out double location); k++)
                stockCuts.Add(stock + ":" + location);
        Assert.Equal(cuts, stockCuts);
        var onStock = new SortedDictionary<int, SortedDictionary<double, double>>();
        for (int i = 0; i < 8; i++)
        {
            Assert.True(engine.GetResultLinearPart(i, out int stock, out double length, out double x));
            Assert.True(engine.GetLinearStockInfo(stock, out double bar, out bool active) && active);
            Assert.True(x >= 10 && x + length <= bar - 10);
            Assert.Contains(stock + ":" + (x + length), cuts);
            if (!onStock.ContainsKey(stock))
                onStock[stock] = new SortedDictionary<double, double>();
            onStock[stock].Add(x, length);
        }
        Assert.Equal(2, onStock.Count);
        int stocksInLayouts = 0;
        for (int layout = 0; layout < engine.LayoutCount; layout++)
        {
            Assert.True(engine.GetLayoutInfo(layout, out int first, out int count));
            stocksInLayouts += count;
            double used = 0;
            foreach (double length in onStock[first].Values)
                used += length;
            Assert.Equal(used / 6000, engine.GetLayoutFillRatio(layout), 6);
        }
        Assert.Equal(2, stocksInLayouts);
        foreach (var bar in onStock)
        {
            double end = 10, used = 0;
            bool first = true;
            foreach (var piece in bar.Value)
            {
                Assert.Equal(first ? 10 : end + 5, piece.Key, 6);
                end = piece.Key + piece.Value;
                used += piece.Value + 5;
                first = false;
            }
            Assert.True(engine.GetRemainingPartCountOnStock(bar.Key) > 0);
            int rest = engine.GetRemainingPartIndexOnStock(bar.Key, 0);
            Assert.True(engine.GetRemainingLinearPart(rest, out int stock, out double length, out double x));
            Assert.Equal(bar.Key, stock);
            Assert.Equal(6000 - 20 - used, length, 6);
            Assert.Equal(end + 5, x, 6);
        }
    }

    [Fact]
    public void BarsOfTwoLengthsAreBothUsedWhenNeeded()
    {
        CutEngine engine = Engine();
        engine.AddLinearStock(3000, 1);
        engine.AddLinearStock(2000, 1);
        engine.AddLinearPart(2500, 1);
        engine.AddLinearPart(1800, 1);
        Assert.Equal("", Run(engine));
        Assert.Equal(2, engine.PlacedPartCount);
        Assert.Equal(2, engine.UsedLinearStockCount);
        Assert.True(engine.GetResultLinearPart(0, out int stock, out double length, out double x));
        Assert.True(engine.GetLinearStockInfo(stock, out double bar, out bool active));
        Assert.Equal(3000, bar);
    }

    [Fact]
    public void PartLongerThanEveryBarFails()
    {
        CutEngine engine = Engine();
        engine.TrimLeft = 10;
        engine.AddLinearStock(6000, 2);
        engine.AddLinearPart(5995, 1);
        Assert.Equal("-142427691", Run(engine));
        Assert.Equal(0, engine.PlacedPartCount);
    }

    [Fact]
    public void TooFewBarsFailInCompleteModeAndLeaveAPieceUnplacedOtherwise()
    {
        CutEngine engine = Engine();
        engine.AddLinearStock(1000, 1);
        engine.AddLinearPart(600, 2);
        Assert.Equal("", Run(engine));
        Assert.Equal(1, engine.PlacedPartCount);
        Assert.NotEqual(engine.GetResultLinearPart(0, out int stock, out double length, out double x),
            engine.GetResultLinearPart(1, out stock, out length, out x));
        engine.CompleteMode = true;
        Assert.NotEqual("", Run(engine));
        // Nothing of the run before stays.
        Assert.Equal(0, engine.PlacedPartCount);
        Assert.Equal(0, engine.GetPartCountOnStock(0));
        Assert.Equal(0, engine.GetRemainingPartCountOnStock(0));
    }

    [Fact]
    public void EqualAngledEndsShareACutWithCrossSection()
    {
        double[] starts = new double[2], rests = new double[2];
        for (int pass = 0; pass < 2; pass++)
        {
            CutEngine engine = Engine();
            engine.SawWidth = 5;
            engine.CrossSection = pass == 0 ? 0 : 50;
            engine.AddLinearStock(3000, 1);
            engine.AddLinearPart(1000, 2, 45, 45);
            Assert.Equal("", Run(engine));
            Assert.Equal(2, engine.PlacedPartCount);
            Assert.True(engine.GetResultLinearPart(1, out int stock, out double length, out starts[pass]));
            // Both cuts of a piece run inside it.
            for (int cut = 0; cut < 2; cut++)
            {
                Assert.True(engine.GetPartCut(1, cut, out stock, out double x1, out double y1, out double x2, out double y2));
                Assert.InRange(System.Math.Min(x1, x2), starts[pass], starts[pass] + length);
                Assert.InRange(System.Math.Max(x1, x2), starts[pass], starts[pass] + length);
            }
            // The second piece's start cut is the first piece's end cut one kerf on.
            Assert.True(engine.GetPartCut(0, 1, out stock, out double u1, out double v1, out double u2, out double v2));
            Assert.True(engine.GetPartCut(1, 0, out stock, out double w1, out double z1, out double w2, out double z2));
            Assert.Equal(new[] { u1 + 5, v1, u2 + 5, v2 }, new[] { w1, z1, w2, z2 });
            Assert.True(engine.GetRemainingLinearPart(0, out stock, out rests[pass], out double x));
        }
        // Through a 50 high profile the 45 degree cut runs 50: the second piece starts 50 earlier and
        // the remainder, measured to the long point of its angled start, gains 50 twice.
        Assert.Equal(1005, starts[0], 6);
        Assert.Equal(955, starts[1], 6);
        Assert.Equal(990, rests[0], 6);
        Assert.Equal(1090, rests[1], 6);

        // A square start after an angled end shares no cut and gets its own.
        CutEngine mixed = Engine();
        mixed.SawWidth = 4;
        mixed.CrossSection = 40;
        mixed.AddLinearStock(3000, 1);
        mixed.AddLinearPart(1000, 2, 45, 45);
        mixed.AddLinearPart(600, 1, 90, 60);
        Assert.Equal("", Run(mixed));
        var cuts = new List<double>();
        for (int k = 0; mixed.GetLinearStockCut(0, k, out double location); k++)
            cuts.Add(location);
        Assert.Equal(new double[] { 0, 1000, 1964, 1968, 2568 }, cuts);
        Assert.Equal(5, mixed.GetLinearCutsCount());
    }

    [Fact]
    public void AnglesWithinADegreeShareACutUnlessExactAngle()
    {
        for (int pass = 0; pass < 2; pass++)
        {
            CutEngine engine = Engine();
            engine.CrossSection = 50;
            engine.LinearExactAngle = pass == 1;
            engine.AddLinearStock(3000, 1);
            engine.AddLinearPart(1000, 1, 45, 45);
            engine.AddLinearPart(1000, 1, 45.5, 45.5);
            Assert.Equal("", Run(engine));
            double[] starts = new double[2];
            for (int i = 0; i < 2; i++)
                Assert.True(engine.GetResultLinearPart(i, out int stock, out double length, out starts[i]));
            // Shared, the cut saves the shorter run: 50 / tan 45.5 = 49.13.
            Assert.Equal(pass == 0 ? 950.87 : 1000, System.Math.Max(starts[0], starts[1]), 6);
        }
    }

    [Fact]
    public void WasteStockFirstPiecesPerBarLayoutSizeAndShortRemainders()
    {
        CutEngine engine = Engine();
        engine.AddLinearStock(6000, 4);
        engine.AddLinearStock(2000, 1, "W", true);
        engine.AddLinearPart(900, 10);
        engine.LinearMaxSizePerStock = 3;
        engine.MaxLayoutSize = 2;
        engine.WasteSizeMin = 500;
        Assert.Equal("", Run(engine));
        Assert.Equal(10, engine.PlacedPartCount);
        Assert.True(engine.GetLinearStockInfo(4, out double length, out bool active) && active);
        Assert.Equal(2, engine.GetPartCountOnStock(4));
        // 200 left on the waste bar is shorter than WasteSizeMin: no remainder.
        Assert.Equal(0, engine.GetRemainingPartCountOnStock(4));
        for (int stock = 0; stock < 4; stock++)
            Assert.True(engine.GetPartCountOnStock(stock) <= 3);
        for (int layout = 0; layout < engine.LayoutCount; layout++)
            Assert.True(engine.GetLayoutInfo(layout, out int first, out int count) && count <= 2);
    }

    [Fact]
    public void CallbackThatSetsStopEndsTheRun()
    {
        int calls = 0;
        CutEngine engine = Engine();
        engine.AddLinearStock(6000, 20);
        engine.AddLinearPart(450, 100);
        Manager(engine).CalcCallback = (ref bool stop) =>
        {
            calls++;
            stop = true;
        };
        Assert.Equal("", Run(engine));
        Assert.Equal(1, calls);
        Assert.True(engine.PlacedPartCount < 100);
        Manager(engine).CalcCallback = null;
        Assert.Equal("", Run(engine));
        Assert.Equal(100, engine.PlacedPartCount);
    }

    [Fact]
    public void PartCutsFollowThePiecesOrderedByLabel()
    {
        CutEngine engine = Engine();
        engine.SawWidth = 5;
        engine.AddLinearStock(3000, 1);
        engine.AddLinearPart(1400, 1, "X");
        engine.AddLinearPart(1400, 1, "A");
        Assert.Equal("", Run(engine));
        for (int i = 0; i < 2; i++)
        {
            Assert.True(engine.GetResultLinearPart(i, out int stock, out double length, out double x));
            Assert.True(engine.GetPartCut(i, 0, out int cutStock, out double x1, out double y1, out double x2, out double y2));
            Assert.Equal(x, x1, 6);
        }
    }

    [Theory]
    [InlineData(2, new[] { 543, 453, 402 })]
    [InlineData(1, new[] { 600, 400 })]
    [InlineData(2, new[] { 700, 700, 300, 300 })]
    [InlineData(3, new[] { 600, 600, 600 })]
    [InlineData(3, new[] { 800, 600, 400, 300 })]
    public void PartitionBoundIsTheL2BoundOfTheFreeItemsPlusTheUsedBars(int bound, int[] sizes)
    {
        // As PathSearch.Step: the reduction first (800 cannot share with 300 and takes a bar), then the bound.
        SolutionState state = new SolutionState(1000);
        foreach (int size in sizes)
            state.Add(size);
        state.BeginSearch();
        new CostModel { State = state }.Compute();
        PartitionCalculator partitioner = new PartitionCalculator { State = state };
        partitioner.Compute();
        Assert.Equal(bound, partitioner.GetResult());
    }

    [Fact]
    public void BoundEstimatorCountsMediumPartsThatFindNoLargePartner()
    {
        SolutionState state = new SolutionState(1000);
        foreach (int size in new[] { 600, 450, 450 })
        {
            state.Add(size);
        }
        state.BeginSearch();
        BoundEstimator estimator = new BoundEstimator { State = state };
        estimator.Compute();
        Assert.Equal(2, estimator.GetBound());
    }

    [Theory]
    [InlineData(4, new[] { 350, 328, 324, 304, 283, 256, 201, 194, 183, 151, 151 })]
    [InlineData(1, new[] { 350 })]
    public void WordWrapperPacksEveryPieceInTheFewestBars(int bars, int[] sizes)
    {
        // The search, limited to 10 backtracks, reaches 4 bars of 715 for the eleven pieces through the greedy
        // passes that finish a nested reduction over the pieces it leaves free; a single piece takes one bar.
        SolutionState state = new SolutionState(715);
        foreach (int size in sizes)
            state.Add(size);
        state.BeginSearch();
        WordWrapper wrapper = new WordWrapper { workspace = state };
        wrapper.SetTimeLimit(5000);
        Stopwatch watch = Stopwatch.StartNew();
        wrapper.Run();
        // One pass solves it, so Run ends long before the time limit.
        Assert.True(watch.ElapsedMilliseconds < 2500);
        Assert.Equal(bars, state.BinCount());
        Assert.Equal(0, state.Unassigned());
        for (int bar = 0; bar < bars; bar++)
            Assert.True(state.BinLoads().GetItem(bar) <= 715);
    }
}
