using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace org.renlarex.utility
{
    /// <summary>
    /// writes the project catalog: an XML file holding, under each use case and data source, its tags and their values
    /// </summary>
    public static class XML
    {
        /// <summary>
        /// writes a tag of a use case; bReplace true replaces the tag's value, false adds another tag
        /// </summary>
        public static void writeUseCaseTag(string catalogPath, string useCaseName, string tag, string value,
            bool bReplace, BitFactory.Logging.Logger aLogger)
        {
            writeTag(catalogPath, "usecase", useCaseName, tag, value, bReplace, aLogger);
        }

        /// <summary>
        /// writes a metadata tag of a data source; bReplace true replaces the tag's value, false adds another tag
        /// </summary>
        public static void writeDatasourceMetadata(string catalogPath, string datasourceName, string tag, string value,
            bool bReplace, BitFactory.Logging.Logger aLogger)
        {
            writeTag(catalogPath, "datasource", datasourceName, tag, value, bReplace, aLogger);
        }

        static void writeTag(string catalogPath, string element, string name, string tag, string value,
            bool bReplace, BitFactory.Logging.Logger aLogger)
        {
            BitFactory.Logging.Logger myLogger = aLogger;
            try
            {
                XDocument doc = File.Exists(catalogPath) ? XDocument.Load(catalogPath) : new XDocument(new XElement("catalog"));
                XElement entry = doc.Root.Elements(element).FirstOrDefault(e => (string)e.Attribute("name") == name);
                if (entry == null)
                {
                    entry = new XElement(element, new XAttribute("name", name));
                    doc.Root.Add(entry);
                }

                XElement existing = entry.Element(tag);
                if (bReplace && existing != null)
                {
                    existing.Value = value;
                }
                else
                {
                    entry.Add(new XElement(tag, value));
                }
                doc.Save(catalogPath);
            }
            catch (Exception ex)
            {
                myLogger.LogError("XML", "Could not write " + tag + " of " + name + " to " + catalogPath + ": " + ex.Message);
            }
        }
    }
}
