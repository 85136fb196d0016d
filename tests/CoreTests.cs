using System;
using System.Reflection;
using CutGLib;
using Xunit;
using static Behind;

/// <summary>
/// Issue 3: input, settings, licence, hardware code, Clear and Version through CutEngine. Runs
/// behind the licence check reach the engine's own ConstraintSolver (private field Manager).
/// </summary>
public class CoreTests
{
    [Fact]
    public void HardwareCodeIsStable()
    {
        CutEngine engine = new CutEngine();
        string code = engine.ComputerHardwareCode();
        Assert.False(string.IsNullOrEmpty(code));
        Assert.Equal(code, new CutEngine().ComputerHardwareCode());
    }

    [Fact]
    public void LicenceKeysAreRefusedAndExecuteReturnsTheRefusal()
    {
        CutEngine engine = new CutEngine();
        engine.SetComputerLicenseKey("AAAA-BBBB-CCCC-DDDD");
        engine.SetSiteLicenseKey("AAAA-BBBB-CCCC-DDDD");
        engine.RegisterComputerLicenseKey(engine.ComputerHardwareCode(), "AAAA-BBBB-CCCC-DDDD");
        Assert.True(engine.LoadRegisteredComputerLicenseKey());
        Assert.False(engine.AddStock(1000, 500));
        Assert.False(engine.AddPart(100, 100));
        Assert.Equal(StringTable.GetString(-142441729), engine.Execute());
        Assert.Equal(StringTable.GetString(-142441729), engine.ExecuteLinear());
        Assert.Equal(0, engine.PlacedPartCount);
        Assert.Equal(0, engine.StockCount);
        Assert.Equal(LicenseKeys.GetLicenseLevel(), engine.MaxPartSizes);
    }

    [Fact]
    public void UnlicensedLimits()
    {
        CutEngine engine = new CutEngine();
        Assert.Equal(0, engine.MaxPartSizes);
        Assert.Equal(0, engine.MaxSizeSizes);
    }

    [Fact]
    public void SettingsKeepWhatIsSet()
    {
        CutEngine engine = new CutEngine();
        engine.MaxDecimalPoint = 9;
        Assert.Equal(6, engine.MaxDecimalPoint);
        engine.MaxDecimalPoint = -1;
        Assert.Equal(0, engine.MaxDecimalPoint);
        engine.UseLayoutMinimization = true;
        Assert.True(engine.UseLayoutMinimization);
        ICutTask task = Manager(engine).Session();
        Assert.Equal(100, task.GetPriority());
        engine.UseLayoutMinimization = false;
        Assert.Equal(0, task.GetPriority());
        engine.SawWidth = 3.5;
        engine.WasteSizeMin = 20;
        engine.CompleteMode = true;
        engine.TrimTop = 7;
        Assert.Equal(3.5, engine.SawWidth);
        Assert.Equal(3.5, task.GetSawKerf());
        Assert.Equal(20, task.GetMinRemnant());
        Assert.Equal(CalcMode.Strict, task.GetCalcMode());
        Assert.Equal(7, task.GetSettings().TrimTop);
        engine.SetHorizontalCutDirection(true);
        Assert.Equal(CalcMode.Horizontal, task.GetCutDirection());
        Assert.Equal(1, task.GetEdgeMode());
    }

    [Fact]
    public void ClearEmptiesTheInputAndTheLastResult()
    {
        CutEngine engine = Engine();
        engine.SawWidth = 4;
        engine.AddLinearStock(1000, 2);
        engine.AddLinearPart(300, 3);
        Assert.Equal(3, engine.PartCount);
        Assert.Equal("", Manager(engine).RunCalculation(true));
        Assert.Equal(3, engine.PlacedPartCount);
        Assert.True(engine.GetPartCountOnStock(0) > 0);
        engine.Clear();
        Assert.Equal(0, engine.PartCount);
        Assert.Equal(0, engine.PlacedPartCount);
        Assert.Equal(0, engine.StockCount);
        Assert.Equal(0, engine.GetPartCountOnStock(0));
        Assert.Equal(0, engine.GetLinearCutsCount());
        Assert.Equal(0, Manager(engine).Session().GetStocks().GetCount());
        Assert.Equal(StringTable.GetString(-142427448), Manager(engine).RunCalculation(false));
        Assert.Equal(4, engine.SawWidth);
    }

    [Fact]
    public void VersionIsHidden()
    {
        Assert.Equal("-142441775", new CutEngine().Version);
    }

