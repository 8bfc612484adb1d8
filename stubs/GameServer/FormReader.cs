// Stand-in for the game's server (reads the fields of a WWWForm POST: urlencoded or multipart/form-data).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace GameServer
{
	public class FormReader
	{
		public Dictionary<string, string> Fields { get; } = new Dictionary<string, string>();
		public Dictionary<string, byte[]> Files { get; } = new Dictionary<string, byte[]>();

		public FormReader(HttpListenerRequest request)
		{
			byte[] body;
			using (var ms = new MemoryStream())
			{
				request.InputStream.CopyTo(ms);
				body = ms.ToArray();
			}
			string contentType = request.ContentType ?? string.Empty;
			int b = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
			if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && b != -1)
			{
				ReadMultipart(body, contentType.Substring(b + 9).Trim().Trim('"'));
			}
			else
			{
				foreach (string pair in Encoding.UTF8.GetString(body).Split('&'))
				{
					if (pair.Length == 0) continue;
					int eq = pair.IndexOf('=');
					string key = WebUtility.UrlDecode(eq == -1 ? pair : pair.Substring(0, eq));
					Fields[key] = eq == -1 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
				}
			}
		}

		private void ReadMultipart(byte[] body, string boundary)
		{
			byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
			int pos = IndexOf(body, delimiter, 0);
			while (pos != -1)
			{
				int start = pos + delimiter.Length;
				// 終端 "--"
				if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-') break;
				int next = IndexOf(body, delimiter, start);
				if (next == -1) break;
				int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
				if (headerEnd != -1 && headerEnd < next)
				{
					string headers = Encoding.UTF8.GetString(body, start, headerEnd - start);
					int dataStart = headerEnd + 4;
					int dataEnd = next - 2;	// 区切りの前の CRLF
					if (dataEnd < dataStart) dataEnd = dataStart;
					byte[] data = new byte[dataEnd - dataStart];
					Array.Copy(body, dataStart, data, 0, data.Length);
					string name = HeaderParam(headers, "name");
					if (name != null)
					{
						if (HeaderParam(headers, "filename") != null)
						{
							Files[name] = data;
						}
						else
						{
							Fields[name] = Encoding.UTF8.GetString(data);
						}
					}
				}
				pos = next;
			}
		}

		private static string HeaderParam(string headers, string param)
		{
			foreach (string line in headers.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
			{
				if (!line.StartsWith("Content-Disposition", StringComparison.OrdinalIgnoreCase)) continue;
				foreach (string part in line.Split(';'))
				{
					string p = part.Trim();
					if (p.StartsWith(param + "=", StringComparison.OrdinalIgnoreCase))
					{
						return p.Substring(param.Length + 1).Trim('"');
					}
				}
			}
			return null;
		}

		private static int IndexOf(byte[] data, byte[] pattern, int from)
		{
			int i = data.AsSpan(from).IndexOf(pattern);
			return i == -1 ? -1 : from + i;
		}
	}
}
