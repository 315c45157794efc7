/*
 * Discovers peers on the local network and exchanges packages with them. A background UDP loop
 * answers hello broadcasts, collects answers into Devices and passes info packages to Progress,
 * and a TCP listener, created on the first hello, receives data for import. SendBroadcast replaces
 * Devices, sends a hello to the broadcast address and waits until a full second passes without a
 * new answer, because each answer resets _t1. Received data goes to the platform's DoImport, and
 * the result returns to the sender as a UDP info package. Each status change is logged to diagnose
 * and raised through OnStatusChanged.
 */
using LanraVia.Db;
using LanraVia.Diagnose;
using LanraVia.Geo;
using LanraVia.Localization;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Threading.Tasks;

namespace LanraVia.NetDrop
{
    public class DropWorker : IDisposable
    {
        internal IWorkerPlatform _platform;
        internal IDiagnose _diagnose;
        private UdpClient _udpListener;
        private Tcp.Listener _tcpListener;
        private IPAddress _myIp;
        private string _myName;
        private string _status;
        /// <summary>
        /// Time of the broadcast or of the latest answer, shared between the UDP loop and the wait
        /// in SendBroadcast.
        /// </summary>
        private DateTime _t1;
        
        public event StatusChangedDelegate OnStatusChanged;

        /// <summary> 
        /// Contructor activates UDP listener
        /// platform must contain functions DoImport(DropPackage) and  GetDestinationInfo(eDatatypes)
        /// </summary>
        public DropWorker(DropSettings settingsinstance, IWorkerPlatform platform, IDiagnose diagnose)
        {
            _diagnose = diagnose;
            _platform = platform;
            _myName = Tools.GeOwnName();
            // The own address is sent in answers and is used to ignore datagrams coming from this
            // host.
            _myIp = Tools.GetOwnIp();
            // Returns at once: listening runs on a pool thread, so the UDP listener may not exist
            // yet when the constructor finishes.
            UdpListen();
        }
        public void Dispose()
        {
            // Setting _udpListener to null also ends the receive loop, which checks the field on
            // each pass; a new TCP listener is created on the next hello.
            if (_udpListener != null)
            {
                _udpListener.Close();
                _udpListener.Dispose();
                _udpListener = null;
            }
            if (_tcpListener != null)
            {
                _tcpListener.Dispose();
                _tcpListener = null;
            }
        }
        /// <summary>
        /// Stays null until the first SendBroadcast, which creates a new list each time.
        /// </summary>
        public List<IExternalDataProvider> Devices { get; private set; }
        public ReportProgressDelegate Progress { get; set; }

        /// <summary>
        /// call this regularly to handle network changed
        /// </summary>
        public void UpdateIfIpHasChanged()
        {
            try
            {
                // A changed address restarts the listeners with the new address; exceptions are
                // swallowed so that polling can go on.
                if (!Tools.GetOwnIp().Equals(_myIp))
                {
                    Dispose();
                    UdpListen();
                }
            }
            catch (Exception){}
        }
        public string Status
        {
            get
            {
                return _status;
            }
            set
            {
                // Called from the background loop too, so OnStatusChanged handlers may run on a
                // pool thread.
                _status = value;
                DiagWriteLine(_status);
                OnStatusChanged?.Invoke(_status);
            }
        }
        /// <summary>
        /// start listening for UDP
        /// </summary>
        private void UdpListen()
        {
            Task.Run(async () =>
            {
                try
                {
                    // Read again here so that a restart after an address change binds with the
                    // current address.
                    _myIp = Tools.GetOwnIp();
                    if (!Tools.IpValid(_myIp))
                    {
                        Status = "Can't activate, no network (" + _myIp.ToString() + ")";
                        return;
                    }
                    Status = "Starting...";
                    Thread.Sleep(500);
                    _udpListener = new UdpClient(_platform.SettingsInstance.Port);
                    Status = string.Format("Listening as {0} on {1}:{2}", _myName, _myIp.ToString(), _platform.SettingsInstance.Port.ToString());
                    // Polls Available and sleeps 50 ms while nothing is waiting, so ReceiveAsync
                    // is awaited only when a datagram is pending; the loop ends once Dispose
                    // clears the field.
                    while (_udpListener != null)
                    {
                        if (_udpListener.Available > 0)
                        {
                            UdpReceiveResult res = await _udpListener.ReceiveAsync();
                            try
                            {
                            // Broadcasts sent by this host also arrive on this socket and are
                            // skipped by comparing the sender address.
                            if (!res.RemoteEndPoint.Address.Equals(_myIp))
                            {
                                DropPackage recvd_package = DropPackage.DeSerialize(res.Buffer);
                                if (recvd_package != null)
                                {
                                    DiagWriteLine("Recv: " + recvd_package.ToString());
                                    if (recvd_package.Command == DropPackage.eType.UdpSendHelloQv)
                                    {
                                        // A hello is answered directly to its sender with the
                                        // name, the address and the platform's destination info
                                        // for the requested datatype; the TCP listener is created
                                        // only once, for the first sender's address.
                                        DropPackage send_package = DropPackage.CreateUdpAnswerItsMe(_myIp, _myName);
                                        send_package.Info = _platform.GetDestinationInfo(recvd_package.Datatype);
                                        Send(send_package, res.RemoteEndPoint.Address);
                                        if (_tcpListener == null)
                                        {
                                            _tcpListener = new Tcp.Listener(_platform.SettingsInstance.Port, _diagnose, _myName, res.RemoteEndPoint.Address);
                                            _tcpListener.OnDataReceived += _tcpListener_OnDataReceived;
                                        }
                                    }
                                    else if (recvd_package.Command == DropPackage.eType.UdpAnswerItsMe)
                                    {
                                        DropDevice newdevice = new DropDevice(recvd_package, this);
                                        // Devices are deduplicated by name, and each answer
                                        // restarts the one-second wait in SendBroadcast.
                                        if (Devices.Find(d => d.Name == newdevice.Name)==null)
                                        {
                                            Devices.Add(newdevice);
                                        }
                                        _t1 = DateTime.Now;
                                    }
                                    else if (recvd_package.Command == DropPackage.eType.Info)
                                    {
                                        DiagWriteLine("Recv: " + recvd_package.ToString());        
                                        if (this.Progress!=null)
                                        {
                                            this.Progress(recvd_package.Info, eReportStatus.Info, 0);
                                        }
                                    }
                                }
                            }
                            }
                            catch (Exception ex)
                            {
                                // Errors from a single datagram are logged, and the loop continues
                                // with the next one.
                                _diagnose.AddEvent(_myIp.ToString(), EventType.Error, ex.Message);
                            }
                        }
                        else
                        {
                            Thread.Sleep(50);
                        }
                    }
                }
                catch (Exception e)
                {
                    // An error outside the per-datagram handling ends listening; only Dispose
                    // followed by UdpListen, as UpdateIfIpHasChanged does on an address change,
                    // starts it again.
                    Status = e.Message;
                }
            }).ContinueWith(c => { });
        }

