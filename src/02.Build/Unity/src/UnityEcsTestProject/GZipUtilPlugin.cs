/*
 * Compresses and uncompresses byte arrays by calling a Java class's static methods through Unity's
 * Android bridge, so these calls need an Android runtime with that class.
 */
using UnityEngine;

public class GZipUtilPlugin
{

	static public byte[] Compress(byte[] data)
	{
		AndroidJavaClass gzip = new AndroidJavaClass("com.tkyaji.gziputil.GZipUtil");
		return gzip.CallStatic<byte[]>("compress", data);
	}

	static public byte[] Uncompress(byte[] data)
	{
		AndroidJavaClass gzip = new AndroidJavaClass("com.tkyaji.gziputil.GZipUtil");
		return gzip.CallStatic<byte[]>("uncompress", data);
	}
}
