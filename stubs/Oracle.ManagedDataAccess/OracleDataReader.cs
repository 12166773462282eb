// Stands in for Oracle.ManagedDataAccess.Client.OracleDataReader (ODP.NET managed driver): reads the rows of an
// NpgsqlDataReader; errors of PostgreSQL while reading come out as OracleException.
namespace Oracle.ManagedDataAccess.Client
{
    using Npgsql;
    using System;
    using System.Collections;
    using System.Data;
    using System.Data.Common;

    /// <summary>
    /// 查询结果读取器
    /// </summary>
    public sealed class OracleDataReader : DbDataReader
    {
        private readonly NpgsqlCommand _command;
        private readonly NpgsqlDataReader _reader;

        internal OracleDataReader(NpgsqlCommand command, NpgsqlDataReader reader)
        {
            _command = command;
            _reader = reader;
        }

        /// <summary>
        /// 是否已调用过 Read
        /// </summary>
        internal bool HasRead { get; private set; }

        public override object this[int ordinal] => GetValue(ordinal);

        public override object this[string name] => GetValue(GetOrdinal(name));

        public override int Depth => _reader.Depth;

        public override int FieldCount => _reader.FieldCount;

        public override bool HasRows => _reader.HasRows;

        public override bool IsClosed => _reader.IsClosed;

        public override int RecordsAffected => _reader.RecordsAffected;

        public override bool Read()
        {
            HasRead = true;
            return OracleCommand.Run(() => _reader.Read());
        }

        public override bool NextResult() => OracleCommand.Run(() => _reader.NextResult());

        public override void Close()
        {
            OracleCommand.Run(() => { _reader.Close(); return 0; });
            _command.Dispose();
        }

        public override DataTable GetSchemaTable() => _reader.GetSchemaTable();

        public override bool GetBoolean(int ordinal) => _reader.GetBoolean(ordinal);

        public override byte GetByte(int ordinal) => _reader.GetByte(ordinal);

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => _reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);

        public override char GetChar(int ordinal) => _reader.GetChar(ordinal);

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => _reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);

        public override string GetDataTypeName(int ordinal) => _reader.GetDataTypeName(ordinal);

        public override DateTime GetDateTime(int ordinal) => _reader.GetDateTime(ordinal);

        public override decimal GetDecimal(int ordinal) => _reader.GetDecimal(ordinal);

        public override double GetDouble(int ordinal) => _reader.GetDouble(ordinal);

        public override Type GetFieldType(int ordinal) => _reader.GetFieldType(ordinal);

        public override float GetFloat(int ordinal) => _reader.GetFloat(ordinal);

        public override Guid GetGuid(int ordinal) => _reader.GetGuid(ordinal);

        public override short GetInt16(int ordinal) => _reader.GetInt16(ordinal);

        public override int GetInt32(int ordinal) => _reader.GetInt32(ordinal);

        public override long GetInt64(int ordinal) => _reader.GetInt64(ordinal);

        public override string GetName(int ordinal) => _reader.GetName(ordinal);

        public override int GetOrdinal(string name) => _reader.GetOrdinal(name);

        public override string GetString(int ordinal) => _reader.GetString(ordinal);

        public override object GetValue(int ordinal) => _reader.GetValue(ordinal);

        public override int GetValues(object[] values) => _reader.GetValues(values);

        public override bool IsDBNull(int ordinal) => _reader.IsDBNull(ordinal);

        public override IEnumerator GetEnumerator() => new DbEnumerator(this, true);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
            base.Dispose(disposing);
        }
    }
}
