namespace Utils.Common.Settings
{
	/// <summary>
	/// Where a settings group keeps its values: a folder, one file per value with the given extension.
	/// </summary>
	public class FileSettingsStorage
	{
		public FileSettingsStorage(string path, string extension)
		{
			Path = path;
			Extension = extension;
		}

		public string Path { get; }

		public string Extension { get; }
	}
}
