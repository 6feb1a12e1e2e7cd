// Part of the stand-in for the MySQL EF6 provider package: a DbCommand and a DbDataReader around MySql.Data's,
// so that each result column comes back as the CLR type EF expects (EF converts nothing itself):
// COUNT comes back BIGINT, SUM of int DECIMAL, EXISTS and boolean constants INT, BIT(1) UInt64, and so on.
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;
using MySql.Data.MySqlClient;
using MySql.Data.Types;

namespace MariaDb.EntityFramework
{
    internal sealed class MariaDbCommand : DbCommand, ICloneable
    {
        internal readonly MySqlCommand Inner;
        internal Type[] ColumnTypes;

        internal MariaDbCommand(MySqlCommand inner) { Inner = inner; }

        public override string CommandText { get { return Inner.CommandText; } set { Inner.CommandText = value; } }
        public override int CommandTimeout { get { return Inner.CommandTimeout; } set { Inner.CommandTimeout = value; } }
        public override CommandType CommandType { get { return Inner.CommandType; } set { Inner.CommandType = value; } }
        public override bool DesignTimeVisible { get { return false; } set { } }
        public override UpdateRowSource UpdatedRowSource { get { return Inner.UpdatedRowSource; } set { Inner.UpdatedRowSource = value; } }
        protected override DbConnection DbConnection { get { return Inner.Connection; } set { Inner.Connection = (MySqlConnection)value; } }
        protected override DbTransaction DbTransaction { get { return Inner.Transaction; } set { Inner.Transaction = (MySqlTransaction)value; } }
        protected override DbParameterCollection DbParameterCollection { get { return Inner.Parameters; } }

        public override void Cancel() { Inner.Cancel(); }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return Inner.CreateParameter(); }
        public override int ExecuteNonQuery() { return Inner.ExecuteNonQuery(); }

        public override object ExecuteScalar()
        {
            using (var reader = ExecuteDbDataReader(CommandBehavior.Default))
                return reader.Read() ? reader.GetValue(0) : null;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return new MariaDbDataReader(Inner.ExecuteReader(behavior), ColumnTypes);
        }

        public object Clone()
        {
            var clone = new MySqlCommand(Inner.CommandText) { CommandTimeout = Inner.CommandTimeout };
            foreach (MySqlParameter p in Inner.Parameters)
                clone.Parameters.Add(p.Clone());
            return new MariaDbCommand(clone) { ColumnTypes = ColumnTypes };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    internal sealed class MariaDbDataReader : DbDataReader
    {
        private readonly MySqlDataReader inner;
        private readonly Type[] types;

        internal MariaDbDataReader(MySqlDataReader inner, Type[] types)
        {
            this.inner = inner;
            this.types = types;
        }

        private Type Expected(int i)
        {
            return types != null && i < types.Length ? types[i] : null;
        }

        public override object GetValue(int ordinal)
        {
            var value = inner.GetValue(ordinal);
            // Unlike MySqlDataReader, which may return a MySqlDateTime, this returns a DateTime,
            // or DBNull when IsValidDateTime is false.
            if (value is MySqlDateTime) value = ((MySqlDateTime)value).IsValidDateTime ? (object)((MySqlDateTime)value).GetDateTime() : DBNull.Value;
            // Unlike MySqlDataReader, a value not already of the CLR type that the query tree
            // expects at this column is converted. A string read as bool is false only for "0" or
            // empty, bytes become UTF-8 text, and the rest go through Convert.ChangeType, so a
            // BIGINT count of 5 read for an Int32 column comes back as int 5. With no ColumnTypes,
            // or past its end, values pass through unchanged.
            var t = Expected(ordinal);
            if (t == null || value is DBNull || t.IsInstanceOfType(value)) return value;
            if (t == typeof(bool) && value is string) return (string)value != "0" && (string)value != "";
            if (t == typeof(string) && value is byte[]) return System.Text.Encoding.UTF8.GetString((byte[])value);
            return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
        }

        public override int GetValues(object[] values)
        {
            var n = Math.Min(values.Length, FieldCount);
            for (var i = 0; i < n; i++) values[i] = GetValue(i);
            return n;
        }

        private T Get<T>(int ordinal) { return (T)Convert.ChangeType(GetValue(ordinal), typeof(T), CultureInfo.InvariantCulture); }

        public override bool GetBoolean(int ordinal) { return Get<bool>(ordinal); }
        public override byte GetByte(int ordinal) { return Get<byte>(ordinal); }
        public override char GetChar(int ordinal) { return Get<char>(ordinal); }
        public override DateTime GetDateTime(int ordinal) { return Get<DateTime>(ordinal); }
        public override decimal GetDecimal(int ordinal) { return Get<decimal>(ordinal); }
        public override double GetDouble(int ordinal) { return Get<double>(ordinal); }
        public override float GetFloat(int ordinal) { return Get<float>(ordinal); }
        public override Guid GetGuid(int ordinal) { return (Guid)GetValue(ordinal); }
        public override short GetInt16(int ordinal) { return Get<short>(ordinal); }
        public override int GetInt32(int ordinal) { return Get<int>(ordinal); }
        public override long GetInt64(int ordinal) { return Get<long>(ordinal); }
        public override string GetString(int ordinal) { return Convert.ToString(GetValue(ordinal), CultureInfo.InvariantCulture); }
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
        /// <summary>
        /// Unlike MySqlDataReader, this reports the expected CLR type where one is known, which
        /// matches what GetValue returns.
        /// </summary>
        public override Type GetFieldType(int ordinal) { return Expected(ordinal) ?? inner.GetFieldType(ordinal); }
        public override string GetDataTypeName(int ordinal) { return inner.GetDataTypeName(ordinal); }
        public override string GetName(int ordinal) { return inner.GetName(ordinal); }
        public override int GetOrdinal(string name) { return inner.GetOrdinal(name); }
        public override bool IsDBNull(int ordinal) { return inner.IsDBNull(ordinal); }
        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        public override int FieldCount { get { return inner.FieldCount; } }
        public override bool HasRows { get { return inner.HasRows; } }
        public override bool IsClosed { get { return inner.IsClosed; } }
        public override int RecordsAffected { get { return inner.RecordsAffected; } }
        public override int Depth { get { return inner.Depth; } }
        public override bool Read() { return inner.Read(); }
        public override bool NextResult() { return inner.NextResult(); }
        public override void Close() { inner.Close(); }
        public override DataTable GetSchemaTable() { return inner.GetSchemaTable(); }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
