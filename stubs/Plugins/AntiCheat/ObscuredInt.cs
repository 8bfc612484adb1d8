// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredInt (third-party plug-in): the value is kept XORed with a random per-instance key.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredInt : IEquatable<ObscuredInt>, IComparable<ObscuredInt>
	{
		private int mCryptoKey;
		private int mHiddenValue;

		private ObscuredInt(int value)
		{
			mCryptoKey = Random.Shared.Next(int.MinValue, int.MaxValue);
			mHiddenValue = value ^ mCryptoKey;
		}

		private int GetDecrypted()
		{
			return mHiddenValue ^ mCryptoKey;
		}

		public static implicit operator ObscuredInt(int value)
		{
			return new ObscuredInt(value);
		}

		public static implicit operator int(ObscuredInt value)
		{
			return value.GetDecrypted();
		}

		public static ObscuredInt operator ++(ObscuredInt value)
		{
			return new ObscuredInt(value.GetDecrypted() + 1);
		}

		public static ObscuredInt operator --(ObscuredInt value)
		{
			return new ObscuredInt(value.GetDecrypted() - 1);
		}

		public override string ToString()
		{
			return GetDecrypted().ToString();
		}

		public bool Equals(ObscuredInt other)
		{
			return GetDecrypted() == other.GetDecrypted();
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredInt && Equals((ObscuredInt)obj);
		}

		public override int GetHashCode()
		{
			return GetDecrypted().GetHashCode();
		}

		public int CompareTo(ObscuredInt other)
		{
			return GetDecrypted().CompareTo(other.GetDecrypted());
		}
	}
}
