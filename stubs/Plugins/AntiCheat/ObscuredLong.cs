// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredLong (third-party plug-in): the value is kept XORed with a random per-instance key.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredLong : IEquatable<ObscuredLong>, IComparable<ObscuredLong>
	{
		private long mCryptoKey;
		private long mHiddenValue;

		private ObscuredLong(long value)
		{
			mCryptoKey = Random.Shared.NextInt64(long.MinValue, long.MaxValue);
			mHiddenValue = value ^ mCryptoKey;
		}

		private long GetDecrypted()
		{
			return mHiddenValue ^ mCryptoKey;
		}

		public static implicit operator ObscuredLong(long value)
		{
			return new ObscuredLong(value);
		}

		public static implicit operator long(ObscuredLong value)
		{
			return value.GetDecrypted();
		}

		public override string ToString()
		{
			return GetDecrypted().ToString();
		}

		public bool Equals(ObscuredLong other)
		{
			return GetDecrypted() == other.GetDecrypted();
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredLong && Equals((ObscuredLong)obj);
		}

		public override int GetHashCode()
		{
			return GetDecrypted().GetHashCode();
		}

		public int CompareTo(ObscuredLong other)
		{
			return GetDecrypted().CompareTo(other.GetDecrypted());
		}
	}
}
