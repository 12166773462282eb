namespace Curtain.DataAccess
{
    /// <summary>
    /// 数据库类型
    /// </summary>
    public enum DataBaseType
    {
        /// <summary>
        /// 未指定
        /// </summary>
        None = 0,
        /// <summary>
        /// Oracle
        /// </summary>
        Oracle,
        /// <summary>
        /// PostgreSQL
        /// </summary>
        PostgreSQL,
        /// <summary>
        /// SQL Server
        /// </summary>
        SQLServer,
        /// <summary>
        /// MySql / MariaDB
        /// </summary>
        MySql,
        /// <summary>
        /// SQLite
        /// </summary>
        SQLite
    }

    /// <summary>
    /// 参数名格式
    /// </summary>
    public enum SQLParameterType
    {
        /// <summary>
        /// [@name@] 格式，语句中必须出现，替换为数据库参数名
        /// </summary>
        CDA,
        /// <summary>
        /// 数据库参数名格式，语句不做替换
        /// </summary>
        Db,
        /// <summary>
        /// [@name@] 格式，语句中出现时替换为数据库参数名
        /// </summary>
        Delay
    }

    /// <summary>
    /// Where语句的类型
    /// </summary>
    public enum WhereType
    {
        /// <summary>
        /// 不是条件（更新的 set 部分）
        /// </summary>
        None = 0,
        /// <summary>
        /// and 条件
        /// </summary>
        And,
        /// <summary>
        /// or 条件
        /// </summary>
        Or
    }

    /// <summary>
    /// CDA数据类型。
    /// 编号分段由日志格式化使用：数值 &lt; 140，字符串 140–159，二进制 160–169，日期时间 170–179，
    /// 180 为按字符串引用的其它类型，其余大于 180。
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// 未指定，由参数值推断
        /// </summary>
        None = 0,

        /// <summary>
        /// 布尔
        /// </summary>
        Boolean = 101,
        /// <summary>
        /// 8位整数
        /// </summary>
        Int8 = 111,
        /// <summary>
        /// 16位整数
        /// </summary>
        Int16 = 112,
        /// <summary>
        /// 32位整数
        /// </summary>
        Int32 = 113,
        /// <summary>
        /// 64位整数
        /// </summary>
        Int64 = 114,
        /// <summary>
        /// 定点数
        /// </summary>
        Decimal = 121,
        /// <summary>
        /// 货币
        /// </summary>
        Money = 122,
        /// <summary>
        /// 单精度浮点数
        /// </summary>
        Float = 131,
        /// <summary>
        /// 双精度浮点数
        /// </summary>
        Double = 132,

        /// <summary>
        /// 定长字符
        /// </summary>
        Char = 141,
        /// <summary>
        /// 定长 Unicode 字符
        /// </summary>
        NChar = 142,
        /// <summary>
        /// 变长字符
        /// </summary>
        VarChar = 143,
        /// <summary>
        /// 变长 Unicode 字符
        /// </summary>
        NVarChar = 144,
        /// <summary>
        /// 长文本
        /// </summary>
        Text = 145,
        /// <summary>
        /// Unicode 长文本
        /// </summary>
        NText = 146,
        /// <summary>
        /// XML
        /// </summary>
        Xml = 151,
        /// <summary>
        /// JSON
        /// </summary>
        Json = 152,
        /// <summary>
        /// JSONB (PostgreSQL)
        /// </summary>
        Jsonb = 153,

        /// <summary>
        /// 二进制
        /// </summary>
        Binary = 161,
        /// <summary>
        /// 图像（二进制）
        /// </summary>
        Image = 162,
        /// <summary>
        /// 几何 (MySQL)
        /// </summary>
        Geometry = 163,

        /// <summary>
        /// 日期时间
        /// </summary>
        DateTime = 171,
        /// <summary>
        /// 日期
        /// </summary>
        Date = 172,
        /// <summary>
        /// 时间
        /// </summary>
        Time = 173,
        /// <summary>
        /// 时间戳
        /// </summary>
        TimeStamp = 174,
        /// <summary>
        /// 时间间隔
        /// </summary>
        TimeSpan = 175,

        /// <summary>
        /// GUID
        /// </summary>
        GUID = 180,

        /// <summary>
        /// 游标
        /// </summary>
        Cursor = 191,
        /// <summary>
        /// 数组 (PostgreSQL)
        /// </summary>
        Array = 192,
        /// <summary>
        /// 枚举 (MySQL)
        /// </summary>
        Enum = 193,
        /// <summary>
        /// 集合 (MySQL)
        /// </summary>
        Set = 194,
        /// <summary>
        /// hstore (PostgreSQL)
        /// </summary>
        Hstore = 195,
        /// <summary>
        /// point (PostgreSQL)
        /// </summary>
        Point = 201,
        /// <summary>
        /// line (PostgreSQL)
        /// </summary>
        Line = 202,
        /// <summary>
        /// lseg (PostgreSQL)
        /// </summary>
        LSeg = 203,
        /// <summary>
        /// box (PostgreSQL)
        /// </summary>
        Box = 204,
        /// <summary>
        /// path (PostgreSQL)
        /// </summary>
        Path = 205,
        /// <summary>
        /// polygon (PostgreSQL)
        /// </summary>
        Polygon = 206,
        /// <summary>
        /// circle (PostgreSQL)
        /// </summary>
        Circle = 207,
        /// <summary>
        /// inet (PostgreSQL)
        /// </summary>
        Inet = 211,
        /// <summary>
        /// macaddr (PostgreSQL)
        /// </summary>
        MacAddr = 212,
        /// <summary>
        /// name (PostgreSQL)
        /// </summary>
        Name = 213,
        /// <summary>
        /// oidvector (PostgreSQL)
        /// </summary>
        Oidvector = 214
    }

    /// <summary>
    /// SQL Server 版本，按发布先后排列（分页语句以 v2012 为界）
    /// </summary>
    public enum SQLServerVersion
    {
        v2005,
        v2008,
        v2012,
        v2014,
        v2016,
        v2017,
        v2019
    }

    /// <summary>
    /// MySql 版本
    /// </summary>
    public enum MySqlVersion
    {
        v5_6,
        v5_7,
        v8_0
    }

    /// <summary>
    /// SQLite 版本
    /// </summary>
    public enum SQLiteVersion
    {
        v3
    }

    /// <summary>
    /// PostgreSQL 版本
    /// </summary>
    public enum PostgreSQLVersion
    {
        v9,
        v10,
        v11,
        v12,
        v13,
        v14,
        v15
    }

    /// <summary>
    /// Oracle 版本
    /// </summary>
    public enum OracleVersion
    {
        v10g,
        v11g,
        v12c,
        v18c,
        v19c
    }

    /// <summary>
    /// 命名连接的数据库类型与连接参数
    /// </summary>
    public class ConnectionParameterEntity
    {
        /// <summary>
        /// 数据库类型
        /// </summary>
        public DataBaseType DataBaseType { get; set; }

        /// <summary>
        /// 连接参数（一个时为连接字符串）
        /// </summary>
        public string[] ConnectionParameters { get; set; }
    }
}
