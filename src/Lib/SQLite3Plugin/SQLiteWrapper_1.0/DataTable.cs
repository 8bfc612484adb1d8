using System;
using System.Collections.Generic;

public class DataTable
{
    ///<summary>
    /// Default constructor
    ///</summary>
    public DataTable()
    {
        Columns = new List<string>();
        Rows = new List<DataRow>();
    }

    #region Properties

    ///<summary>
    /// List of column names retrieved from the query
    ///</summary>
    public List<string> Columns { get; set; }

    ///<summary>
    /// List of lists of values from the query
    ///</summary>
    public List<DataRow> Rows { get; set; }

    #endregion

    ///<summary>
    /// Indexer to return the row of data
    ///</summary>
    public DataRow this[int row]
    {
        // An out-of-range index throws from List.
        get { return Rows[row]; }
    }

    ///<summary>
    /// Adds a row to the rows list
    ///</summary>
    ///<exception cref="IndexOutOfRangeException">
    /// If row has more entries than there are columns in the table
    ///</exception>
    public void AddRow(object[] values)
    {
        // Values map to columns by position, with values[i] stored under Columns[i], so Columns
        // must be filled before rows are added. A repeated column name keeps only its last value.
        if (values.Length != Columns.Count) throw new IndexOutOfRangeException("The number of values in the row must match the number of column");

        var dr = new DataRow();

        for (var i = 0; i < values.Length; i++)
        {
            dr[Columns[i]] = values[i];
        }

        Rows.Add(dr);
    }
}
