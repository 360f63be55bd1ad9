// Stand-in for System.Data.SqlClient and the SQL Server it reaches: each command is handed on to
// SQLite through Microsoft.Data.Sqlite. The app's T-SQL runs as written, changed only where SQLite
// lacks it: Top n becomes LIMIT n, N'…' becomes '…', [Name] loses its brackets. A stored procedure
// runs procedures/<Name>.sql. A database file that does not exist yet is made from schema.sql and content.sql.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public sealed class SqlConnection : IDisposable
    {
        readonly string connectionString;
        internal SqliteConnection Inner;

        public SqlConnection(string connectionString) => this.connectionString = connectionString;

        public ConnectionState State => Inner?.State ?? ConnectionState.Closed;

        /// <summary>
        /// Each call makes and opens a fresh SQLite connection, so a second Open does not throw as
        /// SqlConnection does on an already open connection.
        /// </summary>
        public void Open()
        {
            var file = new SqliteConnectionStringBuilder(connectionString).DataSource;
            Inner = new SqliteConnection(connectionString);
            lock (Creating) // a timer's thread may open the same new file
            {
                bool create = !File.Exists(file);
                Inner.Open();
                if (create)
                    using (var command = Inner.CreateCommand())
                    {
                        command.CommandText = Resource("schema.sql") + Resource("content.sql");
                        command.ExecuteNonQuery();
                    }
            }
        }

        static readonly object Creating = new object();

        public void Close() => Inner?.Close();

        public void Dispose() => Inner?.Dispose();

        internal static string Resource(string name)
        {
            using (var reader = new StreamReader(typeof(SqlConnection).Assembly.GetManifestResourceStream(name)))
                return reader.ReadToEnd();
        }
    }

    public sealed class SqlCommand : IDisposable
    {
        public SqlCommand(string commandText, SqlConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; set; }
        public SqlConnection Connection { get; set; }
        public CommandType CommandType { get; set; } = CommandType.Text;
        public SqlParameterCollection Parameters { get; } = new SqlParameterCollection();

        public SqlDataReader ExecuteReader() => new SqlDataReader(Prepare().ExecuteReader());

        public int ExecuteNonQuery() => Prepare().ExecuteNonQuery();

        public void Dispose()
        {
        }

        SqliteCommand Prepare()
        {
            var command = Connection.Inner.CreateCommand();
            command.CommandText = CommandType == CommandType.StoredProcedure ? SqlConnection.Resource(CommandText.Trim('[', ']') + ".sql") : Translate(CommandText);
            foreach (var parameter in Parameters)
                command.Parameters.AddWithValue(parameter.ParameterName, parameter.Value ?? DBNull.Value);
            return command;
        }

        // T-SQL to SQLite outside string literals: Top n moves to a closing LIMIT n, N'…' and [Name] lose N and brackets.
        internal static string Translate(string sql)
        {
            string limit = null;
            var parts = Regex.Split(sql, "('(?:[^']|'')*')");
            for (int i = 0; i < parts.Length; i += 2)
            {
                parts[i] = Regex.Replace(parts[i], @"\btop\s+(\d+)\s", m => { limit = m.Groups[1].Value; return ""; }, RegexOptions.IgnoreCase);
                parts[i] = Regex.Replace(parts[i], @"\bN$", "");
                parts[i] = Regex.Replace(parts[i], @"\[([^\]]*)\]", "$1");
            }
            var text = string.Concat(parts).TrimEnd().TrimEnd(';');
            return limit == null ? text : text + " LIMIT " + limit;
        }
    }

    public sealed class SqlParameter
    {
        public SqlParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get; }
        public SqlDbType SqlDbType { get; set; }
        public object Value { get; set; }
    }

    public sealed class SqlParameterCollection : List<SqlParameter>
    {
        /// <summary>
        /// A name that is not in the list throws InvalidOperationException from First, where
        /// SqlParameterCollection throws IndexOutOfRangeException.
        /// </summary>
        public SqlParameter this[string parameterName] => this.First(p => p.ParameterName == parameterName);

        public SqlParameter AddWithValue(string parameterName, object value)
        {
            var parameter = new SqlParameter(parameterName, value);
            base.Add(parameter);
            return parameter;
        }

        public new SqlParameter Add(SqlParameter parameter)
        {
            base.Add(parameter);
            return parameter;
        }

        public SqlParameter Add(string parameterName, SqlDbType sqlDbType) => Add(new SqlParameter(parameterName, null) { SqlDbType = sqlDbType });
    }

    public sealed class SqlDataReader : IDisposable
    {
        readonly SqliteDataReader reader;

        internal SqlDataReader(SqliteDataReader reader) => this.reader = reader;

        public object this[string name] => reader[name];

        public bool Read() => reader.Read();

        public object GetValue(int ordinal) => reader.GetValue(ordinal);

        public void Close() => reader.Close();

        public void Dispose() => reader.Dispose();
    }
}
