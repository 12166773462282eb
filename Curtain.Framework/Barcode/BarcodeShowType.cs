/*
 * Picks placement in QRCodeHelper: Original at top-left, Show centred, Zoom stretched to fit.
 */
namespace Curtain.Framework.Barcode
{
    public enum BarcodeShowType
    {
        Original = 0,
        Show = 1,
        Zoom = 2
    }
}
