using System;

namespace Zennetia.SyraLor.ShapeUI
{
    /// <summary>
    /// Event args used when a shapeEntity is interacted with.
    /// </summary>
    public class ShapeEntityEventArgs : EventArgs
    {
        /// <summary>
        /// Unset until Entity is assigned; the parameterless constructor leaves it null.
        /// </summary>
        private ShapeEntity _entity;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ShapeEntityEventArgs()
        {
        }

        /// <summary>
        /// Set and get the ShapeEntity.
        /// </summary>
        public ShapeEntity Entity
        {
            get { return _entity; }
            set { _entity = value; }
        }
    }
}
