using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Curtain.DataAccess
{
    internal class CDASqlStrParameters
    {
        private KeyValues<string, CDASqlStrParameter> _keyValuePairs = null;

        public static CDASqlStrParameters Create()
        {
            return new CDASqlStrParameters();
        }
        private CDASqlStrParameters()
        {
            _keyValuePairs = new KeyValues<string, CDASqlStrParameter>();
        }

        /// <summary>
        /// 添加参数
        /// </summary>
        /// <param name="parameter">要添加的参数</param>
        public void Add(CDASqlStrParameter parameter)
        {
            _keyValuePairs.Add(parameter.ParameterName, parameter);
        }
        /// <summary>
        /// 添加参数
        /// </summary>
        /// <param name="parameterName">参数名</param>
        /// <param name="value">参数值</param>
        public void Add(string parameterName, object value)
        {
            Add(new CDASqlStrParameter(parameterName, value));
        }
        /// <summary>
        /// 添加参数
        /// </summary>
        /// <param name="parameterName">参数名</param>
        /// <param name="value">参数值</param>
        /// <param name="dataType">参数类型</param>
        public void Add(string parameterName, object value, DataType dataType)
        {
            Add(new CDASqlStrParameter(parameterName, value, dataType));
        }
        /// <summary>
        /// 添加参数
        /// </summary>
        /// <param name="dbColumnName">数据库的列名</param>
        /// <param name="expression">表达式</param>
        /// <param name="whereType">Where语句的类型</param>
        public void Add(string dbColumnName, string expression, WhereType whereType)
        {
            Add(new CDASqlStrParameter(dbColumnName, expression, whereType));
        }
        /// <summary>
        /// 添加参数
        /// </summary>
        /// <param name="dbColumnName">数据库的列名</param>
        /// <param name="parameterName">参数名</param>
        /// <param name="value">参数值</param>
        /// <param name="whereType">Where语句的类型</param>
        public void Add(string dbColumnName, string parameterName, object value, WhereType whereType = WhereType.None)
        {
            Add(new CDASqlStrParameter(dbColumnName, parameterName, value, whereType));
        }
        /// <summary>
        /// 添加参数
        /// </summary>
        /// <param name="dbColumnName">数据库的列名</param>
        /// <param name="parameterName">参数名</param>
        /// <param name="value">参数值</param>
        /// <param name="dataType">参数类型</param>
        /// <param name="whereType">Where语句的类型</param>
        public void Add(string dbColumnName, string parameterName, object value, DataType dataType, WhereType whereType = WhereType.None)
        {
            Add(new CDASqlStrParameter(dbColumnName, parameterName, value, dataType, whereType));
        }
        /// <summary>
        /// 移除参数
        /// </summary>
        /// <param name="parameter">要移除的参数</param>
        /// <returns></returns>
        public bool Remove(CDASqlStrParameter parameter)
        {
            return _keyValuePairs.Remove(parameter.ParameterName);
        }
        /// <summary>
        /// 移除参数
        /// </summary>
        /// <param name="parameterName">要移除的参数名</param>
        /// <returns></returns>
        public bool Remove(string parameterName)
        {
            return _keyValuePairs.Remove(parameterName);
        }
        /// <summary>
        /// 清空所有参数
        /// </summary>
        public void Clear()
        {
            _keyValuePairs.Clear();
        }
        /// <summary>
        /// 转换为参数数组
        /// </summary>
        /// <returns></returns>
        public CDASqlStrParameter[] ToArray()
        {
            return _keyValuePairs.Values.ToArray();
        }
        /// <summary>
        /// 判断是否包含参数名
        /// </summary>
        /// <param name="name">参数名</param>
        /// <returns></returns>
        public bool Contains(string name)
        {
            return _keyValuePairs.ContainsKey(name);
        }
        /// <summary>
        /// 获取或设置指定参数名的参数值
        /// </summary>
        /// <param name="name">参数名称</param>
        /// <returns></returns>
        public CDASqlStrParameter this[string name]
        {
            get
            {
                return _keyValuePairs[name];
            }
            set
            {
                _keyValuePairs[name] = value;
            }
        }
    }

    /// <summary>
    /// SQL字符串的参数
    /// </summary>
    public class CDAParameters
    {
        private KeyValues<string, CDAParameter> _keyValuePairs = null;

        public static CDAParameters Create()
        {
            return new CDAParameters();
        }
        private CDAParameters()
        {
            _keyValuePairs = new KeyValues<string, CDAParameter>();
        }

        /// <summary>
        /// 添加参数
        /// </summary>
        /// <param name="parameter">要添加的参数</param>
        public void Add(CDAParameter parameter)
        {
            _keyValuePairs.Add(parameter.ParameterName, parameter);
        }
        /// <summary>
        /// 添加参数
        /// </summary>
        /// <param name="parameterName">参数名</param>
        /// <param name="value">参数值</param>
        public void Add(string parameterName, object value)
        {
            Add(new CDAParameter(parameterName, value));
        }
        /// <summary>
        /// 添加参数
        /// </summary>
        /// <param name="parameterName">参数名</param>
        /// <param name="value">参数值</param>
        /// <param name="dataType">参数类型</param>
        public void Add(string parameterName, object value, DataType dataType)
        {
            Add(new CDAParameter(parameterName, value, dataType));
        }
        /// <summary>
        /// 添加参数
        /// </summary>
        /// <param name="parameterName">参数名</param>
        /// <param name="dataType">参数类型</param>
        /// <param name="direction">参数的传输方向</param>
        public void Add(string parameterName, DataType dataType, ParameterDirection direction)
        {
            Add(new CDAParameter(parameterName, dataType, direction));
        }
        /// <summary>
        /// 添加参数
        /// </summary>
        /// <param name="parameterName">参数名</param>
        /// <param name="dataType">参数类型</param>
        /// <param name="size">参数大小</param>
        /// <param name="direction">参数的传输方向</param>
        public void Add(string parameterName, DataType dataType, int size, ParameterDirection direction)
        {
            Add(new CDAParameter(parameterName, dataType, size, direction));
        }
        /// <summary>
        /// 添加参数
        /// </summary>
        /// <param name="parameterName">参数名</param>
        /// <param name="value">参数值</param>
        /// <param name="dataType">参数类型</param>
        /// <param name="direction">参数的传输方向</param>
        public void Add(string parameterName, object value, DataType dataType, ParameterDirection direction)
        {
            Add(new CDAParameter(parameterName, value, dataType, direction));
        }
        /// <summary>
        /// 添加参数
        /// </summary>
        /// <param name="parameterName">参数名</param>
        /// <param name="value">参数值</param>
        /// <param name="dataType">参数类型</param>
        /// <param name="size">参数大小</param>
        /// <param name="direction">参数的传输方向</param>
        public void Add(string parameterName, object value, DataType dataType, int size, ParameterDirection direction)
        {
            Add(new CDAParameter(parameterName, value, dataType, size, direction));
        }
        /// <summary>
        /// 移除参数
        /// </summary>
        /// <param name="parameter">要移除的参数</param>
        /// <returns></returns>
        public bool Remove(CDAParameter parameter)
        {
            return _keyValuePairs.Remove(parameter.ParameterName);
        }
        /// <summary>
        /// 移除参数
        /// </summary>
        /// <param name="parameterName">要移除的参数名</param>
        /// <returns></returns>
        public bool Remove(string parameterName)
        {
            return _keyValuePairs.Remove(parameterName);
        }
        /// <summary>
        /// 清空所有参数
        /// </summary>
        public void Clear()
        {
            _keyValuePairs.Clear();
        }
        /// <summary>
        /// 转换为参数数组
        /// </summary>
        /// <returns></returns>
        public CDAParameter[] ToArray()
        {
            return _keyValuePairs.Values.ToArray();
        }
        /// <summary>
        /// 判断是否包含参数名
        /// </summary>
        /// <param name="name">参数名</param>
        /// <returns></returns>
        public bool Contains(string name)
        {
            return _keyValuePairs.ContainsKey(name);
        }
        /// <summary>
        /// 获取或设置指定参数名的参数值
        /// </summary>
        /// <param name="name">参数名称</param>
        /// <returns></returns>
        public CDAParameter this[string name]
        {
            get
            {
                return _keyValuePairs[name];
            }
            set
            {
                _keyValuePairs[name] = value;
            }
        }
        /// <summary>
        /// 获取或设置指定参数名的参数值
        /// </summary>
        /// <param name="index">参数索引</param>
        /// <returns></returns>
        public CDAParameter this[int index]
        {
            get
            {
                if (index < 0 || index >= _keyValuePairs.Count)
                    return null;
                return this[_keyValuePairs.Keys.ToArray()[index]];
            }
            set
            {
                if (index < 0 || index >= _keyValuePairs.Count)
                    return;
                this[_keyValuePairs.Keys.ToArray()[index]] = value;
            }
        }
        /// <summary>
        /// 获取参数总数
        /// </summary>
        public int Count
        {
            get
            {
                return _keyValuePairs?.Count ?? 0;
            }
        }
    }

    [Serializable]
    public class CDASqlStrParameter : CDAParameter
    {
        /// <summary>
        /// 数据库的列名
        /// </summary>
        public string DbColumnName { get; set; }
        /// <summary>
        /// 表达式
        /// </summary>
        public string Expression { get; set; }
        /// <summary>
        /// Where语句的类型
        /// </summary>
        public WhereType WhereType { get; set; }
        private CDASqlStrParameter() : base() { }
        /// <summary>
        /// 创建参数
        /// </summary>
        /// <param name="parameterName">参数名，对应SQL字符串中的 @ParameterName 变量</param>
        /// <param name="value">参数值</param>
        public CDASqlStrParameter(string parameterName, object value) : base(parameterName, value) { }
        /// <summary>
        /// 创建参数
        /// </summary>
        /// <param name="parameterName">参数名，对应SQL字符串中的 @ParameterName 变量</param>
        /// <param name="value">参数值</param>
        /// <param name="dataType">参数值的类型</param>
        public CDASqlStrParameter(string parameterName, object value, DataType dataType) : base(parameterName, value, dataType) { }
        /// <summary>
        /// 创建参数
        /// </summary>
        /// <param name="dbColumnName">数据库的列名，对应SQL字符串中的 表达式语句 位置</param>
        /// <param name="expression">表达式，对应SQL字符串中的 变量 位置</param>
        /// <param name="whereType">Where语句的类型</param>
        public CDASqlStrParameter(string dbColumnName, string expression, WhereType whereType)
        {
            DbColumnName = dbColumnName; Expression = expression; WhereType = whereType;
        }
        /// <summary>
        /// 创建参数
        /// </summary>
        /// <param name="dbColumnName">数据库的列名，对应SQL字符串中的 表达式语句 位置</param>
        /// <param name="parameterName">参数名，对应SQL字符串中的 @ParameterName 变量</param>
        /// <param name="value">参数值</param>
        /// <param name="whereType">Where语句的类型</param>
        public CDASqlStrParameter(string dbColumnName, string parameterName, object value, WhereType whereType = WhereType.None) : base(parameterName, value)
        {
            DbColumnName = dbColumnName; WhereType = whereType;
        }
        /// <summary>
        /// 创建参数
        /// </summary>
        /// <param name="dbColumnName">数据库的列名，对应SQL字符串中的 表达式语句 位置</param>
        /// <param name="expression">表达式，对应SQL字符串中的 @ParameterName 表达式 位置</param>
        /// <param name="parameterName">参数名，对应SQL字符串中的 @ParameterName 变量 位置</param>
        /// <param name="value">参数值</param>
        /// <param name="whereType">Where语句的类型</param>
        public CDASqlStrParameter(string dbColumnName, string expression, string parameterName, object value, WhereType whereType = WhereType.None) : base(parameterName, value)
        {
            DbColumnName = dbColumnName; Expression = expression; WhereType = whereType;
        }
        /// <summary>
        /// 创建参数
        /// </summary>
        /// <param name="dbColumnName">数据库的列名，对应SQL字符串中的 表达式语句 位置</param>
        /// <param name="parameterName">参数名，对应SQL字符串中的 @ParameterName 变量</param>
        /// <param name="value">参数值</param>
        /// <param name="dataType">参数值的类型</param>
        /// <param name="whereType">Where语句的类型</param>
        public CDASqlStrParameter(string dbColumnName, string parameterName, object value, DataType dataType, WhereType whereType = WhereType.None) : base(parameterName, value, dataType)
        {
            DbColumnName = dbColumnName; WhereType = whereType;
        }
        /// <summary>
        /// 创建参数
        /// </summary>
        /// <param name="dbColumnName">数据库的列名，对应SQL字符串中的 表达式语句 位置</param>
        /// <param name="expression">表达式，对应SQL字符串中的 @ParameterName 表达式 位置</param>
        /// <param name="parameterName">参数名，对应SQL字符串中的 @ParameterName 变量</param>
        /// <param name="value">参数值</param>
        /// <param name="dataType">参数值的类型</param>
        /// <param name="whereType">Where语句的类型</param>
        public CDASqlStrParameter(string dbColumnName, string expression, string parameterName, object value, DataType dataType, WhereType whereType = WhereType.None) : base(parameterName, value, dataType)
        {
            DbColumnName = dbColumnName; Expression = expression; WhereType = whereType;
        }


        /// <summary>
        /// 创建表达式参数，主要用于 插入、修改
        /// </summary>
        /// <param name="parameterName">参数名，为 parameterName =  语句</param>
        /// <param name="value">参数值</param>
        /// <param name="dataType">参数类型</param>
        /// <returns></returns>
        public static CDASqlStrParameter ForParameter(string parameterName, object value, DataType dataType = DataType.None)
        {
            CDASqlStrParameter parameter = new CDASqlStrParameter
            {
                ParameterName = parameterName,
                Value = value,
                DataType = dataType
            };
            return parameter;
        }
        /// <summary>
        /// 创建表达式参数，主要用于 插入
        /// </summary>
        /// <param name="dbColumnName">数据库字段名，对应 插入操作（Insert）的字段名（DbColumnName）参数</param>
        /// <param name="expression">表达式</param>
        /// <returns></returns>
        public static CDASqlStrParameter ForInsertExpression(string dbColumnName, string expression)
        {
            CDASqlStrParameter parameter = new CDASqlStrParameter
            {
                DbColumnName = dbColumnName,
                Expression = expression
            };
            return parameter;
        }
        /// <summary>
        /// 创建插入数据的参数
        /// </summary>
        /// <param name="name">参数名和数据库字段名</param>
        /// <param name="value">参数值</param>
        /// <param name="dataType">参数类型</param>
        /// <returns></returns>
        public static CDASqlStrParameter ForInsert(string name, object value, DataType dataType = DataType.None)
        {
            return ForInsert(name, name, value, dataType);
        }
        /// <summary>
        /// 创建插入数据的参数
        /// </summary>
        /// <param name="dbColumnName">数据库字段名，对应 插入操作（Insert）的字段名（DbColumnName）参数</param>
        /// <param name="parameterName">参数名，对应 插入操作（Insert）的参数名（ParameterName）参数</param>
        /// <param name="value">参数值</param>
        /// <param name="dataType">参数类型</param>
        /// <returns></returns>
        public static CDASqlStrParameter ForInsert(string dbColumnName, string parameterName, object value, DataType dataType = DataType.None)
        {
            CDASqlStrParameter parameter = new CDASqlStrParameter
            {
                DbColumnName = dbColumnName,
                ParameterName = parameterName,
                Value = value,
                DataType = dataType
            };
            return parameter;
        }
        /// <summary>
        /// 创建插入数据的参数
        /// </summary>
        /// <param name="dbColumnName">数据库字段名，对应 插入操作（Insert）的字段名（DbColumnName）参数</param>
        /// <param name="expression">表达式</param>
        /// <param name="parameterName">参数名，对应 插入操作（Insert）的参数名（ParameterName）参数</param>
        /// <param name="value">参数值</param>
        /// <param name="dataType">参数类型</param>
        /// <returns></returns>
        public static CDASqlStrParameter ForInsert(string dbColumnName, string expression, string parameterName, object value, DataType dataType = DataType.None)
        {
            CDASqlStrParameter parameter = new CDASqlStrParameter
            {
                DbColumnName = dbColumnName,
                Expression = expression,
                ParameterName = parameterName,
                Value = value,
                DataType = dataType
            };
            return parameter;
        }

        /// <summary>
        /// 创建修改数据的参数
        /// </summary>
        /// <param name="name">参数名和数据库字段名</param>
        /// <param name="value">参数值</param>
        /// <param name="dataType">参数类型</param>
        /// <returns></returns>
        public static CDASqlStrParameter ForUpdate(string name, object value, DataType dataType = DataType.None)
        {
            return ForUpdate(name, name, value, dataType);
        }
        /// <summary>
        /// 创建修改数据的参数
        /// </summary>
        /// <param name="dbColumnName">数据库字段名，对应 修改操作（Update）的字段名（DbColumnName）参数</param>
        /// <param name="parameterName">参数名，对应 修改操作（Update）的参数名（ParameterName）参数</param>
        /// <param name="value">参数值</param>
        /// <param name="dataType">参数类型</param>
        /// <returns></returns>
        public static CDASqlStrParameter ForUpdate(string dbColumnName, string parameterName, object value, DataType dataType = DataType.None)
        {
            CDASqlStrParameter parameter = new CDASqlStrParameter
            {
                DbColumnName = dbColumnName,
                ParameterName = parameterName,
                Value = value,
                DataType = dataType
            };
            return parameter;
        }
        /// <summary>
        /// 创建表达式参数，主要用于 插入、修改
        /// </summary>
        /// <param name="dbColumnName">数据库字段名，对应 修改操作（Update）的字段名（DbColumnName）参数</param>
        /// <param name="expression">表达式</param>
        /// <returns></returns>
        public static CDASqlStrParameter ForUpdateExpression(string dbColumnName, string expression)
        {
            CDASqlStrParameter parameter = new CDASqlStrParameter
            {
                DbColumnName = dbColumnName,
                Expression = expression
            };
            return parameter;
        }
        /// <summary>
        /// 创建表达式参数，主要用于 插入、修改
        /// </summary>
        /// <param name="expression">表达式</param>
        /// <returns></returns>
        public static CDASqlStrParameter ForUpdateExpression(string expression)
        {
            CDASqlStrParameter parameter = new CDASqlStrParameter
            {
                Expression = expression
            };
            return parameter;
        }
        /// <summary>
        /// 创建表达式参数，主要用于 插入、修改
        /// </summary>
        /// <param name="expression">表达式</param>
        /// <param name="parameterName">参数名，对应 插入操作（Insert）或修改操作（Update）的参数名（ParameterName）参数</param>
        /// <param name="value">参数值</param>
        /// <param name="dataType">参数类型</param>
        /// <returns></returns>
        public static CDASqlStrParameter ForUpdateExpression(string expression, string parameterName, object value, DataType dataType = DataType.None)
        {
            CDASqlStrParameter parameter = new CDASqlStrParameter
            {
                Expression = expression,
                ParameterName = parameterName,
                Value = value,
                DataType = dataType
            };
            return parameter;
        }
        /// <summary>
        /// 创建修改的Where参数
        /// </summary>
        /// <param name="name">参数名和数据库字段名</param>
        /// <param name="value">参数值</param>
        /// <param name="dataType">参数类型</param>
        /// <returns></returns>
        public static CDASqlStrParameter ForUpdateWhere(string name, object value, DataType dataType = DataType.None)
        {
            return ForUpdateWhere(name, name, value, dataType);
        }
        /// <summary>
        /// 创建修改的Where参数
        /// </summary>
        /// <param name="dbColumnName">数据库字段名，对应 修改操作（Update）的字段名（DbColumnName）参数</param>
        /// <param name="parameterName">参数名，对应 修改操作（Update）的参数名（ParameterName）参数</param>
        /// <param name="value">参数值</param>
        /// <param name="dataType">参数类型</param>
        /// <returns></returns>
        public static CDASqlStrParameter ForUpdateWhere(string dbColumnName, string parameterName, object value, DataType dataType = DataType.None)
        {
            CDASqlStrParameter parameter = new CDASqlStrParameter
            {
                DbColumnName = dbColumnName,
                ParameterName = parameterName,
                Value = value,
                DataType = dataType,
                WhereType = WhereType.And
            };
            return parameter;
        }
        /// <summary>
        /// 创建修改的Where表达式参数
        /// </summary>
        /// <param name="dbColumnName">数据库字段名，对应 修改操作（Update）的字段名（DbColumnName）参数</param>
        /// <param name="expression">表达式</param>
        /// <returns></returns>
        public static CDASqlStrParameter ForUpdateWhereExpression(string dbColumnName, string expression)
        {
            CDASqlStrParameter parameter = new CDASqlStrParameter
            {
                DbColumnName = dbColumnName,
                Expression = expression,
                WhereType = WhereType.And
            };
            return parameter;
        }
        /// <summary>
        /// 创建修改的Where表达式参数
        /// </summary>
        /// <param name="expression">表达式</param>
        /// <returns></returns>
        public static CDASqlStrParameter ForUpdateWhereExpression(string expression)
        {
            CDASqlStrParameter parameter = new CDASqlStrParameter
            {
                Expression = expression,
                WhereType = WhereType.And
            };
            return parameter;
        }
        /// <summary>
        /// 创建修改的Where表达式参数
        /// </summary>
        /// <param name="expression">表达式</param>
        /// <param name="parameterName">参数名，对应 插入操作（Insert）或修改操作（Update）的参数名（ParameterName）参数</param>
        /// <param name="value">参数值</param>
        /// <param name="dataType">参数类型</param>
        /// <returns></returns>
        public static CDASqlStrParameter ForUpdateWhereExpression(string expression, string parameterName, object value, DataType dataType = DataType.None)
        {
            CDASqlStrParameter parameter = new CDASqlStrParameter
            {
                Expression = expression,
                ParameterName = parameterName,
                Value = value,
                DataType = dataType,
                WhereType = WhereType.And
            };
            return parameter;
        }
        /// <summary>
        /// 创建修改的Where表达式参数
        /// </summary>
        /// <param name="dbColumnName">数据库字段名，对应 修改操作（Update）的字段名（DbColumnName）参数</param>
        /// <param name="expression">表达式</param>
        /// <param name="parameterName">参数名，对应 插入操作（Insert）或修改操作（Update）的参数名（ParameterName）参数</param>
        /// <param name="value">参数值</param>
        /// <param name="dataType">参数类型</param>
        /// <returns></returns>
        public static CDASqlStrParameter ForUpdateWhereExpression(string dbColumnName, string expression, string parameterName, object value, DataType dataType = DataType.None)
        {
            CDASqlStrParameter parameter = new CDASqlStrParameter
            {
                DbColumnName = dbColumnName,
                Expression = expression,
                ParameterName = parameterName,
                Value = value,
                DataType = dataType,
                WhereType = WhereType.And
            };
            return parameter;
        }

        /// <summary>
        /// 获取对象的字符串表达
        /// </summary>
        /// <returns>返回对象的字符串表达</returns>
        public override string ToString()
        {
            if (string.IsNullOrWhiteSpace(ParameterName))
            {
                return $"{{{DbColumnName},{GeValueString()},{WhereType}}}";
            }
            if (string.IsNullOrWhiteSpace(DbColumnName))
            {
                return base.ToString();
            }
            return $"{base.ToString()}:{{{DbColumnName},{WhereType}}}";
        }
        /// <summary>
        /// 获取对象的字符串表达
        /// </summary>
        /// <returns>返回对象的字符串表达</returns>
        public override string ToLogString()
        {
            if (DbParameter == null)
            {
                return $"{{{DbColumnName},{GeValueString()},{WhereType}}}";
            }
            if (string.IsNullOrWhiteSpace(DbColumnName))
            {
                return base.ToLogString();
            }
            return $"{base.ToLogString()}:{{{DbColumnName},{WhereType}}}";
        }
    }
}
