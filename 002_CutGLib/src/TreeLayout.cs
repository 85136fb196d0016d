using System.Runtime.InteropServices;

/// <summary>
/// Lays out a LayoutSpec tree as LayoutNodes, then may compact and expand it. Layout resets the
/// limits and the locked-group flag on every call, so these fields hold the state of one layout at
/// a time.
/// </summary>
[ComVisible(false)]
public sealed class TreeLayout
{
    private int firstLimit;

    private int secondLimit;

    private int minRemainder;

    private bool hasLockedGroup;

    public StockOrderer Measure;

    public PartOrderer Resolver;

    public TreeLayout()
    {
    }

    /// <summary>
    /// Sets hasLockedGroup if bgl() is true anywhere in the group tree reached through cif() and
    /// bgm(). A null group ends that branch of the walk.
    /// </summary>
    private void ScanGroups(NodeGroup group)
    {
        if (group == null)
        {
            return;
        }
        if (group.bgl())
        {
            this.hasLockedGroup = true;
        }
        this.ScanGroups(group.cif());
        this.ScanGroups(group.bgm());
    }

    /// <summary>
    /// singleBranch only affects the node it is passed for. Recursive calls pass false, so only the
    /// root can drop its bmj() child. bme decides which of yg and yh receives bmk() and which
    /// receives bmj().
    /// </summary>
    private LayoutNode BuildNode(LayoutSpec spec, LayoutNode parent, bool singleBranch)
    {
        if (spec == null)
        {
            return null;
        }
        // This runs while the tree is built, so Layout can read hasLockedGroup once BuildNode
        // returns.
        this.ScanGroups(spec.bmf);
        LayoutNode node = new LayoutNode(spec, parent);
        node.yb = this.Measure(spec, true);
        node.yc = this.Measure(spec, false);
        if (spec.bme)
        {
            node.yh = this.BuildNode(spec.bmk(), node, false);
            if (!singleBranch)
            {
                node.yg = this.BuildNode(spec.bmj(), node, false);
            }
        }
        else
        {
            node.yg = this.BuildNode(spec.bmk(), node, false);
            if (!singleBranch)
            {
                node.yh = this.BuildNode(spec.bmj(), node, false);
            }
        }
        return node;
    }

    /// <summary>
    /// A -1 in bmg or bmh means no fixed position, so the value passed in is used. The root starts
    /// at (0, 0). A yh child starts at ys() and yd of its parent, and a yg child starts at ye and
    /// bwz().
    /// </summary>
    private void AssignPositions(LayoutNode node, int defaultX, int defaultY)
    {
        if (node == null)
        {
            return;
        }
        node.ye = ((node.yi.bmg != -1) ? node.yi.bmg : defaultX);
        node.yd = ((node.yi.bmh != -1) ? node.yi.bmh : defaultY);
        if (node.yg != null && node.yh != null)
        {
            // The visiting order only changes when both children exist and bme is set. The else
            // branch uses the same order as the non-bme case.
            if (node.yi.bme)
            {
                this.AssignPositions(node.yh, node.ys(), node.yd);
                this.AssignPositions(node.yg, node.ye, node.bwz());
                return;
            }
            this.AssignPositions(node.yg, node.ye, node.bwz());
            this.AssignPositions(node.yh, node.ys(), node.yd);
            return;
        }
        else
        {
            this.AssignPositions(node.yg, node.ye, node.bwz());
            this.AssignPositions(node.yh, node.ys(), node.yd);
        }
    }

    /// <summary>
    /// A limit of zero or less means unlimited. Otherwise an exact fit passes, and any other
    /// leftover must be at least minRemainder. With limit 100 and minRemainder 10, extents 100 and
    /// 90 pass and 95 fails. An extent over the limit leaves a negative rest, which fails whenever
    /// minRemainder is zero or more.
    /// </summary>
    private bool FitsSecondLimit(int extent)
    {
        if (this.secondLimit <= 0)
        {
            return true;
        }
        if (this.secondLimit - extent == 0)
        {
            return true;
        }
        int rest = this.secondLimit - extent;
        return rest >= this.minRemainder;
    }

    /// <summary>
    /// Same rule as FitsSecondLimit, checked against firstLimit.
    /// </summary>
    private bool FitsFirstLimit(int extent)
    {
        if (this.firstLimit <= 0)
        {
            return true;
        }
        if (this.firstLimit - extent == 0)
        {
            return true;
        }
        int rest = this.firstLimit - extent;
        return rest >= this.minRemainder;
    }

    /// <summary>
    /// Each successful step moves exactly one node by a positive amount. The loop ends after a pass
    /// that moves nothing.
    /// </summary>
    private void Compact(LayoutNode root)
    {
        while (this.CompactStep(root))
        {
        }
    }

