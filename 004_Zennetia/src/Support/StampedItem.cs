namespace Support
{
    using System;
    
    
    /// <summary>
    /// Stores an item together with an identifier and the time it was recorded.
    /// </summary>
    internal class StampedItem
    {
        
        private ulong id;
        
        private IpRange item;
        
        private System.DateTime timestamp;
        
        /// <summary>
        /// Values are stored as given with no checks; a null item is kept and later returned as
        /// null by Kind.
        /// </summary>
        public StampedItem(ulong id, IpRange item, System.DateTime timestamp)
        {
            this.id = id;
            this.timestamp = timestamp;
            this.item = item;
        }
        
        /// <summary>
        /// The identifier of the item.
        /// </summary>
        public ulong Id
        {
            get
            {
                return this.id;
            }
        }
        
        /// <summary>
        /// The stored item.
        /// </summary>
        public IpRange Kind
        {
            get
            {
                return this.item;
            }
        }
        
        /// <summary>
        /// The time when the item was recorded.
        /// </summary>
        public System.DateTime Timestamp
        {
            get
            {
                return this.timestamp;
            }
        }
    }
}
