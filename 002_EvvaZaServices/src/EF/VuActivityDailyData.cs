/*
 * Decodes a list of activity changes: a signed 16-bit count, then one 2-byte word per change. The
 * top five bits of each word carry slot, status and activity flags, and the low 11 bits give
 * minutes. Each word becomes an ActivityChangeInfo appended to records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections.Specialized;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    public class VuActivityDailyData : PartitionItem
    {
        static int slotBitMask = 0x8000; //0b1000000000000000;
        static int statusBitMask = 0x4000; //0b0100000000000000;
        static int drivingStatusBitMask = 0x2000; //0b0010000000000000;
        static int activityBitMask1 = 0x1000; //0b0001000000000000;
        static int activityBitMask2 = 0x800; //0b0000100000000000;
        


        public List<ActivityChangeInfo> records = new List<ActivityChangeInfo>();

        [XmlAttribute] 
        public int noOfActivityChanges
        {
            get; set;
        }


        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Name = "VuActivityDailyData" ,
            Size = 0x01               
        };
        public VuActivityDailyData() 
            : base( ItemFileInfo )
        {
        }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            // разное int16 с переворачиванием...
            noOfActivityChanges = context.ReadShort();
            for (int i = 0; i < noOfActivityChanges; i++)
            {
                byte[] timeBuf = new byte[4];
                // The two bytes are stored swapped, so on a little-endian machine BitConverter
                // yields first byte × 256 + second byte; the upper two buffer bytes stay zero.
                context.Stream.Read(timeBuf, 1, 1);
                context.Stream.Read(timeBuf, 0, 1);
                int time = BitConverter.ToInt32(timeBuf, 0);
                BitVector32 data = new BitVector32(time);
               ActivityChangeInfo record = new ActivityChangeInfo(){ Slot= data[slotBitMask] ? 1 : 0, 
                   DrivingStatus = data[statusBitMask] ? 1 : 0, 
                   CardStatus = data[drivingStatusBitMask] ? 1 : 0 };
                
                // Bits 0x1000 and 0x800 form a two-bit activity code, equal to (word >> 11) & 3.
                if (data[activityBitMask1] && data[activityBitMask2])
                    record.Activity = 3;
                else if (data[activityBitMask1] && !data[activityBitMask2])
                    record.Activity = 2;
                else if (!data[activityBitMask1] && data[activityBitMask2])
                    record.Activity = 1;
                else
                    record.Activity = 0;
                // Clearing the five flag bits leaves only the minutes. For example, bytes 0x98
                // 0x3C give 0x983C: Slot 1, Activity 3, and 0x3C = 60 minutes, so TimeOfChange is
                // one hour.
                data[slotBitMask] = false;
                data[statusBitMask] = false;
                data[drivingStatusBitMask] = false;
                data[activityBitMask1] = false;
                data[activityBitMask2] = false;

                record.TimeOfChange = TimeSpan.FromMinutes(data.Data);
                this.records.Add(record);
            }
                

            return true;
        }
    }
}
