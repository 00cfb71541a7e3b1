/*
 * Holds a scaling step and a lower-bound flag and applies them to integer or decimal values; the
 * defaults are step 1 and ByLower false.
 */
namespace BRARIVIA.Core.DataProvider
{
    public class ScaleSettings
    {
        public ScaleSettings()
        {
            Step = 1;
            ByLower = false;
        }

        public int Step { get; set; }

        /// <summary>
        /// Calculate the way by lower value of range.
        /// </summary>
        public bool ByLower { get; set; }

        /// <summary>
        /// Both overloads pass Step and ByLower to Scale extension methods, always with false as
        /// the last argument.
        /// </summary>
        public long Scale(long value) => value.Scale(Step, ByLower, false);

        public decimal Scale(decimal value, decimal tickSize) => value.Scale(tickSize, Step, ByLower, false);
    }
}
