/*
 * Captures a raw signature block as bytes: OnRead allocates a new array of fileInfo.Size bytes
 * (128 per ItemFileInfo) and fills it straight from the stream, with no decoding. SignatureData is
 * written to XML as a hexBinary element.
 */
using System.Xml.Serialization;
using System.IO;
using System.IO.Compression;

namespace EvvaZa.Services.EF
{
    public class Signature : PartitionItem
    {
        [XmlElement(DataType = "hexBinary")]
        public byte[] SignatureData
        {
            get;set;
        }

        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Name = "Signature" ,
            Size = 128               
        };
        public Signature() 
            : base( ItemFileInfo )
        {
        }

        public override bool OnRead(PartitionItemReadingContext context)
        {
           byte[] arr = new byte[fileInfo.Size];
           context.Stream.Read(arr,0, fileInfo.Size);
           SignatureData = arr; 
           return true;
        }
    }
}
