/*
 * Wraps a Security in a stream-data Message so the instrument travels with the message, and
 * ToString prints only the instrument.
 */
using OBVENO.DataFeedsCore;

using BRARIVIA.Plaza2.Schemas;

#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member

internal sealed class SecurityMessage : Message
{
	private readonly Security security;

	/// <param name="security">Инструмент</param>
	public SecurityMessage(Security security) : base(SchemeType.StreamData) => this.security = security;

	/// <summary>
	/// Инструмент
	/// </summary>
	public Security GetSecurity() => security;

	public override string ToString() => $"{GetSecurity()}";
}
