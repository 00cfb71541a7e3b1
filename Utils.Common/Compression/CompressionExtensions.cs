namespace Utils.Common.Compression
{
	using System.IO;
	using System.IO.Compression;

	public static class CompressionExtensions
	{
		/// <summary>
		/// Unpacks the bytes of a zip archive into the folder, overwriting files already there.
		/// </summary>
		public static void ExtractZipTo(this byte[] zip, string path)
		{
			using var stream = new MemoryStream(zip);
			using var archive = new ZipArchive(stream, ZipArchiveMode.Read);
			archive.ExtractToDirectory(path, true);
		}
	}
}
