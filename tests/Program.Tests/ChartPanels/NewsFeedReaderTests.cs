/*
 * Serves one response from a local HttpListener and reads it with NewsFeedReader. The test checks
 * that items come back oldest first, with guid and title trimmed, and marked with the feed's name
 * and Id. It also checks that an error status makes LoadAsync throw.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using BRARIVIA.Platform.Settings.Common;
using Xunit;

namespace Program.Tests.ChartPanels
{
    // The platform's RSS news (033's NewsFeedReader), read from a loopback HTTP server.
    public class NewsFeedReaderTests
    {
        /// <summary>
        /// The items are listed newest first, so only the reader's own ordering by date can put "a"
        /// before "b". The later item's padded guid and title test trimming.
        /// </summary>
        private const string Rss =
            "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>t</title><link>http://127.0.0.1/</link><description>d</description>" +
            "<item><guid> b </guid><title> Later </title><link>http://127.0.0.1/b</link><description>second</description><pubDate>Tue, 05 Mar 2024 14:30:00 GMT</pubDate></item>" +
            "<item><guid>a</guid><title>Earlier</title><link>http://127.0.0.1/a</link><description>first</description><pubDate>Mon, 04 Mar 2024 09:00:00 GMT</pubDate></item>" +
            "</channel></rss>";

        /// <summary>
        /// Finds a free port by briefly binding port 0, then answers exactly one request with the
        /// given status and body while run reads url + "feed". Awaiting the serving task afterwards
        /// makes a failure on the server side fail the test.
        /// </summary>
        private static async Task<T> Serve<T>(int status, string body, Func<string, Task<T>> run)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var url = $"http://127.0.0.1:{port}/";
            using var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            var serving = Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/rss+xml";
                await context.Response.OutputStream.WriteAsync(bytes);
                context.Response.Close();
            });
            // run is awaited before serving, since the server task only finishes once the reader's
            // request has been answered.
            var result = await run(url + "feed");
            await serving;
            return result;
        }

        [Fact]
        public async Task The_feed_gives_its_items_oldest_first_marked_with_the_feed_and_fails_on_an_error_status()
        {
            // the reader asks for the user's language, which a machine with no culture set lacks
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            var id = Guid.NewGuid();
            var news = await Serve(200, Rss, url => new NewsFeedReader(new NewsFeedSettings { Id = id, Name = "Feed", Url = url }).LoadAsync());

            Assert.Equal(new[] { "a", "b" }, news.Select(x => x.Id));
            var later = news.Last();
            Assert.Equal(("Later", "second", "Feed", IconState.Rss, id), (later.Title, later.Message, later.Source, later.SourceType, later.GetUniqueId()));
            Assert.Equal(new Uri("http://127.0.0.1/b"), later.Uri);

            // xUnit's ThrowsAsync matches the exact type, so on a 503 the reader must throw a
            // plain Exception, not a subclass.
            await Assert.ThrowsAsync<Exception>(() =>
                Serve(503, "down", url => new NewsFeedReader(new NewsFeedSettings { Url = url }).LoadAsync()));
        }
    }
}
