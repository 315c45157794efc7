/*
 * Represents one region read from a database row and fetches related data from its
 * DrillDownGeoCoder2 store on demand. The parent and the merged bounding box are cached after
 * first use, while child ids, sibling ids and the level count are queried on every access.
 * Equality, hashing and the operators all compare by Id alone.
 */
using System;
using System.Collections.Generic;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Database;
namespace Support {
    class Region2 {
        Region2 parent;
        public int Rank;
        public int Id;
        public int Level;
        public string Name;
        internal DrillDownGeoCoder2 Store;
        BoundingBox bounds;
        /// <summary>
        /// The statement must already be on a row, and its columns are read as 0 Id, 1 Level, 2
        /// Name, 3 Rank.
        /// </summary>
        internal Region2(DrillDownGeoCoder2 store, PreparedStatement statement)
        {
          Store = store;
            Id = statement.ReadInt(0x0);
            Level = statement.ReadInt(0x1);
            Name = statement.ReadText(0x2);
            Rank = statement.ReadInt(0x3);
        }

        public Region2 Parent {
            get {
                if (parent == null) {
                    // The top level returns null without a store query, e.g. with RegionLevels 3 a
                    // region at Level 2 has no parent.
                    if (Store.RegionLevels == Level + 1) {
                        return null;
                    }
                    parent = Store.GetParent(this);
                }
                return parent;
            }
        }

        public BoundingBox Bounds {
            get { if (bounds == null) {
                    bounds = new BoundingBox();
                    // Bounds is the union of every box the store returns, or an empty box if there
                    // are none.
                    foreach (BoundingBox box in Store.GetBoundingBoxes(this))
                        bounds.Add(box);
                }
                return bounds;
            }
        }

        public uint[] ChildIds { get { return Store.GetItems(this); } }
        public uint[] SiblingIds { get { return Store.GetExtraItems(this); } }
        public int CountAtLevel {
            get { return Store.CountRegionsAtLevel(Level); }
        }
        public override bool Equals(object obj) {
            if (obj is Region2 && (obj as Region2).Id == Id)
                return true;
            return false;
        }

        public List<string> GetNameHierarchy() {
            List<string> names;
            names = new List<string>();
            // Names run from this region up to the topmost ancestor.
            for (Region2 region = this; region != null; region = region.Parent) {
                names.Add(region.Name);
            }
            return names;
        }

        public static bool operator ==(Region2 left, Region2 right) {
            if (object.ReferenceEquals(left, right))
                return true;
            // The casts to object stop this check from calling the operator itself again.
            if ((object)left == null || (object)right == null)
                return false;
            return left.Equals(right);
        }
    	public static bool operator !=(Region2 left, Region2 right) {
    		return !(left == right);
    	}

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
