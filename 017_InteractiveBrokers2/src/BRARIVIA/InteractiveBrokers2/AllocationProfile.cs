/*
 * Keeps a named, typed list of account allocations and turns it into two text forms. One is an XML
 * element that wraps each allocation's own XML. The other is a compact comma-separated list of
 * account/amount pairs, which AllocationsFromString reads back into the list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BRARIVIA.InteractiveBrokers2
{
    public class AllocationProfile
    {
        public AllocationProfile(string name, int type)
        {
            Name = name;
            Type = type;
            // The list starts empty, so the XML and parse methods work on a new profile, but
            // AllocationsToString needs at least one entry.
            Allocations = new List<Allocation>();
        }

        public string ToXmlString()
        {
            string str = "<AllocationProfile name=\"" + Name + "\" type=\"" + Type + "\" >";
            
            foreach (Allocation allocation in Allocations)
                str += allocation.ToXmlString();
            return str + "</AllocationProfile>";
        }

        public string AllocationsToString()
        {
            // Index 0 is read first, so an empty list throws. For example, accounts A1 at 50 and
            // A2 at 25.5 give A1/50,A2/25.5.
            string str = Allocations[0].Account + "/" + Allocations[0].Amount.ToString(CultureInfo.InvariantCulture);
            for (int index = 1; index < Allocations.Count; ++index)
                str = str + "," + Allocations[index].Account + "/" + Allocations[index].Amount.ToString(CultureInfo.InvariantCulture);
            return str;
        }

        /// <summary>
        /// Appends to the existing list rather than replacing it. A parse failure partway leaves
        /// the pairs read so far in place and returns false, and double.Parse uses the invariant
        /// culture.
        /// </summary>
        public bool AllocationsFromString(string allocString)
        {
            try
            {
                string[] allocationTexts = allocString.Split(',');
                int index = 0;
                while (index < allocationTexts.Length)
                {
                    // Text after a second slash is ignored. An entry with no slash, an empty
                    // string or a null input throws here and ends in false.
                    string[] accountAndAmount = allocationTexts[index].Split('/');
                    Allocations.Add(new Allocation(accountAndAmount[0], double.Parse(accountAndAmount[1], CultureInfo.InvariantCulture)));
                    ++index;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string Name
        {
            get;
            set;
        }
        
        public int Type
        {
            get;
            set;
        }

        public List<Allocation> Allocations
        {
            get;
            set;
        }
    }
}
