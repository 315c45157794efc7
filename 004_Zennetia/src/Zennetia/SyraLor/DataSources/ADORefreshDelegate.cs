using System.Data;

namespace Zennetia.SyraLor.DataSources
{
    /// <summary>
    /// Used to specify the function to call when refreshing.
    /// </summary>
    public delegate IDataReader ADORefreshDelegate();
}
