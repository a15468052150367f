using System;
using System.IO;
using EvvaZa.Services.ASN;
namespace EvvaZa.Services.EF
{
    using System.Collections.Generic;

    /// <summary>
    /// context for read smart card data
    /// </summary>
    public class ReadingContext
    {
        private Dictionary<TachoCardFiles, IEF> eFList;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="eFList">list for TachoCardFiles</param>
        /// <param name="converter">Converter</param>
        /// <param name="stream">Source stream</param>
        /// <param name="dddFileDesc">File description from metadata</param>
        /// <param name="efDataSize">Data size for EF</param>
        public ReadingContext(Dictionary<TachoCardFiles, IEF> eFList, ASN_1_Converter converter, Stream stream, DDDFileDescription dddFileDesc, ushort efDataSize)
        {
            this.eFList = eFList;
            this.Converter = converter;
            this.Stream = stream;
            this.Desc = dddFileDesc;
            WarningList = new List<string>();
            this.DataSize = efDataSize;
        }

        /// <summary>
        /// List for warnings
        /// </summary>
        public IList<string> WarningList { get; private set; }

        /// <summary>
        /// Converter
        /// </summary>
        public ASN_1_Converter Converter { get; private set; }

        /// <summary>
        /// Source stream in wich we will read
        /// </summary>
        public Stream Stream { get; private set; }

        /// <summary>
        /// Get EF for ID
        /// </summary>
        /// <param name="id">EF id</param>
        /// <returns>IEF</returns>
        internal IEF GetEF(TachoCardFiles id)
        {
            // Throws KeyNotFoundException when the id was not registered in the dictionary.
            return eFList[id];
        }

        /// <summary>
        /// DDD Dile metainfo
        /// </summary>
        public DDDFileDescription Desc {get; set;}
        /// <summary>
        /// Part data size
        /// </summary>
        public ushort DataSize { get; set; }
        /// <summary>
        /// Read date and time
        /// </summary>
        /// <returns></returns>
        internal DateTime ReadTimeReal()
        {
            return Converter.ToTimeReal(Stream);
        }
        /// <summary>
        /// Read byte
        /// </summary>
        /// <returns>byte</returns>
        internal int ReadByte()
        {
           // Returns -1 at end of stream instead of throwing, so a truncated file yields -1
           // values.
           return Stream.ReadByte();
        }

        /// <summary>
        /// Read string for specific length
        /// </summary>
        /// <param name="p">String length</param>
        /// <returns>Result string</returns>
        internal string ReadString(int length)
        {
           return Converter.GetString(Stream, length);
        }
        /// <summary>
        /// Read signed short value
        /// </summary>
        /// <returns></returns>
        internal short ReadShort()
        {
           return Converter.GetShort(Stream);
        }
        /// <summary>
        /// Read and convert BCD to integer
        /// </summary>
        /// <param name="length">Reading length</param>
        /// <returns>integer value</returns>
        internal int ReadBCD(int length)
        {
            byte[] btr = new byte[length];
            // The byte count returned by Stream.Read is not checked, so a short read leaves
            // trailing zero bytes in the buffer.
            Stream.Read(btr, 0, btr.Length);
            return Converter.ToIntFromBCD(btr);
        }
        /// <summary>
        /// Read integer from 3 bytes (odometer etc)
        /// </summary>
        /// <returns>integer value</returns>
        internal int  ReadOdometer()
        {
            return Converter.GetIntegerFrom3Bytes(Stream);
        }
    }
}
