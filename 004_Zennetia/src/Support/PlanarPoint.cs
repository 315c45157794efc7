namespace Support {
    using System;
    using System.Drawing;
    
    /// <summary>
    /// A 2D point.
    /// </summary>
    internal class PlanarPoint {
        
        /// <summary>
        /// The x coordinate.
        /// </summary>
        private double x = 0;
        
        /// <summary>
        /// The y coordinate.
        /// </summary>
        private double y = 0;
        
        /// <summary>
        /// Initializes a new instance of the PlanarPoint class.
        /// </summary>
        public PlanarPoint() {
        }
        
        /// <summary>
        /// Initializes a new instance of the PlanarPoint class.
        /// </summary>
        public PlanarPoint(System.Drawing.Point point) {
            // Int coordinates convert to double exactly, so ToPoint gives back the original Point.
            this.x = point.X;
            this.y = point.Y;
        }
        
        /// <summary>
        /// Initializes a new instance of the PlanarPoint class.
        /// </summary>
        public PlanarPoint(double x, double y) {
            this.x = x;
            this.y = y;
        }
        
        /// <summary>
        /// Gets or sets the x coordinate.
        /// </summary>
        public double X {
            get {
                return this.x;
            }
            set {
                this.x = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the y coordinate.
        /// </summary>
        public double Y {
            get {
                return this.y;
            }
            set {
                this.y = value;
            }
        }
        
        public System.Drawing.Point ToPoint() {
            // Convert.ToInt32 rounds half to even, so 2.5 becomes 2 and 3.5 becomes 4. NaN or a
            // value outside the int range throws OverflowException.
            return new Point(Convert.ToInt32(x), Convert.ToInt32(y));
        }
    }
}
