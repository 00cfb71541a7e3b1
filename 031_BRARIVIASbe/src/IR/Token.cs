namespace BRARIVIA.Sbe.IR
{
	/// <summary>
	/// One element of a schema's intermediate representation: a named field at an offset, its size and encoding.
	/// </summary>
	public sealed class Token
	{
		public string Name { get; set; }

		public int Offset { get; set; }

		public int Size { get; set; }

		public Encoding Encoding { get; set; }
	}
}
