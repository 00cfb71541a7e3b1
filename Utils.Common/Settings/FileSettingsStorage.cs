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

		/// <summary>Whether a value of that name is stored.</summary>
		public bool Exists(string name) => System.IO.File.Exists(GetFileName(name));

		public void Delete(string name)
		{
			var file = GetFileName(name);
			if (System.IO.File.Exists(file))
				System.IO.File.Delete(file);
		}

		private string GetFileName(string name) => System.IO.Path.Combine(Path, name + Extension);
	}
}
