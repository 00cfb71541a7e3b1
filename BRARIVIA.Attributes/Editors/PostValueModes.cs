namespace BRARIVIA.Attributes.Editors;

/// <summary>
/// How an editor posts its value. Immediate is what an editor does without a mode (each change
/// is posted); the editors' behaviour posts Manual on losing focus and Delayed after
/// <see cref="PostValueModeAttribute.DelayMilliseconds"/>, and the callers' other names for
/// these two are the same values.
/// </summary>
public enum PostValueModes
{
    Immediate,
    Manual,
    Delayed,
    OnLostFocus = Manual,
    AfterDelay = Delayed,
}
