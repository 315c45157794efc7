/*
 * Holds one node of an R-tree over rectangles: each node keeps up to 16 children, which are stored
 * items in a leaf and child nodes otherwise, plus a bounding box around them. Insertion appends to
 * a node until it is full, then splits it quadratically, pushes the new sibling into the parent
 * (growing a new root when there is none), and routes the pending item again from the parent.
 * Bounds grow upward on each insert and are recomputed upward on removal, so each ancestor's box
 * covers its descendants. Searches descend only into children whose boxes intersect the query.
 */
namespace Support
{
	#region
    using System.Collections.Generic;
    using Zennetia.SyraLor.Indexes;
    #endregion
    /// <summary>
    /// A node is itself an item, so an internal node keeps its child nodes in the same children
    /// array a leaf uses for entries.
    /// </summary>
    internal class RTreeNode: IRTreeItem
    {
        /// <summary>
        /// Capacity of children; inserting a seventeenth entry into a node triggers a split.
        /// </summary>
        private const int MaxChildren = 16;
        public RTreeNode Parent;
        public RTree Tree;
        /// <summary>
        /// Null until the first child is added, and null again whenever the node has no children.
        /// </summary>
        private RTreeRect bounds;
        private int count;
        /// <summary>
        /// Nodes start as leaves; a split makes only the new root internal, and the new sibling
        /// copies the split node's kind.
        /// </summary>
        private bool isLeaf = true;
        private IRTreeItem[] children = new IRTreeItem[MaxChildren];

        public RTreeNode(RTree tree)
        {
            this.Tree = tree;
        }

        /// <summary>
        /// Recurses through internal nodes and returns at leaves without changing anything.
        /// </summary>
        public void Verify()
        {
            if (isLeaf)
            {
                return;
            }

            for (var index = 0; index < count; index++)
            {
                ((RTreeNode)children[index]).Verify();
            }
        }

        /// <summary>
        /// Grows this node's box to cover rect, then repeats in every ancestor so a child's new
        /// extent reaches the root; the first rect seeds the box through Copy.
        /// </summary>
        protected void ExpandBounds(RTreeRect rect)
        {
            if (bounds == null)
            {
                bounds = rect.Copy();
            } else
            {
                bounds.AddBox(rect);
            }

            if (Parent == null)
            {
                return;
            }

            Parent.ExpandBounds(rect);
        }

        public void Insert(IRTreeItem item)
        {
            // With room left, the item is appended, and children of an internal node get their
            // Parent set so later splits and bound updates can climb from them.
            if (count < MaxChildren)
            {
                this.children[count++] = item;
                if (!isLeaf)
                {
                    ((RTreeNode)item).Parent = this;
                }

                ExpandBounds(item.BoundingBox);
                return;
            }

            // A full node splits first; the item is then routed again from the parent, which now
            // holds both halves, down to the leaf or subtree that grows least.
            Split();
            if (isLeaf)
            {
                Parent.FindLeaf(item.BoundingBox).Insert(item);
            } else
            {
                Parent.ChooseSubtree(item.BoundingBox).Insert(item);
            }
        }

        /// <summary>
        /// Picks the child whose box needs the least area growth to cover rect, breaking ties by
        /// smaller current area; e.g. a child of area 20 whose union with rect is 30 (growth 10)
        /// beats one of area 50 whose union is 65 (growth 15).
        /// </summary>
        private RTreeNode ChooseSubtree(RTreeRect rect)
        {
            var leastIncrease = long.MaxValue;
            RTreeNode best = null;
            for (var index = 0; index < count; index++)
            {
                var increase = children[index].BoundingBox.AreaOfUnion(rect) - children[index].BoundingBox.Area;
                if (increase <= leastIncrease)
                {
                    if (increase == leastIncrease)
                    {
                        var candidate = (RTreeNode)children[index];
                        if (candidate.BoundingBox.Area < best.BoundingBox.Area)
                        {
                            best = candidate;
                        }
                    } else
                    {
                        best = (RTreeNode)children[index];
                    }

                    leastIncrease = increase;
                }
            }

            return best;
        }

        /// <summary>
        /// Descends by ChooseSubtree from this node until it reaches a leaf.
        /// </summary>
        public RTreeNode FindLeaf(RTreeRect rect)
        {
            return isLeaf ? this : ChooseSubtree(rect).FindLeaf(rect);
        }

        private void Split()
        {
            // A root has no parent to take its new sibling, so a fresh internal root is made first
            // with this node as its only child, giving Parent.Insert below a target.
            if (Parent == null)
            {
                var newRoot = new RTreeNode(Tree);
                Tree.Root = newRoot;
                newRoot.isLeaf = false;
                newRoot.Insert(this);
            }

            // Quadratic split: two seeds start the halves, then each remaining old child goes to
            // the half whose box grows less.
            int firstSeed;
            int secondSeed;
            PickSeeds(out firstSeed, out secondSeed);
            var left = this;
            // This node is reused as the left half, so its box and children are cleared before
            // refilling.
            bounds = null;
            var right = new RTreeNode(Tree);
            right.isLeaf = isLeaf;
            var oldChildren = children;
            var oldCount = count;
            children = new IRTreeItem[MaxChildren];
            count = 0;
            left.Insert(oldChildren[firstSeed]);
            right.Insert(oldChildren[secondSeed]);
            // Seeds are nulled so the loop below skips them.
            oldChildren[firstSeed] = oldChildren[secondSeed] = null;
            for (var index = 0; index < oldCount; index++)
            {
                if (oldChildren[index] == null)
                {
                    continue;
                }

                var child = oldChildren[index];
                var leftIncrease = left.bounds.AreaIncrease(child.BoundingBox);
                var rightIncrease = right.bounds.AreaIncrease(child.BoundingBox);
                // On equal growth the half with fewer children wins, and with equal counts the
                // right half does.
                if (leftIncrease < rightIncrease)
                {
                    left.Insert(child);
                } else if (rightIncrease < leftIncrease)
                {
                    right.Insert(child);
                } else if (left.count < right.count)
                {
                    left.Insert(child);
                } else
                {
                    right.Insert(child);
                }
            }

            // The new right node joins the parent, which may split in turn if it is full.
            Parent.Insert(right);
        }

