/*
 * Exception subclass whose constructor only passes a message to the base class.
 */
using System;

public class SqliteException : Exception
{
    public SqliteException(string message) : base(message)
    {
    }
}
