using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace PelnoDor.Repository
{
    /// <summary>
    /// XML save and load for any type that XmlSerializer can handle. The serializers come from one
    /// shared factory.
    /// </summary>
    public static class DataSerializer
    {
        static XmlSerializerFactory xmlFactory = new XmlSerializerFactory();

        public static T DeserializeNew<T>(string fileName)
        {
            // Opened for reading only; throws if the file does not exist.
            using (FileStream fileStream = File.OpenRead(fileName))
            {
                XmlSerializer xmlSerializer = xmlFactory.CreateSerializer(typeof(T));
                return (T) xmlSerializer.Deserialize(fileStream);
            }
        }

        /// <summary>
        /// The list kept in the file as an array (Mono's serializer factory gives no serializer for
        /// a generic list), or an empty list when there is no file yet.
        /// </summary>
        public static List<T> DeserializeList<T>(string fileName)
        {
            return File.Exists(fileName) ? new List<T>(DeserializeNew<T[]>(fileName)) : new List<T>();
        }

        public static void Serialize<T>(T data, string fileName)
        {
            // File.Create overwrites an existing file. If serialization fails partway, the file is
            // left truncated or incomplete.
            using (FileStream fileStream = File.Create(fileName))
            {
                XmlSerializer xmlSerializer = xmlFactory.CreateSerializer(typeof(T));
                xmlSerializer.Serialize(fileStream, data);
                fileStream.Flush();
                fileStream.Close();
            }
        }
    }

    /// <summary>
    /// Display names of the scheduled task types. The text itself is the value, so changing it
    /// changes what is shown and compared.
    /// </summary>
    internal static class ScheduleTaskType
    {
        public static readonly string ReadCard = "Считать карту";
        public static readonly string ReplaceBlock = "Калибровка тахографа";
        public static readonly string Others = "Остальное";
    }
}
