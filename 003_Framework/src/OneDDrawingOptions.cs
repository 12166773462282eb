using System;
using Curtain.Framework.BaseEntity;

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
