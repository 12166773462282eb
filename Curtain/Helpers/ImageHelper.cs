using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Curtain.Helpers
{
    /// <summary>
    /// 图片操作辅助类
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>
        /// 在指定区域内按对齐方式绘制图片（超出区域的部分被裁剪）
        /// </summary>
        /// <param name="image">待绘制的图片</param>
        /// <param name="g">绘图对象</param>
        /// <param name="rect">绘制区域</param>
        /// <param name="align">对齐方式</param>
        /// <param name="zoom">是否等比缩放至区域内（否则按图片原始像素大小绘制）</param>
        public static void Show(Image image, Graphics g, Rectangle rect, ContentAlignment align, bool zoom)
        {
            int width = image.Width, height = image.Height;
            if (zoom)
            {
                double scale = Math.Min((double)rect.Width / width, (double)rect.Height / height);
                width = (int)(width * scale);
                height = (int)(height * scale);
            }
            int x = rect.X, y = rect.Y;
            if ((align & (ContentAlignment.TopCenter | ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter)) != 0)
            {
                x += (rect.Width - width) / 2;
            }
            else if ((align & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0)
            {
                x += rect.Width - width;
            }
            if ((align & (ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter | ContentAlignment.MiddleRight)) != 0)
            {
                y += (rect.Height - height) / 2;
            }
            else if ((align & (ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight)) != 0)
            {
                y += rect.Height - height;
            }
            GraphicsState state = g.Save();
            try
            {
                g.SetClip(rect, CombineMode.Intersect);
                g.DrawImage(image, new Rectangle(x, y, width, height));
            }
            finally
            {
                g.Restore(state);
            }
        }
    }
}
