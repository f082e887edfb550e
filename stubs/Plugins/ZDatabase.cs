// Stand-in for the ZDatabase key-value store: PlayerPrefs underneath, the Enc calls keep values AES-encrypted there.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Zephyr.Utility;

public class ZDatabase
{
	static ZDatabase mInstance;

	public static ZDatabase instance { get { return mInstance ?? (mInstance = new ZDatabase()); } }

	public void WriteEnc(string key, string value) { PlayerPrefs.SetString(key, StoreCipher.Encrypt(value ?? "")); }
	public void WriteEnc(string key, int value) { WriteEnc(key, value.ToString(CultureInfo.InvariantCulture)); }
	public void WriteEnc(string key, float value) { WriteEnc(key, value.ToString("R", CultureInfo.InvariantCulture)); }
	public void WriteEnc(string key, bool value) { WriteEnc(key, value ? "1" : "0"); }

	public void Write(string key, string value) { PlayerPrefs.SetString(key, value ?? ""); }
	public void Write(string key, int value) { PlayerPrefs.SetInt(key, value); }
	public void Write(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }

	// "" when the key is absent or its value cannot be decrypted.
	public string ReadEncString(string key)
	{
		if (!PlayerPrefs.HasKey(key)) return "";
		try {
			return StoreCipher.Decrypt(PlayerPrefs.GetString(key));
		} catch (Exception) {
			return "";
		}
	}

	public int ReadEncInt(string key, int defaultValue)
	{
		int v;
		return int.TryParse(ReadEncString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
	}

	public float ReadEncFloat(string key, float defaultValue)
	{
		float v;
		return float.TryParse(ReadEncString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
	}

	public bool ReadEncBool(string key, bool defaultValue)
	{
		string s = ReadEncString(key);
		return s == "1" ? true : s == "0" ? false : defaultValue;
	}

	public string ReadString(string key) { return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : ""; }
	public int ReadInt(string key, int defaultValue) { return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) : defaultValue; }
	public bool ReadBool(string key, bool defaultValue) { return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) != 0 : defaultValue; }

	public void RemoveField(string key) { PlayerPrefs.DeleteKey(key); }

	public void RemoveAllFields() { PlayerPrefs.DeleteAll(); }
}

// The namespace src imports; it holds the store's cipher.
namespace Zephyr.Utility
{
	static class StoreCipher
	{
		static readonly byte[] mKey = SHA256.HashData(Encoding.UTF8.GetBytes("ZDatabase stand-in store key"));

		// Base64 of a fresh IV followed by the AES-CBC ciphertext.
		public static string Encrypt(string plain)
		{
			using (Aes aes = Aes.Create()) {
				aes.Key = mKey;
				aes.GenerateIV();
				byte[] data = Encoding.UTF8.GetBytes(plain);
				byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
				var all = new byte[16 + cipher.Length];
				aes.IV.CopyTo(all, 0);
				cipher.CopyTo(all, 16);
				return Convert.ToBase64String(all);
			}
		}

		public static string Decrypt(string stored)
		{
			byte[] all = Convert.FromBase64String(stored);
			using (Aes aes = Aes.Create()) {
				aes.Key = mKey;
				aes.IV = all.AsSpan(0, 16).ToArray();
				return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(all, 16, all.Length - 16));
			}
		}
	}
}
