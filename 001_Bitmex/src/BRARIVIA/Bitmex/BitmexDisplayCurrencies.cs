/*
 * Enum members for the Bitcoin denominations used to show amounts, each with a readable display
 * label.
 */
using System.ComponentModel.DataAnnotations;

namespace BRARIVIA.Bitmex;

public enum BitmexDisplayCurrencies
{
	[Display(Name = "XBt (Satoshi)")]
	Satoshi,

	[Display(Name = "μXBT (micro-Bitcoin)")]
	MicroXbt,

	[Display(Name = "mXBT (milli-Bitcoin)")]
	MilliXbt,

	[Display(Name = "XBT (Bitcoin)")]
	Xbt
}
