/*
 * Callback for received bytes, with the sender name and an address to reply to.
 */
using System.Net;

namespace LanraVia.NetDrop.Tcp
{
    public delegate void DataReceivedDelegate(byte[] data, string sender, IPAddress returnaddress);
}
