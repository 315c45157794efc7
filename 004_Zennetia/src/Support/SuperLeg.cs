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

        // LocalRoute reads the first stop of the super-leg and its number of legs under these names.
        public int StartStop { get { return this.Value; } }
        public int NumLegs { get { return this.ReferenceCount; } set { this.ReferenceCount = value; } }
    }
}
