using CutGLib;
using Xunit;
using static Behind;

/// <summary>
/// Input, licence, hardware code and Clear through CutEngine. Runs
/// behind the licence check reach the engine's own ConstraintSolver (private field Manager).
/// Fraction, FeetInchesFraction and ImperialFormatter, called directly.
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
    public void IntListFindsItsLargestAndSmallestEntry()
    {
        IntList list = new IntList();
        list.AddValue(3);
        list.AddValue(9);
        list.AddValue(1);
        Assert.Equal(1, list.IndexOfMax());
        Assert.Equal(2, list.IndexOfMin());
    }

    [Fact]
    public void DescendingSearchOfAnEmptyRangeFindsNothing()
    {
        IntList list = new IntList();
        Assert.Equal(-1, SheetSeriesBase.IndexBefore(0, list, 5));
        Assert.Equal(0, SheetSeriesBase.IndexAfter(0, list, 5));
    }

    [Fact]
    public void RowLocatesOnlyTheSeriesItKeeps()
    {
        Row row = new Row();
        row.Resize(3);
        row.SetPoint(0, 1, 2);
        row.SetPoint(1, 3, 4);
        row.SetPoint(2, 5, 6);
        row.Resize(1);
        Assert.Equal(1, row.GetTotalCount());
        Assert.False(row.TryLocatePoint(1, out int series, out double x, out double y));
        row.Resize(3);
        row.SetPoint(2, 7, 8);
        Assert.True(row.TryLocatePoint(1, out series, out x, out y));
        Assert.Equal(2, series);
        Assert.Equal(7, x);
    }

    [Fact]
    public void AreaSortOrdersTheRoundedAreas()
    {
        SortableItemList list = new SortableItemList();
        foreach (double height in new[] { 0.6, 0.3, 1.2, 0 })
        {
            list.Add(new ScoredItem(0, 0, 1, height));
        }
        list.Add(new ScoredItem(0, 0, 60000, 50000));
        list.SortByRoundedArea(true);
        for (int i = 1; i < list.GetCount(); i++)
        {
            Assert.True(System.Math.Round(list.GetAt(i - 1).Area()) <= System.Math.Round(list.GetAt(i).Area()));
        }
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
    public void FractionsKeepTheSignTheOrderAndZero()
    {
        Fraction parsed = new Fraction();
        parsed.SetFromText("-2 1/4");
        Assert.Equal(-2.25, parsed.ToDouble());
        Assert.Equal(-2.25, new Fraction(-2, 1, 4).ToDouble());
        parsed.SetFromDecimal(-0.25);
        Assert.Equal(-0.25, parsed.ToDouble());
        Assert.Equal(0, new Fraction(1, 2).CompareTo(new Fraction(2, 4)));
        Assert.False(new Fraction(1, 2) == null);
        Assert.True(new Fraction(1, 2) != null);
        Assert.Equal(-1, (new Fraction(1, 2) / new Fraction(-1, 1)).GetRemainder());
        Assert.Equal(0.5, (new Fraction() + new Fraction(1, 2)).ToDouble());
        Fraction zero = new Fraction(0, 0);
        zero.Reduce();
        Assert.Equal(0, zero.GetNumerator());
    }

    [Fact]
    public void FeetAndInchesReadAndWriteEveryPart()
    {
        Assert.Equal(63.5, new FeetInchesFraction(5, 3, 1, 2).ToDouble());
        Assert.Equal(-63.5, new FeetInchesFraction(-5, -3, 1, 2).ToDouble());
        FeetInchesFraction parsed = new FeetInchesFraction();
        parsed.SetFromText("5'3 1/2\"");
        Assert.Equal(63.5, parsed.ToDouble());
        parsed.SetFromText("-3 1/2\"");
        Assert.Equal(-3.5, parsed.ToDouble());
        Assert.Equal(0, new FeetInchesFraction(1, 2).CompareTo(new FeetInchesFraction(2, 4)));
        Assert.False(new FeetInchesFraction(1, 2) == null);
        Assert.True(new FeetInchesFraction(1, 2) != null);
        Assert.Equal(-1, (new FeetInchesFraction(1, 2) / new FeetInchesFraction(-1, 1)).GetRemainder());
        Assert.Equal(0.5, (new FeetInchesFraction() + new FeetInchesFraction(1, 2)).ToDouble());
        FeetInchesFraction zero = new FeetInchesFraction(0, 0);
        zero.Reduce();
        Assert.Equal(0, zero.GetNumerator());
        Assert.Equal("10 1/2", ImperialFormatter.Format(10.5));
        int feet;
        int inches;
        int numerator;
        int denominator;
        Assert.True(ImperialFormatter.TryParseFeetInches("5'3\"", out feet, out inches, out numerator, out denominator));
        Assert.Equal(3, inches);
    }
}
