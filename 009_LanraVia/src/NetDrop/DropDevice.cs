/*
 * Represents one peer found on the network as an upload-only data provider. It is built from the
 * package that the peer answered with, taking the peer's name, info and address from it. It uses
 * the shared worker for the port, diagnostics and platform hooks. Sending opens a TCP client to
 * the peer, serializes the marks as a send-selection package and writes it. The download, receive
 * and remove members throw NotSupportedException.
 */
using LanraVia.Db;
using LanraVia.Diagnose;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Collections.Generic;
using LanraVia.Files;
using LanraVia.NetDrop.Tcp;

namespace LanraVia.NetDrop
{
    public class DropDevice : IExternalDataProvider
    {
        DropWorker _worker;
        public DropDevice(DropPackage receivedpackage, DropWorker worker)
        {
            _worker = worker;

            Name = receivedpackage.Name;
            Info = receivedpackage.Info;
            // Only uploads are advertised, which matches the three pulling members below throwing.
            this.Capabilities = LanraVia.Db.Capabilities.AllUpload;
            IPAddress = receivedpackage.IpAddress;
        }

        public IPAddress IPAddress { get; private set; }

        public Capabilities Capabilities { get; private set; }

        public string Name { get; set; }
        public string Info { get;  }
        public string StatusText { get; }

        public Task<bool> Download(FileProperties file, string localpath)
        {
            throw new NotSupportedException();
        }

        public Task<List<IMarkEx>> Receive()
        {
            throw new NotSupportedException();
        }

        public Task Remove(IMarkEx markex)
        {
            throw new NotSupportedException();
        }

        public async Task Send(List<IMarkEx> marks)
        {
            try
            {
                // The client is disposed after the single send, so each call opens its own
                // connection, using the port read from settings at the time of the call.
                using (var client = new Client(IPAddress, _worker._platform.SettingsInstance.Port, _worker._diagnose))
                {
                    // Marks are wrapped in a Selection inside the package, and that Selection is
                    // prepared for serializing by Serialze.
                    var dp = DropPackage.CreateSendSelection(marks);
                    byte[] bytes = dp.Serialze();
                    client.Send(bytes);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public object SendParameterControl(Selection selection, ReportProgressDelegate progress)
        {
            // The callback is stored on the worker and replaces any callback set before.
            _worker.Progress = progress;
            var info = Info;
            return (_worker._platform.CreateSendParameterControl(info));
        }
    }
}
