/*
 * Turns text into a QR module grid through ZXing, scales the grid up by a whole-number factor, and
 * renders it with GDI+. Encode builds a QRCodeData from the raw matrix and retries without the
 * requested version when the data does not fit. The sized Encode overload copies each module into
 * a fill-by-fill block. GetQRCodeSource paints one pixel per cell, and the private DrawQRCode
 * places that bitmap inside the option rectangle less its margin, according to ShowType. The
 * public draw and image methods chain these steps in that order.
 */
using System;
using System.Drawing;
using Curtain.Framework.Barcode;
using Curtain.Helpers;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using ZXing.QrCode.Internal;

namespace Curtain.Framework.Barcode.QRCode
{
    /// <summary>
    ///     二维码编辑工具    
    /// </summary>
    public sealed class QRCodeHelper
    {
        /// <summary>
        ///     转换生成QRCodeData
        /// </summary>
        /// <param name="contents"> 二维码内容 </param>
        /// <param name="encodingOptions"> 编码配置 </param>
        public static QRCodeData Encode(string contents, QRCodeEncodingOptions encodingOptions = null)
        {
            // A null options object falls back to a default instance, so the mapping below always
            // has values to read.
            if (encodingOptions == null)
            {
                encodingOptions = new QRCodeEncodingOptions();
            }
            // Copies the project's options into ZXing's options type so that its Hints dictionary
            // can be passed straight to the encoder.
            QrCodeEncodingOptions qrcodeEncodingOptions = new QrCodeEncodingOptions
            {
                DisableECI = encodingOptions.DisableECI,
                CharacterSet = encodingOptions.CharacterSet,
                ErrorCorrection = GetErrorCorrectionLevel(encodingOptions.ECLevel),
                QrVersion = encodingOptions.Version
            };
            ZXing.QrCode.Internal.QRCode qrCode = null;
            try
            {
                // The ZXing encoder is called directly, so the result is the bare module matrix
                // with one cell per module, not a scaled image.
                qrCode = Encoder.encode(contents, qrcodeEncodingOptions.ErrorCorrection, qrcodeEncodingOptions.Hints);
            }
            catch (WriterException ex)
            {
                // When a fixed version was requested and the text overflows it, the version hint
                // is cleared and encoding runs again so the encoder can pick a large enough
                // version. Any other failure is rethrown. The match depends on the exception's
                // message text.
                if (encodingOptions.Version != null && ex.Message.Contains("Data too big for requested version"))
                {
                    qrcodeEncodingOptions.QrVersion = null;
                    qrCode = Encoder.encode(contents, qrcodeEncodingOptions.ErrorCorrection,
                        qrcodeEncodingOptions.Hints);
                }
                else
                {
                    throw;
                }
            }
            // A null result means there is no code; the overloads that call this one pass null on
            // without drawing.
            if (qrCode == null)
            {
                return null;
            }
            ByteMatrix bytesMatrix = qrCode.Matrix;
            // QR matrices are square, so the width alone gives the side length; for example,
            // version 2 gives 25 modules (see VersionToPixel).
            var pixel = bytesMatrix.Width;
            var qrCodeData = new QRCodeData(pixel) 
            { 
                Text = contents,
                MaskPattern = qrCode.MaskPattern,
                ModeName = qrCode.Mode.Name.ToString(),
                Version = qrCode.Version.VersionNumber,
                Options = encodingOptions,
                Width = pixel,
                Height = pixel
            };
            for (var y = 0; y < pixel; y++)
            {
                for (var x = 0; x < pixel; x++)
                {
                    // ZXing stores dark modules as 1; any other value becomes a light cell.
                    qrCodeData[x, y] = bytesMatrix[x, y] == 1;
                }
            }
            return qrCodeData;
        }

        /// <summary>
        ///     转换生成QRCodeData
        /// </summary>
        /// <param name="contents"> 二维码内容 </param>
        /// <param name="width"> 宽度 </param>
        /// <param name="height"> 高度 </param>
        /// <param name="encodingOptions"> 编码配置 </param>
        public static QRCodeData Encode(string contents, int width, int height, QRCodeEncodingOptions encodingOptions = null)
        {
            // Encodes first and then scales; a null from encoding is returned without reaching the
            // scaling overload.
            var qrCodeData = Encode(contents, encodingOptions);
            if (qrCodeData == null)
            {
                return null;
            }
            return Encode(qrCodeData, width, height);
        }

