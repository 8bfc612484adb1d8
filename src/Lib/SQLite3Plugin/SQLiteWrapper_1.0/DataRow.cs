using System.Collections.Generic;

public class DataRow : Dictionary<string, object>
{
    ///<summary>
    /// Default constructor
    ///</summary>
    public DataRow()
    {
    }

    ///<summary>
    /// Provides a default indexer and avoids returning an exception if the requested
    /// column does not exist in the list
    ///</summary>
    public new object this[string column]
    {
        // A missing column reads as null instead of throwing, and a write adds or overwrites the
        // entry.
        get
        {
            if (ContainsKey(column)) return base[column];

            return null;
        }
        set
        {
            if (ContainsKey(column)) base[column] = value;
            else Add(column, value);
        }
    }
}
