namespace Curtain.Systems.Serialization
{
    /// <summary>
    /// Members have implicit values 0 to 4 in declaration order, so stored or compared numeric
    /// values change if members are reordered or inserted.
    /// </summary>
    public enum SerializationType
    {
        /// <summary>
        /// 数据约定序列化。
        /// </summary>
        DataContract,
        /// <summary>
        /// JSON格式。
        /// </summary>
        DataContractJson,
        /// <summary>
        /// XML序列化。
        /// </summary>
        Xml,
        /// <summary>
        /// 二进制序列化。
        /// </summary>
        BinaryFormatter,
        /// <summary>
        /// SOAP序列化。
        /// </summary>
        SoapFormatter
    }
}
