/*
 * Abstract base for data sets that can report whether a refresh is available and perform it.
 */
namespace Zennetia.SyraLor.GeoStream.Server
{
    public abstract class DynamicDataSet : DataSet
    {
        protected DynamicDataSet()
        {
        }

        protected internal abstract bool IsRefreshAvailable();
        protected internal abstract void Refresh();
    }
}
