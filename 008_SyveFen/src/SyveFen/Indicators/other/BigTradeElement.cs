/*
 * Plain data holders: BigTradeElement groups Pair entries with filter, sizing and display options,
 * and Pair records a range, volume, time, id and tooltip.
 */
using System;
using System.Collections.Generic;
using OBVENO.Indicators;

namespace SyveFen.Indicators.other
{ 
    public class BigTradeElement
    {
        public List<Pair> Items = new List<Pair>(); 
        public decimal Filter = 100;
        public bool FixedSize;
        public int DefaultSize = 10;
        /// <summary>
        /// The default visual type is a rectangle.
        /// </summary>
        public ObjectType VisualType = ObjectType.Rectangle;
        /// <summary>
        /// Size bounds default to 100 and 3.
        /// </summary>
        public int MaximumSize = 100; 
        public int MinimumSize = 3; 
        public SelectionType ClusterSelectionType;
    }
    
    public class Pair
    {
        public int Min;
        public int Max;
        public decimal Vol;
        public DateTime Time;
        public int Id;
        /// <summary>
        /// Starts as empty so ToolTip is not null unless set.
        /// </summary>
        public string ToolTip = string.Empty;

        /// <summary>
        /// Copies all six fields one by one into a new Pair.
        /// </summary>
        public Pair GetCopy()
        {
            var res = new Pair();
            res.Min = Min;
            res.Id = Id;
            res.Max = Max;
            res.Time = Time;
            res.ToolTip = ToolTip;
            res.Vol = Vol;
            return res;
        }
    }
}
