/*
 * Loads an XML file into an XmlDocument with no resolver, so external DTDs and entities are not
 * resolved.
 */
using System.Xml;

namespace DotNet.Framework.Common {
    public class ConfigLoader {
        public static XmlDocument Load(string fileName) {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(fileName);
            return doc;
        }
    }
}
