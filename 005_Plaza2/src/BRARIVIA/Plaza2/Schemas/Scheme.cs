/*
 * Describes one replicated table as an ordered list of Fields plus its type, stream, table name
 * and scheme name. The constructor puts replID, replRev and replAct first, so subclass fields
 * follow them. Revision and SaveRevisions are the only properties with public setters.
 */
using System.Collections.Generic;

namespace BRARIVIA.Plaza2.Schemas
{
    public class Scheme : List<Field>
    {
        /// <summary>
        /// Shared static instances, so every scheme and message uses the same three key objects for
        /// these columns.
        /// </summary>
        public static readonly Field ReplId = new Field("replID", "i9");
        public static readonly Field ReplRev = new Field("replRev", "i9");
        public static readonly Field ReplAct = new Field("replAct", "i9");

        /// <summary>
        /// Type codes of the whole-number fields of the deals and aggregated-book tables: long and short.
        /// </summary>
        protected const string LongFieldSize = "i9";
        protected const string ShortFieldSize = "i4";

        /// <summary>
        /// Protected, so only subclasses build schemes; without a schemeName argument the name is
        /// CustReplScheme.
        /// </summary>
        protected Scheme(SchemeType type, Stream stream, string tableName, string schemeName = "CustReplScheme")
        {
            SetType(type);
            SetStream(stream);
            SetTableName(tableName);
            SetSchemeName(schemeName);
            Add(ReplId);
            Add(ReplRev);
            Add(ReplAct);
        }

        public string SchemeName { get; private set; }

        private void SetSchemeName(string value)
        {
            SchemeName = value;
        }
        
        public SchemeType Type { get; private set; }

        private void SetType(SchemeType value)
        {
            Type = value;
        }

        public Stream Stream { get; private set; }

        private void SetStream(Stream value)
        {
            Stream = value;
        }

        public string TableName { get; private set; }

        private void SetTableName(string value)
        {
            TableName = value;
        }

        public long Revision { get; set; }

        public bool SaveRevisions { get; set; }
    }
}
