/*
 * Tracks a deadline some minutes ahead of an unbiased clock and reports the time left until it.
 * LeftStart sets the flag and saves the deadline in UserData as a DateTime.ToBinary string.
 * LeftFinish clears only the flag.
 */
using System;
public static class LeftTimeKeeper {
	private static string sFinishLeftData = null;

	public static void LeftStart(int minutes) {
		UserData.LeftStateFlg = true;
		sFinishLeftData = ConvertDateToStr(UnbiasedTime.Instance.Now().AddMinutes(minutes));

		UserData.FinishLeftDate = sFinishLeftData;
		UserData.Save();
	}
	public static void LeftFinish() {
		UserData.LeftStateFlg = false;
		UserData.Save();
	}
	public static TimeSpan GetTimeToComplete() {
		return (ConvertStrToDate(GetFinishLeftData()) - UnbiasedTime.Instance.Now());
	}
	/// <summary>
	/// Falls back to the saved UserData value while the static cache is empty, for example before
	/// LeftStart has run in this process.
	/// </summary>
	private static string GetFinishLeftData() {
		return (string.IsNullOrEmpty(sFinishLeftData)) ? UserData.FinishLeftDate : sFinishLeftData;
	}

	/// <summary>
	/// An unparsable or zero string yields the current time, so GetTimeToComplete then returns a
	/// span of about zero.
	/// </summary>
	private static DateTime ConvertStrToDate(string timeStr) {
		bool error = false;
		long binary = 0;
		try {
			binary = Convert.ToInt64(timeStr);
			if(binary == 0) {
				error = true;
			}
		} catch(Exception) {
			error = true;
		}

		if(error) {
			return UnbiasedTime.Instance.Now();
		}

		return DateTime.FromBinary(binary);
	}
	private static string ConvertDateToStr(DateTime time) {
		return time.ToBinary().ToString();
	}
}
