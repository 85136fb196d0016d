using System.Runtime.InteropServices;

/// <summary>
/// The linear calculation that ExecuteLinear runs: places the pieces on the bars through PathSearch.
/// </summary>
[ComVisible(false)]
public sealed class LinearCalc : CalcSuccess
{
    public override bool Execute()
    {
        throw new System.NotImplementedException();
    }
}
