/*
 * Turns text into a one-dimensional barcode and renders it with System.Drawing. Encode asks a
 * ZXing writer for the format to produce one bool per module, then widens each module by a
 * whole-number factor to fit a target width. The drawing and image methods subtract the margins
 * from ImageRect, encode to that width and height, and build a bitmap with one pixel per module in
 * GetOneDSource. That bitmap is then either returned as it is or drawn into the margin-reduced
 * rectangle according to ShowType. The writer map is filled once in the static constructor and
 * only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Curtain.Helpers;
using ZXing;
using ZXing.Common;
using ZXing.OneD;

namespace Curtain.Framework.Barcode.OneD
{
    /// <summary>
    ///     条码编辑工具    
    /// </summary>
    public sealed class OneDHelper
    {
        /// <summary>
        /// Maps each format to its writer. Only CODE_128 has an entry, so any other format makes
        /// Encode return null.
        /// </summary>
        private static readonly Dictionary<OneDFormat, OneDimensionalCodeWriter> formatMap;
        static OneDHelper()
        {
            formatMap = new Dictionary<OneDFormat, OneDimensionalCodeWriter>() {
                {OneDFormat.CODE_128, new Code128Writer() }
            };
        }
        /// <summary>
        ///     转换生成OneDData
        /// </summary>
        /// <param name="contents"> 条码内容 </param>
        /// <param name="format"> 编码格式 </param>
        public static OneDData Encode(string contents, OneDFormat format = OneDFormat.CODE_128)
        {
            // An unmapped format leaves writer null, and the method returns null instead of
            // throwing.
            OneDimensionalCodeWriter writer = null;
            if(formatMap.ContainsKey(format))
            {
                writer=formatMap[format];
            }
            if (writer == null)
            {
                return null;
            }
            // Each element is one module: true is a bar, drawn later in ForeColor, and false is a
            // space, drawn in BackColor.
            bool[] data = writer.encode(contents);
            // An empty encoding is handled like an unsupported format: the method returns null,
            // not an empty OneDData.
            if(data==null|| data.Length==0)
            {
                return null;
            }
            return new OneDData(data, contents);
        }

        /// <summary>
        ///     转换生成OneDData
        /// </summary>
        /// <param name="contents"> 条码内容 </param>
        /// <param name="width"> 宽度 </param>
        /// <param name="format"> 编码格式 </param>
        public static OneDData Encode(string contents, int width, OneDFormat format = OneDFormat.CODE_128)
        {
            // A null from the format lookup or the writer is passed straight back without scaling.
            var data = Encode(contents, format);
            if (data == null)
            {
                return null;
            }
            return Encode(data, width);
        }
        
        /// <summary>
        ///     转换生成OneDData
        /// </summary>
        /// <param name="data"> 原始数据 </param>
        /// <param name="width"> 宽度 </param>
        public static OneDData Encode(OneDData data, int width)
        {
            if (data == null)
            {
                return null;
            }
            //设置宽度
            data.Width = width;
            // Width is recorded even when no scaling happens. A target no wider than the module
            // count returns the same instance with its size unchanged.
            if (width <= data.Size)
            {
                return data;
            }
            // Integer division keeps every module the same pixel width. Example: 100 modules and
            // width 350 give fill 3 and a result 300 wide, leaving 50 pixels unused. Width 150
            // gives fill 1, and the original is returned.
            var fill = width / data.Size;
            if (fill == 1)
            {
                return data;
            }
            //长度扩展
            var newData = new OneDData(data.Size * fill)
            {
                Text = data.Text,
                Width = width
            };
            // Module x covers positions x*fill through x*fill+fill-1. With fill 3, module 2 fills
            // positions 6, 7 and 8.
            for (var x = 0; x < data.Size; x++)
            {
                var newX = x * fill;
                for (var posX = newX; posX < newX + fill; posX++)
                {
                    newData[posX] = data[x];
                }
            }
            return newData;
        }
        
        /// <summary>
        ///     绘制条码
        /// </summary>
        /// <param name="contents"> 条码内容 </param>
        /// <param name="options"> 绘制配置 </param>
        /// <param name="format"> 编码格式 </param>
        public static void DrawOneD(string contents, OneDDrawingOptions options, OneDFormat format = OneDFormat.CODE_128)
        {
            // Throws when there is nowhere to draw. A later encoding failure only returns without
            // drawing.
            if (options?.DrawGraphics == null)
            {
                throw new ArgumentNullException($"{nameof(OneDDrawingOptions)}.{nameof(OneDDrawingOptions.DrawGraphics)}");
            }
            OneDData data = Encode(contents, format);
            if(data == null)
            {
                return;
            }
            // The available area is ImageRect minus the horizontal and vertical margins. The
            // private DrawOneD uses the same numbers for destRect.
            int width = options.ImageRect.Width - options.Margin.Horizontal;
            int height = options.ImageRect.Height - options.Margin.Vertical;
            // Scaling may return the same instance, so Height is set on whichever object comes
            // back. GetOneDSource then uses it as the bitmap height.
            data = Encode(data, width);
            data.Height = height;
            DrawOneD(data, options.DrawGraphics, options);
        }
        
        /// <summary>
        ///     绘制条码
        /// </summary>
        /// <param name="data"> 明确的条码数据 </param>
        /// <param name="options"> 绘制配置 </param>
        public static void DrawOneD(OneDData data, OneDDrawingOptions options)
        {
            if (options?.DrawGraphics == null)
            {
                throw new ArgumentNullException($"{nameof(OneDDrawingOptions)}.{nameof(OneDDrawingOptions.DrawGraphics)}");
            }
            DrawOneD(data, options.DrawGraphics, options);
        }

        /// <summary>
        /// Shared by both public DrawOneD overloads and by GetOneDImage. The source bitmap is
        /// disposed after drawing, so callers keep only what was painted on graphics.
        /// </summary>
        private static void DrawOneD(OneDData imageData, Graphics graphics, OneDDrawingOptions options)
        {
            using (var source = GetOneDSource(imageData, options))
            {
                var destRect = new Rectangle(options.ImageRect.Left + options.Margin.Left,
                    options.ImageRect.Top + options.Margin.Top,
                    options.ImageRect.Width - options.Margin.Horizontal,
                    options.ImageRect.Height - options.Margin.Vertical);
                // Zoom stretches the bitmap to fill destRect. Show centres it, and any other
                // ShowType anchors it at the top left; both of these go through ImageHelper.Show
                // with its last argument false.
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
        ///     获取用于展示条码的图片
        /// </summary>
        /// <param name="contents"> 条码内容 </param>
        /// <param name="options"> 绘制配置 </param>
        /// <param name="format"> 编码格式 </param>
        public static Image GetOneDImage(string contents, OneDDrawingOptions options, OneDFormat format = OneDFormat.CODE_128)
        {
            if (options == null)
            {
                throw new ArgumentNullException($"{nameof(OneDDrawingOptions)}");
            }
            OneDData data = Encode(contents, format);
            if (data == null)
            {
                return null;
            }
            int width = options.ImageRect.Width - options.Margin.Horizontal;
            int height = options.ImageRect.Height - options.Margin.Vertical;
            data = Encode(data, width);
            data.Height = height;
            return GetOneDImage(data, options);
        }

        /// <summary>
        ///     获取用于展示条码的图片
        /// </summary>
        /// <param name="data"> 明确的条码数据 </param>
        /// <param name="options"> 绘制配置 </param>
        public static System.Drawing.Image GetOneDImage(OneDData data, OneDDrawingOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException($"{nameof(OneDDrawingOptions)}");
            }
            // Original returns the raw module bitmap, sized by module count and Height rather than
            // by ImageRect. Other modes paint onto a bitmap the full size of ImageRect, whose
            // margins keep BackColor.
            if (options.ShowType == BarcodeShowType.Original)
            {
                return GetOneDSource(data, options);
            }
            Bitmap result = new Bitmap(options.ImageRect.Width, options.ImageRect.Height);
            // Without DpiX the bitmap keeps its default resolution. When only DpiX is given, DpiY
            // falls back to it.
            if(options.DpiX != null)
            {
                result.SetResolution(options.DpiX.Value, options.DpiY ?? options.DpiX.Value);
            }
            using (Graphics graphics = Graphics.FromImage(result))
            {
                graphics.Clear(options.BackColor);
                DrawOneD(data, graphics, options);
            }
            return result;
        }
        
        /// <summary>
        ///     获取用于对条码进行绘制的图片
        /// </summary>
        /// <param name="data"> 明确的条码数据 </param>
        /// <param name="options"> 绘制配置 </param>
        public static System.Drawing.Image GetOneDSource(OneDData data, OneDDrawingOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException($"{nameof(OneDDrawingOptions)}");
            }
            // A Height below 1, as on data not passed through the contents overloads, falls back
            // to the area inside the margins and is never less than 1.
            int height = data.Height;
            if (height < 1)
            {
                height = Math.Max(options.ImageRect.Height - options.Margin.Vertical, 1);
            }
            // The bitmap has one pixel per module horizontally.
            Bitmap source = new Bitmap(data.Size, height);
            if (options != null)
            {
                if (options.DpiX != null)
                {
                    source.SetResolution(options.DpiX.Value, options.DpiY ?? options.DpiX.Value);
                }
            }
            var rect = new Rectangle(0, 0, data.Size, height);
            // 32-bit ARGB uses four bytes per pixel. In memory they lie in B, G, R, A order, which
            // is the order the loop writes them.
            var bitmapData = source.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            try
            {
                byte[] bytes = new byte[bitmapData.Stride * bitmapData.Height];
                int posInc = 0;
                // Only the first row is computed, and posInc advances four bytes per module.
                for (int x = 0; x < bitmapData.Width; x++)
                {
                    var color = data[x] ? options.ForeColor : options.BackColor;
                    bytes[posInc++] = color.B;
                    bytes[posInc++] = color.G;
                    bytes[posInc++] = color.R;
                    bytes[posInc++] = color.A;
                }
                // The bars are vertical, so each later row is a copy of row 0, placed at y times
                // Stride.
                for(int y = 1; y < bitmapData.Height; y++)
                {
                    Array.Copy(bytes, 0, bytes, y * bitmapData.Stride, bitmapData.Stride);
                }
                // The whole buffer, row padding included, goes into the locked bits in a single
                // copy.
                Marshal.Copy(bytes, 0, bitmapData.Scan0, bytes.Length);
            }
            finally
            {
                // Unlocking in finally leaves the bitmap usable even if filling the buffer throws.
                source.UnlockBits(bitmapData);
            }
            return source;
        }
    }
}
