/*
 * Holds two positions and two times as public fields; positions start at -1 and both times at one
 * fixed default.
 */
using System;

namespace SyveFen
{
    public class HistoryDiapason
    {
        public int Firspos = -1;
        public int Secondpos = -1;
        public DateTime FistTime = new DateTime(2000, 1, 1);
        public DateTime SecondTime = new DateTime(2000, 1, 1);
    }
}
