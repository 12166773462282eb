using Curtain.Framework.BaseEntity;

namespace Curtain.Framework.Barcode.QRCode
{
    /// <summary>
    ///     二维码配置基类
    /// </summary>
    [System.Serializable]
    public abstract class QRCodeDrawingOptions : DrawingOptions
    {
    }
}
