using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Curtain.Extension.ExCollections;
using Curtain.Extension.ExCompareOperator;
using Curtain.Extension.ExObjectConvert;
using Curtain.Extension.ExString;
using Curtain.Extension.ExSystemData;
using Curtain.Helpers;
using Xunit;

namespace Curtain.Tests.Core
{
    /// <summary>ConvertHelper and the extension wrappers over it.</summary>
    public class ConvertTests
    {
        [Fact]
        public void NumbersNullablesAndBooleans()
        {
            Assert.Equal(12, ConvertHelper.ToInt32("12"));
            Assert.Equal(7, ConvertHelper.ToInt32(DBNull.Value, 7));
            Assert.Equal(2.5m, ConvertHelper.ToDecimal("2.5"));
            Assert.Null(ConvertHelper.ToNullableInt32(" "));
            Assert.Null(ConvertHelper.ToNullableDateTime(DBNull.Value));
            Assert.Equal(new DateTime(2023, 1, 7), ConvertHelper.ToNullableDateTime("07/01/2023", "dd/MM/yyyy"));
            Assert.Null(ConvertHelper.ToNullableDateTime("2023-13-01", "yyyy-MM-dd"));
        }

        [Theory]
        [InlineData("yes", true)]
        [InlineData("T", true)]
        [InlineData("3", true)]
        [InlineData("0", false)]
        [InlineData("no", false)]
        public void ToBooleanReadsWordsAndNumbers(string text, bool expected)
        {
            Assert.Equal(expected, ConvertHelper.ToBoolean(text));
        }

        [Fact]
        public void BytesBase64AndHex()
        {
            Assert.Equal("5Lit5paHYWJj", ConvertHelper.ToBase64("中文abc"));
            Assert.Equal("中文abc", ConvertHelper.ToString("5Lit5paHYWJj"));
            Assert.Equal("0AFF10", ConvertHelper.ToXString(new byte[] { 0x0A, 0xFF, 0x10 }));
            Assert.Null(ConvertHelper.ToBase64(new byte[0]));
            using (var stream = new MemoryStream(new byte[] { 1, 2, 3 }))
                Assert.Equal(new byte[] { 1, 2, 3 }, ConvertHelper.ToBytes(stream));
            // the whole stream, from anywhere in it and however little each Read gives
            using (var stream = new ShortReads(new byte[] { 1, 2, 3, 4, 5 }) { Position = 5 })
            {
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, ConvertHelper.ToBytes(stream));
                Assert.Equal(0, stream.Position);
            }
        }

        private class ShortReads : MemoryStream
        {
            public ShortReads(byte[] data) : base(data) { }
            public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, Math.Min(count, 2));
        }

        [Theory]
        [InlineData(255, 16, 0, 0, "ff")]
        [InlineData(5, 2, 8, 0, "00000101")]
        [InlineData(35, 36, 0, 0, "Z")]
        [InlineData(36, 36, 0, 0, "10")]
        [InlineData(1295, 36, 4, 0, "00ZZ")]
        [InlineData(46655, 36, 0, 2, "ZZ")]
        [InlineData(-100, 20, 0, 0, "50")]
        public void RadixStringsBothWays(int value, int dec, int min, int max, string expected)
        {
            Assert.Equal(expected, ConvertHelper.ToDecString(value, dec, min, max));
            Assert.Equal(expected, ConvertHelper.ToDecString((long)value, dec, min, max));
            if (max == 0)
            {
                Assert.Equal(Math.Abs(value), ConvertHelper.ToInt32ByDecStr(expected, dec));
                Assert.Equal(Math.Abs(value), ConvertHelper.ToInt64ByDecStr(expected, dec));
                Assert.Equal(Math.Abs(value), ConvertHelper.ToNumByDecStr(expected, dec));
            }
        }

        [Theory]
        [InlineData(1234.56, "壹仟贰佰叁拾肆元伍角陆分整")]
        [InlineData(100000, "壹拾萬元整")]
        [InlineData(-20.5, "负贰拾元伍角整")]
        public void AmountInWords(double value, string expected)
        {
            Assert.Equal(expected, ConvertHelper.GetAmoutInWords((decimal)value));
        }

        [Fact]
        public void ImageToBytesAndBack()
        {
            byte[] png;
            using (var bitmap = new Bitmap(3, 2))
            using (var stream = new MemoryStream())
            {
                bitmap.SetPixel(2, 1, Color.Red);
                bitmap.Save(stream, ImageFormat.Png);
                png = stream.ToArray();
            }
            using (var image = ConvertHelper.ToImage(png))
            using (var again = (Bitmap)ConvertHelper.ToImage(ConvertHelper.ToBase64(image)))
            {
                Assert.Equal(new Size(3, 2), again.Size);
                Assert.Equal(Color.Red.ToArgb(), again.GetPixel(2, 1).ToArgb());
            }
            Assert.Null(ConvertHelper.ToImage(new byte[0]));
        }

        [Fact]
        public void ExtensionWrappers()
        {
            Assert.Equal(new[] { 1, 2, 3 }, "1, 2 ,3".ToArray<int>(',', true));
            Assert.Equal(new[] { "a ", " b" }, "a | b".ToArray('|'));
            Assert.Empty("".ToArray());
            Assert.Equal("0Z", 35.ToDec36String(2));
            Assert.Equal(1295, ExString.ToInt32ByDec36Str("zz"));

            Assert.True(((int[])null).IsNullOrEmpty());
            Assert.True(new List<int>().IsNullOrEmpty());
            var dictionary = new Dictionary<string, int> { { "a", 1 }, { "b", 2 }, { "c", 3 } };
            Assert.False(dictionary.IsNullOrEmpty());
            Assert.Equal(new[] { "b", "c" }, dictionary.ToKeyArray(1));
            Assert.Equal(new[] { 1, 2, 3 }, dictionary.ToValueArray());

            Assert.True(DBNull.Value.IsNullOrDBNull());
            Assert.Equal(5L, "5".ToInt64());
            Assert.Equal(9, ((object)null).ToInt32(9));
            Assert.Equal("d", ((object)null).ToStringEx("d"));
            Assert.Equal(1.5, "1.5".ToNullableDouble());

            var table = new DataTable();
            table.Columns.Add("c");
            var set = new DataSet();
            set.Tables.Add(table);
            Assert.False(set.HasData());
            table.Rows.Add("x");
            Assert.True(table.HasData());
            Assert.True(set.HasData());
        }

        [Theory]
        [InlineData(5, true, true, true, true)]
        [InlineData(5, true, false, false, false)]
        [InlineData(1, false, true, false, false)]
        [InlineData(3, false, false, true, false)]
        [InlineData(0, true, true, false, true)]
        public void InAndOutOfRange(int value, bool leftEqual, bool rightEqual, bool isIn, bool isOut)
        {
            Assert.Equal(isIn, value.In(1, 5, leftEqual, rightEqual));
            Assert.Equal(isOut, value.Out(1, 5, leftEqual, rightEqual));
        }

        [Fact]
        public void LessAndGreater()
        {
            Assert.True(3.LessAny(9, 1));
            Assert.False(3.LessMin(9, 1));
            Assert.True(3.LessOrEqualMin(3, 4));
            Assert.True(3.GreaterAny(9, 1));
            Assert.False(3.GreaterMax(9, 1));
            Assert.True(3.GreaterOrEqualMax(3, 1));
            Assert.True("b".EqualAny("a", "b"));
        }
    }
}
