/*
 * Provides AES encryption and decryption keyed by strings, plus string hashing to lowercase hex.
 * Encrypt and Decrypt build the same CBC/PKCS7 cipher from the key and IV strings, so data
 * round-trips only when both calls get the same key and IV.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class CryptoUtil
{
	public enum HashAlgorithm
	{
		MD5,
		SHA1,
		SHA256
	}

	public static byte[] Encrypt(byte[] data, string key, string iv = null)
	{
		RijndaelManaged cipher = createAES (key, iv);
		ICryptoTransform encryptor = cipher.CreateEncryptor ();
		return encryptor.TransformFinalBlock (data, 0, data.Length);
	}

	public static byte[] Decrypt(byte[] data, string key, string iv = null)
	{
		RijndaelManaged cipher = createAES (key, iv);
		ICryptoTransform decryptor = cipher.CreateDecryptor ();
		return decryptor.TransformFinalBlock (data, 0, data.Length);
	}

	private static RijndaelManaged createAES(string key, string iv)
	{
		// The key is space-padded or cut to 32 characters. When no IV is given, the padded key is
		// used and cut to 16. Example: key "abc" with no IV gives "abc" plus 29 spaces, and an IV
		// of "abc" plus 13 spaces.
		key = key.PadRight (32, ' ').Substring(0, 32);
		if (iv == null) {
			iv = key;
		}
		iv = iv.PadRight (16, ' ').Substring(0, 16);

		RijndaelManaged cipher = new RijndaelManaged();
		cipher.BlockSize = 128;
		cipher.KeySize =128;
		// Key and IV bytes are the UTF-8 encoding of the padded strings.
		cipher.IV = Encoding.UTF8.GetBytes(iv);
		cipher.Key =Encoding.UTF8.GetBytes(key);
		cipher.Mode = CipherMode.CBC;
		cipher.Padding = PaddingMode.PKCS7;
		return cipher;
	}

	public static string Hash(string srcStr, HashAlgorithm algorithm)
	{
	    System.Security.Cryptography.HashAlgorithm hashAlgo = null;

		switch (algorithm) {
		case HashAlgorithm.MD5:
			hashAlgo = MD5.Create ();
			break;
		case HashAlgorithm.SHA1:
			hashAlgo = SHA1.Create ();
			break;
		case HashAlgorithm.SHA256:
			hashAlgo = SHA256.Create ();
			break;
		}

		var srcBytes = Encoding.UTF8.GetBytes(srcStr);
		byte[] dstBytes = hashAlgo.ComputeHash (srcBytes);

		var dstStr = new StringBuilder ();
		foreach (var b in dstBytes) {
			// "x2" writes each byte as two lowercase hex digits, so MD5 gives 32 characters, SHA1
			// 40 and SHA256 64.
			dstStr.Append(b.ToString("x2"));
		}
		return dstStr.ToString();
	}
}
