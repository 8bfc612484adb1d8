/*
 * Base class for SQLite-backed tables. Subclasses supply the table name, the row-to-object mapping
 * in PutData, and their own Update and MargeData. This class builds the SELECT and DELETE
 * statements by joining the table name, the key column and the integer key. All three Select
 * methods turn rows into objects only through PutData, and the Get*Value helpers give PutData
 * fixed defaults for null values.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

/**
データベーステーブルの基底クラス.
*/
public abstract class AbstractDbTable<T> : MargeAble {

	/// <summary>
	/// The database handle is shared with subclasses, which run their own statements on it.
	/// </summary>
	protected SqliteDatabase mDb;

	/** コンストラクタ.*/
	public AbstractDbTable(ref SqliteDatabase db) {
		mDb = db;
	}

	/** テーブル名を返す.*/
	protected abstract string TableName { get; }

	/** プライマリーキー名を返す.*/
	protected virtual string PrimaryKeyName { get { return "id"; } }

	/** 旧バージョンのデータベースからデータを引き継ぐ.*/
	public abstract void MargeData(int oldDbVersion, int newDbVersion, ref SqliteDatabase oldDb);

	/** 更新する.*/
	public abstract void Update(T data);

	/** データを取り出す.*/
	protected abstract T PutData(DataRow row);

	/** 全レコードを取得する.*/
	public List<T> SelectAll() {
		List<T> list = new List<T>();
		StringBuilder builder = new StringBuilder();
		builder.Append("SELECT * FROM ");
		builder.Append(TableName);
		builder.Append(";");
		DataTable table = mDb.ExecuteQuery(builder.ToString());
		foreach(DataRow row in table.Rows) {
			list.Add(PutData(row));
		}
		return list;
	}

	/** プライマリーキーより取得する.*/
	public virtual T SelectFromPrimaryKey(int id) {
		StringBuilder builder = new StringBuilder();
		builder.Append("SELECT * FROM ");
		builder.Append(TableName);
		builder.Append(" WHERE ");
		builder.Append(PrimaryKeyName);
		builder.Append("=");
		builder.Append(id);
		builder.Append(";");
		DataTable table = mDb.ExecuteQuery(builder.ToString());
		// Only the first matching row is returned, and any further matches are ignored.
		foreach(DataRow row in table.Rows) {
			return PutData(row);
		}
		// When no row matches, default(T) is returned, which is null when T is a class.
		return default(T);
	}

	/** プライマリーキーとセカンダリーキーより取得する.*/
	protected T SelectFromPrimaryAndSecondaryKey(string primaryKeyName, string secondaryKeyName, int primaryKey, int secondaryKey) {
		StringBuilder builder = new StringBuilder();
		builder.Append("SELECT * FROM ");
		builder.Append(TableName);
		builder.Append(" WHERE ");
		builder.Append(primaryKeyName);
		builder.Append("=");
		builder.Append(primaryKey);
		builder.Append(" AND ");
		builder.Append(secondaryKeyName);
		builder.Append("=");
		builder.Append(secondaryKey);
		builder.Append(";");
		DataTable table = mDb.ExecuteQuery(builder.ToString());
		foreach(DataRow row in table.Rows) {
			return PutData(row);
		}
		return default(T);
	}

	/** 全レコードを削除する.*/
	public void DeleteAll() {
		StringBuilder builder = new StringBuilder();
		builder.Append("DELETE FROM ");
		builder.Append(TableName);
		builder.Append(";");
		mDb.ExecuteNonQuery(builder.ToString());
	}

	/** プライマリーキーのレコードを削除する.*/
	public void DeleteFromPrimaryKey(int id) {
		StringBuilder builder = new StringBuilder();
		builder.Append("DELETE FROM ");
		builder.Append(TableName);
		builder.Append(" WHERE ");
		builder.Append(PrimaryKeyName);
		builder.Append("=");
		builder.Append(id);
		builder.Append(";");
		mDb.ExecuteNonQuery(builder.ToString());
	}

	/** デバッグ用のプリント出力.*/
	public void DebugPrint() {
		DataTable table = mDb.ExecuteQuery("SELECT * FROM " + TableName + ";");
		foreach(DataRow row in table.Rows) {
			StringBuilder builder = new StringBuilder();
			builder.Append(TableName);
			// Columns are enumerated as strings and used as indexers into each row.
			foreach(string column in table.Columns) {
				builder.Append(" ");
				builder.Append(column);
				builder.Append("=");
				builder.Append(row[column]);
			}
			Debug.Log(builder.ToString());
		}
	}

	/** int値を取り出す（カラムが無い、NULLのときは0）.*/
	protected int GetIntValue(DataRow row, string columnName) {
		object value = row[columnName];
		// A null value reads as 0.
		if(value == null) {
			return 0;
		}
		if(value is string) {
			int result;
			// A string that does not parse leaves result at 0, so "12" gives 12 and "abc" gives 0.
			int.TryParse((string)value, out result);
			return result;
		}
		// Other types go through Convert.ToInt32, which rounds to even (a stored 2.5 becomes 2)
		// and throws for values it cannot convert.
		return System.Convert.ToInt32(value);
	}

	/** 文字列を取り出す（カラムが無い、NULLのときは空文字）.*/
	protected string GetStringValue(DataRow row, string columnName) {
		object value = row[columnName];
		if(value == null) {
			return string.Empty;
		}
		return value.ToString();
	}

	/** bool値を取り出す（カラムが無い、NULLのときはfalse）.*/
	protected bool GetBoolValue(DataRow row, string columnName) {
		// Any integer other than DbDefine.DB_VALUE_FALSE counts as true, so the column need not
		// hold exactly DB_VALUE_TRUE.
		return GetIntValue(row, columnName) != DbDefine.DB_VALUE_FALSE;
	}
}
