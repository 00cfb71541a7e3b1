/*
 * Parses financial-advisor allocation XML into AllocationProfile objects. ParseFAInformation loads
 * the text and checks the root element's name, and only for a ListOfAllocations root does it hand
 * the document to ParseAllocations, which reads child elements strictly by position.
 */
using OBVENO.DataFeedsCore.DataProtocol;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace BRARIVIA.InteractiveBrokers2
{
    public class XmlHelper
    {
        #region Private members

        private static string _document = "ListOfAllocations";

        private static string _allocation = "Allocation";

        private static readonly string _listOfAllocations = ("ListOfAllocations");

        #endregion

        public static List<T> ParseFAInformation<T>(string faInformation)
        {
            XmlDocument xmlDocument = new XmlDocument();

            xmlDocument.LoadXml(faInformation);

            // Any other root name yields null rather than an empty list, so callers must check for
            // null; Cast<T> throws InvalidCastException when T is not compatible with
            // AllocationProfile.
            if (xmlDocument.DocumentElement.Name.Equals(_listOfAllocations))
                return ParseAllocations(xmlDocument).Cast<T>().ToList();

            return null;

        }

        public static string ListToXML<T>(List<T> objects)
        {
            return string.Empty;
        }

        private static List<AllocationProfile> ParseAllocations(XmlDocument xmlDocument)
        {
            List<AllocationProfile> listOfAllocations = new List<AllocationProfile>();

            XmlNodeList allocationProfiles = xmlDocument.GetElementsByTagName(_listOfAllocations).Item(0).ChildNodes;

            for (int i = 0; i < allocationProfiles.Count; i++)
            {
                // Each profile's first child supplies the first constructor argument as text; its
                // second child is read with int.Parse, so a non-integer value there throws
                // FormatException.
                AllocationProfile allocation = new AllocationProfile(allocationProfiles.Item(i).ChildNodes[0].InnerText,
                                                      int.Parse(allocationProfiles.Item(i).ChildNodes[1].InnerText));

                XmlNodeList accounts = allocationProfiles[i].ChildNodes[2].ChildNodes;

                for (int j = 0; j < accounts.Count; j++)
                {
                    // Each account's second child is parsed with the invariant culture, so "12.5"
                    // reads as 12.5 whatever the machine's locale.
                    allocation.Allocations.Add(new Allocation(accounts[j].ChildNodes[0].InnerText, double.Parse(accounts[j].ChildNodes[1].InnerText, CultureInfo.InvariantCulture)));
                }

                listOfAllocations.Add(allocation);
            }

            return listOfAllocations;
        }

    }
}
