using System;
using System.Collections.Generic;
using System.Reflection;
using CutGLib;
using Xunit;
using static Behind;

/// <summary>
/// The sheet job (Execute) behind the licence check: the engine's own ConstraintSolver runs the
/// calculation in place of Execute, and the results are read through CutEngine's getters.
/// </summary>
public class SheetTests
{
    private const double Saw = 4, Trim = 10, SheetW = 2440, SheetH = 1220;

    private static CutEngine Engine()
    {
        CutEngine engine = Behind.Engine();
        engine.SawWidth = Saw;
        engine.TrimLeft = engine.TrimRight = engine.TrimTop = engine.TrimBottom = Trim;
        return engine;
    }

    /// <summary>
    /// A small sheet job: two 2440 × 1220 sheets, 600 × 400 ×6 rotatable, 1000 × 500 ×2 not.
    /// </summary>
    private static CutEngine Solved()
    {
        CutEngine engine = Engine();
        engine.AddStock(SheetW, SheetH, 2, "S");
        engine.AddPart(600, 400, 6, true, "A");
        engine.AddPart(1000, 500, 2, false, "B");
        Assert.Equal("", Manager(engine).RunCalculation(false));
        return engine;
    }

    private static List<double[]> Parts(CutEngine engine)
    {
        // {stock, x, y, width as placed, height as placed}
        List<double[]> parts = new List<double[]>();
        for (int i = 0; i < engine.PartCount; i++)
        {
            int stock;
            double w, h, x, y;
            bool rotated;
            Assert.True(engine.GetResultPart(i, out stock, out w, out h, out x, out y, out rotated));
            parts.Add(rotated ? new[] { stock, x, y, h, w } : new[] { stock, x, y, w, h });
        }
        return parts;
    }

    private static bool Overlap(double[] a, double[] b)
    {
        return a[0] == b[0] && a[1] < b[1] + b[3] - 1e-6 && b[1] < a[1] + a[3] - 1e-6 && a[2] < b[2] + b[4] - 1e-6 && b[2] < a[2] + a[4] - 1e-6;
    }

    [Fact]
    public void EveryPartIsPlacedOnceInsideTheTrimsWithoutOverlap()
    {
        CutEngine engine = Solved();
        Assert.Equal(8, engine.PlacedPartCount);
        List<double[]> parts = Parts(engine);
        for (int i = 0; i < parts.Count; i++)
        {
            double[] p = parts[i];
            Assert.True(p[1] >= Trim && p[2] >= Trim && p[1] + p[3] <= SheetW - Trim + 1e-6 && p[2] + p[4] <= SheetH - Trim + 1e-6);
            for (int j = 0; j < i; j++)
            {
                Assert.False(Overlap(p, parts[j]));
            }
            int stock;
            double w, h, x, y;
            bool rotated;
            engine.GetResultPart(i, out stock, out w, out h, out x, out y, out rotated);
            // The size comes back as given; the flag says how it lies.
            Assert.Equal(i < 6 ? 600 : 1000, w);
            Assert.Equal(i < 6 ? 400 : 500, h);
            if (i >= 6)
            {
                Assert.False(rotated);
            }
        }
    }

    [Fact]
    public void RemaindersAndPartsShareNoArea()
    {
        CutEngine engine = Solved();
        List<double[]> parts = Parts(engine);
        Assert.True(engine.RemainingPartCount > 0);
        for (int i = 0; i < engine.RemainingPartCount; i++)
        {
            int stock;
            double w, h, x, y;
            Assert.True(engine.GetRemainingPart(i, out stock, out w, out h, out x, out y));
            double[] r = { stock, x, y, w, h };
            Assert.True(x >= Trim && y >= Trim && x + w <= SheetW - Trim + 1e-6 && y + h <= SheetH - Trim + 1e-6);
            Assert.DoesNotContain(parts, p => Overlap(p, r));
        }
    }

