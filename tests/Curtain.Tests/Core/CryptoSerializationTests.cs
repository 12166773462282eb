using System;
using System.IO;
using Curtain.Systems.Cryptography;
using Curtain.Systems.Serialization;
using Curtain.Systems.Zip;
using Xunit;

namespace Curtain.Tests.Core
{
    [Serializable]
    public class CorePoint
    {
        public int X { get; set; }
        public string Name { get; set; }
    }

    /// <summary>Hashing, symmetric and RSA cryptography, the five serializers and Ziper.</summary>
    public class CryptoSerializationTests
    {
        [Theory]
        [InlineData(HashCryptogramType.MD5, "900150983CD24FB0D6963F7D28E17F72")]
        [InlineData(HashCryptogramType.SHA1, "A9993E364706816ABA3E25717850C26C9CD0D89D")]
        [InlineData(HashCryptogramType.SHA256, "BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD")]
        [InlineData(HashCryptogramType.SHA384, "CB00753F45A35E8BB5A03D699AC65007272C32AB0EDED1631A8B605A43FF5BED8086072BA1E7CC2358BAECA134C825A7")]
        [InlineData(HashCryptogramType.SHA512, "DDAF35A193617ABACC417349AE20413112E6FA4E89A97EA20A9EEEE64B55D39A2192992A274FC1A836BA3C23A3FEEBBD454D4423643CE80E2A9AC94FA54CA49F")]
        public void HashEachType(HashCryptogramType type, string expected)
        {
            Assert.Equal(expected, HashCryptogram.Encrypt("abc", type));
        }

        [Theory]
        [InlineData(SymmetricCryptogramType.Rijndael, "k")]
        [InlineData(SymmetricCryptogramType.Aes, "a key that is longer than thirty-two bytes")]
        [InlineData(SymmetricCryptogramType.DES, "des-key-2026")]
        [InlineData(SymmetricCryptogramType.TripleDES, "triple des key 0123456789 abcdef")]
        public void SymmetricRoundTrip(SymmetricCryptogramType type, string key)
        {
            const string text = "Curtain 帘 2026-12-10";
            var cipher = SymmetricCryptogram.Encrypt(text, key, type);
            Assert.NotEqual(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text)), cipher);
            Assert.Equal(text, SymmetricCryptogram.Decrypt(cipher, key, type));
        }

        [Fact]
        public void RsaKeysEncryptDecrypt()
        {
            var keys = AsymmetricCryptogram.GetKeys();
            Assert.Contains("<D>", keys[0]);
            Assert.DoesNotContain("<D>", keys[1]);
            var cipher = AsymmetricCryptogram.Encrypt("rsa 文本", keys[1]);
            Assert.Equal("rsa 文本", AsymmetricCryptogram.Decrypt(cipher, keys[0]));
        }

        [Theory]
        [InlineData(SerializationType.DataContract)]
        [InlineData(SerializationType.DataContractJson)]
        [InlineData(SerializationType.Xml)]
        [InlineData(SerializationType.BinaryFormatter)]
        [InlineData(SerializationType.SoapFormatter)]
        public void SerializeBytesStreamAndString(SerializationType type)
        {
            var point = new CorePoint { X = 42, Name = "点 <a&b>" };
            var saved = Serializer.DefaultSerializationType;
            try
            {
                Serializer.DefaultSerializationType = type;
                var fromBytes = Serializer.Deserialize<CorePoint>(Serializer.Serialize(point));
                var fromString = Serializer.Deserialize<CorePoint>(Serializer.SerializeString(point));
                CorePoint fromStream;
                using (var stream = new MemoryStream())
                {
                    Serializer.Serialize(stream, point);
                    stream.Position = 0;
                    fromStream = Serializer.Deserialize<CorePoint>(stream);
                }
                foreach (var p in new[] { fromBytes, fromString, fromStream })
                {
                    Assert.Equal(42, p.X);
                    Assert.Equal("点 <a&b>", p.Name);
                }
            }
            finally { Serializer.DefaultSerializationType = saved; }
        }

        [Fact]
        public void FormatClassesStringRoundTrip()
        {
            var point = new CorePoint { X = 7, Name = "n" };
            Assert.Equal(7, BinaryFormatter.Deserialize<CorePoint>(BinaryFormatter.SerializeString(point)).X);
            Assert.Equal(7, SoapFormatter.Deserialize<CorePoint>(SoapFormatter.SerializeString(point)).X);
            Assert.Equal(7, XmlSerializer.Deserialize<CorePoint>(XmlSerializer.SerializeString(point)).X);
            Assert.Equal(7, DataContractSerializer.Deserialize<CorePoint>(DataContractSerializer.SerializeString(point)).X);
            Assert.Equal(7, DataContractJsonSerializer.Deserialize<CorePoint>(DataContractJsonSerializer.SerializeString(point)).X);
            Assert.Null(BinaryFormatter.Serialize(null));
            Assert.Null(BinaryFormatter.Deserialize<CorePoint>(new byte[0]));
        }

        [Fact]
        public void ZiperDeflateAndGzipRoundTrips()
        {
            var data = new byte[4096];
            for (int i = 0; i < data.Length; i++) data[i] = (byte)(i % 7);
            var deflated = Ziper.ZipByDeflateStream(data);
            var gzipped = Ziper.ZipByGZipStream(new MemoryStream(data));
            Assert.True(deflated.Length < data.Length);
            Assert.Equal(new byte[] { 0x1F, 0x8B }, new[] { gzipped[0], gzipped[1] });
            Assert.Equal(data, Ziper.UnzipByDeflateStream(deflated));
            Assert.Equal(data, Ziper.UnzipByGZipStream(gzipped));

            var point = new CorePoint { X = 3, Name = "zip" };
            Assert.Equal("zip", ((CorePoint)Ziper.UnzipObjectByDeflateStream(Ziper.ZipByDeflateStream(point))).Name);
            Assert.Equal("zip", ((CorePoint)Ziper.UnzipObjectByGZipStream(Ziper.ZipByGZipStream(point))).Name);
            Assert.Null(Ziper.ZipByGZipStream(new byte[0]));
        }
    }
}
