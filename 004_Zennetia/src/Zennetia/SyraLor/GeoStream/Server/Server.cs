namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>
    /// A static class giving access to the shared IServer instance of SyraLor.
    /// </summary>
    public static class Server
    {
        /// <summary>
        /// Created once during type initialization; nothing else assigns this field, so Instance
        /// always returns this same object.
        /// </summary>
        private static IServer serverObject = new Support.InstanceMetadataServer();

        /// <summary>
        /// Gets the shared IServer object
        /// </summary>
        public static IServer Instance
        {
            get
            {
                return serverObject;
            }
        }
    }
}
