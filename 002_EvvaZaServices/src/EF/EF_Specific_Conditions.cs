using System.Collections.Generic;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    /// <summary>
    /// Specific conditions of a driver card: 56 records of 5 bytes, 280 in all.
    /// </summary>
    public class EF_Specific_Conditions : PartitionItem
    {
        [XmlArrayItem("SpecificConditionRecord"), XmlArray("SpecificConditionRecords")]
        public List<SpecificConditionRecord> SpecificConditionRecords = new List<SpecificConditionRecord>();

        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Id = TachoCardFiles.EF_Specific_Conditions,
            Name = "EF_Specific_Conditions",
            Size = 280
        };

        public EF_Specific_Conditions()
            : base(ItemFileInfo)
        {
        }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            for (int i = 0; i < fileInfo.Size / SpecificConditionRecord.ItemFileInfo.Size; i++)
            {
                var re = new SpecificConditionRecord();
                if (!re.Read(context))
                    return false;
                SpecificConditionRecords.Add(re);
            }
            return true;
        }
    }
}
