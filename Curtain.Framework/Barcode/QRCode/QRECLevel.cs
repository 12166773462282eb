/*
 * QR error-correction levels, lowest L to highest H, numbered one through four.
 */
namespace Curtain.Framework.Barcode.QRCode
{
    public enum QRECLevel
    {
        L = 1,
        M = 2,
        Q = 3,
        H = 4
    }
}
