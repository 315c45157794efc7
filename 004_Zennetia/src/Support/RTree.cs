using System.Collections.Generic;
using Zennetia.SyraLor.Indexes;

namespace Support
{
    /// <summary>
    /// An in-memory R-tree of items by their bounding boxes, built from RTreeNode.
    /// </summary>
    internal class RTree
    {
        public RTreeNode Root;

        public RTree()
        {
            Root = new RTreeNode(this);
        }

        public void Insert(IRTreeItem item)
        {
            Root.FindLeaf(item.BoundingBox).Insert(item);
        }

        /// <summary>Stores data under box.</summary>
        public void Insert(RTreeRect box, object data)
        {
            Insert(new RTreeContainer(box, data));
        }

        public bool Remove(IRTreeItem item)
        {
            return Root.Remove(item, false);
        }

        public IEnumerable<IRTreeItem> Search(RTreeRect rect)
        {
            return Root.Search(rect);
        }

        /// <summary>Calls result for every item whose box meets rect.</summary>
        public void Query(RTreeRect rect, RTreeResult result)
        {
            foreach (IRTreeItem item in Root.Search(rect))
                result(item);
        }
    }

    /// <summary>An R-tree entry holding a caller's object under a box.</summary>
    internal class RTreeContainer : IRTreeItem
    {
        private readonly RTreeRect box;
        public readonly object data;

        public RTreeContainer(RTreeRect box, object data)
        {
            this.box = box;
            this.data = data;
        }

        public RTreeRect BoundingBox
        {
            get { return box; }
        }
    }
}
