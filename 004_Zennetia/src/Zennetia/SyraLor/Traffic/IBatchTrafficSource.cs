/*
 * Traffic source that receives a whole request of traffic items in a single call.
 */
namespace Zennetia.SyraLor.Traffic
{
    public interface IBatchTrafficSource : IGenericTrafficSource
    {
        void GetTraffic(ITrafficRequest request);
    }  
}
