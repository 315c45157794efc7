/*
 * Holds the listening flag, the port and the broadcast target for peer discovery. A single change
 * callback is called whenever the listening flag or the port actually changes.
 */
using Newtonsoft.Json;
using System;

namespace LanraVia.NetDrop
{
    public class DropSettings
    {
        bool _listening;
        public bool Listening
        {
            get => _listening;
            set
            {
                // Assigning the current value does nothing, so repeating a value never triggers
                // the callback.
                if (_listening != value)
                {
                    _listening = value;
                    ValueChangedAction?.Invoke();
                }
            }
        }

        /// <summary>
        /// The default port 4444 is used for the TCP connections opened by DropDevice.
        /// </summary>
        int _port = 4444;
        public int Port
        {
            get => _port;
            set
            {
                if (_port != value)
                {
                    _port = value;
                    ValueChangedAction?.Invoke();
                }
            }
        }

        /// <summary>Where the scan's hello goes: every device of the network, unless set (e.g. to 127.0.0.1).</summary>
        public string BroadcastAddress { get; set; } = "255.255.255.255";

        /// <summary>
        /// Not stored in JSON and not readable from outside. DropManager installs its worker check
        /// here.
        /// </summary>
        [JsonIgnore]
        public Action ValueChangedAction { private get; set; }
    }
}
