using System;
using Curtain.Framework.Json;
using Xunit;

namespace Curtain.Tests.Framework
{
    /// <summary>JsonHelper: object to JSON and back, with its date format.</summary>
    public class JsonHelperTests
    {
        public class Sample
        {
            public string Name { get; set; }
            public DateTime When { get; set; }
            public int[] Values { get; set; }
        }

        [Fact]
        public void ObjectToJsonAndBackWithItsDateFormat()
        {
            var sample = new Sample { Name = "curtain", When = new DateTime(2026, 12, 10, 8, 9, 10, 500), Values = new[] { 1, 2 } };

            string json = sample.ToJson();
            Sample back = json.ToObjectByJson<Sample>();

            Assert.Equal("{\"Name\":\"curtain\",\"When\":\"2026-12-10 08:09:10.5\",\"Values\":[1,2]}", json);
            Assert.Equal(sample.When, back.When);
            Assert.Equal(sample.Values, back.Values);
        }
    }
}
