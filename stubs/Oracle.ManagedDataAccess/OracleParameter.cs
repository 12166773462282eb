// Stands in for Oracle.ManagedDataAccess.Client.OracleParameter and OracleParameterCollection (ODP.NET managed
// driver): a bind variable with its OracleDbType, handed on to an NpgsqlParameter by OracleCommand.
namespace Oracle.ManagedDataAccess.Client
{
    using NpgsqlTypes;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;

    /// <summary>
    /// 绑定变量
    /// </summary>
    public sealed class OracleParameter : DbParameter
    {
        private OracleDbType? _oracleDbType;
        private string _parameterName = string.Empty;
        private string _sourceColumn = string.Empty;

        public OracleParameter()
        {
        }

        /// <summary>
        /// 数据类型；未指定时由 Value 推断
        /// </summary>
        public OracleDbType OracleDbType
        {
            get => _oracleDbType ?? Infer(Value);
            set => _oracleDbType = value;
        }

        public override DbType DbType { get; set; }

        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;

        public override bool IsNullable { get; set; }

        public override string ParameterName
        {
            get => _parameterName;
            set => _parameterName = value ?? string.Empty;
        }

        public override int Size { get; set; }

        public override string SourceColumn
        {
            get => _sourceColumn;
            set => _sourceColumn = value ?? string.Empty;
        }

        public override bool SourceColumnNullMapping { get; set; }

        public override object Value { get; set; }

        public override void ResetDbType() => _oracleDbType = null;

        /// <summary>
        /// 不带前缀 ':' 的参数名
        /// </summary>
        internal string BareName => _parameterName.StartsWith(":") ? _parameterName.Substring(1) : _parameterName;

        /// <summary>
        /// 对应的 NpgsqlDbType；未指定类型时为 null，由 Npgsql 按值推断。
        /// 字符类型以 Unknown 传入，由 PostgreSQL 按上下文转换，如同 Oracle 对字符绑定变量的隐式转换
        /// </summary>
        internal NpgsqlDbType? NpgsqlDbType
        {
            get
            {
                if (_oracleDbType == null && !(Value == null || Value is DBNull || Value is string))
                {
                    return null;
                }
                switch (OracleDbType)
                {
                    case OracleDbType.Blob: return NpgsqlTypes.NpgsqlDbType.Bytea;
                    case OracleDbType.Date:
                    case OracleDbType.TimeStamp: return NpgsqlTypes.NpgsqlDbType.Timestamp;
                    case OracleDbType.Decimal: return NpgsqlTypes.NpgsqlDbType.Numeric;
                    case OracleDbType.Double: return NpgsqlTypes.NpgsqlDbType.Double;
                    case OracleDbType.Int16: return NpgsqlTypes.NpgsqlDbType.Smallint;
                    case OracleDbType.Int32: return NpgsqlTypes.NpgsqlDbType.Integer;
                    case OracleDbType.Int64: return NpgsqlTypes.NpgsqlDbType.Bigint;
                    case OracleDbType.RefCursor: return NpgsqlTypes.NpgsqlDbType.Refcursor;
                    case OracleDbType.Single: return NpgsqlTypes.NpgsqlDbType.Real;
                    case OracleDbType.XmlType: return NpgsqlTypes.NpgsqlDbType.Xml;
                    default: return NpgsqlTypes.NpgsqlDbType.Unknown;
                }
            }
        }

        private static OracleDbType Infer(object value)
        {
            switch (value)
            {
                case short _:
                case byte _:
                case sbyte _: return OracleDbType.Int16;
                case int _: return OracleDbType.Int32;
                case long _: return OracleDbType.Int64;
                case decimal _: return OracleDbType.Decimal;
                case double _: return OracleDbType.Double;
                case float _: return OracleDbType.Single;
                case DateTime _: return OracleDbType.Date;
                case byte[] _: return OracleDbType.Blob;
                default: return OracleDbType.Varchar2;
            }
        }
    }

    /// <summary>
    /// 命令的绑定变量集合
    /// </summary>
    public sealed class OracleParameterCollection : DbParameterCollection
    {
        private readonly List<OracleParameter> _items = new List<OracleParameter>();

        internal OracleParameterCollection()
        {
        }

        public override int Count => _items.Count;

        public override object SyncRoot => ((ICollection)_items).SyncRoot;

        public new OracleParameter this[int index] => _items[index];

        public override int Add(object value)
        {
            _items.Add((OracleParameter)value);
            return _items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (var value in values)
            {
                Add(value);
            }
        }

        public override void Clear() => _items.Clear();

        public override bool Contains(object value) => _items.Contains(value as OracleParameter);

        public override bool Contains(string value) => IndexOf(value) >= 0;

        public override void CopyTo(Array array, int index) => ((ICollection)_items).CopyTo(array, index);

        public override IEnumerator GetEnumerator() => _items.GetEnumerator();

        public override int IndexOf(object value) => _items.IndexOf(value as OracleParameter);

        public override int IndexOf(string parameterName) => _items.FindIndex(p => p.ParameterName == parameterName);

        public override void Insert(int index, object value) => _items.Insert(index, (OracleParameter)value);

        public override void Remove(object value) => _items.Remove(value as OracleParameter);

        public override void RemoveAt(int index) => _items.RemoveAt(index);

        public override void RemoveAt(string parameterName) => RemoveAt(IndexOf(parameterName));

        protected override DbParameter GetParameter(int index) => _items[index];

        protected override DbParameter GetParameter(string parameterName) => _items[IndexOf(parameterName)];

        protected override void SetParameter(int index, DbParameter value) => _items[index] = (OracleParameter)value;

        protected override void SetParameter(string parameterName, DbParameter value) => _items[IndexOf(parameterName)] = (OracleParameter)value;
    }
}
