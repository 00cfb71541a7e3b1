/*
 * Exposes one Contract property that callers can read and write.
 */
using BRARIVIA.Core.Models;

internal interface IContractHolder
{
	Contract Contract { get; set; }
}
