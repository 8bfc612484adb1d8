// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredString (third-party plug-in): the characters are kept XORed with a random per-instance key.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public sealed class ObscuredString : IEquatable<ObscuredString>
	{
		private char mCryptoKey;
		private char[] mHiddenValue;

		private ObscuredString(string value)
		{
			mCryptoKey = (char)Random.Shared.Next(1, char.MaxValue);
			mHiddenValue = value.ToCharArray();
			for (int i = 0; i < mHiddenValue.Length; i++)
			{
				mHiddenValue[i] ^= mCryptoKey;
			}
		}

		private string GetDecrypted()
		{
			char[] chars = new char[mHiddenValue.Length];
			for (int i = 0; i < chars.Length; i++)
			{
				chars[i] = (char)(mHiddenValue[i] ^ mCryptoKey);
			}
			return new string(chars);
		}

		public static implicit operator ObscuredString(string value)
		{
			return value == null ? null : new ObscuredString(value);
		}

		public static implicit operator string(ObscuredString value)
		{
			return value == null ? null : value.GetDecrypted();
		}

		public override string ToString()
		{
			return GetDecrypted();
		}

		public bool Equals(ObscuredString other)
		{
			return other != null && GetDecrypted() == other.GetDecrypted();
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as ObscuredString);
		}

		public override int GetHashCode()
		{
			return GetDecrypted().GetHashCode();
		}
	}
}
