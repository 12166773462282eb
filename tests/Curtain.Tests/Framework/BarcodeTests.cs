using System.Drawing;
using System.Linq;
using Curtain.Framework.Barcode;
using Curtain.Framework.Barcode.OneD;
using Curtain.Framework.Barcode.QRCode;
using Xunit;
using ZXing;

namespace Curtain.Tests.Framework
{
    /// <summary>QRCodeHelper and OneDHelper (Code128): data, images (decoded back with ZXing) and drawing.</summary>
    public class BarcodeTests
    {
        private const string LongText = "Curtain.Framework QRCodeHelper: a text too long for a version 1 symbol at error correction level H.";

        private static string Decode(Bitmap bitmap, BarcodeFormat format)
        {
            var reader = new BarcodeReader { Options = { PossibleFormats = new[] { format }, TryHarder = true } };
            return reader.Decode(bitmap)?.Text;
        }

        // bounding box of the dark pixels
        private static Rectangle DarkBounds(Bitmap bitmap)
        {
            int left = int.MaxValue, top = int.MaxValue, right = -1, bottom = -1;
            for (int y = 0; y < bitmap.Height; y++)
            {
                for (int x = 0; x < bitmap.Width; x++)
                {
                    if (bitmap.GetPixel(x, y).R < 128)
                    {
                        left = System.Math.Min(left, x);
                        top = System.Math.Min(top, y);
                        right = System.Math.Max(right, x);
                        bottom = System.Math.Max(bottom, y);
                    }
                }
            }
            return Rectangle.FromLTRB(left, top, right + 1, bottom + 1);
        }

        [Theory]
        [InlineData("Curtain", null, 1, 21)]
        [InlineData("Curtain", 5, 5, 37)]
        [InlineData(LongText, 1, 10, 57)] // 99 bytes, too big for version 1: encoded at the version it needs
        public void QRCodeEncodeGivesMatrixOfItsVersion(string text, int? version, int expectedVersion, int expectedSize)
        {
            QRCodeData data = QRCodeHelper.Encode(text, new QRCodeEncodingOptions { Version = version });

            Assert.Equal(expectedVersion, data.Version);
            Assert.Equal(expectedSize, data.Size);
            Assert.Equal(text, data.Text);
            Assert.True(data[0, 0] && data[6, 6] && !data[7, 7]); // finder pattern corner
        }

        [Fact]
        public void QRCodeImageDecodesBackToTheText()
        {
            var options = new QRCodeDrawingOptions { ImageRect = new Rectangle(0, 0, 200, 200), Margin = new BarcodeMargin(10) };

            using (var image = (Bitmap)QRCodeHelper.GetQRCodeImage("https://example.com/curtain?part=003", options))
            {
                Assert.Equal(new Size(200, 200), image.Size);
                Assert.Equal("https://example.com/curtain?part=003", Decode(image, BarcodeFormat.QR_CODE));
            }
            // too long for any version, asked for or not: the encoder's own error
            foreach (int? version in new int?[] { null, 1 })
            {
                Assert.Throws<WriterException>(() => QRCodeHelper.GetQRCodeImage(new string('x', 8000), options, new QRCodeEncodingOptions { Version = version }));
            }
        }

        // version 1 (21 modules) into a 100 x 100 rect at (50, 50): 4 pixels a module, 84 x 84
        [Theory]
        [InlineData(BarcodeShowType.Original, 50, 50, 84)] // top left
        [InlineData(BarcodeShowType.Show, 58, 58, 84)]     // centred
        [InlineData(BarcodeShowType.Zoom, 50, 50, 100)]    // stretched over the rect
        public void QRCodeDrawsOntoGraphicsByShowType(BarcodeShowType showType, int left, int top, int size)
        {
            using (var bitmap = new Bitmap(200, 200))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                var options = new QRCodeDrawingOptions { DrawGraphics = g, ImageRect = new Rectangle(50, 50, 100, 100), ShowType = showType };

                QRCodeHelper.DrawQRCode("Curtain", options);

                Assert.Equal(new Rectangle(left, top, size, size), DarkBounds(bitmap));
                Assert.Equal("Curtain", Decode(bitmap, BarcodeFormat.QR_CODE));
            }
        }

        [Fact]
        public void Code128EncodeAndWidenByWholeModules()
        {
            OneDData data = OneDHelper.Encode("CURTAIN-003");
            OneDData wide = OneDHelper.Encode("CURTAIN-003", data.Size * 3 + 2);

            Assert.Equal("CURTAIN-003", data.Text);
            Assert.Equal(new[] { true, true, false, true, false, false }, data.Data.Take(6)); // start code B
            Assert.Equal(data.Size * 3, wide.Size);
            for (int i = 0; i < data.Size; i++)
            {
                Assert.Equal(data[i], wide[i * 3 + 2]);
            }
        }

        [Fact]
        public void Code128ImageDecodesBackToTheText()
        {
            var options = new OneDDrawingOptions { ImageRect = new Rectangle(0, 0, 400, 80), Margin = new BarcodeMargin(20) };

            using (var image = (Bitmap)OneDHelper.GetOneDImage("CURTAIN-003", options))
            {
                Assert.Equal(new Size(400, 80), image.Size);
                Assert.Equal("CURTAIN-003", Decode(image, BarcodeFormat.CODE_128));
            }
        }

        [Fact]
        public void Code128DrawsCentredOntoGraphics()
        {
            using (var bitmap = new Bitmap(500, 120))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                var options = new OneDDrawingOptions { DrawGraphics = g, ImageRect = new Rectangle(40, 20, 400, 80) };

                OneDHelper.DrawOneD("CURTAIN-003", options);

                int modules = OneDHelper.Encode("CURTAIN-003").Size;
                int width = 400 / modules * modules;
                Assert.Equal(new Rectangle(40 + (400 - width) / 2, 20, width, 80), DarkBounds(bitmap)); // starts and ends on a bar
                Assert.Equal("CURTAIN-003", Decode(bitmap, BarcodeFormat.CODE_128));
            }
        }
    }
}
