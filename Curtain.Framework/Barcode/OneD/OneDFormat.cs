/*
 * Lists the one-dimensional barcode formats; only Code 128 is defined, valued one.
 */
namespace Curtain.Framework.Barcode.OneD
{
    public enum OneDFormat
    {
        CODE_128=1
    }
}
