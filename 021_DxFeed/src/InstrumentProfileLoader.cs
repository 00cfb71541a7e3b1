/*
 * Supplies instrument profiles from one of three sources. Load uses a bundled resource when the
 * login, password or update period is missing. Otherwise it reads a cache file under the given
 * directory while that file is younger than UpdatePeriod, and if not, downloads from Address and
 * rewrites the cache; any failure on that path falls back to the bundled resource. LoadAsync
 * instead fetches a gzip-compressed list over HTTP with a token and decompresses it fully in
 * memory before parsing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using BRARIVIA.DxFeed;
using Utils.Common;
using Utils.Common.Logging;
using com.dxfeed.ipf;

internal sealed class InstrumentProfileLoader : BaseLoggerSource, IInstrumentProfilesManager
{
    /// <summary>
    /// UpdatePeriod starts at TimeSpan.Zero, so Load returns the bundled profiles until a period is
    /// set.
    /// </summary>
    public InstrumentProfileLoader()
    {
        this.Address = StringLookup.GetString(1062885086);
        this.LoggerName = StringLookup.GetString(1062885008);
    }

    public string Address { get; set; }

    public string Login { get; set; }

    public SecureString Password { get; set; }

    public TimeSpan UpdatePeriod { get; set; }

    public IEnumerable<InstrumentProfile> Load(string path)
    {
        if (this.Login.IsNullOrWhiteSpace() || this.Password is null || this.UpdatePeriod == TimeSpan.Zero)
        {
            return this.LoadFromEmbeddedResource();
        }

        try
        {
            var fileName = Path.Combine(path, StringLookup.GetString(1062884993));
            var fileInfo = new FileInfo(fileName);
            if (fileInfo.Exists)
            {
                // Example: with a one-hour period, a cache written 30 minutes ago is read, while
                // one written two hours ago is replaced by a fresh download.
                if (DateTime.Now - fileInfo.LastWriteTime < this.UpdatePeriod)
                {
                    return this.LoadFromFile(fileName);
                }
            }

            var reader = new InstrumentProfileReader();
            var writer = new InstrumentProfileWriter();
            var profile = reader.ReadFromFile(this.Address, this.Login, this.Password.ToSimpleString());
            writer.WriteToFile(fileName, profile);

            return profile;
        }
        catch (Exception ex)
        {
            // Failures in the file check, download or write are logged, and the caller still gets
            // the bundled profiles.
            this.LogError(StringLookup.GetString(1062884979), ex, true);
            return this.LoadFromEmbeddedResource();
        }
    }

    public async Task<IEnumerable<InstrumentProfile>> LoadAsync(string url, string authToken, string login)
    {
        if (url is null)
        {
            throw new ArgumentNullException(StringLookup.GetString(1062885370));
        }

        if (authToken is null)
        {
            throw new ArgumentNullException(StringLookup.GetString(1062885351));
        }

        this.LogDebug(StringLookup.GetString(1062885335), url);
        Uri uri = new Uri(url).AddParameter(StringLookup.GetString(1062879746), StringLookup.GetString(1062880752))
            .AddParameter(StringLookup.GetString(1062885308), StringLookup.GetString(1062885289))
            .AddParameter(StringLookup.GetString(1062885181), StringLookup.GetString(1062885160));
        var request = WebRequest.CreateHttp(uri);
        request.Headers.Add(StringLookup.GetString(1062882720), StringLookup.GetString(1062882708) + authToken);
        // Milliseconds, so ten seconds.
        request.Timeout = 10000;

        using WebResponse response = await request.GetResponseAsync();
        using Stream gzipStream = response.GetResponseStream();
        if (gzipStream == null)
        {
            throw new WebException(StringLookup.GetString(1062885111));
        }

        using var memoryStream = new MemoryStream();
        using var decompressionStream = new GZipStream(gzipStream, CompressionMode.Decompress);
        // Uses a 256 KiB copy buffer (262144 = 256 × 1024), and the whole decompressed body is
        // held in memory.
        await decompressionStream.CopyToAsync(memoryStream, 262144);
        // Rewinds after the copy; otherwise the reader would start at the end of the stream.
        memoryStream.Position = 0;
        return new InstrumentProfileReader().Read(memoryStream);
    }

    private IEnumerable<InstrumentProfile> LoadFromEmbeddedResource()
    {
        var reader = new InstrumentProfileReader();
        using var stream = new MemoryStream(ResourceAccessor.GetResourceBytes03());
        return reader.Read(stream, StringLookup.GetString(1062884993));
    }

    private IEnumerable<InstrumentProfile> LoadFromFile(string filePath)
    {
        var reader = new InstrumentProfileReader();
        using FileStream fs = new FileStream(filePath, FileMode.Open);
        return reader.Read(fs, filePath);
    }
}
