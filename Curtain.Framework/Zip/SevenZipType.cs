/*
 * Lists the archive formats a caller can choose: 7z, Zip, GZip, BZip2, Tar and XZ, numbered from
 * zero in declaration order.
 */
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;
using SevenZip;

namespace Curtain.Framework.Zip
{
    public enum SevenZipType
    {
        SevenZip,
        Zip,
        GZip,
        BZip2,
        Tar,
        XZ
    }
}
