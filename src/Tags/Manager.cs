using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using TALDEZA.TaldeTro.Configuration;

namespace TALDEZA.TaldeTro.Tags
{
    /// <summary>
    /// The design's tags, saved as &lt;Tags&gt;&lt;Tag Name Guid/&gt;&lt;/Tags&gt; in the paging config.
    /// </summary>
    public class Manager
    {
        ObservableCollection<Tag> _Tags = new ObservableCollection<Tag>();

        public ObservableCollection<Tag> Tags
        {
            get { return _Tags; }
        }

        /// <summary>
        /// The tags by Guid.
        /// </summary>
        public Dictionary<string, Tag> TagDict
        {
            get { return _Tags.ToDictionary(t => t.Guid); }
        }

        public void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Tags");
            foreach (var tag in Tags)
            {
                Extract.ExtractTag(writer, tag);
            }
            writer.WriteEndElement();
        }

        public void FromXml(XmlElement root)
        {
            Tags.Clear();
            foreach (var tag in Parser.GetTags(root))
            {
                Tags.Add(tag);
            }
        }
    }
}
