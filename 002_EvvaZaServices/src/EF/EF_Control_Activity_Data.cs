/*
 * Reads the driver card's last control into a single ControlActivityRecord, pulling each field in
 * turn from the reading context's stream.
 */
namespace EvvaZa.Services.EF
{
    /// <summary>
    /// The last control of the driver card: one 46-byte control activity record.
    /// </summary>
    public class EF_Control_Activity_Data : PartitionItem
    {
        /// <summary>
        /// The 46 bytes break down as 1 + 4 + 1 + 1 + 16 + 1 + 14 + 4 + 4, with each TimeReal
        /// taking 4 bytes.
        /// </summary>
        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Id = TachoCardFiles.EF_Control_Activity_Data,
            Name = "EF_Control_Activity_Data",
            Size = 46
        };

        public EF_Control_Activity_Data()
            : base(ItemFileInfo)
        {
        }

        public ControlActivityRecord ControlActivityRecord { get; set; }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            var record = new ControlActivityRecord();
            record.ControlType = context.ReadByte();
            record.ControlTime = context.ReadTimeReal();
            record.CardType = context.ReadByte();
            record.CardIssuingMemberState = context.ReadByte();
            record.CardNumber = context.ReadString(16);
            record.VehicleRegistrationNation = context.ReadByte();
            record.VehicleRegistrationNumber = context.ReadString(14);
            record.ControlDownloadPeriodBegin = context.ReadTimeReal();
            record.ControlDownloadPeriodEnd = context.ReadTimeReal();
            // The record is stored only after every field has been read, so a read that throws
            // leaves the earlier ControlActivityRecord in place.
            ControlActivityRecord = record;
            return true;
        }
    }
}
