using Curtain.Helpers;
using Xunit;

namespace Curtain.Tests.Core
{
    public class SmokeTests
    {
        [Fact]
        public void ArrayHelperSplits()
        {
            Assert.Equal(new[] { 1, 2, 3 }, ArrayHelper.ToArray<int>("1, 2,3", ',', true));
        }
    }
}
