/*
 * Lists the icons a balloon notification can show, starting with None.
 */
namespace BRARIVIA.Docking.Behaviors;

public enum BalloonIcon {
	None,
	Info,
	Error,
	Warnig
}
