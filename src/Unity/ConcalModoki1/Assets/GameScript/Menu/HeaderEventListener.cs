/// <summary>
/// ヘッダーのイベントリスナー
/// </summary>
public interface HeaderEventListener {
}
