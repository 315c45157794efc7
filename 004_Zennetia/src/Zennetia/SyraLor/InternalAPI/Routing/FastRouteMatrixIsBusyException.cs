/*
 * Invalid-operation exception that always carries the fixed message that the FastRouteMatrix is
 * busy.
 */
namespace Zennetia.SyraLor.InternalAPI.Routing
{
    /// <exclude />
    [System.Serializable]
    internal class FastRouteMatrixIsBusyException : System.InvalidOperationException
    {
        internal FastRouteMatrixIsBusyException()
            : base("FastRouteMatrix is busy")
        {
        }
    }
}
