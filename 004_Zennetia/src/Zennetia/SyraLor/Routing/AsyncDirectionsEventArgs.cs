/*
 * Carries progress for asynchronous directions: the directions built so far, a completion flag and
 * an index that only internal code sets; handlers can change only IsAborted, directly or through
 * Abort.
 */
namespace Zennetia.SyraLor.Routing {
    using System;
    
    public class AsyncDirectionsEventArgs : EventArgs {
        Directions directions;
        bool isCompleted;
        bool isAborted;
        int uncommittedIndex;

        public Directions Directions {
            get { return directions; }
            internal set { directions = value; }
        }

        public bool IsCompleted {
            get { return isCompleted; }
            internal set { isCompleted = value; }
        }

        public void Abort() {
            IsAborted = true;
        }

        public bool IsAborted {
            get { return isAborted; }
            set { isAborted = value; }
        }

        public int UncommittedIndex {
            get { return uncommittedIndex; }
            internal set { uncommittedIndex = value; }
        }
    }
}