    /// <summary>
    /// Returns after the first move, so the next pass reads positions that already include it. A yh
    /// child only shifts in the second argument of bxh and any other child only in the first. Each
    /// shift must still meet the limit rule.
    /// </summary>
    private bool CompactStep(LayoutNode node)
    {
        if (node == null)
        {
            return false;
        }
        if (node.yf != null)
        {
            int shiftFirst = 0;
            int shiftSecond = 0;
            if (node.yf.yh == node)
            {
                shiftSecond = node.yf.yq(node.yr() - node.yd) - node.ye;
                if (shiftSecond > 0 && this.FitsSecondLimit(node.yt() + shiftSecond))
                {
                    node.bxh(0, shiftSecond);
                    return true;
                }
            }
            else
            {
                shiftFirst = node.yf.yp(node.yu() - node.ye) - node.yd;
                if (shiftFirst > 0 && node.yv(this.firstLimit, shiftFirst) && this.FitsFirstLimit(node.yq() + shiftFirst))
                {
                    node.bxh(shiftFirst, 0);
                    return true;
                }
            }
        }
        // The yh subtree is only tried when nothing in the yg subtree moved.
        return this.CompactStep(node.yg) || this.CompactStep(node.yh);
    }

    /// <summary>
    /// On failure the out position is -1, but the result comes from the yp() fallback. So this can
    /// return true with position -1.
    /// </summary>
    private bool TryFitFirst(LayoutNode node, int extent, out int position)
    {
        if (node.yf.yp(node.ye, extent, this.minRemainder, this.firstLimit, out position))
        {
            return true;
        }
        position = -1;
        return node.yp().yp(this.minRemainder, node.ye, node.bwz());
    }

    private bool TryFitSecond(LayoutNode node, int extent, out int position)
    {
        if (node.yf.yq(node.yd, extent, this.minRemainder, this.secondLimit, out position))
        {
            return true;
        }
        position = -1;
        return node.yp().yq(this.minRemainder, node.yd, node.ys());
    }

    private void Expand(LayoutNode node)
    {
        if (node == null)
        {
            return;
        }
        if (node.yf != null)
        {
            // Adds minRemainder - 1 to the requested extent, so minRemainder 10 adds 9. The margin
            // is 0 when minRemainder is not positive, and it is dropped below when the parent's
            // extent already equals the node's.
            int margin = (this.minRemainder > 0) ? (this.minRemainder - 1) : 0;
            LayoutNode moved;
            bool changed;
            if (node.yf.yh == node)
            {
                int firstExtent = node.yq() - node.yd;
                if (node.yf.yb == firstExtent)
                {
                    margin = 0;
                }
                int firstPosition;
                if (this.TryFitFirst(node, firstExtent + margin, out firstPosition))
                {
                    changed = node.yf.ys(node, this.secondLimit, firstPosition, this.minRemainder);
                    if (node.yf.yp(this.minRemainder, this.firstLimit, out moved))
                    {
                        moved.bxh(moved.yf.bwz() - moved.yd, 0);
                        changed = true;
                    }
                    if (changed)
                    {
                        // A change can open space elsewhere, so compaction runs again from yp() of
                        // this node.
                        this.Compact(node.yp());
                    }
                }
            }
            else
            {
                int secondExtent = node.yt() - node.ye;
                if (node.yf.yc == secondExtent)
                {
                    margin = 0;
                }
                int secondPosition;
                if (this.TryFitSecond(node, secondExtent + margin, out secondPosition))
                {
                    changed = node.yf.yq(node, this.firstLimit, secondPosition, this.minRemainder);
                    if (node.yf.yq(this.minRemainder, this.secondLimit, out moved))
                    {
                        moved.bxh(0, moved.yf.ys() - moved.ye);
                        changed = true;
                    }
                    if (changed)
                    {
                        this.Compact(node.yp());
                    }
                }
            }
        }
        // bme decides whether the yg or the yh subtree is expanded first.
        if (node.yi.bme)
        {
            this.Expand(node.yg);
            this.Expand(node.yh);
            return;
        }
        this.Expand(node.yh);
        this.Expand(node.yg);
    }

    private void CollectLeftMax(LayoutNode node, ref int max)
    {
        if (max < node.bwz())
        {
            max = node.bwz();
        }
        if (node.yg != null)
        {
            this.CollectLeftMax(node.yg, ref max);
        }
        if (node.yh != null)
        {
            this.CollectLeftMax(node.yh, ref max);
        }
    }

