/*
 * Turns raw tachograph card bytes into .NET values and back. It reads BCD dates, second counts
 * from 1970, 16-, 24- and 32-bit integers, equipment-type codes and cleaned text, and it writes a
 * second count back to four bytes. Each reader has a Stream overload that fills a fixed-size
 * buffer and passes it at index 0 to the byte-array overload, so both paths decode the same way.
 * The only state is the Encoding given to the constructor, which only GetString uses.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace EvvaZa.Services.ASN
{
    public class ASN_1_Converter
    {
        /// <summary>
        /// TimeReal values are counts of seconds added to this UTC instant, so 0 maps to it exactly
        /// and a negative count gives an earlier time.
        /// </summary>
        public static readonly DateTime TimeRealOffSet = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly Encoding encoding;
        public ASN_1_Converter(Encoding encoding)
        {
            this.encoding = encoding;
        }


        public DateTime ToDatef(Stream stream)
        {
            byte[] buffer = new byte[4];
            stream.Read(buffer, 0, buffer.Length);
            return ToDatef(buffer);
        }
        /// <summary>
        /// Expects at least four bytes: two BCD bytes of year, then one of month and one of day.
        /// For example, 0x12 0x34 0x05 0x09 gives year 1234, month 5, day 9. The DateTime
        /// constructor throws ArgumentOutOfRangeException for month 0 or for a day the month lacks,
        /// and the result has Kind Unspecified.
        /// </summary>
        public DateTime ToDatef(byte[] rawData)
        {
            // Год – BCD 2 байта
            byte[] yearBcd = new byte[2];
            yearBcd[0] = rawData[0];
            yearBcd[1] = rawData[1];

            int year = ToIntFromBCD(yearBcd);

            // Месяц – BCD 1 байт от 1, 12
            byte[] monthBcd = new byte[1];
            monthBcd[0] = rawData[2];
            int month = ToIntFromBCD(monthBcd);

            // День – BCD 1 байт от 01, 28, 29, 30 или 31
            byte[] dayBcd = new byte[1];
            dayBcd[0] = rawData[3];
            int day = ToIntFromBCD(dayBcd);

            return new DateTime(year, month, day);
        }
        public int ToIntFromBCD(byte[] bcd)
        {
            int value = 0;
            for (int i = 0; i < bcd.Length; i++)
            {
                int v = ToIntFromBCD(bcd[i]);

                // Each byte holds two decimal digits, so earlier bytes weigh more by powers of
                // 100. For 0x12 0x34 the loop adds 12*100 and then 34*1, giving 1234; an empty
                // array gives 0.
                value += v * (int)Math.Pow(100, bcd.Length - i - 1);
            }
            return value;
        }
        public int ToIntFromBCD(byte bcd)
        {
            // The high nibble is the tens digit and the low nibble the units, so 0x47 gives 4*10+7
            // = 47.
            return (bcd >> 4) * 10 + (bcd & 0x0F);
        }


        public DateTime ToTimeReal(Stream stream)
        {
            // GetInteger reads four bytes as a signed second count, which is added to
            // TimeRealOffSet.
            return TimeRealOffSet + TimeSpan.FromSeconds(GetInteger(stream));
        }
        public DateTime ToTimeReal(byte[] rawData, int startIndex)
        {
            return TimeRealOffSet + TimeSpan.FromSeconds(GetInteger(rawData, startIndex));
        }

        public int GetIntegerFrom3Bytes(Stream stream)
        {
            byte[] buffer = new byte[3];
            stream.Read(buffer, 0, buffer.Length);
            return GetIntegerFrom3Bytes(buffer, 0);
        }
        public int GetInteger(Stream stream)
        {
            byte[] buffer = new byte[4];
            stream.Read(buffer, 0, buffer.Length);
            return GetInteger(buffer, 0);
        }
        public int GetInteger(byte[] rawData, int startIndex)
        {
            if (object.ReferenceEquals(rawData, null))
                throw new ArgumentNullException(nameof(rawData));
            if (startIndex < 0 || rawData.Length < startIndex + 4)
                throw new ArgumentOutOfRangeException(nameof(startIndex));

            // On little-endian hosts the first byte is the most significant, so 00 00 01 00 gives
            // 256, and a first byte of 0x80 or above gives a negative int.
            return BitConverter.IsLittleEndian ?
                (rawData[startIndex + 0] << 24) | (rawData[startIndex + 1] << 16) | (rawData[startIndex + 2] << 8) | (rawData[startIndex + 3]) :
                (rawData[startIndex + 3] << 24) | (rawData[startIndex + 2] << 16) | (rawData[startIndex + 1] << 8) | (rawData[startIndex + 0]);
        }

        public int GetIntegerFrom3Bytes(byte[] rawData, int startIndex)
        {
            if (object.ReferenceEquals(rawData, null))
                throw new ArgumentNullException(nameof(rawData));
            if (startIndex < 0 || rawData.Length < startIndex + 3)
                throw new ArgumentOutOfRangeException(nameof(startIndex));

            // Both branches put the three bytes most significant first, so 01 02 03 gives 0x010203
            // = 66051 on any host. The result is never negative because the top byte stays zero.
            return BitConverter.IsLittleEndian ?
                                (rawData[startIndex + 0] << 16) | (rawData[startIndex + 1] << 8) | (rawData[startIndex + 2]) :
                                (rawData[startIndex + 0] << 16) | (rawData[startIndex + 1] << 8) | (rawData[startIndex + 2]);
        }
        internal byte[] FromTimeReal(DateTime dateTime)
        {
            // Convert.ToInt32 rounds fractional seconds to the nearest integer and throws
            // OverflowException when the span falls outside the int range.
            return FromInteger(Convert.ToInt32((dateTime - TimeRealOffSet).TotalSeconds));
        }

        private byte[] FromInteger(int intValue)
        {
            // Lays out the bytes so that GetInteger on the same host reads the value back; on
            // little-endian hosts 256 becomes 00 00 01 00.
            return BitConverter.IsLittleEndian ?
                new byte[] { (byte)(intValue >> 24), (byte)(intValue >> 16), (byte)(intValue >> 8), (byte)(intValue) } :
                new byte[] { (byte)intValue, (byte)(intValue >> 8), (byte)(intValue >> 16), (byte)(intValue >> 24) };
        }


        public short GetShort(Stream stream)
        {
            byte[] buffer = new byte[2];
            stream.Read(buffer, 0, 2);
            return GetShort(buffer, 0);
        }
        public short GetShort(byte[] rawData, int startIndex)
        {
            if (object.ReferenceEquals(rawData, null))
                throw new ArgumentNullException(nameof(rawData));
            if (startIndex < 0 || rawData.Length < startIndex + 2)
                throw new ArgumentOutOfRangeException(nameof(startIndex));
            // Big-endian on little-endian hosts. The cast to short makes 0xFF 0xFF read as -1
            // rather than 65535.
            return (BitConverter.IsLittleEndian) ?
                (short)((rawData[startIndex + 0] << 8) | (rawData[startIndex + 1])) :
                (short)((rawData[startIndex + 1] << 8) | (rawData[startIndex + 0]));
        }

        public EquipmentType GetEquipmentType(Stream stream)
        {
            return GetEquipmentType((byte)stream.ReadByte());
        }
        public EquipmentType GetEquipmentType(byte[] rawData, int startIndex)
        {
            if (object.ReferenceEquals(rawData, null))
                throw new ArgumentNullException(nameof(rawData));
            if (rawData.Length < startIndex)
                throw new ArgumentOutOfRangeException(nameof(startIndex));

            return GetEquipmentType(rawData[startIndex]);
        }
        public EquipmentType GetEquipmentType(byte data)
        {
            EquipmentType equipmentType = (EquipmentType)data;
            // Only raw values 1 through 4 are accepted; any other byte throws
            // TachoCardReaderException, whose message shows the cast value.
            if (data > 0x04 || data < 0x01)
                throw new TachoCardReaderException(string.Format("Ошибка конвертирования типа оборудования {0}. Ожидаются значения от {1} до {2}.", equipmentType, EquipmentType.DriverCard, EquipmentType.CompanyCard));
            return equipmentType;
        }

        public string GetString(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            stream.Read(buffer, 0, count);
            return GetString(buffer, 0, count);
        }
        public string GetString(byte[] buffer, int startIndex, int count)
        {
            if (object.ReferenceEquals(buffer, null))
                throw new ArgumentNullException(nameof(buffer));

            // A zero or negative count is rejected, so the Stream overload called with count 0
            // throws instead of returning an empty string.
            if (startIndex < 0 || count <= 0 || buffer.Length < startIndex + count)
                throw new ArgumentOutOfRangeException("startIndex&&count");

            // Decodes with the constructor's Encoding and trims. It then replaces each character
            // that is not a word character, dot, at sign or hyphen with a space and trims again,
            // so "AB,CD;" becomes "AB CD".
            string result = encoding.GetString(buffer, startIndex, count).Trim();
            return Regex.Replace(result, @"[^\w\.@-]", " ", RegexOptions.Compiled).Trim();
        }
    }
}
