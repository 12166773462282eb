/*
 * Reuses the general drawing options unchanged as a QR-specific type.
 */
using System;

namespace Curtain.Framework.Barcode.QRCode
{
    [Serializable]
    public class QRCodeDrawingOptions : DrawingOptions
    {
        public QRCodeDrawingOptions()
        {
        }
    }
}
