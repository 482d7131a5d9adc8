using System;
using System.IO;
using System.Text;
using System.Xml;

namespace TALDEZA.TaldeTro.Tests
{
    /// <summary>
    /// The files the tests write: a new design folder, one section of the paging config.
    /// </summary>
    static class TestFiles
    {
        /// <summary>
        /// A new folder under the temp path with its "settings" folder, as a design has.
        /// </summary>
        public static string NewDesignFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(folder, "settings"));
            return folder;
        }

        /// <summary>
        /// The text of a PagingConfig element holding what section writes.
        /// </summary>
        public static string WritePagingConfig(Action<XmlWriter> section)
        {
            var sb = new StringBuilder();
            using (var writer = XmlWriter.Create(sb))
            {
                writer.WriteStartElement("PagingConfig");
                section(writer);
                writer.WriteEndElement();
            }
            return sb.ToString();
        }

        public static XmlElement ReadRoot(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }
    }
}
