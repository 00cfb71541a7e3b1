/*
 * Destinations for screenshot uploads; each Display name holds the host shown for that target.
 */
using System.ComponentModel.DataAnnotations;

namespace BRARIVIA.Platform.Providers;

public enum ScreenshotTargets
{
	[Display(Name = "screenshots.example")]
	MyObveno,
	[Display(Name = "gyazo.com")]
	Gyazo
}
