// Stand-in for Unity's UnityEngine.WWWForm (engine stand-in).
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> mFields = new List<KeyValuePair<string, string>>();
		internal readonly List<BinaryPart> mFiles = new List<BinaryPart>();

		internal class BinaryPart
		{
			public string FieldName, FileName, MimeType;
			public byte[] Contents;
		}

		public void AddField(string fieldName, string value) { mFields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(CultureInfo.InvariantCulture)); }
		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			mFiles.Add(new BinaryPart { FieldName = fieldName, Contents = contents ?? new byte[0], FileName = fileName ?? fieldName + ".dat", MimeType = mimeType ?? "application/octet-stream" });
		}
	}
}
