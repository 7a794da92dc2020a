// Stand-in for Microsoft.WindowsAzure.MobileServices.SQLiteStore (Azure Mobile Apps SQLite store): one SQLite file
// holding a table per defined type, the operation queue and the last updatedAt of each pull query id.
using System;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace Microsoft.WindowsAzure.MobileServices.SQLiteStore
{
    public class MobileServiceSQLiteStore
    {
        readonly SqliteConnection connection;
        readonly List<string> tables = new List<string>();

        public MobileServiceSQLiteStore(string fileName)
        {
            connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = fileName }.ToString());
        }

        /// <summary>
        /// Keeps only the type's name, so each table made later holds just an id and the item's
        /// JSON text, unlike the library, which reads the type's properties to lay out a column for
        /// each.
        /// </summary>
        public void DefineTable<T>() => tables.Add(typeof(T).Name);

        internal void Initialize() => Locked(() =>
        {
            connection.Open();
            Exec("CREATE TABLE IF NOT EXISTS __operations (seq INTEGER PRIMARY KEY AUTOINCREMENT, tableName TEXT, kind TEXT, itemId TEXT, json TEXT)");
            Exec("CREATE TABLE IF NOT EXISTS __queries (tableName TEXT, queryId TEXT, updatedAt TEXT, PRIMARY KEY (tableName, queryId))");
            foreach (var table in tables)
                Exec("CREATE TABLE IF NOT EXISTS \"" + table + "\" (id TEXT PRIMARY KEY, json TEXT)");
        });

        /// <summary>Runs the action holding the connection, so statements of one change stay together.</summary>
        internal void Locked(Action action)
        {
            lock (connection) action();
        }

        SqliteCommand Command(string sql, object[] args)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < args.Length; i++) command.Parameters.AddWithValue("$" + i, args[i] ?? DBNull.Value);
            return command;
        }

        /// <summary>Runs a statement whose values are $0, $1, ...</summary>
        internal void Exec(string sql, params object[] args)
        {
            lock (connection)
                using (var command = Command(sql, args)) command.ExecuteNonQuery();
        }

        internal List<object[]> Query(string sql, params object[] args)
        {
            var rows = new List<object[]>();
            lock (connection)
                using (var command = Command(sql, args))
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        for (int i = 0; i < row.Length; i++) row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                        rows.Add(row);
                    }
            return rows;
        }
    }
}
