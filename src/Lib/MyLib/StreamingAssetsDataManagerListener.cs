namespace MyLib {
	/// <summary>
	/// StreamingAssets のファイル読み込みのリスナー
	/// </summary>
	public interface StreamingAssetsDataManagerListener {

		/// <summary>
		/// バイナリデータを読み込んだときに呼ばれます
		/// </summary>
		/// <param name="data">データ</param>
		void OnReadBinaryData(byte[] data);

		/// <summary>
		/// テキストデータを読み込んだときに呼ばれます
		/// </summary>
		/// <param name="data">データ</param>
		void OnReadAsciiData(string data);
	}
}
