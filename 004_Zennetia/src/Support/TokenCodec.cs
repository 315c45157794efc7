/*
 * Turns a StampedItem (expiry time, IPv4 range, numeric id) into a 16-byte block, encrypts it with
 * TEA under a Guid key and returns it as a Guid token; Decode reverses each step. Bytes 0–3 hold
 * the expiry as a little-endian count of tickUnit steps since epoch. Bytes 4–7 hold the address,
 * byte 8 the mask, and bytes 9–15 the id, little-endian. Encoding and decoding must share the same
 * key, epoch and tickUnit, or decoded values come out scrambled.
 */
namespace Support {
    using System;
    using System.Net;
    using Zennetia.SyraLor;
    using Zennetia.SyraLor.Authentication;
    using Zennetia.SyraLor.GeoStream.Authentication;
    internal class TokenCodec {
        private Guid key;
        private DateTime epoch = new DateTime(0x7d8, 1, 1);
        private long tickUnit = 0x23c34600L;

        public TokenCodec(string key) {
            this.key = new Guid(key);
        }

        public TokenCodec(Guid key) {
            this.key = key;
        }

        public static Guid CreateGuid() {
            return Guid.NewGuid();
        }

        public Guid Encode(StampedItem item) {
            // The id gets only the seven bytes 9–15, so anything above MaxUsername would lose its
            // top byte.
            if (item.Id > MaxUsername) {
                throw new AuthenticationException("Username must be less than 0x100000000000000");
            }
            if (item.Kind.Mask > 0x20) {
                throw new AuthenticationException("IPRange.Mask must be less or equal to 32");
            }
            byte[] array = new byte[0x10];
            // Integer division rounds the expiry down to a whole tickUnit step. A time before
            // epoch throws, and a count above 0xFFFFFFFF is clamped so it still fits the four
            // bytes.
            long num = (long) ((item.Timestamp - this.epoch).Ticks / this.tickUnit);
            if (num < 0L) {
                throw new AuthenticationException(string.Format("auth.ValidTill ({0}) is before the epoch ({1})", item.Timestamp, this.epoch));
            }
            if (num > 0xffffffffL) {
                num = 0xffffffffL;
            }
            for (int i = 0; i < 4; i++) {
                int num3 = 8 * i;
                array[i] = (byte) ((num & ((long) (0xff << num3))) >> num3);
            }
            // Only the first four address bytes are copied, which is the whole of an IPv4 address.
            byte[] addressBytes = item.Kind.Address.GetAddressBytes();
            for (int j = 0; j < 4; j++) {
                array[4 + j] = addressBytes[j];
            }
            array[8] = (byte) item.Kind.Mask;
            for (int k = 0; k < 7; k++) {
                int num5 = 8 * k;
                array[9 + k] = (byte) ((item.Id & (0xffUL << num5)) >> num5);
            }
            // The 16 plain bytes are encrypted in place before being wrapped as the Guid.
            TEA tea = new TEA(this.key);
            tea.Encrypt(array);
            return new Guid(array);
        }

        public StampedItem Decode(Guid token) {
            byte[] buffer = new byte[0x10];
            token.ToByteArray().CopyTo(buffer, 0);
            TEA tea = new TEA(this.key);
            tea.Decrypt(buffer);
            long num = 0L;
            for (int i = 0; i < 4; i++) {
                num |= (long) buffer[i] << (8 * i);
            }
            // The expiry comes back as epoch plus count times tickUnit, so it equals the encoded
            // time rounded down to a step, or the clamped maximum.
            DateTime validTill = this.epoch + new TimeSpan(num * this.tickUnit);
            byte[] addressBytes = new byte[4];
            for (int j = 0; j < 4; j++) {
                addressBytes[j] = buffer[4 + j];
            }
            // Decoding keeps the low six bits of the mask byte, so any value 0–63 passes here,
            // although Encode only writes masks up to 32.
            uint mask = buffer[8] & 0x3fu;
            ulong num3 = 0L;
            for (int k = 0; k < 7; k++) {
                num3 |= ((ulong) buffer[9 + k]) << (8 * k);
            }
            IpRange range = new IpRange(new IPAddress(addressBytes), mask);
            return new StampedItem(num3, range, validTill);
        }

        /// <summary>
        /// 0xFFFFFFFFFFFFFF is 2^56 − 1, the largest id that fits in seven bytes.
        /// </summary>
        public static ulong MaxUsername {
            get {
                return 0xffffffffffffffL;
            }
        }
    }
}