    [Fact]
    public void LayoutInfoGroupsIdenticalSheets()
    {
        CutEngine engine = Engine();
        engine.AddStock(SheetW, SheetH, 5);
        engine.AddPart(2000, 1000, 3, false);
        Assert.Equal("", Manager(engine).RunCalculation(false));
        // One part a sheet: three sheets cut alike.
        Assert.Equal(3, engine.UsedStockCount);
        Assert.Equal(1, engine.LayoutCount);
        int first, count;
        Assert.True(engine.GetLayoutInfo(0, out first, out count));
        Assert.Equal(0, first);
        Assert.Equal(3, count);
    }

    [Fact]
    public void StockCutsLieInsideTheSheetAndTrimCutsOnTheTrims()
    {
        CutEngine engine = Solved();
        for (int s = 0; s < engine.UsedStockCount; s++)
        {
            Assert.True(engine.GetStockCutCount(s) > 0);
            for (int c = 0; c < engine.GetStockCutCount(s); c++)
            {
                double x1, y1, x2, y2;
                Assert.True(engine.GetStockCut(s, c, out x1, out y1, out x2, out y2));
                Assert.True(x1 == x2 || y1 == y2);
                Assert.True(Math.Min(x1, x2) >= Trim && Math.Max(x1, x2) <= SheetW - Trim && Math.Min(y1, y2) >= Trim && Math.Max(y1, y2) <= SheetH - Trim);
            }
            Assert.True(engine.GetStockTrimCutCount(s) > 0);
            for (int c = 0; c < engine.GetStockTrimCutCount(s); c++)
            {
                double x1, y1, x2, y2;
                Assert.True(engine.GetStockTrimCut(s, c, out x1, out y1, out x2, out y2));
                Assert.True(x1 == x2 && (x1 == Trim || x1 == SheetW - Trim) || y1 == y2 && (y1 == Trim || y1 == SheetH - Trim));
            }
        }
    }

    [Fact]
    public void PartCutsRunAlongThePartSides()
    {
        CutEngine engine = Solved();
        List<double[]> parts = Parts(engine);
        for (int i = 0; i < parts.Count; i++)
        {
            double[] p = parts[i];
            Assert.True(engine.GetPartCutsCount(i) > 0);
            for (int c = 0; c < engine.GetPartCutsCount(i); c++)
            {
                int stock;
                double x1, y1, x2, y2;
                Assert.True(engine.GetPartCut(i, c, out stock, out x1, out y1, out x2, out y2));
                Assert.Equal(p[0], stock);
                // A cut starts where the saw meets the part: on its right or lower side, or a saw
                // width before its left or upper side, and spans that side.
                bool vertical = x1 == x2 && (x1 == p[1] + p[3] || x1 == p[1] - Saw) && Math.Min(y1, y2) <= p[2] && Math.Max(y1, y2) >= p[2] + p[4];
                bool horizontal = y1 == y2 && (y1 == p[2] + p[4] || y1 == p[2] - Saw) && Math.Min(x1, x2) <= p[1] && Math.Max(x1, x2) >= p[1] + p[3];
                Assert.True(vertical || horizontal);
            }
        }
        int s;
        double a, b, d, e;
        Assert.False(engine.GetPartCut(parts.Count, 0, out s, out a, out b, out d, out e));
    }

    [Fact]
    public void FillRatioIsPartAreaOverSheetArea()
    {
        CutEngine engine = Solved();
        List<double[]> parts = Parts(engine);
        for (int l = 0; l < engine.LayoutCount; l++)
        {
            int first, count;
            engine.GetLayoutInfo(l, out first, out count);
            double area = 0;
            parts.FindAll(p => p[0] == first).ForEach(p => area += p[3] * p[4]);
            Assert.Equal(area / (SheetW * SheetH), engine.GetLayoutFillRatio(l), 6);
        }
    }

