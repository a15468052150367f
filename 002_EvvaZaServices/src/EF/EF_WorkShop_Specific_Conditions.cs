/*
 * Reads a workshop specific-conditions section that must be exactly 10 bytes: two records, each a
 * time followed by one condition byte. Any other DataSize adds a warning and returns false without
 * reading. The warning is built from the SmartCardFiles entry and the stream position and length.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
namespace EvvaZa.Services.EF
{
    public class EF_WorkShop_Specific_Conditions : IEF
    {
        public List<WorkShopSpecificConditionRecord> SpecificConditionRecords = new List<WorkShopSpecificConditionRecord>();
        public override bool Read(ReadingContext context)
        {
            var fileStat = SmartCardFiles.EF_WorkShop_Specific_Conditions;
            if (context.DataSize != 10)
            {
                context.WarningList.Add(string.Format("Размер раздела выходит за границы файла. Раздел: {0:X} [{1} bytes]. Позиция в файле: {2} [{3} bytes].",
                    fileStat.Id, fileStat.Size, context.Stream.Position, context.Stream.Length));
                return false;
            }

            // The list is replaced, not appended to. Initializers run top to bottom, so the stream
            // is read as time, byte, time, byte: 2 × (4 + 1) = 10 bytes.
            this.SpecificConditionRecords = new List<WorkShopSpecificConditionRecord>(new WorkShopSpecificConditionRecord[]
            {
               new WorkShopSpecificConditionRecord()
               {
                   EntryTime = context.ReadTimeReal(),
                   SpecificConditionType = context.ReadByte(),
               },
               new WorkShopSpecificConditionRecord()
               {
                     EntryTime =  context.ReadTimeReal(),
                     SpecificConditionType = context.ReadByte(),
               }
            });
           
            return true;
        }
    }
    public class WorkShopSpecificConditionRecord
    {
        [XmlAttribute]
        public DateTime EntryTime;
        [XmlAttribute]
        public int SpecificConditionType;
    }
}
