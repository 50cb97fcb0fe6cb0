using System.Xml;
using System.Xml.Serialization;

namespace DotNet.Framework.Common {
    /// <summary>
    /// XML序列化帮助类
    /// </summary>
    public class XmlSerializerHelper {
        /// <summary>
        /// 从XML文件反序列化对象。The root element must carry T's XML name; XmlReader.Create's
        /// default settings fetch no external DTDs or entities.
        /// </summary>
        /// <param name="path">XML文件路径</param>
        public static T FromXmlFile<T>(string path) {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using(XmlReader reader = XmlReader.Create(path)) {
                return (T)serializer.Deserialize(reader);
            }
        }
    }
}