        /// <summary>
        /// Chooses the pair whose union box wastes the most area beyond their own areas; e.g. two
        /// 1x1 boxes at opposite corners of a 10x10 union waste 100 - 1 - 1 = 98. Ties keep the
        /// earliest pair found.
        /// </summary>
        private void PickSeeds(out int firstSeed, out int secondSeed)
        {
            firstSeed = secondSeed = -1;
            var worstWaste = long.MinValue;
            for (var first = 0; first < count - 1; first++)
            {
                for (var second = first + 1; second < count; second++)
                {
                    var waste = children[first].BoundingBox.AreaOfUnion(children[second].BoundingBox)
                    - children[first].BoundingBox.Area - children[second].BoundingBox.Area;
                    if (waste <= worstWaste)
                    {
                        continue;
                    }

                    firstSeed = first;
                    secondSeed = second;
                    worstWaste = waste;
                }
            }
        }

        /// <summary>
        /// Rebuilds the box from the current children and repeats in each ancestor, so shrinking
        /// after a removal reaches the root.
        /// </summary>
        private void RecalculateBounds()
        {
            bounds = ComputeBounds();
            if (Parent != null)
            {
                Parent.RecalculateBounds();
            }
        }

        private RTreeRect ComputeBounds()
        {
            // An empty node has no box, so it gets null.
            if (count == 0)
            {
                return null;
            }

            var result = children[0].BoundingBox.Copy();
            for (var index = 1; index < count; index++)
            {
                result.AddBox(children[index].BoundingBox);
            }

            return result;
        }

        /// <summary>
        /// Lazily yields each leaf item whose box intersects rect, skipping whole subtrees whose
        /// box misses it.
        /// </summary>
        public IEnumerable<IRTreeItem> Search(RTreeRect rect)
        {
            for (var itemIndex = 0; itemIndex < count; itemIndex++)
            {
                if (!children[itemIndex].BoundingBox.Intersects(rect))
                {
                    continue;
                }

                if (isLeaf)
                {
                    yield return children[itemIndex];
                    continue;
                }

                foreach (var currentItem in ((RTreeNode)children[itemIndex]).Search(rect))
                {
                    yield return currentItem;
                }
            }
        }

        /// <summary>
        /// The callback sets abort to stop; once set, each level returns at once, so no further
        /// items are visited.
        /// </summary>
        public void Search(RTreeRect rect, RTreeAbortableResult callback, out bool abort)
        {
            for (var index = 0; index < count; index++)
            {
                if (children[index].BoundingBox.Intersects(rect))
                {
                    if (isLeaf)
                    {
                        callback.Invoke(children[index], out abort);
                    } else
                    {
                        ((RTreeNode)children[index]).Search(rect, callback, out abort);
                    }

                    if (abort)
                    {
                        return;
                    }
                }
            }

            abort = false;
        }

        /// <summary>
        /// Null for a node with no children.
        /// </summary>
        public RTreeRect BoundingBox => bounds;

        /// <summary>
        /// Finds item by reference; directOnly limits the scan to this node's own children, which
        /// is how an emptied node removes itself from its parent.
        /// </summary>
        public bool Remove(IRTreeItem item, bool directOnly)
        {
            for (var index = 0; index < count; index++)
            {
                if (children[index] == item)
                {
                    // Fills the hole with the last child so live children stay packed at the
                    // front.
                    children[index] = children[--count];
                    children[count] = null;
                    // An emptied non-root node is removed from its parent, which then recomputes
                    // bounds; otherwise bounds are recomputed from here up.
                    if (count == 0 && Parent != null)
                    {
                        Parent.Remove(this, true);
                    } else
                    {
                        RecalculateBounds();
                    }

                    return true;
                }

                // Only subtrees whose box contains the item's box can hold it, so others are not
                // searched.
                if (isLeaf || directOnly
                    || !children[index].BoundingBox.Contains(item.BoundingBox)
                    || !((RTreeNode)children[index]).Remove(item, false))
                {
                    continue;
                }

                // If the removal left the root with no children, it turns back into a leaf so
                // later inserts store items directly.
                if (count == 0 && Parent == null)
                {
                    isLeaf = true;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes as WKT the boxes found depth levels below this node: depth 0 writes this node's
        /// children's boxes, and a leaf given depth above 0 writes nothing.
        /// </summary>
        public void WriteWkt(int depth, System.IO.StreamWriter writer)
        {
            if (depth < 0)
            {
                return;
            }

            for (var index = 0; index < count; index++)
            {
                var box = children[index].BoundingBox;
                if (depth == 0)
                {
                    box.WriteWKT(writer);
                } else if (!isLeaf)
                {
                    ((RTreeNode)children[index]).WriteWkt(depth - 1,
                        writer);
                }
            }
        }
    }
}
