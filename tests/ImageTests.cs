using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using CutGLib;
using Xunit;
using static Behind;

public class ImageTests
{
    static string TempPng()
    {
        return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
    }

    static int Argb(Bitmap b, double x, double y)
    {
        return b.GetPixel((int)Math.Round(x), (int)Math.Round(y)).ToArgb();
    }

    [Fact]
    public void StockImageDrawsStockPartsAndRemaindersToScale()
    {
        var e = Engine();
        e.AddStock(1250, 2440);
        e.AddPart(600, 1000, 2, false);
        e.SawWidth = 50;
        Assert.Equal("", Manager(e).RunCalculation(false));
        string file = TempPng();
        Assert.True(e.CreateStockImage(0, file, 1000));
        using (var b = new Bitmap(file))
        {
            Assert.Equal(1000, Math.Max(b.Width, b.Height));
            double scale = Math.Min(b.Width / 1250.0, b.Height / 2440.0);
            // The stock outline reaches the last row and column: nothing is cut off.
            Assert.Equal(Color.Navy.ToArgb(), Argb(b, b.Width - 1, b.Height - 1));
            Assert.Equal(Color.Navy.ToArgb(), Argb(b, b.Width / 2, b.Height - 1));
            // The stock shows in the saw kerfs.
            Assert.True(Enumerable.Range(0, b.Width).Any(px => Enumerable.Range(0, b.Height).Any(py => Argb(b, px, py) == Color.LightGray.ToArgb())));
            int stock, count = e.GetPartCountOnStock(0);
            double w, h, x, y;
            bool rotated;
            Assert.Equal(2, count);
            for (int i = 0; i < count; i++)
            {
                Assert.True(e.GetResultPart(e.GetPartIndexOnStock(0, i), out stock, out w, out h, out x, out y, out rotated));
                Assert.Equal(Color.LightBlue.ToArgb(), Argb(b, (x + w / 4) * scale, (y + h / 4) * scale));
            }
            count = e.GetRemainingPartCountOnStock(0);
            Assert.True(count > 0);
            for (int i = 0; i < count; i++)
            {
                Assert.True(e.GetRemainingPart(e.GetRemainingPartIndexOnStock(0, i), out stock, out w, out h, out x, out y));
                Assert.Equal(Color.Azure.ToArgb(), Argb(b, (x + w / 4) * scale, (y + h / 4) * scale));
            }
        }
        File.Delete(file);
    }

    [Fact]
    public void LinearStockImageIsABandWithThePiecesAlongIt()
    {
        var e = Engine();
        e.AddLinearStock(6000, 1);
        e.AddLinearPart(1500, 2);
        Assert.Equal("", Manager(e).RunCalculation(true));
        string file = TempPng();
        Assert.True(e.CreateLinearStockImage(0, file));
        using (var b = new Bitmap(file))
        {
            Assert.Equal(1000, b.Width);
            Assert.InRange(b.Height, 58, 62);
            double scale = b.Width / 6000.0;
            int stock, count = e.GetPartCountOnStock(0);
            double length, location;
            Assert.Equal(2, count);
            for (int i = 0; i < count; i++)
            {
                Assert.True(e.GetResultLinearPart(e.GetPartIndexOnStock(0, i), out stock, out length, out location));
                Assert.Equal(Color.LightBlue.ToArgb(), Argb(b, (location + length / 4) * scale, b.Height / 4));
            }
            Assert.True(e.GetRemainingLinearPart(e.GetRemainingPartIndexOnStock(0, 0), out stock, out length, out location));
            Assert.Equal(Color.Azure.ToArgb(), Argb(b, (location + length / 4) * scale, b.Height / 4));
        }
        File.Delete(file);
    }

    [Fact]
    public void ChainedAngledPiecesShareOneSlantedCutLine()
    {
        var e = Engine();
        e.CrossSection = 60;
        e.LinearAllowFlipping = true;
        e.AddLinearStock(1000, 1);
        e.AddLinearPart(300, 2, 45, 135);
        Assert.Equal("", Manager(e).RunCalculation(true));
        string file = TempPng();
        Assert.True(e.CreateLinearStockImage(0, file));
        using (var b = new Bitmap(file))
        {
            // One pixel per unit and a 60 high band: the 135 degree end of the first piece is the
            // flipped second piece's start, one line from (240, 0) to (300, 60) and no other.
            Assert.True(e.GetResultLinearPart(1, out int stock, out double length, out double location));
            Assert.Equal(240, location, 6);
            foreach (int y in new[] { 10, 30, 50 })
                for (int x = 200; x < 340; x++)
                    Assert.True(Math.Abs(x - 240 - y) <= 2 || Argb(b, x, y) != Color.Navy.ToArgb(), x + "," + y);
        }
        File.Delete(file);
    }

    [Fact]
    public void PortraitStockIsScaledByItsHeight()
    {
        var e = Engine();
        e.AddStock(505, 2000);
        e.AddPart(505, 1000, 2, false);
        Assert.Equal("", Manager(e).RunCalculation(false));
        string file = TempPng();
        Assert.True(e.CreateStockImage(0, file, 100));
        using (var b = new Bitmap(file))
        {
            Assert.Equal(100, b.Height);
            // 20 units per pixel: the parts meet on row 50, not on row 51 as with 505 / 26 units per pixel.
            Assert.Equal(Color.Navy.ToArgb(), Argb(b, b.Width / 2, 50));
            Assert.Equal(Color.LightBlue.ToArgb(), Argb(b, b.Width / 2, 60));
        }
        File.Delete(file);
    }

    [Fact]
    public void UnknownStockReturnsFalseAndWritesNothing()
    {
        var e = Engine();
        e.AddStock(1000, 500);
        e.AddPart(300, 100);
        Assert.Equal("", Manager(e).RunCalculation(false));
        string file = TempPng();
        Assert.False(e.CreateStockImage(1, file));
        Assert.False(File.Exists(file));
    }

    [Fact]
    public void ExistingFileIsReplaced()
    {
        var e = Engine();
        e.AddStock(1000, 500);
        e.AddPart(300, 100);
        Assert.Equal("", Manager(e).RunCalculation(false));
        string file = TempPng();
        File.WriteAllText(file, "old");
        Assert.True(e.CreateStockImage(0, file, 10));
        using (var b = new Bitmap(file))
        {
            Assert.Equal(50, b.Width);
        }
        File.Delete(file);
    }
}