    [Fact]
    public void AddRefusesBadSizesAndSizesPastTheLimit()
    {
        CutEngine engine = new CutEngine();
        Manager(engine).SetMaxPairCount(5);
        Manager(engine).SetMaxSecondaryPairCount(2);
        Assert.False(engine.AddPart(0, 10));
        Assert.False(engine.AddPart(10, -1));
        Assert.False(engine.AddPart(double.NaN, 10));
        Assert.False(engine.AddStock(1000, 0));
        Assert.False(engine.AddLinearPart(double.PositiveInfinity, 1, 45, 45));
        for (int i = 1; i <= 5; i++)
        {
            Assert.True(engine.AddPart(10 * i, 10));
        }
        Assert.True(engine.AddPart(10, 10, 4));
        Assert.False(engine.AddPart(60, 10));
        Assert.True(engine.AddStock(1000, 500));
        Assert.True(engine.AddStock(2000, 500));
        Assert.False(engine.AddStock(3000, 500));
        Assert.Equal(9, engine.PartCount);
    }

    [Fact]
    public void RunWithoutPartsReturnsTheNoPartsText()
    {
        CutEngine engine = Engine();
        engine.AddStock(1000, 500);
        Assert.Equal(StringTable.GetString(-142427448), Manager(engine).RunCalculation(false));
    }

    [Fact]
    public void PartCountCountsQuantities()
    {
        CutEngine engine = Engine();
        engine.AddPart(100, 50, 3);
        engine.AddLinearPart(700, 2);
        engine.AddLinearPart(500, 4, 45, 90);
        Assert.Equal(9, engine.PartCount);
    }

    [Fact]
    public void PartLargerThanEveryStockFails()
    {
        CutEngine engine = Engine();
        engine.AddPart(100, 50);
        Assert.Equal("-142427691", Manager(engine).RunCalculation(false));
        engine.AddStock(1000, 500);
        engine.AddPart(400, 600, 1, false);
        Assert.Equal("-142427736", Manager(engine).RunCalculation(false));
        Assert.Equal(0, engine.PlacedPartCount);
    }

    [Fact]
    public void SessionPreparesTheRunData()
    {
        CutEngine engine = Engine();
        engine.MaxDecimalPoint = 3;
        engine.TrimLeft = 5;
        engine.TrimTop = 8;
        engine.AddStock(3000, 2000, 2, "S", true);
        engine.AddPart(2500, 1500, 2, true, "P");
        ICutTask task = Manager(engine).Session();
        task.PrepareInput();
        // 2500 x 1500 scaled by 1000 or 100 passes int: the unit drops to 10.
        Assert.Equal(10, task.GetUnitX());
        Assert.Equal(2000, task.GetStockWidth());

        SortableItemList items = new SortableItemList();
        task.FillItems(items);
        ReportRow row = (ReportRow)items.GetAt(1);
        Assert.Equal(2, items.GetCount());
        Assert.Equal(1, row.GetId());
        Assert.Equal(2500, row.GetLength());
        Assert.Equal(1500, row.GetWidth());
        Assert.True(row.IsVisible());
        Assert.Equal("P", row.GetLabel());

        Layout layout = new Layout(0, 0);
        task.FillLayout(layout);
        layout.GetSheet(1).SetActive(true);
        Assert.Equal(2, layout.SheetCount());
        Assert.Equal(1, layout.GetCount());
        Assert.Equal(1, layout.Sheet(0).GetKind());

        Row cache = new Row();
        task.StoreRows(layout, cache, 3, false);
        double x, y, w, h;
        Assert.Equal(0, cache.GetItemCount(0));
        Assert.Equal(2, cache.GetItemCount(1));
        Assert.True(cache.TryGetBounds(1, 1, out x, out y, out w, out h));
        Assert.Equal(new[] { 5.0, 8, 2995, 0 }, new[] { x, y, w, h });

        Solver solver = new Solver();
        solver.AddLine(1, 5, 1500.00049, 3000, 1500.00049);
        solver.Apply(10, 10, 3, layout);
        Assert.True(solver.LinearCuts().TryLocateBounds(0, out int sheet, out x, out y, out w, out h));
        Assert.Equal(new[] { 1.0, 5, 1500, 2995, 0 }, new[] { sheet, x, y, w, h });

        engine.Clear();
        engine.AddLinearStock(6000, 1);
        engine.AddLinearPart(2000, 1100);
        task.PrepareInput();
        // The 1100 pieces add up to 2,200,000: scaled by 1000 that passes int.
        Assert.Equal(100, task.GetUnitX());
        Assert.Equal(0, task.GetStockWidth());
    }
}
