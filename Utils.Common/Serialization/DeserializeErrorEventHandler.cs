namespace Utils.Common.Serialization
{
	using System;

	/// <summary>
	/// Told of stored data that could not be read; it sets <see cref="DeserializeErrorEventArgs.Handled"/>
	/// to go on without the data.
	/// </summary>
	public delegate void DeserializeErrorEventHandler(DeserializeErrorEventArgs args);

	/// <summary>
	/// Given the stored text before it is read; returns the text to read.
	/// </summary>
	public delegate string PrepareDataEventHandler(string data);

	public class DeserializeErrorEventArgs : EventArgs
	{
		public DeserializeErrorEventArgs(Exception error)
		{
			Error = error;
		}

		public Exception Error { get; }

		public bool Handled { get; set; }
	}
}