        /// <summary>
        ///     转换生成QRCodeData
        /// </summary>
        /// <param name="data"> 原始数据 </param>
        /// <param name="width"> 宽度 </param>
        /// <param name="height"> 高度 </param>
        public static QRCodeData Encode(QRCodeData data, int width, int height)
        {
            if (data == null)
            {
                return null;
            }
            //设置宽度和高度
            data.Width = width;
            data.Height = height;
            // The smaller side bounds the square output. Example: a 21-module code in a 100×80
            // area gives minLength 80 and fill 80/21 = 3, so the grid is 63×63; integer division
            // leaves 17 pixels unused.
            var minLength = width > height ? height : width;
            // When the target is no larger than the grid, the input is returned as it is, and
            // Width and Height have already been overwritten on the caller's instance.
            if (minLength <= data.Size)
            {
                return data;
            }
            var fill = minLength / data.Size;
            // A fill of one means the target is less than twice the grid size, so copying would
            // change nothing.
            if (fill == 1)
            {
                return data;
            }
            // The new grid keeps all metadata, and its side is Size times fill.
            var newData = new QRCodeData(data.Size * fill)
            {
                Text = data.Text,
                MaskPattern = data.MaskPattern,
                ModeName = data.ModeName,
                Version = data.Version,
                Options = data.Options,
                Width = width,
                Height = height
            };
            // Each source module at (x, y) fills the block that starts at (x*fill, y*fill) and
            // spans fill pixels in each direction.
            for (var y = 0; y < data.Size; y++)
            {
                var newY = y * fill;
                for (var x = 0; x < data.Size; x++)
                {
                    var newX = x * fill;
                    for (var posY = newY; posY < newY + fill; posY++)
                    {
                        for (var posX = newX; posX < newX + fill; posX++)
                        {
                            newData[posX, posY] = data[x, y];
                        }
                    }
                }
            }
            return newData;
        }
        /// <summary>
        ///     绘制二维码
        /// </summary>
        /// <param name="contents"> 二维码内容 </param>
        /// <param name="options"> 绘制配置 </param>
        /// <param name="encodingOptions"> 编码配置 </param>
        public static void DrawQRCode(string contents, QRCodeDrawingOptions options,
             QRCodeEncodingOptions encodingOptions = null)
        {
            // Only DrawGraphics is checked here; the null-conditional also turns a null options
            // object into this exception.
            if (options?.DrawGraphics == null)
            {
                throw new ArgumentNullException($"{nameof(QRCodeDrawingOptions)}.{nameof(QRCodeDrawingOptions.DrawGraphics)}");
            }
            var data = Encode(contents, encodingOptions);
            // The drawable area is ImageRect minus the horizontal and vertical margins; scaling to
            // it makes every module the same whole number of pixels.
            var width = options.ImageRect.Width - options.Margin.Horizontal;
            var height = options.ImageRect.Height - options.Margin.Vertical;
            var imageData = Encode(data, width, height);
            DrawQRCode(imageData, options.DrawGraphics, options);
        }

        /// <summary>
        ///     绘制二维码
        /// </summary>
        /// <param name="data"> 明确的二维码数据 </param>
        /// <param name="options"> 绘制配置 </param>
        public static void DrawQRCode(QRCodeData data, QRCodeDrawingOptions options)
        {
            // Draws already-encoded data as it stands, without rescaling it to the rectangle.
            if (options?.DrawGraphics == null)
            {
                throw new ArgumentNullException($"{nameof(QRCodeDrawingOptions)}.{nameof(QRCodeDrawingOptions.DrawGraphics)}");
            }
            DrawQRCode(data, options.DrawGraphics, options);
        }

        /// <summary>
        /// Builds a bitmap with one pixel per cell, draws it, and disposes it when drawing is done.
        /// </summary>
        private static void DrawQRCode(QRCodeData imageData, Graphics graphics, QRCodeDrawingOptions options)
        {
            using (var source = GetQRCodeSource(imageData, options))
            {
                // This is the same inner area used for scaling: offset by the left and top margins
                // and reduced by both margin totals.
                var destRect = new Rectangle(options.ImageRect.Left + options.Margin.Left,
                    options.ImageRect.Top + options.Margin.Top,
                    options.ImageRect.Width - options.Margin.Horizontal,
                    options.ImageRect.Height - options.Margin.Vertical);
                // Zoom stretches the bitmap to the whole rectangle, which distorts it when the
                // rectangle is not square. Show passes it to ImageHelper.Show with middle-centre
                // alignment. Any other value, Original included, uses top-left alignment.
                if (options.ShowType == BarcodeShowType.Zoom)
                {
                    graphics.DrawImage(source, destRect);
                }
                else if (options.ShowType == BarcodeShowType.Show)
                {
                    ImageHelper.Show(source, graphics, destRect, ContentAlignment.MiddleCenter, false);
                }
                else
                {
                    ImageHelper.Show(source, graphics, destRect, ContentAlignment.TopLeft, false);
                }
            }
        }