    [Fact]
    public void CutDirectionSetsTheFirstCut()
    {
        for (int vertical = 0; vertical < 2; vertical++)
        {
            CutEngine engine = Engine();
            if (vertical == 1)
            {
                engine.SetVerticalCutDirection();
            }
            else
            {
                engine.SetHorizontalCutDirection();
            }
            engine.AddStock(SheetW, SheetH, 2);
            engine.AddPart(600, 400, 6, true);
            engine.AddPart(1000, 500, 2, false);
            Assert.Equal("", Manager(engine).RunCalculation(false));
            for (int s = 0; s < engine.UsedStockCount; s++)
            {
                double x1, y1, x2, y2;
                Assert.True(engine.GetStockCut(s, 0, out x1, out y1, out x2, out y2));
                Assert.Equal(vertical == 1, x1 == x2);
            }
        }
    }

    [Fact]
    public void LayoutMinimizationWithTwoCutLevelsPlacesEveryPart()
    {
        CutEngine engine = Run(false, e =>
        {
            e.UseLayoutMinimization = true;
            e.MaxCutLevel = 2;
            e.AddStock(SheetW, SheetH, 3);
            e.AddPart(600, 400, 6, true);
            e.AddPart(1000, 500, 2, false);
        });
        Assert.Equal(8, engine.PlacedPartCount);
    }

    [Fact]
    public void PartsMeasuredFinerThanTheSolverUnitDoNotOverlap()
    {
        // 600.5 × 400.25 is too large an area for hundredths, so the run counts in tenths.
        CutEngine engine = Run(false, e =>
        {
            e.AddStock(SheetW, SheetH, 2);
            e.AddPart(400.25, 600.5, 10, false);
        });
        List<double[]> parts = Parts(engine);
        for (int i = 0; i < parts.Count; i++)
        {
            Assert.True(parts[i][1] + parts[i][3] <= SheetW && parts[i][2] + parts[i][4] <= SheetH);
            for (int j = 0; j < i; j++)
            {
                Assert.False(Overlap(parts[i], parts[j]));
            }
        }
    }

    [Fact]
    public void WasteSizeMinLeavesNoShorterLeftoverAndPlacesOnlyWhatMeetsIt()
    {
        // Two 600 × 1000 parts side by side leave 50 of the 1250 width, one above the other 440 of
        // the 2440 height: under a minimum of 450 one part is placed and the other is not.
        CutEngine engine = Run(false, e =>
        {
            e.WasteSizeMin = 450;
            e.AddStock(1250, 2440);
            e.AddPart(600, 1000, 2, false);
        });
        Assert.Equal(1, engine.PlacedPartCount);
        Assert.True(engine.RemainingPartCount > 0);
        for (int i = 0; i < engine.RemainingPartCount; i++)
        {
            int stock;
            double w, h, x, y;
            Assert.True(engine.GetRemainingPart(i, out stock, out w, out h, out x, out y));
            Assert.True(w >= 450 && h >= 450);
        }
    }

    [Fact]
    public void WasteSizeMinWithOneCutDirectionStillPlacesEveryPart()
    {
        // Planned in more than two levels, these parts come out in a strip that leaves a leftover
        // under the minimum.
        CutEngine engine = Run(false, e =>
        {
            e.SawWidth = Saw;
            e.WasteSizeMin = 150;
            e.SetVerticalCutDirection();
            e.AddStock(SheetW, SheetH, 30);
            e.AddPart(660, 760, 9, true);
            e.AddPart(690, 150, 5, true);
            e.AddPart(290, 150, 9, true);
            e.AddPart(970, 220, 2, true);
            e.AddPart(1100, 170, 6, true);
        });
        Assert.Equal(31, engine.PlacedPartCount);
    }

    [Fact]
    public void CompleteModeFailsWhenTheSheetsRunOut()
    {
        CutEngine engine = Engine();
        engine.CompleteMode = true;
        engine.AddStock(1000, 1000, 1);
        engine.AddPart(600, 600, 3, true);
        Assert.NotEqual("", Manager(engine).RunCalculation(false));
    }
}
