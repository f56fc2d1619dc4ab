/*
 * Encrypts and decrypts strings with a key derived from a password. Init stores the salt as ASCII
 * bytes in static state. GetAlgorithm passes the password and that salt to Rfc2898DeriveBytes to
 * fill the Rijndael key and IV, so Init must run before Do or Undo, and both sides must use the
 * same salt and password. Do turns UTF-8 text into Base64 ciphertext, and Undo reverses it.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MITEVEX.Utility.Core;

public static class Handy
{
	private static byte[] salt;

	public static void Init(string how)
	{
		salt = Encoding.ASCII.GetBytes(how);
	}

	public static string Do(string textToEncrypt, string encryptionPassword)
	{
		RijndaelManaged algorithm = GetAlgorithm(encryptionPassword);
		// Null or empty input returns "" without encrypting, so Undo of "" also gives "".
		if (textToEncrypt == null || textToEncrypt == "")
		{
			return "";
		}

		byte[] array;
		using (ICryptoTransform cryptoTransform = algorithm.CreateEncryptor(algorithm.Key, algorithm.IV))
		{
			array = InMemoryCrypt(Encoding.UTF8.GetBytes(textToEncrypt), cryptoTransform);
		}

		return Convert.ToBase64String(array);
	}

	public static string Undo(string encryptedText, string encryptionPassword)
	{
		RijndaelManaged algorithm = GetAlgorithm(encryptionPassword);
		if (encryptedText == null || encryptedText == "")
		{
			return "";
		}

		byte[] array;
		using (ICryptoTransform cryptoTransform = algorithm.CreateDecryptor(algorithm.Key, algorithm.IV))
		{
			array = InMemoryCrypt(Convert.FromBase64String(encryptedText), cryptoTransform);
		}

		return Encoding.UTF8.GetString(array);
	}

	private static byte[] InMemoryCrypt(byte[] data, ICryptoTransform transform)
	{
		MemoryStream memoryStream = new MemoryStream();
		// Disposing the CryptoStream writes the final padded block. MemoryStream.ToArray still
		// returns the bytes after the stream has been closed.
		using (Stream stream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write))
		{
			stream.Write(data, 0, data.Length);
		}

		return memoryStream.ToArray();
	}

	private static RijndaelManaged GetAlgorithm(string encryptionPassword)
	{
		Rfc2898DeriveBytes rfc2898DeriveBytes = new Rfc2898DeriveBytes(encryptionPassword, salt);
		RijndaelManaged rijndaelManaged = new RijndaelManaged();
		// The key and IV come from one derived byte stream, taken in order. With the default
		// 256-bit key and 128-bit block, the first 32 bytes become the key and the next 16 the IV,
		// so swapping the two assignments below would change both.
		int num = rijndaelManaged.KeySize / 8;
		int num2 = rijndaelManaged.BlockSize / 8;
		rijndaelManaged.Key = rfc2898DeriveBytes.GetBytes(num);
		rijndaelManaged.IV = rfc2898DeriveBytes.GetBytes(num2);
		return rijndaelManaged;
	}
}
