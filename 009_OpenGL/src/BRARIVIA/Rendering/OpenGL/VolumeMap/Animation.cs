namespace BRARIVIA.Rendering.OpenGL.VolumeMap;

/// <summary>
/// A value that moves to its target in a straight line over <see cref="AnimationTime"/>; a zero
/// time makes it jump.
/// </summary>
public class Animation
{
    private float from, target, elapsed;

    public TimeSpan AnimationTime { get; set; }

    public float Value { get; private set; }

    public void AnimateTo(float value)
    {
        if (value == target)
            return;
        from = Value;
        target = value;
        elapsed = 0;
    }

    public void Update(float elapsedSeconds)
    {
        elapsed += elapsedSeconds;
        float total = (float)AnimationTime.TotalSeconds;
        Value = total <= 0 || elapsed >= total ? target : from + (target - from) * (elapsed / total);
    }
}
