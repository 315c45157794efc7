/*
 * Names two worker pool kinds, one for work-heavy and one for wait-heavy jobs.
 */
namespace Zennetia.SyraLor.GeoStream.Server
{
    public enum WorkerPoolType
    {
        WorkIntensive = 0,
        WaitIntensive = 1,
    }
}
