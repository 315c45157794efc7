/*
 * Defines the single message type exchanged between peers and its conversion to and from JSON
 * bytes. Factory methods build the hello broadcast, the answer naming the responder, a plain info
 * text and a selection transfer, and each one sets only the fields its command uses. The address
 * travels as raw bytes and is rebuilt when read. Received selections have their marks' Ids cleared
 * before the package is returned.
 */
using Newtonsoft.Json;
using LanraVia.Db;
using System;
using System.Collections.Generic;
using System.Net;

namespace LanraVia.NetDrop
{
    public class DropPackage
    {
        public enum eType
        {
            None, UdpSendHelloQv, UdpAnswerItsMe, SendSelection, Info
        }

        public EnumsConsts.eDatatypes Datatype { get; set; }

        public eType Command { get; set; }

        public string Name { get; set; }

        public string Info { get; set; }

        public Selection Selection { get; set; }

        public byte[] IpBytes { get; set; }

        /// <summary>
        /// This property is left out of the JSON, so only IpBytes travel. A package without bytes
        /// reads as IPAddress.None, which is 255.255.255.255.
        /// </summary>
        [JsonIgnore]
        public IPAddress IpAddress 
        { 
            get 
            {
                if (IpBytes == null)
                    return IPAddress.None;
                return new IPAddress(IpBytes);
            }
        }

        public override string ToString()
        {
            return string.Format("{0} {1} {2} {3}", Command.ToString(), Name, IpAddress.ToString(), Info);
        }

        public byte[] Serialze()
        {
            try
            {
                // The selection is prepared before the whole package is written, and a package
                // without a selection skips this step.
                Selection?.PrepareSerializing();
                return HelperX.SerialiseJsonString(this, true).ToByteArray();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public static DropPackage DeSerialize(byte[] bytes)
        {
            var package = HelperX.DeserialiseJsonString<DropPackage>(bytes.ByteArrayToString());

            // A null result from the helper, or a package without a selection, is returned
            // unchanged.
            if (package?.Selection != null)
            {
                foreach (var row in package.Selection)
                {
                    row.Mark.Id = 0; // select unknown
                }
            }

            return package;
        }

        public static DropPackage CreateUdpSendHelloQv(EnumsConsts.eDatatypes datatype)
        {
            var dp = new DropPackage()
            {
                Command = eType.UdpSendHelloQv, 
                IpBytes = IPAddress.Broadcast.GetAddressBytes(),
                Datatype = datatype
            };

            return dp;
        }

        public static DropPackage CreateInfo(string info)
        {
            var dp = new DropPackage()
            {
                Command = eType.Info,
                Info = info,
            };

            return dp;
        }

        public static DropPackage CreateUdpAnswerItsMe(IPAddress ipaddress, string name)
        {
            return new DropPackage() {
                Command = eType.UdpAnswerItsMe, 
                IpBytes = ipaddress.GetAddressBytes(),
                Name = name
            };
        }

        public static DropPackage CreateSendSelection(List<IMarkEx> marks)
        {
            return new DropPackage()
            {
                Command = eType.SendSelection,
                Selection = new Selection(marks)
            };
        }
    }
}
