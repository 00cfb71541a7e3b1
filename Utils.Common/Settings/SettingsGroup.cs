namespace Utils.Common.Settings
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using Utils.Common.Serialization;

	/// <summary>
	/// A folder of settings: each value is one file, named after it, with the group's extension,
	/// written by the group's serializer.
	/// </summary>
	public class SettingsGroup
	{
		private readonly string path;
		private readonly string extension;

		/// <param name="path">Folder of the group's files.</param>
		/// <param name="extension">Extension of the files, with its dot (".json").</param>
		public SettingsGroup(string path, string extension, ISerializer serializer)
		{
			this.path = path;
			this.extension = extension;
			Serializer = serializer;
		}

		/// <param name="storage">Folder and extension of the group's files.</param>
		public SettingsGroup(FileSettingsStorage storage, ISerializer serializer)
			: this(storage.Path, storage.Extension, serializer)
		{
		}

		public ISerializer Serializer { get; }

		/// <summary>The folder and extension of the group's files.</summary>
		public FileSettingsStorage Storage => new FileSettingsStorage(this.path, this.extension);

		/// <summary>
		/// The group in the subfolder <paramref name="name"/>; its files take
		/// <paramref name="extension"/>, or this group's extension when none is given.
		/// </summary>
		public SettingsGroup GetSubGroup(string name, string extension = null)
			=> new SettingsGroup(Path.Combine(this.path, name), extension ?? this.extension, Serializer);

		/// <summary>
		/// The names of the values stored, without the group's extension.
		/// </summary>
		public IEnumerable<string> GetNames()
			=> Directory.Exists(this.path)
				? Directory.GetFiles(this.path, "*" + this.extension).Select(file => Path.GetFileName(file)[..^this.extension.Length]).ToList()
				: Enumerable.Empty<string>();

		/// <summary>
		/// Reads a value. A missing one gives <paramref name="defaultValue"/>'s result, or a new value
		/// without it (the first start, the commission and time-frame loads read the new settings as
		/// they are). <paramref name="prepareData"/> is given the stored text before it is deserialized.
		/// </summary>
		public T Load<T>(string name, Func<T> defaultValue = null, Func<string, string> prepareData = null)
		{
			var file = GetFileName(name);
			if (!File.Exists(file))
				return defaultValue != null ? defaultValue() : Activator.CreateInstance<T>();

			var data = File.ReadAllBytes(file);
			if (prepareData != null)
				data = prepareData(data.GetString()).ToBytes();
			return Serializer.Deserialize<T>(data);
		}

		/// <summary>
		/// Reads a value as <see cref="Load{T}(string, Func{T}, Func{string, string})"/> does; stored
		/// data that cannot be read goes to <paramref name="onError"/>: handled, it gives
		/// <paramref name="defaultValue"/>'s result, else (or with no handler) the error is thrown.
		/// </summary>
		public T Load<T>(string name, Func<T> defaultValue, DeserializeErrorEventHandler onError, PrepareDataEventHandler prepareData)
		{
			try
			{
				return Load(name, defaultValue, prepareData == null ? null : new Func<string, string>(prepareData));
			}
			catch (Exception exception) when (!(exception is FileNotFoundException) && onError != null)
			{
				var args = new DeserializeErrorEventArgs(exception);
				onError(args);
				if (!args.Handled)
					throw;
				return defaultValue != null ? defaultValue() : default;
			}
		}

		public T Load<T>(string name, Func<T> defaultValue, DeserializeErrorEventHandler onError) => Load(name, defaultValue, onError, null);

		public T Load<T>(string name, DeserializeErrorEventHandler onError, PrepareDataEventHandler prepareData) => Load<T>(name, null, onError, prepareData);

		public void Save<T>(string name, T value)
		{
			Directory.CreateDirectory(this.path);
			File.WriteAllBytes(GetFileName(name), Serializer.Serialize(value));
		}

		public void Delete(string name)
		{
			var file = GetFileName(name);
			if (File.Exists(file))
				File.Delete(file);
		}

		private string GetFileName(string name) => Path.Combine(this.path, name + this.extension);
	}
}
