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
    /// Sets hasLockedGroup if IsLocked() is true anywhere in the group tree reached through
    /// Left() and Right(). A null group ends that branch of the walk.
    /// </summary>
    private void ScanGroups(NodeGroup group)
    {
        if (group == null)
        {
            return;
        }
        if (group.IsLocked())
        {
            this.hasLockedGroup = true;
        }
        this.ScanGroups(group.Left());
        this.ScanGroups(group.Right());
    }

    /// <summary>
    /// singleBranch only affects the node it is passed for. Recursive calls pass false, so only the
    /// root can drop its Child() child. Horizontal decides which of BelowChild and RightChild
    /// receives Next() and which receives Child().
    /// </summary>
    private LayoutNode BuildNode(LayoutSpec spec, LayoutNode parent, bool singleBranch)
    {
        if (spec == null)
        {
            return null;
        }
        // This runs while the tree is built, so Layout can read hasLockedGroup once BuildNode
        // returns.
        this.ScanGroups(spec.Group);
        LayoutNode node = new LayoutNode(spec, parent);
        node.Height = this.Measure(spec, true);
        node.Width = this.Measure(spec, false);
        if (spec.Horizontal)
        {
            node.RightChild = this.BuildNode(spec.Next(), node, false);
            if (!singleBranch)
            {
                node.BelowChild = this.BuildNode(spec.Child(), node, false);
            }
        }
        else
        {
            node.BelowChild = this.BuildNode(spec.Next(), node, false);
            if (!singleBranch)
            {
                node.RightChild = this.BuildNode(spec.Child(), node, false);
            }
        }
        return node;
    }

    /// <summary>
    /// A -1 in FixedX or FixedY means no fixed position, so the value passed in is used. The root starts
    /// at (0, 0). A RightChild starts at Right() and Y of its parent, and a BelowChild starts at X
    /// and Bottom().
    /// </summary>
    private void AssignPositions(LayoutNode node, int defaultX, int defaultY)
    {
        if (node == null)
        {
            return;
        }
        node.X = ((node.Spec.FixedX != -1) ? node.Spec.FixedX : defaultX);
        node.Y = ((node.Spec.FixedY != -1) ? node.Spec.FixedY : defaultY);
        if (node.BelowChild != null && node.RightChild != null)
        {
            // The visiting order only changes when both children exist and Horizontal is set. The
            // else branch uses the same order as the vertical case.
            if (node.Spec.Horizontal)
            {
                this.AssignPositions(node.RightChild, node.Right(), node.Y);
                this.AssignPositions(node.BelowChild, node.X, node.Bottom());
                return;
            }
            this.AssignPositions(node.BelowChild, node.X, node.Bottom());
            this.AssignPositions(node.RightChild, node.Right(), node.Y);
            return;
        }
        else
        {
            this.AssignPositions(node.BelowChild, node.X, node.Bottom());
            this.AssignPositions(node.RightChild, node.Right(), node.Y);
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
    /// Returns after the first move, so the next pass reads positions that already include it. A
    /// RightChild only shifts in the second argument of Move and any other child only in the first. Each
    /// shift must still meet the limit rule.
    /// </summary>
    private bool CompactStep(LayoutNode node)
    {
        if (node == null)
        {
            return false;
        }
        if (node.Parent != null)
        {
            int shiftFirst = 0;
            int shiftSecond = 0;
            if (node.Parent.RightChild == node)
            {
                shiftSecond = node.Parent.RightStart(node.SubtreeBottom() - node.Y) - node.X;
                if (shiftSecond > 0 && this.FitsSecondLimit(node.SubtreeRight() + shiftSecond))
                {
                    node.Move(0, shiftSecond);
                    return true;
                }
            }
            else
            {
                shiftFirst = node.Parent.BelowStart(node.SubtreeRight() - node.X) - node.Y;
                if (shiftFirst > 0 && node.CanShift(this.firstLimit, shiftFirst) && this.FitsFirstLimit(node.SubtreeBottom() + shiftFirst))
                {
                    node.Move(shiftFirst, 0);
                    return true;
                }
            }
        }
        // The RightChild subtree is only tried when nothing in the BelowChild subtree moved.
        return this.CompactStep(node.BelowChild) || this.CompactStep(node.RightChild);
    }

    /// <summary>
    /// On failure the out position is -1, but the result comes from the Root() fallback. So this can
    /// return true with position -1.
    /// </summary>
    private bool TryFitFirst(LayoutNode node, int extent, out int position)
    {
        if (node.Parent.FindVerticalRoom(node.X, extent, this.minRemainder, this.firstLimit, out position))
        {
            return true;
        }
        position = -1;
        return node.Root().HasVerticalRoom(this.minRemainder, node.X, node.Bottom());
    }

    private bool TryFitSecond(LayoutNode node, int extent, out int position)
    {
        if (node.Parent.FindHorizontalRoom(node.Y, extent, this.minRemainder, this.secondLimit, out position))
        {
            return true;
        }
        position = -1;
        return node.Root().HasHorizontalRoom(this.minRemainder, node.Y, node.Right());
    }

    private void Expand(LayoutNode node)
    {
        if (node == null)
        {
            return;
        }
        if (node.Parent != null)
        {
            // Adds minRemainder - 1 to the requested extent, so minRemainder 10 adds 9. The margin
            // is 0 when minRemainder is not positive, and it is dropped below when the parent's
            // extent already equals the node's.
            int margin = (this.minRemainder > 0) ? (this.minRemainder - 1) : 0;
            LayoutNode moved;
            bool changed;
            if (node.Parent.RightChild == node)
            {
                int firstExtent = node.SubtreeBottom() - node.Y;
                if (node.Parent.Height == firstExtent)
                {
                    margin = 0;
                }
                int firstPosition;
                if (this.TryFitFirst(node, firstExtent + margin, out firstPosition))
                {
                    changed = node.Parent.GrowVertically(node, this.secondLimit, firstPosition, this.minRemainder);
                    if (node.Parent.FindNodeToMoveDown(this.minRemainder, this.firstLimit, out moved))
                    {
                        moved.Move(moved.Parent.Bottom() - moved.Y, 0);
                        changed = true;
                    }
                    if (changed)
                    {
                        // A change can open space elsewhere, so compaction runs again from Root() of
                        // this node.
                        this.Compact(node.Root());
                    }
                }
            }
            else
            {
                int secondExtent = node.SubtreeRight() - node.X;
                if (node.Parent.Width == secondExtent)
                {
                    margin = 0;
                }
                int secondPosition;
                if (this.TryFitSecond(node, secondExtent + margin, out secondPosition))
                {
                    changed = node.Parent.GrowHorizontally(node, this.firstLimit, secondPosition, this.minRemainder);
                    if (node.Parent.FindNodeToMoveRight(this.minRemainder, this.secondLimit, out moved))
                    {
                        moved.Move(0, moved.Parent.Right() - moved.X);
                        changed = true;
                    }
                    if (changed)
                    {
                        this.Compact(node.Root());
                    }
                }
            }
        }
        // Horizontal decides whether the BelowChild or the RightChild subtree is expanded first.
        if (node.Spec.Horizontal)
        {
            this.Expand(node.BelowChild);
            this.Expand(node.RightChild);
            return;
        }
        this.Expand(node.RightChild);
        this.Expand(node.BelowChild);
    }

    private void CollectLeftMax(LayoutNode node, ref int max)
    {
        if (max < node.Bottom())
        {
            max = node.Bottom();
        }
        if (node.BelowChild != null)
        {
            this.CollectLeftMax(node.BelowChild, ref max);
        }
        if (node.RightChild != null)
        {
            this.CollectLeftMax(node.RightChild, ref max);
        }
    }

    private void CollectRightMax(LayoutNode node, ref int max)
    {
        if (max < node.Right())
        {
            max = node.Right();
        }
        if (node.BelowChild != null)
        {
            this.CollectRightMax(node.BelowChild, ref max);
        }
        if (node.RightChild != null)
        {
            this.CollectRightMax(node.RightChild, ref max);
        }
    }

    /// <summary>
    /// node must not be null. max starts at 0, so Bottom() values below 0 never raise it.
    /// AssignPositions gives BelowChild children Bottom() as their Y, so Bottom() and Y share an axis.
    /// </summary>
    public int GetLeftExtent(LayoutNode node)
    {
        int max = 0;
        this.CollectLeftMax(node, ref max);
        return max - node.Y;
    }

    public int GetRightExtent(LayoutNode node)
    {
        int max = 0;
        this.CollectRightMax(node, ref max);
        return max - node.X;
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
    /// Folds a run of RightChild descendants into node. Each one must have no BelowChild, the same
    /// Height as node, and must not be a horizontal spec with a Next() child. node.RightChild is
    /// relinked past every folded node, and their groups are chained with Chain(). Returns true if at
    /// least one node was folded.
    /// </summary>
    private bool MergeSecondChain(LayoutNode node)
    {
        if (node.RightChild == null)
        {
            return false;
        }
        LayoutSpec spec = node.Spec;
        if (spec.Horizontal)
        {
            if (spec.Group.Left() != null)
            {
                return false;
            }
        }
        else if (spec.Group.Right() != null)
        {
            return false;
        }
        LayoutNode current = node;
        if (!spec.Horizontal)
        {
            spec.PromoteChild();
        }
        bool merged = false;
        NodeGroup group = spec.Group.LastChained();
        current = current.RightChild;
        while (current != null && current.BelowChild == null)
        {
            if (current.Height != node.Height)
            {
                break;
            }
            LayoutSpec childSpec = current.Spec;
            if (childSpec.Horizontal && childSpec.Next() != null)
            {
                break;
            }
            spec.SetNext(childSpec.Child());
            if (!childSpec.Horizontal)
            {
                childSpec.PromoteChild();
            }
            group.Chain(childSpec.Group);
            group = childSpec.Group.LastChained();
            current = current.RightChild;
            node.RightChild = current;
            merged = true;
        }
        return merged;
    }

    /// <summary>
    /// Mirror of MergeSecondChain along BelowChild. It compares Width, and the Horizontal tests are reversed.
    /// </summary>
    private bool MergeFirstChain(LayoutNode node)
    {
        if (node.BelowChild == null)
        {
            return false;
        }
        LayoutSpec spec = node.Spec;
        if (spec.Horizontal)
        {
            if (spec.Group.Right() != null)
            {
                return false;
            }
        }
        else if (spec.Group.Left() != null)
        {
            return false;
        }
        LayoutNode current = node;
        if (spec.Horizontal)
        {
            spec.PromoteChild();
        }
        bool merged = false;
        NodeGroup group = spec.Group.LastChained();
        current = current.BelowChild;
        while (current != null && current.RightChild == null)
        {
            if (current.Width != node.Width)
            {
                break;
            }
            LayoutSpec childSpec = current.Spec;
            if (!childSpec.Horizontal && childSpec.Next() != null)
            {
                break;
            }
            spec.SetNext(childSpec.Child());
            if (childSpec.Horizontal)
            {
                childSpec.PromoteChild();
            }
            group.Chain(childSpec.Group);
            group = childSpec.Group.LastChained();
            current = current.BelowChild;
            node.BelowChild = current;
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
            this.MergeAll(node.RightChild);
            this.MergeAll(node.BelowChild);
        }
    }
}