        /// <summary>
        /// callback from TCP-Listener
        /// data is put via DoImport()
        /// returns the result of DoImport() or error-infos
        /// </summary>
        private async void _tcpListener_OnDataReceived(byte[] data, string sendername, IPAddress returnaddress)
        {
            // Every received block gets a reply: AnswerFrom with this host's name, followed by the
            // DoImport result, a deserialization error or the exception message.
            string dimsg = string.Format("OnDataReceived {0} bytes.", Units.FormatSizeMem(data.Length,Units.eSizeUnit.Bytes));
            DiagWriteLine(dimsg);
            String result = string.Format(AppResources.AnswerFrom,_myName);
            try
            {
                DropPackage pack = DropPackage.DeSerialize(data);
                string errortext = pack == null ? "Error deserializing data" : await _platform.DoImport(pack);
                HelperX.AddLine(ref result, errortext);
            }
            catch (Exception e)
            {
                HelperX.AddLine(ref result, e.Message);
            }
            // The reply goes back over UDP to the sender's address, where the receive loop hands
            // info packages to Progress.
            DropPackage answerPackField = DropPackage.CreateInfo(result);
            this.Send(answerPackField,returnaddress);
        }
        /// <summary>
        /// sends a broadcast requesting datatype, add results to DevicesFound
        /// may take > 2 seconds,
        /// modifies State/StateInfo
        /// </summary>
        /// <returns></returns>
        public async Task<bool> SendBroadcast(EnumsConsts.eDatatypes datatype)
        {
            // With an invalid own address nothing is sent and the result is false.
            if (!Tools.IpValid(_myIp))
            {
                return false;
            }
            DiagWriteLine("SendBroadcast: started");
            await Task.Run(() =>
            {
                // Devices found by earlier broadcasts are dropped.
                Devices = new List<IExternalDataProvider>();
                DropPackage pack = DropPackage.CreateUdpSendHelloQv(datatype);
                Send(pack, IPAddress.Parse(_platform.SettingsInstance.BroadcastAddress));
                _t1 = DateTime.Now;
                // Waits until a full second passes with no new answer; for example, answers at 0.4
                // s and 0.9 s stretch the wait to 1.9 s.
                while ((DateTime.Now-_t1).TotalMilliseconds < 1000)
                {
                    Thread.Sleep(50);
                }
            });
            DiagWriteLine("SendBroadcast: devices found: " + Devices.Count.ToString());
            return true;
        }
        private void Send(DropPackage package, IPAddress receiver)
        {
            try
            {
                // A fresh client with broadcast enabled serves both direct and broadcast
                // receivers, always on the listener's port.
                using (UdpClient udpClient = new UdpClient { EnableBroadcast = true })
                {
                    byte[] bytes = package.Serialze();
                    udpClient.Send(bytes, bytes.Length, new IPEndPoint(receiver, _platform.SettingsInstance.Port));
                    DiagWriteLine("Send: " + package.ToString());
                    udpClient.Close();
                }
            }
            catch (Exception e)
            {
                // Send failures are logged and not rethrown to callers.
                _diagnose.AddEvent(_myIp.ToString(), EventType.Error, e.Message);
            }        
        }
        internal void DiagWriteLine(string text)
        {
            // Events are logged under the host's own address.
            _diagnose.AddEvent(_myIp.ToString(), EventType.Info, text);
        }
    }
}
