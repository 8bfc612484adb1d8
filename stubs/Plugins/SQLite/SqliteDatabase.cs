// Stand-in for the SQLite wrapper plug-in's SqliteDatabase (SQLiteUnityKit style, with the 3-argument constructor), over Microsoft.Data.Sqlite.
using System;
using System.IO;
using UnityEngine;

using SqliteConnection = Microsoft.Data.Sqlite.SqliteConnection;
using SqliteConnectionStringBuilder = Microsoft.Data.Sqlite.SqliteConnectionStringBuilder;
using SqliteOpenMode = Microsoft.Data.Sqlite.SqliteOpenMode;

/// <summary>
/// StreamingAssets のデータベースを persistentDataPath に複製して開く.
/// 接続は問い合わせごとに開いて閉じる（ゲームがファイルを上書きコピーするため、ハンドルを残さない）.
/// </summary>
public class SqliteDatabase
{
	private string mPathDB;

	public SqliteDatabase(string staticDbName, string dbName, bool isUpdate)
	{
		// dbName がフルパスならそのまま使う
		mPathDB = Path.Combine(Application.persistentDataPath, dbName);
		string sourcePath = Path.Combine(Application.streamingAssetsPath, staticDbName);

		try
		{
			if (isUpdate || !File.Exists(mPathDB))
			{
				if (!File.Exists(sourcePath))
				{
					throw new SqliteException("Could not find database source: " + sourcePath);
				}
				Directory.CreateDirectory(Path.GetDirectoryName(mPathDB));
				File.Copy(sourcePath, mPathDB, true);
				// 古いファイルのジャーナルは新しいファイルのものではない
				File.Delete(mPathDB + "-journal");
			}
		}
		catch (SqliteException)
		{
			throw;
		}
		catch (Exception e)
		{
			throw new SqliteException("Could not copy database " + sourcePath + " to " + mPathDB + ": " + e.Message);
		}

		// 開けるかどうか確かめる
		using (SqliteConnection connection = Open())
		{
		}
	}

	private SqliteConnection Open()
	{
		SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
		builder.DataSource = mPathDB;
		builder.Mode = SqliteOpenMode.ReadWrite;
		builder.Pooling = false;
		SqliteConnection connection = new SqliteConnection(builder.ToString());
		try
		{
			connection.Open();
		}
		catch (Exception e)
		{
			connection.Dispose();
			throw new SqliteException("Could not open database " + mPathDB + ": " + e.Message);
		}
		return connection;
	}

	public void ExecuteNonQuery(string query)
	{
		using (SqliteConnection connection = Open())
		{
			try
			{
				using (var command = connection.CreateCommand())
				{
					command.CommandText = query;
					command.ExecuteNonQuery();
				}
			}
			catch (Exception e)
			{
				throw new SqliteException("SQL error: " + e.Message + " (" + query + ")");
			}
		}
	}

	public DataTable ExecuteQuery(string query)
	{
		using (SqliteConnection connection = Open())
		{
			try
			{
				using (var command = connection.CreateCommand())
				{
					command.CommandText = query;
					using (var reader = command.ExecuteReader())
					{
						DataTable dataTable = new DataTable();
						for (int i = 0; i < reader.FieldCount; i++)
						{
							dataTable.Columns.Add(reader.GetName(i));
						}
						while (reader.Read())
						{
							object[] values = new object[reader.FieldCount];
							for (int i = 0; i < values.Length; i++)
							{
								values[i] = ToWrapperValue(reader.GetValue(i));
							}
							dataTable.AddRow(values);
						}
						return dataTable;
					}
				}
			}
			catch (Exception e)
			{
				throw new SqliteException("SQL error: " + e.Message + " (" + query + ")");
			}
		}
	}

	// 格納クラスごとに INTEGER は int、TEXT は string、REAL は double、NULL は null
	private static object ToWrapperValue(object value)
	{
		if (value == null || value is DBNull)
		{
			return null;
		}
		if (value is long)
		{
			return unchecked((int)(long)value);
		}
		return value;
	}
}
