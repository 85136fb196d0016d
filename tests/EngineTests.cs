using CutGLib;
using Xunit;

public class EngineTests
{
    [Fact]
    public void ExecuteIsRefusedWithoutLicence()
    {
        var engine = new CutEngine();
        engine.AddStock(1000, 500);
        engine.AddPart(100, 100);
        Assert.NotEqual("", engine.Execute());
    }
}
