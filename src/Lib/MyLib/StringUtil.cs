/*
 * Converts between period-separated number strings and lists or arrays, and adds small counting
 * and sign-formatting helpers.
 */
using System.Collections.Generic;
using System.Text;

namespace MyLib {
	/// <summary>
	/// 文字列のユーティリティ
	/// </summary>
	public static class StringUtil {

		/// <summary>
		/// ピリオド区切りの数字の文字列をintのリストにする（0も含める）
		/// </summary>
		public static List<int> ParseNumsArrayStringToIntList(string text) {
			List<int> list = new List<int>();
			if (string.IsNullOrEmpty(text)) {
				return list;
			}
			foreach (string num in text.Split(Define.CHAR_PERIOD)) {
				// Empty pieces from doubled, leading or trailing periods are skipped: "1..2."
				// gives [1, 2], while "0" still gives [0]. A non-numeric piece throws from Parse.
				if (num.Length > 0) {
					list.Add(int.Parse(num));
				}
			}
			return list;
		}

		/// <summary>
		/// ピリオド区切りの数字の文字列をlongのリストにする（0も含める）
		/// </summary>
		public static List<long> ParseNumsArrayStringToLongList(string text) {
			List<long> list = new List<long>();
			if (string.IsNullOrEmpty(text)) {
				return list;
			}
			foreach (string num in text.Split(Define.CHAR_PERIOD)) {
				if (num.Length > 0) {
					list.Add(long.Parse(num));
				}
			}
			return list;
		}

		/// <summary>
		/// 数字の配列をピリオド区切りの文字列にする
		/// </summary>
		public static string ParseNumsArrayToString(int[] nums) {
			// Inverse of the parsers: {3, 0, 7} gives "3.0.7", and an empty array gives an empty
			// string.
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < nums.Length; i++) {
				if (i > 0) {
					sb.Append(Define.PERIOD);
				}
				sb.Append(nums[i]);
			}
			return sb.ToString();
		}

		/// <summary>
		/// 文字列に含まれる文字の数を数える
		/// </summary>
		public static int CountChar(string text, string c) {
			if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(c)) {
				return 0;
			}
			int count = 0;
			int index = text.IndexOf(c, System.StringComparison.Ordinal);
			while (index >= 0) {
				count++;
				// Resuming after the whole match counts non-overlapping occurrences: "aaa"
				// searched for "aa" gives 1.
				index = text.IndexOf(c, index + c.Length, System.StringComparison.Ordinal);
			}
			return count;
		}

		/// <summary>
		/// 文字列の行数を数える
		/// </summary>
		public static int CountLine(string text) {
			if (string.IsNullOrEmpty(text)) {
				return 0;
			}
			// A trailing newline adds an empty last line, so "a\nb" and "a\n" both give 2.
			return CountChar(text, Define.ENTER) + 1;
		}

		/// <summary>
		/// 正の数に符号を付ける
		/// </summary>
		public static string AddNumCode(int num) {
			// Zero is not positive, so 0 gives "0"; 5 gives "+5", and -3 keeps its own minus sign.
			if (num > 0) {
				return Define.PLUS + num;
			}
			return num.ToString();
		}
	}
}
