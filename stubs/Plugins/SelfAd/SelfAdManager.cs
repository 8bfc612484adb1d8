// Stand-in for the house-ad service MyLib.SelfAdManager: one house ad with a blank banner and a web address.
using System;

namespace MyLib
{
	public static class SelfAdManager
	{
		// 1x1 の透明な PNG
		private static readonly string BLANK_BANNER_PNG_BASE64 = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";
		private static readonly string AD_URL = "https://example.com/";

		public static bool IsEnable()
		{
			return true;
		}

		public static byte[] GetAdBanner()
		{
			return Convert.FromBase64String(BLANK_BANNER_PNG_BASE64);
		}

		public static string GetAdUrl()
		{
			return AD_URL;
		}
	}
}