    private void CollectRightMax(LayoutNode node, ref int max)
    {
        if (max < node.ys())
        {
            max = node.ys();
        }
        if (node.yg != null)
        {
            this.CollectRightMax(node.yg, ref max);
        }
        if (node.yh != null)
        {
            this.CollectRightMax(node.yh, ref max);
        }
    }

    /// <summary>
    /// node must not be null. max starts at 0, so bwz() values below 0 never raise it.
    /// AssignPositions gives yg children bwz() as their yd, so bwz() and yd share an axis.
    /// </summary>
    public int GetLeftExtent(LayoutNode node)
    {
        int max = 0;
        this.CollectLeftMax(node, ref max);
        return max - node.yd;
    }

    public int GetRightExtent(LayoutNode node)
    {
        int max = 0;
        this.CollectRightMax(node, ref max);
        return max - node.ye;
    }

    public LayoutNode Layout(LayoutSpec spec, bool singleBranch, int firstLimit, int secondLimit, int minRemainder)
    {
        this.firstLimit = firstLimit;
        this.secondLimit = secondLimit;
        this.minRemainder = minRemainder;
        this.hasLockedGroup = false;
        LayoutNode root = this.BuildNode(spec, null, singleBranch);
        this.AssignPositions(root, 0, 0);
        // With a locked group, the positions from AssignPositions are kept as they are. Expand
        // also needs both limits to be positive and a tree with two branches.
        if (!this.hasLockedGroup)
        {
            this.Compact(root);
            if (!singleBranch && this.firstLimit > 0 && this.secondLimit > 0)
            {
                this.Expand(root);
            }
        }
        return root;
    }

    /// <summary>
    /// Folds a run of yh descendants into node. Each one must have no yg child, the same yb as
    /// node, and must not be a bme spec with a bmk() child. node.yh is relinked past every folded
    /// node, and their groups are chained with bgl(). Returns true if at least one node was folded.
    /// </summary>
    private bool MergeSecondChain(LayoutNode node)
    {
        if (node.yh == null)
        {
            return false;
        }
        LayoutSpec spec = node.yi;
        if (spec.bme)
        {
            if (spec.bmf.cif() != null)
            {
                return false;
            }
        }
        else if (spec.bmf.bgm() != null)
        {
            return false;
        }
        LayoutNode current = node;
        if (!spec.bme)
        {
            spec.cki();
        }
        bool merged = false;
        NodeGroup group = spec.bmf.bgp();
        current = current.yh;
        while (current != null && current.yg == null)
        {
            if (current.yb != node.yb)
            {
                break;
            }
            LayoutSpec childSpec = current.yi;
            if (childSpec.bme && childSpec.bmk() != null)
            {
                break;
            }
            spec.bmk(childSpec.bmj());
            if (!childSpec.bme)
            {
                childSpec.cki();
            }
            group.bgl(childSpec.bmf);
            group = childSpec.bmf.bgp();
            current = current.yh;
            node.yh = current;
            merged = true;
        }
        return merged;
    }

    /// <summary>
    /// Mirror of MergeSecondChain along yg. It compares yc, and the bme tests are reversed.
    /// </summary>
    private bool MergeFirstChain(LayoutNode node)
    {
        if (node.yg == null)
        {
            return false;
        }
        LayoutSpec spec = node.yi;
        if (spec.bme)
        {
            if (spec.bmf.bgm() != null)
            {
                return false;
            }
        }
        else if (spec.bmf.cif() != null)
        {
            return false;
        }
        LayoutNode current = node;
        if (spec.bme)
        {
            spec.cki();
        }
        bool merged = false;
        NodeGroup group = spec.bmf.bgp();
        current = current.yg;
        while (current != null && current.yh == null)
        {
            if (current.yc != node.yc)
            {
                break;
            }
            LayoutSpec childSpec = current.yi;
            if (!childSpec.bme && childSpec.bmk() != null)
            {
                break;
            }
            spec.bmk(childSpec.bmj());
            if (childSpec.bme)
            {
                childSpec.cki();
            }
            group.bgl(childSpec.bmf);
            group = childSpec.bmf.bgp();
            current = current.yg;
            node.yg = current;
            merged = true;
        }
        return merged;
    }

    /// <summary>
    /// The first-chain merge only runs when the second-chain merge folded nothing. Recursion
    /// follows the relinked children, so folded nodes are not visited again.
    /// </summary>
    public void MergeAll(LayoutNode node)
    {
        if (node != null)
        {
            if (!this.MergeSecondChain(node))
            {
                this.MergeFirstChain(node);
            }
            this.MergeAll(node.yh);
            this.MergeAll(node.yg);
        }
    }
}
