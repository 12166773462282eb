using ALVITIA.EvbeRel.WebMes;
using Curtain.Stubs;
using Xunit;

namespace Curtain.Tests.WebMes
{
    /// <summary>
    /// SiemensS7 对 127.0.0.1:102 上的 PLC 替身 (本区地址：DB505、V505)
    /// </summary>
    public class SiemensS7Tests
    {
        public SiemensS7Tests()
        {
            PlcStandIn.StartS7();
        }

        [Fact]
        public void OpenWriteReadClose()
        {
            // the port given, not always 102: nothing listens on port 1
            Assert.Throws<System.Net.Sockets.SocketException>(() => SiemensS7.Open("127.0.0.1", 1));
            SiemensS7.Open("127.0.0.1", 102);
            try
            {
                Assert.True(SiemensS7.Write<short>("505.10", (short)1234));
                Assert.Equal((short)1234, SiemensS7.Read<short>("505.10", null));
            }
            finally
            {
                SiemensS7.Close();
            }
        }

        [Fact]
        public void PlcWriteAndRead1200()
        {
            Assert.True(SiemensS7.PlcWrite<int>("127.0.0.1", "505.20", 123456).Successed);
            Assert.Equal(123456, SiemensS7.PlcRead<int>("127.0.0.1", "505.20").Data);
        }

        [Fact]
        public void PlcWriteAndRead200Smart()
        {
            Assert.True(SiemensS7.PlcWrite200<short>("127.0.0.1", "V", "505", (short)-77).Successed);
            Assert.Equal((short)-77, SiemensS7.PlcRead200<short>("127.0.0.1", "V", "505").Data);
        }
    }
}
