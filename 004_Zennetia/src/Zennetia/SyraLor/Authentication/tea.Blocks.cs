using System;

namespace Zennetia.SyraLor.Authentication
{
	public partial class TEA{
		const uint Delta = 0x9E3779B9;
		const int Rounds = 32;

		/// <summary>
		/// Encrypts the data in place with the Tiny Encryption Algorithm: each whole 8-byte block
		/// (two little-endian 32-bit words) is enciphered with the 16-byte key in 32 rounds; bytes
		/// after the last whole block are left as they are.
		/// </summary>
		public static void Encrypt(byte[] data, byte[] key){
			uint[] k = KeyWords(key);
			for (int offset = 0; offset + 8 <= data.Length; offset += 8){
				uint v0 = BitConverter.ToUInt32(data, offset), v1 = BitConverter.ToUInt32(data, offset + 4);
				uint sum = 0;
				for (int i = 0; i < Rounds; i++){
					sum += Delta;
					v0 += ((v1 << 4) + k[0]) ^ (v1 + sum) ^ ((v1 >> 5) + k[1]);
					v1 += ((v0 << 4) + k[2]) ^ (v0 + sum) ^ ((v0 >> 5) + k[3]);
				}
				Store(data, offset, v0, v1);
			}
		}

		/// <summary>Reverses Encrypt with the same key.</summary>
		public static void Decrypt(byte[] data, byte[] key){
			uint[] k = KeyWords(key);
			for (int offset = 0; offset + 8 <= data.Length; offset += 8){
				uint v0 = BitConverter.ToUInt32(data, offset), v1 = BitConverter.ToUInt32(data, offset + 4);
				uint sum = unchecked(Delta * Rounds);
				for (int i = 0; i < Rounds; i++){
					v1 -= ((v0 << 4) + k[2]) ^ (v0 + sum) ^ ((v0 >> 5) + k[3]);
					v0 -= ((v1 << 4) + k[0]) ^ (v1 + sum) ^ ((v1 >> 5) + k[1]);
					sum -= Delta;
				}
				Store(data, offset, v0, v1);
			}
		}

		static uint[] KeyWords(byte[] key){
			if (key == null || key.Length < 16){
				throw new ArgumentException("TEA needs a 16-byte key", "key");
			}
			return new[] { BitConverter.ToUInt32(key, 0), BitConverter.ToUInt32(key, 4), BitConverter.ToUInt32(key, 8), BitConverter.ToUInt32(key, 12) };
		}

		static void Store(byte[] data, int offset, uint v0, uint v1){
			Buffer.BlockCopy(BitConverter.GetBytes(v0), 0, data, offset, 4);
			Buffer.BlockCopy(BitConverter.GetBytes(v1), 0, data, offset + 4, 4);
		}
	}
}
