/*
 * Stores many singly linked lists of integer nodes in three parallel integer arrays: each list has
 * a head and a tail slot, and each node has one link slot holding the next node, with -1 meaning
 * none. A node index is a position in the shared links array, so a node can sit in only one list
 * at a time, and links must be grown with ExtendLinks or ExtendLinksBy before a new node index is
 * appended. AppendToList and RemoveNode keep heads, tails and links in step. CollectList walks a
 * list from its head.
 */
namespace CutGLib
{
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    [ComVisible(false)]
    public sealed class NodeListPool
    {
        // Fields
        private IntList heads;
        private IntList tails;
        /// <summary>
        /// Indexed by node, not by list; holds the next node or -1 at a list's end.
        /// </summary>
        private IntList links;

        // Methods
        public NodeListPool()
        {
            this.heads = new IntList();
            this.tails = new IntList();
            this.links = new IntList();
        }

        public NodeListPool(int linkCount)
        {
            this.heads = new IntList();
            this.tails = new IntList();
            this.links = new IntList();
            this.links.SetCount(linkCount);
        }

        /// <summary>
        /// Every list starts empty, with head and tail set to -1.
        /// </summary>
        public NodeListPool(int listCount, int linkCount)
        {
            int i;
            this.heads = new IntList();
            this.tails = new IntList();
            this.links = new IntList();
            this.links.SetCount(linkCount);
            this.heads.SetCount(listCount);
            this.tails.SetCount(listCount);
            for (i = 0; i < this.heads.Count(); i++)
            {
                this.heads.SetItem(i, -1);
                this.tails.SetItem(i, -1);
            }
        }

        /// <summary>
        /// Returns the new list's index, which is the old list count; for example, with 3 lists the
        /// new one is 2.
        /// </summary>
        public int AddList()
        {
            int list = this.heads.Count();
            this.heads.SetCount(this.heads.Count() + 1);
            this.tails.SetCount(this.tails.Count() + 1);
            this.heads.SetItem(list, -1);
            this.tails.SetItem(list, -1);
            return list;
        }

        public int ExtendLinks()
        {
            this.links.SetCount(this.links.Count() + 1);
            return (this.links.Count() - 1);
        }

        /// <summary>
        /// Returns the index of the last link slot, not the first new one.
        /// </summary>
        public int ExtendLinksBy(int count)
        {
            this.links.SetCount(this.links.Count() + count);
            return (this.links.Count() - 1);
        }

        public int GetTail(int list)
        {
            return this.tails.GetItem(list);
        }

        /// <summary>
        /// An empty list (tail -1) gets the node as its head; otherwise the old tail links to it.
        /// The node's link is cleared so it ends the list.
        /// </summary>
        public void AppendToList(int list, int node)
        {
            int tail = this.tails.GetItem(list);
            if (tail != -1)
            {
                this.links.SetItem(tail, node);
            }
            else
            {
                this.heads.SetItem(list, node);
            }
            this.links.SetItem(node, -1);
            this.tails.SetItem(list, node);
        }

        /// <summary>
        /// Returns the node's predecessor, or -1 when the node was the head or was not found. For
        /// example, removing 7 from 3-&gt;5-&gt;7 sets links[5] to -1, moves the tail to 5 and
        /// returns 5.
        /// </summary>
        public int RemoveNode(int list, int node)
        {
            int index = this.heads.GetItem(list);
            int previous = -1;
            if (index == node)
            {
                this.heads.SetItem(list, this.links.GetItem(node));
                this.links.SetItem(node, -1);
                // With the list now empty, index becomes -1 so the tail below is cleared too.
                if (this.heads.GetItem(list) == -1)
                {
                    index = -1;
                }
            }
            else
            {
                while (index != -1)
                {
                    if (this.links.GetItem(index) == node)
                    {
                        this.links.SetItem(index, this.links.GetItem(node));
                        this.links.SetItem(node, -1);
                        previous = index;
                        break;
                    }
                    index = this.links.GetItem(index);
                }
            }
            // In the non-head case, index is the predecessor here, so it becomes the new tail.
            if (this.tails.GetItem(list) == node)
            {
                this.tails.SetItem(list, index);
            }
            return previous;
        }

        public int ListCount()
        {
            return this.heads.Count();
        }

        public void CollectList(int list, IntList result)
        {
            // Clears the result first, so it holds only this list's nodes in order.
            result.SetCount(0);
            int index = this.heads.GetItem(list);
            while (index != -1)
            {
                result.AddValue(index);
                index = this.links.GetItem(index);
            }
        }

        public void CopyFrom(NodeListPool other)
        {
            this.heads.AssignFrom(other.heads);
            this.tails.AssignFrom(other.tails);
            this.links.AssignFrom(other.links);
        }

        /// <summary>
        /// Drops the last count lists; their nodes' links are left unchanged.
        /// </summary>
        public void Truncate(int count)
        {
            this.heads.SetCount(this.heads.Count() - count);
            this.tails.SetCount(this.tails.Count() - count);
        }

        public void RemoveLast()
        {
            this.Truncate(1);
        }

        /// <summary>
        /// Empties all lists but keeps the links array's size, resetting every link to -1.
        /// </summary>
        public void Reset()
        {
            int i;
            this.heads.SetCount(0);
            this.tails.SetCount(0);
            for (i = 0; i < this.links.Count(); i++)
            {
                this.links.SetItem(i, -1);
            }
        }

        /// <summary>
        /// map takes an old node index to its new one; heads, tails and stored links are translated
        /// through it, while the link slots themselves are reordered by order.
        /// </summary>
        public void RemapIndices(IntList order, IntList map)
        {
            int i;
            for (i = 0; i < this.heads.Count(); i++)
            {
                int index = this.heads.GetItem(i);
                // Empty lists keep -1 in head and tail, which are not valid map indices.
                if (index != -1)
                {
                    this.heads.SetItem(i, map.GetItem(index));
                    index = this.tails.GetItem(i);
                    this.tails.SetItem(i, map.GetItem(index));
                }
            }
            this.links.Permute(order);
            IntList oldLinks = new IntList();
            oldLinks.AssignFrom(this.links);
            for (i = 0; i < this.links.Count(); i++)
            {
                int index = oldLinks.GetItem(i);
                if (index != -1)
                {
                    this.links.SetItem(i, map.GetItem(index));
                }
            }
        }

        public void PermuteLists(IntList order)
        {
            this.heads.Permute(order);
            this.tails.Permute(order);
        }
    }
}
