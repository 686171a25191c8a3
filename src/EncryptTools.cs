using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The save files' cipher: AES with the MD5 digest of a key (as hex text), a random IV stored in
/// front of the data, and Base64 text, so an encrypted file never starts with '{' or '['.
/// </summary>
public static class EncryptTools
{
	public static string Md5Sum(string text)
	{
		using (MD5 md5 = MD5.Create())
		{
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
			StringBuilder sb = new StringBuilder();
			foreach (byte b in hash) sb.Append(b.ToString("x2"));
			return sb.ToString();
		}
	}

	public static string Encrypt(string plain, string key)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = Encoding.UTF8.GetBytes(key);
			aes.GenerateIV();
			byte[] data = Encoding.UTF8.GetBytes(plain);
			byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
			byte[] all = new byte[aes.IV.Length + cipher.Length];
			Buffer.BlockCopy(aes.IV, 0, all, 0, aes.IV.Length);
			Buffer.BlockCopy(cipher, 0, all, aes.IV.Length, cipher.Length);
			return Convert.ToBase64String(all);
		}
	}

	/// <summary>Reads back what Encrypt wrote; text that is not such a cipher gives an empty string.</summary>
	public static string Decrypt(string cipherText, string key)
	{
		try
		{
			byte[] all = Convert.FromBase64String(cipherText.Trim());
			using (Aes aes = Aes.Create())
			{
				aes.Key = Encoding.UTF8.GetBytes(key);
				byte[] iv = new byte[16];
				Buffer.BlockCopy(all, 0, iv, 0, 16);
				aes.IV = iv;
				byte[] plain = aes.CreateDecryptor().TransformFinalBlock(all, 16, all.Length - 16);
				return Encoding.UTF8.GetString(plain);
			}
		}
		catch (Exception e) when (e is FormatException || e is CryptographicException || e is ArgumentException)
		{
			return "";
		}
	}
}
