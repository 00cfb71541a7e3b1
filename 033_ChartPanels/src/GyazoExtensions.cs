using System;
using System.Net.Http;
using Newtonsoft.Json.Linq;

/// <summary>
/// Posts a screenshot to the image-upload service and returns the address it is shown at.
/// </summary>
internal static class GyazoExtensions
{
    /// <summary>The service's upload address (a setting, so a run can point it elsewhere).</summary>
    public static Uri UploadUri { get; set; } = new Uri("https://upload.gyazo.com/api/upload");

    private static readonly HttpClient Client = new HttpClient();

    public static string PostImage(string comment, string programName, byte[] jpegData)
    {
        using var content = new MultipartFormDataContent
        {
            { new ByteArrayContent(jpegData), "imagedata", "screenshot.jpg" },
            { new StringContent(comment), "desc" },
            { new StringContent(programName ?? string.Empty), "app" }
        };
        using var response = Client.PostAsync(UploadUri, content).GetAwaiter().GetResult();
        response.EnsureSuccessStatusCode();
        var reply = JObject.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
        return (string)(reply["permalink_url"] ?? reply["url"]);
    }
}
