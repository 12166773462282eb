using System;
using Curtain.Framework.Barcode;

namespace Curtain.Framework.Barcode.OneD
{
    /// <summary>
    ///     条码配置类
    /// </summary>
    [Serializable]
    public class OneDDrawingOptions : DrawingOptions
    {
    }
}
