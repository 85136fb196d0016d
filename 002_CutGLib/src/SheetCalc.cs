using System.Runtime.InteropServices;

/// <summary>
/// The sheet calculation that Execute runs: places the parts on the sheets through NestingSolver and TreeLayout.
/// </summary>
[ComVisible(false)]
public sealed class SheetCalc : CalcSuccess
{
    public override bool Execute()
    {
        throw new System.NotImplementedException();
    }
}
