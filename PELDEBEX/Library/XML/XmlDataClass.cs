using System.IO;
using System.Xml.Serialization;

namespace PELDEBEX.Library.XML
{
    /// <summary>Reads an object written as XML (XmlSerializer's form: public read/write properties).</summary>
    [System.Serializable]
    public class XmlDataClass
    {
        public static T FromXmlFile<T>(string path)
        {
            using (FileStream stream = File.OpenRead(path))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }

        public void ToXmlFile(string path)
        {
            using (FileStream stream = File.Create(path))
                new XmlSerializer(GetType()).Serialize(stream, this);
        }
    }
}
