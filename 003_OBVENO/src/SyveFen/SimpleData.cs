/*
 * Pairs a moment in time with an integer price value.
 */
using System;

namespace SyveFen
{
    public class SimpleData
    {
        public DateTime Time;
        public int Price;
    }
}
