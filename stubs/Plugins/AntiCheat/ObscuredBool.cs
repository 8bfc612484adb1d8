// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredBool (third-party plug-in): the value is kept XORed with a random per-instance key.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredBool : IEquatable<ObscuredBool>
	{
		private int mCryptoKey;
		private int mHiddenValue;

		private ObscuredBool(bool value)
		{
			mCryptoKey = Random.Shared.Next(int.MinValue, int.MaxValue);
			mHiddenValue = (value ? 1 : 0) ^ mCryptoKey;
		}

		private bool GetDecrypted()
		{
			return (mHiddenValue ^ mCryptoKey) != 0;
		}

		public static implicit operator ObscuredBool(bool value)
		{
			return new ObscuredBool(value);
		}

		public static implicit operator bool(ObscuredBool value)
		{
			return value.GetDecrypted();
		}

		public override string ToString()
		{
			return GetDecrypted().ToString();
		}

		public bool Equals(ObscuredBool other)
		{
			return GetDecrypted() == other.GetDecrypted();
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredBool && Equals((ObscuredBool)obj);
		}

		public override int GetHashCode()
		{
			return GetDecrypted().GetHashCode();
		}
	}
}
