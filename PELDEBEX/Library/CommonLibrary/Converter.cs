using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace PELDEBEX.Library.CommonLibrary
{
    /// <summary>Writes a serializable object graph to a file and reads it back.</summary>
    public static class Converter
    {
        public static void ToFile(object data, string path)
        {
            using (FileStream stream = File.Create(path))
                new BinaryFormatter().Serialize(stream, data);
        }

        public static T FromFile<T>(string path)
        {
            using (FileStream stream = File.OpenRead(path))
                return (T)new BinaryFormatter().Deserialize(stream);
        }
    }
}