        /// <summary>
        ///     获取用于展示二维码的图片
        /// </summary>
        /// <param name="contents"> 二维码内容 </param>
        /// <param name="options"> 绘制配置 </param>
        /// <param name="encodingOptions"> 编码配置 </param>
        public static Image GetQRCodeImage(string contents, QRCodeDrawingOptions options,
             QRCodeEncodingOptions encodingOptions = null)
        {
            // Only the options object is checked, because this path creates its own graphics
            // surface.
            if (options == null)
            {
                throw new ArgumentNullException($"{nameof(QRCodeDrawingOptions)}");
            }
            // Encodes and scales to the inner area, as the string overload of DrawQRCode does.
            var data = Encode(contents, encodingOptions);
            var width = options.ImageRect.Width - options.Margin.Horizontal;
            var height = options.ImageRect.Height - options.Margin.Vertical;
            var imageData = Encode(data, width, height);
            return GetQRCodeImage(imageData, options);
        }

        /// <summary>
        ///     获取用于展示二维码的图片
        /// </summary>
        /// <param name="data"> 明确的二维码数据 </param>
        /// <param name="options"> 绘制配置 </param>
        public static Image GetQRCodeImage(QRCodeData data, QRCodeDrawingOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException($"{nameof(QRCodeDrawingOptions)}");
            }
            // Original returns the bare cell bitmap at grid size and ignores ImageRect and the
            // margins.
            if (options.ShowType == BarcodeShowType.Original)
            {
                return GetQRCodeSource(data, options);
            }
            // The other modes draw onto a canvas the full size of ImageRect, cleared to BackColor,
            // so the margins show the background. The caller owns and disposes the returned
            // bitmap.
            var result = new Bitmap(options.ImageRect.Width, options.ImageRect.Height);
            if (options.DpiX != null)
            {
                // DpiY falls back to DpiX when only the horizontal resolution is set.
                result.SetResolution(options.DpiX.Value, options.DpiY ?? options.DpiX.Value);
            }
            using (Graphics graphics = Graphics.FromImage(result))
            {
                graphics.Clear(options.BackColor);
                DrawQRCode(data, graphics, options);
            }
            return result;
        }

        /// <summary>
        ///     获取用于对二维码进行绘制的图片
        /// </summary>
        /// <param name="data"> 明确的二维码数据 </param>
        /// <param name="options"> 绘制配置 </param>
        public static System.Drawing.Image GetQRCodeSource(QRCodeData data, QRCodeDrawingOptions options)
        {
            // Uses one pixel per cell, so any scaling must already be in the data.
            var source = new Bitmap(data.Size, data.Size);
            if (options != null)
            {
                // A null options object is allowed here; colours then default to black on white
                // and the resolution is left unchanged.
                if (options.DpiX != null)
                {
                    source.SetResolution(options.DpiX.Value, options.DpiY ?? options.DpiX.Value);
                }
            }
            var rect = new Rectangle(0, 0, data.Size, data.Size);
            // The pixels are locked as 32-bit ARGB, so each pixel takes four bytes.
            var bitmapData = source.LockBits(rect, System.Drawing.Imaging.ImageLockMode.WriteOnly,
                System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                byte[] bytes = new byte[bitmapData.Stride * bitmapData.Height];
                // posInc moves four bytes per pixel with no row padding. This matches Stride
                // because a 32-bit row is Size*4 bytes, already 4-byte aligned.
                int posInc = 0;
                for (int y = 0; y < data.Size; y++)
                {
                    for (int x = 0; x < data.Size; x++)
                    {
                        var color = data[x, y] ? (options?.ForeColor ?? Color.Black) : (options?.BackColor ?? Color.White);
                        // In memory, 32bpp ARGB pixels are stored little-endian, so the bytes go
                        // blue, green, red, alpha.
                        bytes[posInc++] = color.B;
                        bytes[posInc++] = color.G;
                        bytes[posInc++] = color.R;
                        bytes[posInc++] = color.A;
                    }
                }
                // Writes the whole buffer into the locked bitmap memory in one bulk copy.
                System.Runtime.InteropServices.Marshal.Copy(bytes, 0, bitmapData.Scan0, bytes.Length);
            }
            finally
            {
                // Unlocks in finally so the bitmap is not left locked if the copy throws.
                source.UnlockBits(bitmapData);
            }
            return source;
        }

        /// <summary>
        /// Maps the project's level enum to ZXing's. An undefined value, such as zero, falls back
        /// to H, the highest level of correction.
        /// </summary>
        private static ErrorCorrectionLevel GetErrorCorrectionLevel(QRECLevel level)
        {
            switch (level)
            {
                case QRECLevel.H:
                    return ErrorCorrectionLevel.H;
                case QRECLevel.L:
                    return ErrorCorrectionLevel.L;
                case QRECLevel.Q:
                    return ErrorCorrectionLevel.Q;
                case QRECLevel.M:
                    return ErrorCorrectionLevel.M;
                default:
                    return ErrorCorrectionLevel.H;
            }
        }

        /// <summary>
        /// Gives the side length in modules for a QR version: 21 for version 1, plus 4 for each
        /// higher version, so version 10 gives 57.
        /// </summary>
        public static int VersionToPixel(int version)
        {
            return (version - 1) * 4 + 21;
        }
    }
}
