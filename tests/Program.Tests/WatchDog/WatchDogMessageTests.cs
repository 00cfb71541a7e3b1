/*
 * Round-trips the WatchDog monitoring and notification messages through protobuf-net, and web
 * messages through Json.NET. The checks are that typed values survive, that set and unset fields
 * stay distinct, and that the JSON shapes hold.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ProtoBuf;
using WatchDog.Common.Monitoring;
using WatchDog.Common.Notification;
using WatchDog.Common.Web;
using Xunit;
using MonitoringMessage = WatchDog.Common.Monitoring.Message;
using NotificationMessage = WatchDog.Common.Notification.Message;

namespace Program.Tests.WatchDogCommon
{
    public class WatchDogMessageTests
    {
        /// <summary>
        /// The stream must be rewound to 0 before reading. Without that, Deserialize would start at
        /// the end of the stream and return an empty message.
        /// </summary>
        private static T RoundTrip<T>(T message)
        {
            using var stream = new MemoryStream();
            Serializer.Serialize(stream, message);
            stream.Position = 0;
            return Serializer.Deserialize<T>(stream);
        }

        [Fact]
        public void Monitoring_message_keeps_typed_values_and_tells_unset_from_empty()
        {
            // 5,000,000,000 is larger than int can hold, so this checks that ProcessId is kept as
            // a 64-bit value.
            var message = new MonitoringMessage { ProcessId = 5_000_000_000 };
            // A zero value is the protobuf default. The test expects ValueSpecified to be true
            // after decoding, so a set zero is not lost.
            message.Metrics.Add(new WatchDog.Common.Monitoring.MetricValue { Name = "Load", DecimalValue = new WatchDog.Common.Monitoring.DecimalMetricValue { Value = 0 } });
            message.Metrics.Add(new WatchDog.Common.Monitoring.MetricValue { Name = "State", StringValue = new WatchDog.Common.Monitoring.StringMetricValue { Value = "" } });
            // This StringValue is never given a value, unlike the "State" metric, whose value is
            // an empty string. After decoding, only "State" reports ValueSpecified.
            message.Metrics.Add(new WatchDog.Common.Monitoring.MetricValue { Name = "Empty", StringValue = new WatchDog.Common.Monitoring.StringMetricValue() });
            // A negative Time checks that signed values survive the round trip.
            message.Logs.Add(new LogItem { Time = -1, Level = 3, Source = "Db", Message = "lost" });
            message.Messages.Add(new MessageValue { Time = 7, Level = MessageValue.MessageLevels.Fatal, Message = "down" });

            var decoded = RoundTrip(message);

            Assert.Equal(5_000_000_000, decoded.ProcessId);
            var load = decoded.Metrics.Single(m => m.Name == "Load");
            Assert.True(load.DecimalValue.ValueSpecified);
            // Only the decimal variant was set, so the string variant must still be null after
            // decoding.
            Assert.Null(load.StringValue);
            Assert.True(decoded.Metrics.Single(m => m.Name == "State").StringValue.ValueSpecified);
            Assert.False(decoded.Metrics.Single(m => m.Name == "Empty").StringValue.ValueSpecified);
            Assert.Equal(("Db", "lost", -1L, 3), decoded.Logs.Select(l => (l.Source, l.Message, l.Time, l.Level)).Single());
            Assert.Equal(MessageValue.MessageLevels.Fatal, decoded.Messages.Single().Level);
        }

        [Fact]
        public void Notification_message_keeps_rule_levels_source_states_and_nested_configuration()
        {
            var message = new NotificationMessage { ServerId = 3 };
            message.Rules.Add(new RuleValue { SourceId = "s", MetricId = "m", RuleId = "r", WarningLevel = RuleValue.RuleWarningLevels.Critical, IsTriggered = true });
            message.SourceStates.Add(new SourceStateValue { SourceId = "s", IsEnabled = true, State = SourceStateValue.SourceStateValues.Failed });
            var source = new ConfigurationValue { Id = "s", Name = "Feed", SourceValue = new SourceConfigurationValue() };
            // A metric is nested inside a source's configuration, to check that the nesting
            // survives the round trip.
            source.SourceValue.Metrics.Add(new ConfigurationValue { Id = "m", Name = "Lag", MetricValue = new MetricConfigurationValue { SourceId = "s" } });
            message.Configurations.Add(source);

            var decoded = RoundTrip(message);

            var rule = decoded.Rules.Single();
            Assert.Equal(RuleValue.RuleWarningLevels.Critical, rule.WarningLevel);
            Assert.True(rule.IsTriggered);
            Assert.Equal(SourceStateValue.SourceStateValues.Failed, decoded.SourceStates.Single().State);
            var metric = decoded.Configurations.Single().SourceValue.Metrics.Single();
            Assert.Equal(("m", "s"), (metric.Id, metric.MetricValue.SourceId));
            // The rule variant of the configuration was never set and must decode as null.
            Assert.Null(decoded.Configurations.Single().RuleValue);
        }

        [Fact]
        public void Web_response_names_its_data_type_and_levels_and_leaves_out_a_missing_error()
        {
            var response = new ResponseMessage
            {
                Data = new NotificationMessageData { Server = "A", WarningLevel = WarningLevels.High, Message = "lag" }
            };

            var json = JObject.Parse(JsonConvert.SerializeObject(response));

            // JObject's indexer returns null only for a missing key, because an explicit JSON null
            // comes back as a null-typed JValue. So this passes only when the error property is
            // left out altogether.
            Assert.Null(json["error"]);
            // The data object names its own kind, and the enum is written by name ("High"), not by
            // number.
            Assert.Equal("NotificationMessage", (string)json["data"]["type"]);
            Assert.Equal("High", (string)json["data"]["warning_level"]);
            // A request with no args must give an empty Args collection, not null.
            Assert.Empty(JsonConvert.DeserializeObject<RequestMessage>("{\"server_id\":1,\"command\":\"restart\"}").Args);
        }
    }
}
