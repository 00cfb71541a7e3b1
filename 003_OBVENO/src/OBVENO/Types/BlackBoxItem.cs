using System;

namespace OBVENO.Types
{
    /// <summary>
    /// <para>Ru:Класс, описывающий элемент  из Блэк-Бокса.</para>
    /// <para>Eng:The class describing the BlackBox element.</para>
    /// </summary>
    public class BlackBoxItem
    {
        /// <summary>
        /// Type is a plain int with no enum tied to it.
        /// </summary>
        public DateTime Time;
        public double Level;
        public int Type;
    }
}
