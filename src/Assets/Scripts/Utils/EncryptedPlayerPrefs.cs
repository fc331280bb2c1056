using System;
using System.IO;
using System.Text;
using UnityEngine;
using System.Security.Cryptography;

/// <summary>
/// Wrapper class for Unity's PlayerPrefs utility that helps discourage tampering with saved values.
/// 
/// Setting and getting key/value pairs is exactly the same process as Unity's PlayerPrefs,
/// except you should use <see cref="EncryptedPlayerPrefs.SetValue"/> and <see cref="EncryptedPlayerPrefs.GetValue"/>
/// instead to manage them.
/// </summary>
public static class EncryptedPlayerPrefs {
	private static SHA1 m_SHA1HashProvider = new SHA1CryptoServiceProvider();
	private const string ENCRYPTION_PREFIX  = "<ENCRYPTION_PREFIX>";
	private const string ENCRYPTION_SUFFIX  = "<ENCRYPTION_SUFFIX>";

	/// <summary>
	/// Sets the value to store for the specified key.
	/// </summary>
	/// 
	/// <param name="key">
	/// The key to store the value under.
	/// </param>
	/// 
	/// <param name="value">
	/// The value to store.
	/// </param>
	public static void SetValue(string key, string value)
	{
		// Token layout: the digits of the key length, then the value, then the device identifier.
		// Key "music" with value "on" gives "5on" followed by the identifier.
		string token = key.Length.ToString() + value + SystemInfo.deviceUniqueIdentifier;
		// The PlayerPrefs name is a hash of the key, so the plain key never appears in storage.
		// The same key maps to the same name only on the same device.
		PlayerPrefs.SetString(GetHashString(key), Encrypt(token));
	}

	/// <summary>
	/// Gets the value stored for the key.
	/// </summary>
	/// 
	/// <param name="key">
	/// The key to get the stored value for; or null if no value is stored for the key.
	/// </param>
	/// 
	/// <returns>
	/// The string value stored for the key; or null if no value is stored for the key.
	/// </returns>
	public static string GetValue(string key)
	{
		if (PlayerPrefs.HasKey(GetHashString(key))) {
			string encrypted = Decrypt(PlayerPrefs.GetString(GetHashString(key)));
			// Strips the length digits, recomputed from the key: one character for "music", two
			// for a 12-character key. The next line strips the device identifier from the end.
			string token = encrypted.Substring(key.Length.ToString().Length);
			string value = token.Substring(0, token.Length - SystemInfo.deviceUniqueIdentifier.Length);
			return value;
		}

		return null;
	}

	/// <summary>
	/// Removes the value stored for the specified key.
	/// </summary>
	/// 
	/// <param name="key">
	/// The key to remove the value for.
	/// </param>
	public static void RemoveKey(string key)
	{
		if (PlayerPrefs.HasKey(GetHashString(key))) {
			PlayerPrefs.DeleteKey(GetHashString(key));
		}
	}

	/// <summary>
	/// Encrypts the specified string.
	/// </summary>
	/// 
	/// <param name="input">
	/// The string to encrypt.
	/// </param>
	/// 
	/// <returns>
	/// The encrypted string.
	/// </returns>
	private static string Encrypt(string input)
	{
		return Convert.ToBase64String(EncryptToByteArray(input));
	}

	/// <summary>
	/// Decrypts the specified string.
	/// </summary>
	/// 
	/// <param name="input">
	/// The string to decrypt.
	/// </param>
	/// 
	/// <returns>
	/// The decrypted string.
	/// </returns>
	private static string Decrypt(string input)
	{
		return DecryptByteArray(Convert.FromBase64String(input));
	}

	/// <summary>
	/// Encrypts the specified string.
	/// </summary>
	/// 
	/// <param name="input">
	/// The string to encrypt.
	/// </param>
	/// 
	/// <returns>
	/// The encrypted string.
	/// </returns>
	private static byte[] EncryptToByteArray(string input)
	{
		RC2CryptoServiceProvider rc2CSP = new RC2CryptoServiceProvider();
		// CreateEncryptor takes the key first and the IV second. The first ten characters of the
		// device identifier are therefore the key and the last ten the IV. DecryptByteArray must
		// derive them the same way. If the identifier changes, stored values can't be read back.
		byte[] iv  = Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier.Substring(0, 10));
		byte[] key = Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier.Substring(SystemInfo.deviceUniqueIdentifier.Length - 10, 10));
		ICryptoTransform encryptor = rc2CSP.CreateEncryptor(iv, key);
		MemoryStream memoryStream = new MemoryStream();
		CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
		// Characters outside ASCII are written as '?'. DecryptByteArray turns each byte back into
		// one char, which only round-trips for ASCII.
		byte[] inputBytes = Encoding.ASCII.GetBytes(input);
		cryptoStream.Write(inputBytes, 0, inputBytes.Length);
		cryptoStream.FlushFinalBlock();
		byte[] output = memoryStream.ToArray();
		return output;
	}

	/// <summary>
	/// Decrypts the specified byte array.
	/// </summary>
	/// 
	/// <param name="input">
	/// The byte array to decrypt.
	/// </param>
	/// 
	/// <returns>
	/// The decrypted string.
	/// </returns>
	private static string DecryptByteArray(byte[] input)
	{
		RC2CryptoServiceProvider rc2CSP = new RC2CryptoServiceProvider();
		byte[] iv  = Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier.Substring(0, 10));
		byte[] key = Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier.Substring(SystemInfo.deviceUniqueIdentifier.Length - 10, 10));
		ICryptoTransform decryptor = rc2CSP.CreateDecryptor(iv, key);
		MemoryStream memoryStream = new MemoryStream(input);
		CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
		StringBuilder output = new StringBuilder();
		int readByte = 0;

		do {
			readByte = cryptoStream.ReadByte();
			if (readByte != -1) {
				output.Append((char)readByte);
			}
		} while (readByte != -1);

		return output.ToString();
	}

	/// <summary>
	/// Gets a hashed byte array for the specified string.
	/// </summary>
	/// 
	/// <param name="input">
	/// The string to hash.
	/// </param>
	/// 
	/// <returns>
	/// The hashed byte array.
	/// </returns>
	private static byte[] GetHash(string input)
	{
		// Wrapping the key with the device identifier and fixed affixes makes the stored name
		// differ per device for the same key.
		input = string.Format("{0}{1}{2}{3}", ENCRYPTION_PREFIX, SystemInfo.deviceUniqueIdentifier, input, ENCRYPTION_SUFFIX);
		return m_SHA1HashProvider.ComputeHash(Encoding.UTF8.GetBytes(input));
	}

	/// <summary>
	/// Gets a hashed string of the specified string.
	/// </summary>
	/// 
	/// <param name="inputString">
	/// The string to hash.
	/// </param>
	/// 
	/// <returns>
	/// The hashed string.
	/// </returns>
	private static string GetHashString(string inputString)
	{
		StringBuilder sb = new StringBuilder();
		foreach (byte b in GetHash(inputString))
		{
			// A 20-byte SHA-1 hash becomes 40 uppercase hex characters.
			sb.Append(b.ToString("X2"));
		}

		return sb.ToString();
	}
}
