namespace BRARIVIA.Platform.Settings.SmartDOM
{
    /// <summary>
    /// Price scale of the DOM: automatic, or a fixed custom scale.
    /// </summary>
    public class ScaleSettings
    {
        public bool UseAutoScale { get; set; }

        public int CustomScale { get; set; }
    }
}
