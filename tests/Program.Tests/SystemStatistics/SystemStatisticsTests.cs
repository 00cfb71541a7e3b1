using System;
using System.IO;
using System.Linq;
using System.Text;
using BRARIVIA.SystemStatistics;
using BRARIVIA.SystemStatistics.Models;
using Newtonsoft.Json.Linq;
using Utils.Common.Logging;
using Utils.Common.Serialization;
using Utils.Common.SystemStatistics;
using Xunit;

namespace Program.Tests.SystemStatistics
{
    public class SystemStatisticsTests
    {
        /// <summary>
        /// Each token has a distinct fixed value, so an assertion can tell which token ended up in
        /// which field. The null expiry reports an account whose expiry is unknown.
        /// </summary>
        private sealed class SessionStore : ISystemStatisticSessionStore
        {
            public string GetAppVersion() => "1.0";
            public string GetAccountType() => "Demo";
            public bool? GetAccountIsExpired() => null;
            public string GetConnectionToken() => "connection";
            public string GetInstanceId() => "instance";
            public string GetSessionToken() => "session";
            public string GetUserToken() => "user";
        }

        /// <summary>
        /// The user name and password default to null. Only the first test sets them, to check the
        /// Basic header.
        /// </summary>
        private static QueuedSystemStatisticsTrace CreateTrace(StatisticsServiceStandIn service, string userName = null, string password = null) =>
            new QueuedSystemStatisticsTrace("Platform", "Platform 1.0", new HttpSystemStatisticsTransport(new NewtonsoftJsonSerializer(), service.Uri)
            {
                UserName = userName,
                Password = password
            });

        [Fact]
        public void A_logged_error_is_traced_queued_and_posted_to_the_service()
        {
            using var service = new StatisticsServiceStandIn();
            var trace = CreateTrace(service, "stats", "secret");
            // A fresh directory under the temp path with a Guid in its name keeps each run's log
            // files apart.
            var logger = new Logger(Path.Combine(Path.GetTempPath(), "statistics-test-" + Guid.NewGuid()), 1);
            logger.AddListener(new SystemStatisticsLoggerListener(new SessionStore(), trace));

            logger.LogError("Feed lost", new InvalidOperationException("socket closed"));
            // TrySend returns true once the service has answered the post with 200.
            Assert.True(trace.TrySend());

            var (body, authorization) = Assert.Single(service.Received);
            // This is HTTP Basic authentication: the user name and password, joined by a colon,
            // encoded as UTF-8 and then Base64.
            Assert.Equal("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("stats:secret")), authorization);
            var item = (JObject)Assert.Single(JArray.Parse(body));
            Assert.Equal("Platform", (string)item["Source"]);
            Assert.Equal((int)SystemStatisticTypes.Error, (int)item["Type"]);
            Assert.Equal("Feed lost", (string)item["Data"]["ShortMessage"]);
            Assert.Contains("socket closed", (string)item["Data"]["Message"]);
            Assert.Equal("session", (string)item["Data"]["SessionToken"]);
            // The test expects an item logged with LogError to carry the session token but no
            // connection token. In the ConnectorError case further down, the connection token is
            // filled in.
            Assert.Null((string)item["Data"]["ConnectionToken"]);
        }

        [Fact]
        public void A_batch_the_service_refuses_stays_queued_until_it_is_taken()
        {
            using var service = new StatisticsServiceStandIn(500);
            var trace = CreateTrace(service);
            trace.Write(SystemStatisticTypes.Rating, new PlatformRateData());

            // Three sends trace as follows: the first is refused with 500, so it returns false and
            // the item stays queued. The second reposts that item and succeeds. The third finds
            // the queue empty, makes no request and still returns true. That is why two requests
            // were recorded.
            Assert.False(trace.TrySend());
            Assert.True(trace.TrySend());
            Assert.True(trace.TrySend());

            Assert.Equal(2, service.Received.Count);
            Assert.All(service.Received, r => Assert.Single(JArray.Parse(r.Body)));
        }

        [Fact]
        public void Denied_types_and_log_items_below_error_are_not_queued()
        {
            using var service = new StatisticsServiceStandIn();
            var trace = CreateTrace(service);
            trace.DenyTypes = new[] { SystemStatisticTypes.Render };
            var listener = new SystemStatisticsLoggerListener(new SessionStore(), trace);

            trace.Write(SystemStatisticTypes.Render, new RenderData());
            // Warn is below error and is not queued. ConnectorError counts as an error and is the
            // only item that gets through.
            listener.Add(new LoggerItem { LogLevel = LoggingLevel.Warn, Message = "slow" });
            listener.Add(new LoggerItem { LogLevel = LoggingLevel.ConnectorError, Message = "rejected" });
            trace.TrySend();

            var item = (JObject)Assert.Single(JArray.Parse(Assert.Single(service.Received).Body));
            Assert.Equal("rejected", (string)item["Data"]["ShortMessage"]);
            Assert.Equal("connection", (string)item["Data"]["ConnectionToken"]);
        }

        [Fact]
        public async System.Threading.Tasks.Task An_event_is_posted_with_the_account_in_its_user_properties_and_no_null_fields()
        {
            using var service = new StatisticsServiceStandIn();
            // The program initializes this at its start; its display query needs Windows Forms, which may be missing, after the OS is read.
            Record.Exception(() => BRARIVIA.Core.Extensions.ComputerInformation.Initialize(new Logger(Path.Combine(Path.GetTempPath(), "amplitude-test-" + Guid.NewGuid()), 1)));
            var amplitude = new BRARIVIA.SystemStatistics.Amplitude.AmplitudeService(new SessionStore()) { ApiKey = "key", Uri = service.Uri.ToString() };

            await amplitude.SendAsync("connect");

            var request = JObject.Parse(Assert.Single(service.Received).Body);
            Assert.Equal("key", (string)request["api_key"]);
            var item = (JObject)Assert.Single((JArray)request["events"]);
            Assert.Equal("connect", (string)item["event_type"]);
            Assert.Equal("Demo", (string)item["user_properties"]["account_type"]);
            // No event properties were given, so the key must be absent instead of being sent as
            // null.
            Assert.False(item.ContainsKey("event_properties"));
        }
    }
}
