/*
 * Describes one command parameter without depending on a provider: its name, value, type, size and
 * direction. Until a provider DbParameter is attached, Value, Size and Direction live in private
 * fields. Once DbParameter is set, their getters read from it and their setters write to both, so
 * a value set through this class is still there if the DbParameter is later detached. Renaming the
 * parameter resets the three derived name properties. Constructors given a date or time DataType
 * turn a string value into a DateTime, and ToString, ToLogString and GeValueString render the
 * parameter as text.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Curtain.DataAccess
{
    /// <summary>
    /// 参数
    /// </summary>
    [Serializable]
    public class CDAParameter
    {
        private string _name;
        private object _value;
        private int _size;
        /// <summary>
        /// Null until assigned internally; while null, DbDataType falls back to DataType.
        /// </summary>
        private Enum _dbDataType;

        /// <summary>
        /// 数据库参数对象
        /// </summary>
        public DbParameter DbParameter { get; internal set; }

        /// <summary>
        /// 参数名
        /// </summary>
        public string ParameterName
        {
            get { return _name; }
            set
            {
                // Only a real change clears the derived names, so assigning the same name again
                // keeps SourceName, DbParameterName and CDAParameterName intact.
                if (_name != value)
                {
                    _name = value;
                    // The source, provider and CDA names all depend on the old name, so they are
                    // reset here rather than kept next to a name they no longer match.
                    this.SourceName = null;
                    this.DbParameterName = null;
                    this.CDAParameterName = null;
                }
            }
        }

        /// <summary>
        /// 数据库参数名
        /// </summary>
        public string DbParameterName { get; internal set; }

        /// <summary>
        /// CDA参数名
        /// </summary>
        public string CDAParameterName { get; internal set; }

        /// <summary>
        /// 原始参数名
        /// </summary>
        internal string SourceName { get; set; }

        /// <summary>
        /// CDA数据类型
        /// </summary>
        public DataType DataType { get; set; }

        /// <summary>
        /// 数据库数据类型
        /// </summary>
        public Enum DbDataType
        {
            // DataType is boxed as Enum here, so a caller that never sets a provider type still
            // gets a non-null value, for example DataType.Date when only DataType was assigned.
            get { return _dbDataType ?? this.DataType; }
            internal set { _dbDataType = value; }
        }

        /// <summary>
        /// 参数值
        /// </summary>
        public object Value
        {
            // A DbParameter whose Value is null falls through to the local field; DBNull is not
            // null, so a DBNull value is returned as it is.
            get { return (this.DbParameter == null ? null : this.DbParameter.Value) ?? _value; }
            set
            {
                // The field is written even when a DbParameter is attached, so the value survives
                // after ClearDbParameter detaches it.
                this._value = value;
                if (this.DbParameter != null)
                {
                    this.DbParameter.Value = value;
                }
            }
        }

        /// <summary>
        /// 参数长度
        /// </summary>
        /// <remarks>
        /// 值为 0 时由系统自动调整
        /// </remarks>
        public int Size
        {
            // Unlike Value there is no fallback here: once a DbParameter is attached its Size is
            // returned, even when that Size is 0.
            get { return this.DbParameter == null ? _size : this.DbParameter.Size; }
            set
            {
                this._size = value;
                if (this.DbParameter != null)
                {
                    this.DbParameter.Size = value;
                }
            }
        }

        /// <summary>
        /// Starts as Input, so a parameter built without a direction is an input parameter.
        /// </summary>
        private ParameterDirection _direction = ParameterDirection.Input;
        /// <summary>
        /// 参数使用方向
        /// </summary>
        /// <remarks>
        /// 默认为<see cref="ParameterDirection.Input"/> 输入参数
        /// </remarks>
        public ParameterDirection Direction
        {
            get { return this.DbParameter == null ? _direction : this.DbParameter.Direction; }
            set
            {
                this._direction = value;
                if (this.DbParameter != null)
                {
                    this.DbParameter.Direction = value;
                }
            }
        }
        /// <summary>
        /// 参数名格式
        /// </summary>
        public SQLParameterType ParameterType { get; set; } = DataAccess.DefaultParameterType;

        /// <summary>
        /// 初始化
        /// </summary>
        public CDAParameter()
        {

        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="parameterName">参数名/列名</param>
        /// <param name="value">参数值</param>
        public CDAParameter(string parameterName, object value)
        {
            this.ParameterName = parameterName;
            // Written to the field, not the property, because no DbParameter exists yet; this
            // overload has no DataType, so no string-to-DateTime step is run.
            this._value = value;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="parameterName">参数名/列名</param>
        /// <param name="value">参数值</param>
        /// <param name="dataType">数据类型</param>
        public CDAParameter(string parameterName, object value, DataType dataType)
        {
            this.ParameterName = parameterName;
            this.DataType = dataType;
            this._value = value;
            // Must run after _value is assigned, because it overwrites that field with the parsed
            // DateTime.
            this.SetDateTimeStrValue(value, dataType);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="parameterName">参数名/列名</param>
        /// <param name="dataType">数据类型</param>
        /// <param name="direction">参数使用方向</param>
        public CDAParameter(string parameterName, DataType dataType, ParameterDirection direction)
        {
            this.ParameterName = parameterName;
            this.DataType = dataType;
            // The field is set directly; the Direction setter would only add forwarding to a
            // DbParameter, which is still null here.
            this._direction = direction;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="parameterName">参数名/列名</param>
        /// <param name="dataType">数据类型</param>
        /// <param name="size">长度</param>
        /// <param name="direction">参数使用方向</param>
        public CDAParameter(string parameterName, DataType dataType, int size, ParameterDirection direction)
        {
            this.ParameterName = parameterName;
            this.DataType = dataType;
            this._direction = direction;
            this._size = size;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="parameterName">参数名/列名</param>
        /// <param name="value">参数值</param>
        /// <param name="dataType">数据类型</param>
        /// <param name="direction">参数使用方向</param>
        public CDAParameter(string parameterName, object value, DataType dataType, ParameterDirection direction)
        {
            this.ParameterName = parameterName;
            this.DataType = dataType;
            this._value = value;
            this._direction = direction;
            this.SetDateTimeStrValue(value, dataType);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="parameterName">参数名/列名</param>
        /// <param name="value">参数值</param>
        /// <param name="dataType">数据类型</param>
        /// <param name="size">长度</param>
        /// <param name="direction">参数使用方向</param>
        public CDAParameter(string parameterName, object value, DataType dataType, int size, ParameterDirection direction)
        {
            this.ParameterName = parameterName;
            this.DataType = dataType;
            this._size = size;
            this._value = value;
            this._direction = direction;
            this.SetDateTimeStrValue(value, dataType);
        }

        /// <summary>
        /// 返回一个字符串，该字符串表示当前对象。
        /// </summary>
        /// <returns>
        /// 表示当前对象的字符串。
        /// </returns>
        public override string ToString()
        {
            // Doubled braces are literal braces, so new CDAParameter("id", 5, DataType.Date,
            // ParameterDirection.Input) renders as {id,5,Date,0,Input}.
            return string.Format("{{{0},{1},{2},{3},{4}}}", this.ParameterName, this.GeValueString(), this.DataType, this.Size, this.Direction);
        }

        /// <summary>
        /// 获取日志字符串
        /// </summary>
        /// <returns></returns>
        public virtual string ToLogString()
        {
            // Uses the provider-side name and type instead of ParameterName and DataType; a
            // DbParameterName that is still null prints as empty text.
            return string.Format("{{{0},{1},{2},{3},{4}}}", this.DbParameterName, this.GeValueString(), this.DbDataType, this.Size, this.Direction);
        }

        /// <summary>
        /// 获取字符串值
        /// </summary>
        public virtual string GeValueString()
        {
            if (this.Value == null)
            {
                // Only null gets this text; a DBNull value is not null and goes on to the last
                // line, printing through its own ToString.
                return "DBNull";
            }

            if (this.Value is DateTime)
            {
                DateTime? time = this.Value as DateTime?;
                // Fixed pattern with 24-hour time and no fractional seconds.
                return time?.ToString("yyyy-MM-dd HH:mm:ss");
            }

            var array = this.Value as Array;
            if (array != null)
            {
                System.Text.StringBuilder buff = new System.Text.StringBuilder("[");
                foreach (var item in array)
                {
                    // The opening bracket alone has length 1, so a comma goes before every item
                    // after the first; int[] {1, 2, 3} gives [1,2,3]. An item whose text is empty
                    // keeps the length at 1, so no comma is written before the next item.
                    if (buff.Length > 1) { buff.Append(","); }
                    buff.Append(item);
                }
                buff.Append("]");
                return buff.ToString();
            }

            return this.Value.ToString();
        }

        /// <summary>
        /// 判断，如果参数是时间类型，将字符串参数转换为<c>DateTime</c> 类型
        /// </summary>
        /// <param name="value">参数值</param>
        /// <param name="dataType">参数类型</param>
        private void SetDateTimeStrValue(object value, DataType dataType)
        {
            // Only the three date and time types are handled, and only string values change; a
            // value that is already a DateTime, or any other non-string value, is kept as given.
            if (dataType == DataType.DateTime || dataType == DataType.Date || dataType == DataType.Time)
            {
                if (value != null)
                {
                    string datastr = value as string;
                    if (datastr != null)
                    {
                        // Convert.ToDateTime parses with the current culture and throws
                        // FormatException for text it cannot read; that exception leaves the
                        // constructor.
                        this._value = Convert.ToDateTime(datastr);
                    }
                }
            }
        }
    }
}
