using System;
using System.Reflection;
using CutGLib;
using Xunit;

// One test at a time: Mono's WinForms and libgdiplus (pango) are not safe across threads, and two programs
// started at once under xvfb-run can fail to open the display.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Tests begin behind the licence check: the engine's own ConstraintSolver (CutEngine's private
/// Manager field), with its size limits lifted, runs the calculation in place of Execute.
/// </summary>
static class Behind
{
    public static ConstraintSolver Manager(CutEngine engine)
    {
        return (ConstraintSolver)typeof(CutEngine).GetField("Manager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(engine);
    }

    public static CutEngine Engine()
    {
        CutEngine engine = new CutEngine();
        Manager(engine).SetMaxPairCount(1000);
        Manager(engine).SetMaxSecondaryPairCount(1000);
        return engine;
    }

    public static CutEngine Run(bool linear, Action<CutEngine> add)
    {
        CutEngine engine = Engine();
        add(engine);
        Assert.Equal("", Manager(engine).RunCalculation(linear));
        return engine;
    }
}
