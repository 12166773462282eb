namespace Curtain.Net.Sockets.PLC.Model
{
    /// <summary>
    /// PLC 地址数据
    /// </summary>
    public interface IAddressData
    {
    }
}
