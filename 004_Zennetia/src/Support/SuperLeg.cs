namespace Support {
    using Zennetia.SyraLor;
    
    
    internal class SuperLeg {
        
        public int Value;
        
        public int ReferenceCount;
        
        /// <summary>
        /// A new instance starts with one reference, which counts its creator.
        /// </summary>
        public SuperLeg(int value) {
            this.Value = value;
            this.ReferenceCount = 1;
        }
    }
}
