using System;
using System.Collections.Generic;
using System.IO;
using EvvaZa.Services;

namespace EvvaZa.Services.Tests
{
    /// <summary>
    /// Test helper: the content of a card file in the tests/data format ("FID hex-bytes" lines, "#"
    /// comments, "PIN digits"), and a download file written from it in the card reader's order.
    /// </summary>
    public static class CardFile
    {
        public static string DataPath(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);
        }

        public static Dictionary<ushort, byte[]> Load(string path)
        {
            var files = new Dictionary<ushort, byte[]>();
            foreach (var line in File.ReadAllLines(path))
            {
                var parts = line.Split(new[] { ' ' }, 2);
                if (parts.Length < 2 || line.StartsWith("#") || parts[0] == "PIN")
                    continue;
                var bytes = new byte[parts[1].Trim().Length / 2];
                for (int i = 0; i < bytes.Length; i++)
                    bytes[i] = Convert.ToByte(parts[1].Substring(2 * i, 2), 16);
                files[Convert.ToUInt16(parts[0], 16)] = bytes;
            }
            return files;
        }

        /// <summary>
        /// The files in the order the card reader writes them; true where a signature follows.
        /// </summary>
        public static readonly KeyValuePair<TachoCardFiles, bool>[] ReadingOrder =
        {
            new KeyValuePair<TachoCardFiles, bool>(TachoCardFiles.EF_ICC, false),
            new KeyValuePair<TachoCardFiles, bool>(TachoCardFiles.EF_IC, false),
            new KeyValuePair<TachoCardFiles, bool>(TachoCardFiles.EF_Application_Identification, true),
            new KeyValuePair<TachoCardFiles, bool>(TachoCardFiles.EF_Card_CertificateGOST, false),
            new KeyValuePair<TachoCardFiles, bool>(TachoCardFiles.EF_Key_Identificators, true),
            new KeyValuePair<TachoCardFiles, bool>(TachoCardFiles.EF_CA_CertificateGOST, false),
            new KeyValuePair<TachoCardFiles, bool>(TachoCardFiles.EF_Identification, true),
            new KeyValuePair<TachoCardFiles, bool>(TachoCardFiles.EF_Card_Download_Driver, true),
            new KeyValuePair<TachoCardFiles, bool>(TachoCardFiles.EF_Driving_Licence_Info, true),
            new KeyValuePair<TachoCardFiles, bool>(TachoCardFiles.EF_Events_Data, true),
            new KeyValuePair<TachoCardFiles, bool>(TachoCardFiles.EF_Faults_Data, true),
            new KeyValuePair<TachoCardFiles, bool>(TachoCardFiles.EF_Driver_Activity_Data, true),
            new KeyValuePair<TachoCardFiles, bool>(TachoCardFiles.EF_Vehicles_Used, true),
            new KeyValuePair<TachoCardFiles, bool>(TachoCardFiles.EF_Places, true),
            new KeyValuePair<TachoCardFiles, bool>(TachoCardFiles.EF_Current_Usage, true),
            new KeyValuePair<TachoCardFiles, bool>(TachoCardFiles.EF_Control_Activity_Data, true),
            new KeyValuePair<TachoCardFiles, bool>(TachoCardFiles.EF_Specific_Conditions, true),
        };

        public static byte[] WriteDownloadFile(Dictionary<ushort, byte[]> card, IEnumerable<KeyValuePair<TachoCardFiles, bool>> order = null)
        {
            var fileName = Path.GetTempFileName();
            using (var writer = new DDDWriter(fileName))
            {
                foreach (var file in order ?? ReadingOrder)
                {
                    var info = new SmartCardFileInfo { Id = file.Key, Name = file.Key.ToString() };
                    writer.Write(info, card[(ushort)file.Key], addTags: true);
                    if (file.Value)
                        writer.Write(info, new byte[128], addTags: false);
                }
                writer.Complete();
            }
            var bytes = File.ReadAllBytes(fileName);
            File.Delete(fileName);
            return bytes;
        }
    }
}
