/*
 * Extension readers on PartitionItemReadingContext pull typed values from context.Stream for the
 * OnRead methods. Raw bytes come straight from the stream, while strings, times, shorts, odometer
 * values, equipment types and BCD are decoded by context.Converter. An exception type also records
 * a file position.
 */
using System;
using System.Text;
using System.IO;
using EvvaZa.Services.ASN;

namespace EvvaZa.Services
{
    public class DDDFileReadingException : Exception
    {
        /// <summary>
        /// Keeps the caller-supplied stream position alongside the message.
        /// </summary>
        public DDDFileReadingException(string message, long filePosition) : base(message)
        {
            FilePosition = filePosition;
        }

        public long FilePosition { get; set; }
    }

    
    public static class PartitionItemReadingContextExtenstion
    {
        public static string ReadString(this PartitionItemReadingContext context, int length)
        {
           return context.Converter.GetString(context.Stream, length);
        }

        public static DateTime ReadTimeReal(this PartitionItemReadingContext context)
        {
            return context.Converter.ToTimeReal(context.Stream);
        }

        public static int ReadByte(this PartitionItemReadingContext context)
        {
           // Returns 0 to 255, or -1 at end of stream, straight from the stream.
           return context.Stream.ReadByte();
        }

        public static byte[] ReadBytes(this PartitionItemReadingContext context, int length)
        {
            // Allocates exactly length bytes and fills them from the stream. A length of 0 yields
            // an empty array.
            var bytes =  new byte[length];
            context.Stream.Read(bytes, 0, length);
            return bytes;
        }
        public static short ReadShort(this PartitionItemReadingContext context)
        {
          return context.Converter.GetShort(context.Stream);
        }

        public static Int32 ReadOdometer(this PartitionItemReadingContext context)
        {
           return context.Converter.GetIntegerFrom3Bytes(context.Stream);
        }

        public static EquipmentType ReadEquipmentType(this PartitionItemReadingContext context)
        {
            // The byte cast turns an end-of-stream -1 into 255 before the converter sees it.
            return context.Converter.GetEquipmentType((byte)context.Stream.ReadByte());
        }

        public static Int32 ReadBCD(this PartitionItemReadingContext context, int length)
        {
            // Reads length raw bytes, then lets the converter turn those BCD bytes into an
            // integer.
            byte[] dt = new byte[length];
            context.Stream.Read(dt, 0, dt.Length);
            return context.Converter.ToIntFromBCD(dt);
        }
    }
}
