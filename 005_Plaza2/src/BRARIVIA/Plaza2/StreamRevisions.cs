/*
 * Holds a stream's life number and a list of per-table revisions as plain mutable classes, each
 * with a parameterless constructor and public get/set properties, the shape XmlSerializer needs to
 * read and write them.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BRARIVIA.Plaza2
{
    public class StreamRevisions
    {
        private long _lifeNum;
        private List<TableRevision> _revisions;

        public StreamRevisions()
        {
            // Revisions starts as an empty list rather than null, though the public setter can
            // still replace it with null.
            Revisions = new List<TableRevision>();
        }

        public long LifeNum
        {
            get => _lifeNum;
            set => _lifeNum = value;
        }

        public List<TableRevision> Revisions
        {
            get => _revisions;
            set => _revisions = value;
        }
    }

    public class TableRevision
    {
        private string _name;
        private long _revision;

        /// <summary>
        /// Lets a serializer create the object before it sets Name and Revision.
        /// </summary>
        public TableRevision()
        {
        }

        /// <summary>
        /// Fills both properties at once, for example ("orders", 42).
        /// </summary>
        public TableRevision(string name, long revision)
        {
            Name = name;
            Revision = revision;
        }

        public string Name
        {
            get => _name;
            set => _name = value;
        }

        public long Revision
        {
            get => _revision;
            set => _revision = value;
        }
    }
}
