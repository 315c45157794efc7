namespace Zennetia.SyraLor.Diagnostics
{
    /// <summary>
    /// Delegate for retrieving the info on the status/progress of a request
    /// </summary>
    public delegate string RequestStringDelegate();
}
