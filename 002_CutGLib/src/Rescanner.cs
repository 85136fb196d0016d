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
    if (workspace.PendingCount() > 0)
      position = workspace.GetPending(0);
    bool top = false; bool bottom = false;
    while (position != -1)
    {
      if (workspace.PendingCount() > 0)
      {
        np = workspace.FindPosition(position, out top, out bottom);
      }
      else
        np = workspace.FirstBinWithRoom(workspace.Sizes().GetItem(position));
      
	// If no placement is found, a new position from NewPosition is used instead, with both flags false.
	if (np != -1) 
    workspace.Place(position, np, top, bottom);

      else
      { 
        np = workspace.NewPosition(workspace.Sizes().GetItem(position)); 
        workspace.Place(position, np, false, false); 
      }

      if (workspace.PendingCount() > 0)
      {
        position = workspace.SelectNext(workspace.GroupOf(position), position, ref np);
      }
      else
        workspace.SelectNext(ref np, ref position);

    }
  }
}
