/*
 * Posts a byte array as multipart form content to "api/media" using an HTTP client from the
 * provider, and returns the "link" field of the JSON reply. The work runs inside Task.Run; upload
 * and parse failures are logged and surface as a null result, while null arguments fault the
 * returned task.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;

using Utils.Common.Logging;

#nullable enable
public sealed class MultipartUploader : IAsyncTextService
{
    private readonly IHttpClientProvider _settings;

    public MultipartUploader(IHttpClientProvider settings)
    {
        _settings = settings ??
                    throw new ArgumentNullException(
                        nameof(settings));
    }

    public Task<string?> SendAsync(string fileName, byte[] fileBytes)
    {
        return Task.Run<string?>(async () =>
        {
            if (fileName == null)
            {
                throw new ArgumentNullException(nameof(fileName));
            }

            if (fileBytes == null)
            {
                throw new ArgumentNullException(nameof(fileBytes));
            }

            try
            {
                using var client = _settings.CreateHttpClient();
                using var form = new MultipartFormDataContent();

                var fileContent = new ByteArrayContent(fileBytes)
                {
                    Headers =
                    {
                        ContentType =
                            System.Net.Http.Headers.MediaTypeHeaderValue.Parse("multipart/form-data")
                    }
                };

                // The form field name is "fileBytes", taken from nameof, and the file name sent is
                // "file".
                form.Add(fileContent, nameof(fileBytes), "file");

                using var response = await client.PostAsync("api/media", form);
                var responseText = await response.Content.ReadAsStringAsync();

                // A non-success status logs the response body as a warning and yields null.
                if (response.IsSuccessStatusCode == false)
                {
                    this.LogWarn("Upload failed {0}", responseText);
                    return null;
                }

                // A reply without "link" yields null, and a body that is not JSON throws into the
                // catch below.
                var jo = JObject.Parse(responseText);
                return jo.Value<string>("link");
            }
            catch (Exception ex)
            {
                // Catches failures from client creation, the request, reading and parsing, so that
                // the method falls through to return null.
                this.LogError("Upload failed", ex, true);
            }

            return null;
        });
    }
}
