/*
 * Runs one pass that places items into workspace bins, starting from the first pending item if
 * there is one, otherwise from the first item. With pending items, FindPosition picks the bin and
 * the top and bottom flags; without them, the first bin with room for the item's size is used.
 * SelectNext supplies each next position, and the pass stops when position becomes -1.
 */
using System.Runtime.InteropServices;

[ComVisibleAttribute(false)]
public sealed class Rescanner : WorkspaceSearch 
{
  public Rescanner()
  {
  }
  protected  override void Step()
  {
    isRunning = false;
    int bin;
    int position = workspace.FirstItem();
    if (workspace.PendingCount() > 0)
      position = workspace.GetPending(0);
    bool top = false; bool bottom = false;
    while (position != -1)
    {
      if (workspace.PendingCount() > 0)
      {
        bin = workspace.FindPosition(position, out top, out bottom);
      }
      else
        bin = workspace.FirstBinWithRoom(workspace.Sizes().GetItem(position));
      
	// If no placement is found, a new position from NewPosition is used instead, with both flags false.
	if (bin != -1) 
    workspace.Place(position, bin, top, bottom);

      else
      { 
        bin = workspace.NewPosition(workspace.Sizes().GetItem(position)); 
        workspace.Place(position, bin, false, false); 
      }

      // The pending variant takes the item's group and returns the next position, while the other
      // variant updates bin and position through ref.
      if (workspace.PendingCount() > 0)
      {
        position = workspace.SelectNext(workspace.GroupOf(position), position, ref bin);
      }
      else
        workspace.SelectNext(ref bin, ref position);

    }
  }
}
