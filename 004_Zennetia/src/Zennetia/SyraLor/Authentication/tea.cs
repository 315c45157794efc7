using System;

namespace Zennetia.SyraLor.Authentication
{
	/// <summary>
	/// Class to encrypt and decrypt using the TEA algorithm with a Guid password.
	/// </summary>
	public partial class TEA{
		byte[] pass;
		
		/// <summary>
		/// Create the decryption class with the Guid password.
		/// </summary>
		public TEA(Guid Password){
			// The key is the Guid's 16 bytes in ToByteArray order, so the same Guid always gives
			// the same key.
			pass = Password.ToByteArray();
		}
		
		/// <summary>
		/// Encrypt the byte array in place.
		/// </summary>
		/// <param name="data">Array to be encrypted, in place.</param>
		public void Encrypt(byte[] data){
			// Works on the caller's array, so its contents are replaced rather than copied.
			Encrypt(data,pass);
		}
		
		/// <summary>
		/// Decrypt the byte array in place.
		/// </summary>
		/// <param name="data">Full array to be decrypted, in place.</param>
		public void Decrypt(byte[] data){
			Decrypt(data,pass);
		}
	}
}
