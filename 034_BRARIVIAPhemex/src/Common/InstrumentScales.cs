/*
 * Holds three decimal scale values, Ep, Er and Ev, for an instrument.
 */
namespace BRARIVIA.Phemex.Common
{
    public class InstrumentScales
    {
        public decimal Ep { get; set; }
        public decimal Er { get; set; }
        public decimal Ev { get; set; }
    }
}
