using System.Net.Sockets;
using Zennetia.SyraLor.GeoStream.Server.Statsd;

namespace Support
{
}
