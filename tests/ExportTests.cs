using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using CutGLib;
using Xunit;

public class ExportTests
{
    // A sheet result computed behind the licence check: two 700x400 parts need a stock each.
    static CutEngine Calculated()
    {
        return Behind.Run(false, e =>
        {
            e.AddStock(1000, 500, 3, "S");
            e.AddPart(700, 400, 2, false, "C");
            e.AddPart(300, 100, 3, false, "A");
            e.AddPart(200, 150, 1, true, "B,1");
        });
    }

    static string N(double v)
    {
        return v.ToString(CultureInfo.InvariantCulture);
    }

    static string K(int key)
    {
        return StringTable.bqu(key);
    }

    static List<int> UsedStocks(CutEngine e)
    {
        var used = new List<int>();
        double w, h;
        bool active;
        string id;
        for (int j = 0; j < e.StockCount; j++)
            if (e.GetStockInfo(j, out w, out h, out active, out id) && active)
                used.Add(j);
        return used;
    }

    // Placed parts as (stock, id, x, y, x extent, y extent, rotated).
    static List<Tuple<int, string, double, double, double, double, bool>> Placed(CutEngine e)
    {
        var parts = new List<Tuple<int, string, double, double, double, double, bool>>();
        int s;
        double w, h, x, y;
        bool r;
        string id;
        for (int p = 0; p < e.PartCount; p++)
            if (e.GetResultPart(p, out s, out w, out h, out x, out y, out r, out id))
                parts.Add(Tuple.Create(s, id, x, y, r ? h : w, r ? w : h, r));
        return parts;
    }

    // The DXF records: the lines after each record separator.
    static List<List<string>> Records(string file)
    {
        var recs = new List<List<string>>();
        foreach (string line in File.ReadAllLines(file))
            if (line == K(-142433016))
                recs.Add(new List<string>());
            else if (recs.Count > 0)
                recs[recs.Count - 1].Add(line);
        return recs;
    }

    static string Value(List<string> rec, int tag)
    {
        for (int i = 1; i + 1 < rec.Count; i += 2)
        {
            if (rec[i] == K(tag))
                return rec[i + 1];
        }
        return null;
    }

    static List<List<string>> OfType(List<List<string>> recs, int type)
    {
        return recs.Where(r => r[0] == K(type)).ToList();
    }

    static string Box(List<string> r, int x1, int y1, int x2, int y2)
    {
        return string.Join(" ", Value(r, x1), Value(r, y1), Value(r, x2), Value(r, y2));
    }

    [Fact]
    public void ExportToDXFWritesALayerPerUsedStockAndEachPartAtItsCorners()
    {
        CutEngine e = Calculated();
        string file = Path.GetTempFileName();
        Assert.True(e.ExportToDXF(file, true));
        var recs = Records(file);
        var parts = Placed(e);
        Assert.Equal(UsedStocks(e).Count, recs.Count(r => r[0] == K(-142432865)));
        Assert.Equal(2, UsedStocks(e).Count);
        var shapes = OfType(recs, -142432426).Where(r => Value(r, -142432657) == K(-142432509));
        Assert.Equal(parts.Select(p => string.Join(" ", N(p.Item3), N(p.Item4), N(p.Item3 + p.Item5), N(p.Item4 + p.Item6))).OrderBy(t => t),
            shapes.Select(r => Box(r, -142432847, -142432857, -142432452, -142432478)).OrderBy(t => t));
        Assert.Equal(4 * parts.Count, OfType(recs, -142432482).Count);
        Assert.Equal(parts.Select(p => p.Item2).OrderBy(t => t), OfType(recs, -142432565).Select(r => Value(r, -142432722)).OrderBy(t => t));

        Assert.True(e.ExportToDXF(file, false));
        Assert.Empty(OfType(Records(file), -142432565));
        File.Delete(file);
    }

    [Fact]
    public void ExportCutsToDXFWritesALinePerCutNumberedAndThePanelWhenAsked()
    {
        CutEngine e = Calculated();
        var cuts = new List<string>();
        var numbers = new List<string>();
        double x, y, x2, y2;
        foreach (int j in UsedStocks(e))
        {
            int c = 1;
            for (int s = 0; s < e.GetStockTrimCutCount(j); s++)
                if (e.GetStockTrimCut(j, s, out x, out y, out x2, out y2))
                {
                    cuts.Add(string.Join(" ", N(x), N(y), N(x2), N(y2)));
                    numbers.Add((c++).ToString());
                }
            for (int s = 0; s < e.GetStockCutCount(j); s++)
                if (e.GetStockCut(j, s, out x, out y, out x2, out y2))
                {
                    cuts.Add(string.Join(" ", N(x), N(y), N(x2), N(y2)));
                    numbers.Add((c++).ToString());
                }
        }
        Assert.NotEmpty(cuts);
        string file = Path.GetTempFileName();

        Assert.True(e.ExportCutsToDXF(file, true, true));
        var recs = Records(file);
        Assert.Equal(cuts.OrderBy(t => t), OfType(recs, -142432482).Select(r => Box(r, -142432847, -142432857, -142432616, -142432626)).OrderBy(t => t));
        Assert.Equal(numbers.OrderBy(t => t), OfType(recs, -142432565).Select(r => Value(r, -142432722)).OrderBy(t => t));
        Assert.Equal(UsedStocks(e).Select(j => K(-142432622) + " " + K(-142432622) + " 1000 500"), OfType(recs, -142432426).Select(r => Box(r, -142432847, -142432857, -142432452, -142432478)));

        Assert.True(e.ExportCutsToDXF(file, false, false));
        recs = Records(file);
        Assert.Equal(cuts.Count, OfType(recs, -142432482).Count);
        Assert.Empty(OfType(recs, -142432565));
        Assert.Empty(OfType(recs, -142432426));
        File.Delete(file);
    }

    [Fact]
    public void ExportToCSVReplacesTheFileWithARowPerPlacedPart()
    {
        CutEngine e = Calculated();
        string file = Path.GetTempFileName();
        File.WriteAllText(file, new string('x', 5000));
        Assert.True(e.ExportToCSV(file));
        string[] lines = File.ReadAllLines(file);
        Assert.Equal("Stock,Part,X,Y,Width,Height,Rotated", lines[0]);
        Assert.Equal(Placed(e).Select(p => string.Join(",", p.Item1, p.Item2.Contains(",") ? "\"" + p.Item2 + "\"" : p.Item2,
            N(p.Item3), N(p.Item4), N(p.Item5), N(p.Item6), p.Item7 ? 1 : 0)).OrderBy(t => t), lines.Skip(1).OrderBy(t => t));
        Assert.Equal(6, lines.Length - 1);
        File.Delete(file);
    }

    [Fact]
    public void ExportToAPathThatCannotBeWrittenThrows()
    {
        CutEngine e = Calculated();
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "parts.dxf");
        Assert.ThrowsAny<IOException>(() => e.ExportToDXF(file, true));
    }
}
