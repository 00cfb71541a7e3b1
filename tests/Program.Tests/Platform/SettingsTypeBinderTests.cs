using System.Text;
using BRARIVIA.Platform.Settings.Connectors;
using Newtonsoft.Json;
using Utils.Common.Serialization;
using Xunit;

namespace Program.Tests.Platform
{
    // The program's settings serializer (PlatformApplication sets it up so): a type written under the
    // core's assembly name (BRARIVIA.Core) is found in the program itself; any other unknown type fails.
    public class SettingsTypeBinderTests
    {
        private static readonly NewtonsoftJsonSerializer Serializer = new NewtonsoftJsonSerializer
        {
            IncludeTypeName = true,
            SerializationBinder = new AssemblyTolerantSerializationBinder(),
        };

        private static object Read(string type) =>
            Serializer.Deserialize<object>(Encoding.UTF8.GetBytes("{\"$type\":\"" + type + "\",\"Name\":\"Main\"}"));

        [Fact]
        public void CoreTypeIsFoundInTheProgram()
        {
            var item = Assert.IsType<ServerItem>(Read("BRARIVIA.Platform.Settings.Connectors.ServerItem, BRARIVIA.Core"));
            Assert.Equal("Main", item.Name);
        }

        [Fact]
        public void TypeOfAnotherAssemblyStaysUnknown()
        {
            Assert.ThrowsAny<JsonSerializationException>(() => Read("BRARIVIA.Platform.Settings.Connectors.ServerItem, Other.Assembly"));
        }
    }
}
