// Stand-in for the Android side behind AndroidJavaObject (engine stand-in): GZipUtil and the local notification plug-in.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine.StandIn
{
	/// <summary>
	/// No Java runs: GZipUtil calls are done with .NET GZipStream, notification calls are only
	/// recorded, and any other call is recorded and returns null.
	/// </summary>
	internal static class JavaDevice
	{
		internal static object Call(string className, string method, object[] args)
		{
			if (className == "com.tkyaji.gziputil.GZipUtil")
			{
				if (method == "compress") return Compress((byte[])args[0]);
				if (method == "uncompress") return Uncompress((byte[])args[0]);
			}
			if (className == "com.brivonex.unitylocalnotificationplugin.LocalNotification")
			{
				// 先頭の引数は currentActivity
				string rest = string.Join(" | ", args.Skip(1).Select(a => Convert.ToString(a)));
				if (method == "reserve") { Runner.Record("Notification reserve " + rest); return null; }
				if (method == "reserveCancel") { Runner.Record("Notification cancel " + rest); return null; }
				if (method == "clear") { Runner.Record("Notification clear " + rest); return null; }
			}
			Runner.Record("AndroidJava call " + className + "." + method + "(" + string.Join(", ", args.Select(a => Convert.ToString(a))) + ")");
			return null;
		}

		static byte[] Compress(byte[] data)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress)) gz.Write(data, 0, data.Length);
				return ms.ToArray();
			}
		}

		static byte[] Uncompress(byte[] data)
		{
			using (MemoryStream input = new MemoryStream(data))
			using (GZipStream gz = new GZipStream(input, CompressionMode.Decompress))
			using (MemoryStream output = new MemoryStream())
			{
				gz.CopyTo(output);
				return output.ToArray();
			}
		}
	}
}
