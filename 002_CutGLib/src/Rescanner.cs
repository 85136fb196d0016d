using System.Runtime.InteropServices;

[ComVisibleAttribute(false)]
public sealed class Rescanner : SolverBase2 
{
  public Rescanner()
  {
  }
  protected  override void Step()
  {
    // Only one pass runs per Step.
    isRunning = false;
    int np;
    int position = workspace.FirstItem();
    if (workspace.bwn() > 0)
      position = workspace.GetPending(0);
    bool top = false; bool bottom = false;
    while (position != -1)
    {
      if (workspace.bwn() > 0)
      {
        np = workspace.vg(position, out top, out bottom);
      }
      else
        np = workspace.bvo(workspace.Sizes().GetItem(position));
      
	// If no placement is found, a new position from bvd is used instead, with both flags false.
	if (np != -1) 
    workspace.vg(position, np, top, bottom);

      else
      { 
        np = workspace.bvd(workspace.Sizes().GetItem(position)); 
        workspace.vg(position, np, false, false); 
      }

      if (workspace.bwn() > 0)
      {
        position = workspace.vg(workspace.GroupOf(position), position, ref np);
      }
      else
        workspace.vg(ref np, ref position);

    }
  }
}
