/*
 * Callback that receives a data stream and returns a stream to use in its place.
 */
namespace Zennetia.SyraLor.Traffic
{
    using System.IO;

    public delegate Stream HandleDataDelegate(Stream input);
}
