/*
 * Converts objects to and from XML using serializers from one shared factory. DeserializeNew and
 * the first Serialize work on whole files. The other two overloads serialize into a string through
 * a fragment-level writer, then insert that text raw into a writer the caller already has.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace EvvaZa.Services.Utility
{
    public static class XmlSerializerEx
    {
        public static T DeserializeNew<T>(string fileName)
        {
            using (var reader = File.OpenRead(fileName))
            {
                var serializer = xmlFactory.CreateSerializer(typeof(T));
                var item = (T)serializer.Deserialize(reader);
                return item;
            }
        }

        /// <summary>
        /// File.Create overwrites any existing file with the same name.
        /// </summary>
        public static void Serialize<T>(T data, string fileName)
        {
            using (var streamFile = File.Create(fileName))
            {
                var serializer = xmlFactory.CreateSerializer(typeof(T));
                serializer.Serialize(streamFile, data);
                streamFile.Flush();
                streamFile.Close();
            }
        }

        public static void Serialize<T>(T data, XmlWriter parentWriter)
        {
            var sw = new StringBuilder();

            using (var w = XmlWriter.Create(sw, new XmlWriterSettings
            {
                ConformanceLevel = ConformanceLevel.Fragment,
                OmitXmlDeclaration = false,
                Indent = true,
                NamespaceHandling = NamespaceHandling.OmitDuplicates
            }))
            {
                // Writing a comment first moves the writer out of its start state, so the
                // serializer does not start a document, which a fragment writer would refuse. The
                // empty comment also ends up in the parent writer's output.
                w.WriteComment("");

                var serializer = xmlFactory.CreateSerializer(typeof(T));
                serializer.Serialize(w, data);

                w.Close();
            }

            // WriteRaw passes the text through unchanged, so the parent writer neither escapes nor
            // checks it.
            parentWriter.WriteRaw(sw.ToString());
        }

        public static void Serialize(object data, XmlWriter parentWriter)
        {
            var sw = new StringBuilder();

            using (var w = XmlWriter.Create(sw, new XmlWriterSettings
            {
                ConformanceLevel = ConformanceLevel.Fragment
            }))
            {
                // As above: with a comment written first, the serializer starts no document, which a
                // fragment writer refuses.
                w.WriteComment("");

                // Uses the runtime type of data rather than a static type parameter; a null data
                // throws here.
                var serializer = xmlFactory.CreateSerializer(data.GetType());
                serializer.Serialize(w, data);

                w.Close();
            }

            parentWriter.WriteRaw(sw.ToString());
        }

        // сам объект является потокобезопасным.
        readonly static XmlSerializerFactory xmlFactory
            = new XmlSerializerFactory();
    }
}
