/*
 * Decrypts map style data in the following layout: an optional signature header, a version byte
 * that selects an embedded RSA private key, two 128-byte RSA blocks holding a DES key and IV, and
 * then DES ciphertext. For signed data the whole plaintext is decrypted once and checked against
 * an MD5 RSA signature using the embedded public key. The stream is then rewound and a fresh
 * decrypting stream is returned. Decrypt wraps DecryptStream for in-memory buffers and copies the
 * result into an array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using Zennetia.SyraLor.Exceptions;

namespace Support
{
	internal class MapStyleDecryptor
	{
		// Private keys used to decrypt the style key, indexed by encryption version.
		static private string[] SIGN_PRIVATE_KEYS = new string[] {
			"<RSAKeyValue>" +
			"	<Modulus>MODULUS_PLACEHOLDER</Modulus>" +
			"	<Exponent>EXPONENT_PLACEHOLDER</Exponent>" +
			"	<P>P_PLACEHOLDER</P>" +
			"	<Q>Q_PLACEHOLDER</Q>" +
			"	<DP>DP_PLACEHOLDER</DP>" +
			"	<DQ>DQ_PLACEHOLDER</DQ>" +
			"	<InverseQ>INVERSEQ_PLACEHOLDER</InverseQ>" +
			"	<D>D_PLACEHOLDER</D>" +
			"</RSAKeyValue>"
		};

		// This is the public key used to check if the encrption file
		// has a valid sign. don't mess with it.
		static private string PUBLIC_SIGN_KEY =
			"<RSAKeyValue>" +
			"	<Modulus>" +
			"		22qLTlVUzEggYHOUJtgjmk5QwsluRulHWtkKeXU3/tGB8bJMGvxtm1hdGB5dJI9J38h4" +
			"		rtKtlRIfTES04z5U064WzSocOwCyOk4GYoOn4YFwqtrw/Xni7ebTU4ZdlIoC/PlqvaEJ" +
			"		zTtpUCcdZcZmsvNN7rUcoyL7opXBhdMwpOE=" +
			"	</Modulus>" +
			"	<Exponent>AQAB</Exponent>" +
			"</RSAKeyValue>";

		/// Decrypts a buffer of a determined size.
		static public byte[] Decrypt(byte[] buffer, out bool isSignedStyle)
		{
			using (MemoryStream memStr = new MemoryStream(buffer))
			{
				Stream decStyle = DecryptStream(memStr, out isSignedStyle);
				using (MemoryStream decStr = new MemoryStream())
				{
					// CopyTo drains the decrypting stream while memStr is still open, which is why
					// this stays inside the outer using.
					decStyle.CopyTo(decStr);
					return decStr.ToArray();
				}
			}
		}

		/// Decrypts a stream assumes the stream has at least 256 available bytes after the position we are in.
		/// If not the function raises a CryptographicException
		/// checks the signature of the stream.
		/// Decrypts
		static public Stream DecryptStream(Stream encStyle, out bool isSignedStyle)
		{
			// Get Signing Version
			int signingVersion = encStyle.ReadByte();
			isSignedStyle = false;

			// Select the private key
			byte[] signature = null;
			// A leading 0xFF marks signed data. It is followed by a format byte (only 0 is
			// accepted), a length byte, the signature bytes and then the key version byte, e.g. FF
			// 00 80 <128 bytes> 00. An empty stream gives -1 here, which passes the range check
			// and fails at the array lookup below.
			if (signingVersion == 0xFF)
			{
				isSignedStyle = true;
				signingVersion = encStyle.ReadByte();

				switch (signingVersion)
				{
					case 0:
						// A single length byte limits the signature to 255 bytes; Read may return
						// fewer bytes without raising an error.
						signature = new byte[encStyle.ReadByte()];
						encStyle.Read(signature, 0, signature.Length);
						break;
					default:
						throw new MapStyleDecryptionException("Unknown map style signing version. Make sure you have the latest version of SyraLor");
				}
				// In the signed case this version byte is not range-checked, so a value that is
				// too large fails at the array index below.
				signingVersion = encStyle.ReadByte();
			}
			else if(signingVersion >= SIGN_PRIVATE_KEYS.Length)
				throw new MapStyleDecryptionException("Encrypted file version unknown. Make sure you have the latest version of SyraLor");

			CspParameters signingParams = new CspParameters();
			RSACryptoServiceProvider signingKey = new RSACryptoServiceProvider(signingParams);
			XmlDocument xmlKey = new XmlDocument();
			RSAParameters keyParams = new RSAParameters();

			// The first import uses default CSP parameters; on any exception the whole import is
			// repeated with UseMachineKeyStore, and a second failure propagates to the caller.
			try
			{
				xmlKey.LoadXml(SIGN_PRIVATE_KEYS[signingVersion]);
				keyParams.D = Convert.FromBase64String(xmlKey.SelectSingleNode("//D").InnerText);
				keyParams.DP = Convert.FromBase64String(xmlKey.SelectSingleNode("//DP").InnerText);
				keyParams.DQ = Convert.FromBase64String(xmlKey.SelectSingleNode("//DQ").InnerText);
				keyParams.Exponent = Convert.FromBase64String(xmlKey.SelectSingleNode("//Exponent").InnerText);
				keyParams.InverseQ = Convert.FromBase64String(xmlKey.SelectSingleNode("//InverseQ").InnerText);
				keyParams.Modulus = Convert.FromBase64String(xmlKey.SelectSingleNode("//Modulus").InnerText);
				keyParams.P = Convert.FromBase64String(xmlKey.SelectSingleNode("//P").InnerText);
				keyParams.Q = Convert.FromBase64String(xmlKey.SelectSingleNode("//Q").InnerText);

				signingKey.ImportParameters(keyParams);
			}
			catch (System.Exception)
			{
				// If we fail try and use the machine key store
				signingKey.Clear();
				signingParams.Flags = CspProviderFlags.UseMachineKeyStore;
				signingKey = new RSACryptoServiceProvider(signingParams);

				xmlKey = new XmlDocument();
				keyParams = new RSAParameters();

				xmlKey.LoadXml(SIGN_PRIVATE_KEYS[signingVersion]);
				keyParams.D = Convert.FromBase64String(xmlKey.SelectSingleNode("//D").InnerText);
				keyParams.DP = Convert.FromBase64String(xmlKey.SelectSingleNode("//DP").InnerText);
				keyParams.DQ = Convert.FromBase64String(xmlKey.SelectSingleNode("//DQ").InnerText);
				keyParams.Exponent = Convert.FromBase64String(xmlKey.SelectSingleNode("//Exponent").InnerText);
				keyParams.InverseQ = Convert.FromBase64String(xmlKey.SelectSingleNode("//InverseQ").InnerText);
				keyParams.Modulus = Convert.FromBase64String(xmlKey.SelectSingleNode("//Modulus").InnerText);
				keyParams.P = Convert.FromBase64String(xmlKey.SelectSingleNode("//P").InnerText);
				keyParams.Q = Convert.FromBase64String(xmlKey.SelectSingleNode("//Q").InnerText);

				signingKey.ImportParameters(keyParams);
			}
			// The first 128-byte block decrypts to the DES key and the second to the IV, both with
			// PKCS#1 v1.5 padding because OAEP is false.
			byte[] buffer = new byte[128];
			encStyle.Read(buffer, 0, buffer.Length);

			DESCryptoServiceProvider key = new DESCryptoServiceProvider();
			key.Key = signingKey.Decrypt(buffer, false);

			encStyle.Read(buffer, 0, buffer.Length);
			key.IV = signingKey.Decrypt(buffer, false);

			// If the encStyle is signed let's test the signature.
			if (isSignedStyle)
			{
				// The position after the two RSA blocks is saved so that the ciphertext can be
				// read again after verification; this requires a seekable stream.
				long pos = encStyle.Position;
				Stream signedStyle = new CryptoStream(encStyle, key.CreateDecryptor(), CryptoStreamMode.Read);
				ArrayList briefLine = new ArrayList();
				byte[] tempBuffer = new byte[255];
				int len = 0;

				int readResult;
				do
				{
					readResult = signedStyle.Read(tempBuffer, 0, tempBuffer.Length);
					len += readResult;
					// briefLine receives all 255 bytes of tempBuffer on each pass while len adds
					// only the count returned; the loop ends on the first read that returns 0.
					briefLine.AddRange(tempBuffer);
				}
				while (readResult > 0);

				RSACryptoServiceProvider publicKey = new RSACryptoServiceProvider();
				xmlKey = new XmlDocument();
				xmlKey.LoadXml(PUBLIC_SIGN_KEY);
				keyParams = new RSAParameters();

				keyParams.Exponent = Convert.FromBase64String(xmlKey.SelectSingleNode("//Exponent").InnerText);
				keyParams.Modulus = Convert.FromBase64String(xmlKey.SelectSingleNode("//Modulus").InnerText);
				publicKey.ImportParameters(keyParams);
				byte[] temporalBuffer = new byte[len];
				briefLine.CopyTo(0, temporalBuffer, 0, len);

				// VerifyData hashes the plaintext with MD5 and checks the hash against the
				// signature; on a mismatch, closing signedStyle also closes encStyle before the
				// keys are cleared.
				if (!publicKey.VerifyData(temporalBuffer, new MD5CryptoServiceProvider(), signature))
				{
					signedStyle.Close();
					publicKey.Clear();
					signingKey.Clear();
					key.Clear();
					throw new MapStyleDecryptionException("Signed Map Style has been altered. Check you have the original Map Style");
				}
				publicKey.Clear();
				// signedStyle is left open on success, since closing it would close encStyle;
				// encStyle is rewound instead.
				encStyle.Position = pos;
			}
			signingKey.Clear();

			// If we are here wi are able to decrypt or there is no sign. in any case
			// it is safe to decrypt.
			ICryptoTransform dec = key.CreateDecryptor();
			// The decryptor is created before the key is cleared; the returned CryptoStream wraps
			// encStyle, so closing it also closes encStyle.
			key.Clear();
			return new CryptoStream(encStyle, dec, CryptoStreamMode.Read);
		}
	}
}
