/*
 * Encrypts and decrypts strings with a password. GetAlgorithm stretches the password with
 * Rfc2898DeriveBytes and the fixed salt into a Rijndael key and IV. Encrypt UTF-8 encodes the
 * text, pushes it through a CryptoStream into memory and returns Base64; Decrypt runs the same
 * steps in reverse. Key and IV depend only on the password, so equal text with an equal password
 * always gives equal ciphertext, and Decrypt only restores text encrypted under the same password.
 */
#region Using Directives

using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using AppKit;

#endregion

namespace LicenseManager
{
	public class Crypto
	{	 // https://www.ibm.com/support/knowledgecenter/SSWSR9_11.3.0/com.ibm.worklight.dev.doc/dev/t_dev_ios_native_encrypt.html
		 //--------------------------------------------------------------------------------------------------------------------------

		// Salt bytes must be at least 8 bytes long.
		private static readonly byte[] salt = Encoding.ASCII.GetBytes("Xamarin.iOS Version: 7.0.6.168");

		public static string Encrypt(string textToEncrypt, String encryptionPassword)
		{
			RijndaelManaged algorithm = GetAlgorithm(encryptionPassword);
			// Null or empty text returns "" without encrypting, although the algorithm has already
			// been built above.
			if (textToEncrypt == null || textToEncrypt == "") { 
				return "";
			}
			byte[] encryptedData;
			using (ICryptoTransform encryptor = algorithm.CreateEncryptor(algorithm.Key, algorithm.IV))
			{
				encryptedData = InMemoryCrypt(Encoding.UTF8.GetBytes(textToEncrypt), encryptor);
			}
			return Convert.ToBase64String(encryptedData);
		}

		public static string Decrypt(string encryptedText, String encryptionPassword)
		{
			RijndaelManaged algorithm = GetAlgorithm(encryptionPassword);
			if (encryptedText == null || encryptedText == "") {
				return "";
			}
			byte[] decryptedData;
			using (ICryptoTransform decryptor = algorithm.CreateDecryptor(algorithm.Key, algorithm.IV))
			{
				// Input that is not valid Base64 makes FromBase64String throw FormatException.
				decryptedData = InMemoryCrypt(Convert.FromBase64String(encryptedText), decryptor);
			}
			return Encoding.UTF8.GetString(decryptedData);
		}

		private static byte[] InMemoryCrypt(byte[] data, ICryptoTransform transform)
		{
			MemoryStream memory = new MemoryStream();
			// Disposing the CryptoStream flushes the final padded block into memory, so memory is
			// read only after this block ends.
			using (Stream stream = new CryptoStream(memory, transform, CryptoStreamMode.Write))
			{
				stream.Write(data, 0, data.Length);
			}
			// MemoryStream.ToArray still works after the CryptoStream has closed the memory
			// stream.
			return memory.ToArray();
		}

		private static RijndaelManaged GetAlgorithm(String encryptionPassword)
		{
			Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(encryptionPassword, salt);
			// Create a Rijndael encryption object.
			RijndaelManaged algorithm = new RijndaelManaged();
			//-------------------
			int keysize = algorithm.KeySize / 8;
			// With RijndaelManaged defaults of a 256-bit key and a 128-bit block, this gives a
			// 32-byte key and a 16-byte IV.
			int blocksize = algorithm.BlockSize / 8;
			//-------------------
			algorithm.Key = key.GetBytes(keysize);     // Set the Rijndael object to the key.
			// The IV takes the next bytes from the same derivation stream, after the key's bytes.
			algorithm.IV = key.GetBytes(blocksize);    // Set the Rijndael object's IV to a byte[] generated using the Rfc2898DeriveBytes.
			return algorithm;
		}
	}
}
