// Stand-in for the DataSerializer plug-in: keyed [Serializable] object files under persistentDataPath (BinaryFormatter, then GZipUtil and CryptoUtil).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class DataSerializer
{
	private static bool sIsEncryption;
	private static string sEncryptionKey;
	private static string sEncryptionIv;
	private static bool sIsCompression;
	private static Dictionary<string, object> sCache = new Dictionary<string, object>();

	static DataSerializer()
	{
		AppContext.SetSwitch("System.Runtime.Serialization.EnableUnsafeBinaryFormatterSerialization", true);
	}

	public static void EnableEncryption(string key, string iv)
	{
		sIsEncryption = true;
		sEncryptionKey = key;
		sEncryptionIv = iv;
	}

	public static void EnableCompression(bool isEnable)
	{
		sIsCompression = isEnable;
	}

	public static string GetFilePath(string key)
	{
		return Path.Combine(Application.persistentDataPath, key);
	}

	public static void SetData(string key, object obj, bool withApply = true)
	{
		sCache[key] = obj;
		if (withApply)
		{
			byte[] data;
			using (MemoryStream stream = new MemoryStream())
			{
				new BinaryFormatter().Serialize(stream, obj);
				data = stream.ToArray();
			}
			if (sIsCompression)
			{
				data = GZipUtil.Compress(data);
			}
			if (sIsEncryption)
			{
				data = CryptoUtil.Encrypt(data, sEncryptionKey, sEncryptionIv);
			}
			File.WriteAllBytes(GetFilePath(key), data);
		}
	}

	public static T GetData<T>(string key)
	{
		object cached;
		if (sCache.TryGetValue(key, out cached))
		{
			return (T)cached;
		}

		string path = GetFilePath(key);
		if (!File.Exists(path))
		{
			return default(T);
		}
		byte[] data = File.ReadAllBytes(path);
		if (sIsEncryption)
		{
			data = CryptoUtil.Decrypt(data, sEncryptionKey, sEncryptionIv);
		}
		if (sIsCompression)
		{
			data = GZipUtil.Uncompress(data);
		}
		T obj;
		using (MemoryStream stream = new MemoryStream(data))
		{
			obj = (T)new BinaryFormatter().Deserialize(stream);
		}
		sCache[key] = obj;
		return obj;
	}

	// キャッシュを捨てる（withApply ならファイルも消す）. 次の GetData はファイルから読む.
	public static void RemoveData(string key, bool withApply = false)
	{
		sCache.Remove(key);
		if (withApply)
		{
			File.Delete(GetFilePath(key));
		}
	}
}
