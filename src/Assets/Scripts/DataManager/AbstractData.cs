/**
データベースのデータクラスのインターフェース.
*/
public interface AbstractData {
}
