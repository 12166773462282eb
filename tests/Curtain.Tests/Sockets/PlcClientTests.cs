using Curtain.Net.Sockets.PLC;
using Curtain.Net.Sockets.PLC.Model;
using Curtain.Net.Sockets.PLC.Model.Melsec;
using Curtain.Net.Sockets.PLC.Model.Siemens;
using Curtain.Stubs;
using Xunit;

namespace Curtain.Tests.Sockets
{
    /// <summary>
    /// 004's PLC clients against the loopback PLC stand-in: S7 on 127.0.0.1:102 (shared with 005's tests; this class
    /// keeps to DB4 and bytes 400-499 of I, Q, M, V) and Melsec A1E on 127.0.0.1:15002.
    /// </summary>
    public class PlcClientTests
    {
        private const string Host = "127.0.0.1";
        private const int MelsecPort = 15002;
        static PlcClientTests() => PlcStandIn.StartMelsec(MelsecPort);

        public PlcClientTests() => PlcStandIn.StartS7();

        private static int LengthOf<T>(T value) => value is string s ? s.Length : 1;

        private static void AssertWritesAndReadsBack<TModel, T>(SocketClient<TModel> plc, string code, string number, T value, int length)
            where TModel : IClientModel, new()
        {
            var write = plc.Write(code, number, value);
            var read = plc.Read<T>(code, number, length);
            Assert.True(plc.Close());

            Assert.True(write.Successed, write.Message);
            Assert.True(read.Successed, read.Message);
            Assert.Equal(value, read.Data);
        }

        [Theory]
        [InlineData("DB", "4.0.1", true)]
        [InlineData("DB", "4.2", (byte)0xA5)]
        [InlineData("DB", "4.4", (short)-12345)]
        [InlineData("DB", "4.6", 123456789)]
        [InlineData("DB", "4.10", 3.25f)]
        [InlineData("DB", "4.20", "S7-1200")]
        [InlineData("M", "400.1", true)]
        [InlineData("M", "401", (byte)0x5A)]
        [InlineData("M", "402", (short)4321)]
        [InlineData("M", "404", -7654321)]
        [InlineData("M", "408", -0.5f)]
        [InlineData("M", "412", "M-area")]
        public void S7_1200_WritesAndReadsBack<T>(string code, string number, T value)
        {
            var plc = new SocketClient<SiemensS7_1200Model>();
            plc.Connect(Host, PlcStandIn.S7Port);
            AssertWritesAndReadsBack(plc, code, number, value, LengthOf(value));
        }

        /// <summary>
        /// Without Connect(): the first Write connects (and does the S7 handshake) inside DoCommand.
        /// </summary>
        [Theory]
        [InlineData("V", "440.5", true)]
        [InlineData("V", "441", (byte)7)]
        [InlineData("V", "450", "Smart")]
        [InlineData("I", "442", (short)-2)]
        [InlineData("Q", "444", 99999)]
        [InlineData("M", "448", 1.5f)]
        public void S7_200Smart_WritesAndReadsBack<T>(string code, string number, T value)
        {
            AssertWritesAndReadsBack(new SocketClient<SiemensS7_200SmartModel>(Host, PlcStandIn.S7Port), code, number, value, LengthOf(value));
        }

        [Fact]
        public void S7_VAddressWithBitIsBitOfVByte()
        {
            var plc = new SocketClient<SiemensS7_200SmartModel>(Host, PlcStandIn.S7Port);
            plc.Write("V", "460", (byte)0);
            plc.Write("V", "460.3", true);

            Assert.Equal((byte)0x08, plc.Read<byte>("V", "460").Data);
            plc.Close();
        }

        [Fact]
        public void S7_RefusedReadFailsWithReturnCode()
        {
            var plc = new SocketClient<SiemensS7_1200Model>(Host, PlcStandIn.S7Port);
            var read = plc.Read<short>("M", "9000");
            plc.Close();

            Assert.False(read.Successed);
            Assert.EndsWith("0401" + "05" + "000000", read.MessageDetail);
        }

        [Theory]
        [InlineData("4000", (short)-1234, 1)]
        [InlineData("4002", 0x12345678, 2)]
        [InlineData("4004", "A1E!", 2)]
        public void Melsec_WritesAndReadsBackDWords<T>(string number, T value, int words)
        {
            AssertWritesAndReadsBack(new SocketClient<MelsecA1EAsciiModel>(Host, MelsecPort), "D", number, value, words);
        }

        /// <summary>
        /// The PLC keeps the low word at the lower address, and a string's first character in a word's low byte.
        /// </summary>
        [Theory]
        [InlineData("4010", 0x12345678, (short)0x5678)]
        [InlineData("4012", "AB", (short)0x4241)]
        public void Melsec_ValueLiesInPlcWordOrder<T>(string number, T value, short firstWord)
        {
            var plc = new SocketClient<MelsecA1EAsciiModel>(Host, MelsecPort);
            plc.Write("D", number, value);

            Assert.Equal(firstWord, plc.Read<short>("D", number).Data);
            plc.Close();
        }

        /// <summary>
        /// The length given with an address like "D4020" reaches the model: the string is padded to that many words.
        /// </summary>
        [Fact]
        public void Melsec_StringWriteFillsGivenWordCount()
        {
            var plc = new SocketClient<MelsecA1EAsciiModel>(Host, MelsecPort);
            plc.Write("D4021", -1);
            plc.Write("D4020", "AB", 3);

            Assert.Equal(0, plc.Read<int>("D", "4021", 2).Data);
            plc.Close();
        }

        [Theory]
        [InlineData("4000", true)]
        [InlineData("4016", false)]
        public void Melsec_WritesAndReadsBackMBits(string number, bool value)
        {
            AssertWritesAndReadsBack(new SocketClient<MelsecA1EAsciiModel>(Host, MelsecPort), "M", number, value, 1);
        }

        [Fact]
        public void Melsec_RefusedReadFailsWithEndCode()
        {
            var plc = new SocketClient<MelsecA1EAsciiModel>(Host, MelsecPort);
            var read = plc.Read<short>("D", "9000");
            plc.Close();

            Assert.False(read.Successed);
            Assert.Equal("8156", read.Message);
        }
    }
}
