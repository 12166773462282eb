/*
 * Carries the settings for rendering a barcode image: placement rectangle, margin, colours and
 * show mode. It also holds either a target Graphics or an explicit resolution. The colours start
 * as black on white.
 */
using System;
using System.Drawing;

namespace Curtain.Framework.Barcode
{
    [Serializable]
    public class DrawingOptions
    {
        public BarcodeShowType ShowType { get; set; } = BarcodeShowType.Show;
        public DrawingOptions()
        {
            BackColor = Color.White;
            ForeColor = Color.Black;
        }

        private Rectangle _imageRect;
        public Rectangle ImageRect
        {
            get => _imageRect;
            set => _imageRect = value;
        }
        /// <summary>
        /// These four accessors read and write the one backing rectangle field in place, so setting
        /// ImageWidth also changes ImageRect.
        /// </summary>
        public int ImageLeft
        {
            get => _imageRect.Left;
            set => _imageRect.X = value;
        }
        public int ImageTop
        {
            get => _imageRect.Top;
            set => _imageRect.Y = value;
        }
        public int ImageWidth
        {
            get => _imageRect.Width;
            set => _imageRect.Width = value;
        }
        public int ImageHeight
        {
            get => _imageRect.Height;
            set => _imageRect.Height = value;
        }
        public BarcodeMargin Margin { get; set; }
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
        public Graphics DrawGraphics { get; set; }
        private float? _dpiX;
        /// <summary>
        /// While DrawGraphics is set, its resolution is returned and any value assigned here is
        /// kept but hidden. The assigned value comes back once DrawGraphics is null again. DpiY
        /// follows the same rule.
        /// </summary>
        public float? DpiX
        {
            get
            {
                var drawGraphics = DrawGraphics;
                if (drawGraphics != null) return drawGraphics.DpiX;
                return _dpiX;
            }
            set => _dpiX = value;
        }
        private float? _dpiY;
        public float? DpiY
        {
            get
            {
                var drawGraphics = DrawGraphics;
                if (drawGraphics != null) return drawGraphics.DpiY;
                return _dpiY;
            }
            set => _dpiY = value;
        }
    }
}
