/*
 * Exception that carries a Type, which GetTargetType returns unchanged.
 */
using System;

internal sealed class TargetTypeException : Exception {
	private readonly Type targetType;
	/// <summary>
	/// The message is the type's full name placed between two strings looked up by number.
	/// </summary>
	public TargetTypeException(Type d) : base(string.Concat(EmbeddedStringLoader.Lookup(1805345072), d.FullName, EmbeddedStringLoader.Lookup(1805345221))) {
		targetType=d;
	}
	public Type GetTargetType() {
		{
			Type @as = this.targetType;
			return @as;
		}
	}
}
