/*
 * Exception carrying the Intersection that a route's heap lookup did not find; its message names
 * that intersection's runtime type, or says that it is null.
 */
namespace Zennetia.SyraLor.Routing {
    using System;
    
    [Serializable]
    public class NotFoundInHeapException : Exception {
        Intersection intersection;
        
        internal NotFoundInHeapException(Intersection intersection) {
            this.intersection = intersection;
        }
        
        internal Intersection Intersection {
            get {
                return this.intersection;
            }
        }
        
        public override string Message {
            get {
                if ((this.intersection == null)) {
                    return string.Format("Intersection not found in route\'s heap and intersection is null");
                }
                // Only the type name is reported, not the intersection's contents.
                return string.Format("Not found in heap {0}", this.intersection.GetType().FullName);
            }
        }
    }
}
