using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Program.Tests.Platform
{
    // The screenshot upload (033's GyazoUploader), its address pointed by GyazoExtensions.UploadUri
    // at a loopback listener: the posted image comes back as the address the service answered
    // with, and a failed upload as null.
    public class GyazoUploaderTests
    {
        private sealed class Product : IProductInfo
        {
            public string ProgramName => "Program";
            public string Url => null;
            public string GetProductName() => "Program";
            public string GetApplicationName() => "Program";
            public string __n1508e6bc9c6c7a4237392f83() => string.Empty;
        }

        [Fact]
        public async Task The_screenshot_is_posted_and_the_answered_address_returned_and_a_failure_gives_null()
        {
            // Port 0 makes the system pick a free loopback port; the HttpListener prefix then
            // takes that number.
            var port = FreePort();
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // Points the uploader at the loopback listener. UploadUri is static, so it stays set
            // for the rest of the run.
            GyazoExtensions.UploadUri = new Uri($"http://127.0.0.1:{port}/api/upload");
            var uploader = new GyazoUploader(new Product());

            // Not awaited yet: the send finishes only once the listener has read the request and
            // answered it.
            var sent = uploader.SendAsync("my chart", new byte[] { 0xFF, 0xD8, 0xFF });
            var context = await listener.GetContextAsync();
            // Latin1 maps every byte to one char, so the multipart body can be searched as text
            // whatever the image bytes are.
            var body = await new StreamReader(context.Request.InputStream, Encoding.Latin1).ReadToEndAsync();
            await Answer(context, 200, "{\"permalink_url\":\"https://gyazo.example/abc\"}");

            Assert.Equal("https://gyazo.example/abc", await sent);
            Assert.Contains("imagedata", body);
            Assert.Contains("my chart", body);

            // A 500 answer must turn into a null result, not an exception.
            var failed = uploader.SendAsync("my chart", new byte[] { 1 });
            await Answer(await listener.GetContextAsync(), 500, "{}");
            Assert.Null(await failed);
        }

        private static async Task Answer(HttpListenerContext context, int status, string json)
        {
            context.Response.StatusCode = status;
            var bytes = Encoding.UTF8.GetBytes(json);
            await context.Response.OutputStream.WriteAsync(bytes);
            context.Response.Close();
        }

        private static int FreePort()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }
    }
}
