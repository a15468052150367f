/*
 * Models the sections of a tachograph card download and reads each one in turn from a shared
 * stream, so every read moves the position the next section starts from. IEF subclasses override
 * Read(ReadingContext) and report success as a bool. Some of them check the remaining or declared
 * size first and add a formatted warning to context.WarningList on failure. PartitionItem
 * subclasses pass a static SmartCardFileInfo descriptor to their base and fill their fields in
 * OnRead. EF_Application_Identification reads a header, copies the card type into context.Desc,
 * then picks a card-specific follow-up section. DFTachograph collects the sections, the warnings
 * and the file description under one XML root.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    /// <summary>
    /// A section read by DDDReader's section reader. XmlSerializer writes a list of them only when
    /// the concrete classes are declared here.
    /// </summary>
    [XmlInclude(typeof(EF_Application_Identification)), XmlInclude(typeof(EF_Application_Identification_Header)),
     XmlInclude(typeof(EF_Application_Identification_Driver)), XmlInclude(typeof(EF_Application_Identification_Workshop)),
     XmlInclude(typeof(EF_Application_Identification_Control)), XmlInclude(typeof(EF_Application_Identification_Company)),
     XmlInclude(typeof(EF_Card_Download)), XmlInclude(typeof(EF_Company_Activity_Data)), XmlInclude(typeof(EF_Controller_Activity_Data)),
     XmlInclude(typeof(EF_Archive_Requests)), XmlInclude(typeof(EF_Calibration)), XmlInclude(typeof(EF_Cert_Request)),
     XmlInclude(typeof(EF_Temporary_Cert)), XmlInclude(typeof(EF_VU_Cert)), XmlInclude(typeof(EF_VU_Cert_Request)),
     XmlInclude(typeof(EF_WorkShop_Specific_Conditions))]
    public class IEF
    {
        /// <summary>
        /// The base reports failure, so any subclass that does not override Read is treated as
        /// unreadable.
        /// </summary>
        public virtual bool Read(ReadingContext context)
        {
            return false;
        }
    }

    /// <summary>
    /// Workshop card calibration section: a 3-byte header (a short total count and a byte pointer),
    /// then fixed-size calibration records that fill the rest of the section.
    /// </summary>
    public class EF_Calibration : IEF
    {
        /// <summary>
        /// The header is the short CalibrationTotalNumber plus the byte
        /// CalibrationPointerNewestRecord. RecordSize must equal the bytes the loop below consumes
        /// per record, or every later record is read at a shifted offset.
        /// </summary>
        public const byte HeaderSize = 3;
        public const byte RecordSize = 105;

        [XmlAttribute]
        public int CalibrationTotalNumber { get; set; }
        [XmlAttribute]
        public int CalibrationPointerNewestRecord { get; set; }

        /// <summary>
        /// The number of records comes from context.DataSize, not from CalibrationTotalNumber, so
        /// every record the section physically holds is read.
        /// </summary>
        public override bool Read(ReadingContext context)
        {
            var sfi = SmartCardFiles.EF_Calibration;
            // The body after the header must be a whole number of records. DataSize 213 gives 210
            // % 105 = 0 and passes. DataSize 110 gives 2 and is rejected. DataSize 0 gives -3 %
            // 105 = -3 in C#, so it is rejected too.
            if (((context.DataSize - HeaderSize) % RecordSize) != 0)
            {
                context.WarningList.Add(string.Format("Не верный размер раздела. Размер раздела должен быть кратный {4}. Раздел: {0:X} [{1} bytes]. Позиция в файле: {2} [{3} bytes].", sfi.Id, sfi.Size, context.Stream.Position, context.Stream.Length, RecordSize));
                return false;
            }

            // Header fields are read before the loop because the records start right after them in
            // the stream.
            CalibrationTotalNumber = context.ReadShort();
            CalibrationPointerNewestRecord = context.ReadByte();

            // For example, DataSize 213 gives (213 - 3) / 105 = 2 records, and DataSize 3 gives 0,
            // leaving only the header read.
            var numberOfRecords = (context.DataSize - HeaderSize) / RecordSize;

            // Fields are read strictly in layout order. Reordering or resizing any read here
            // changes RecordSize and shifts every following record.
            for (var i = 0; i < numberOfRecords; i++)
            {
                var record = new WorkshopCardCalibrationRecord();
                record.CalibrationPurpose = context.ReadByte();
                record.VehicleIdentificationNumber = context.ReadString(17);
                record.VehicleRegistrationNation = context.ReadByte();
                record.VehicleRegistrationNumber = context.ReadString(14);
                record.WVehicleCharacteristicConstant = context.ReadShort();
                record.KConstantOfRecordingEquipment = context.ReadShort();
                record.LTyreCircumference = context.ReadShort();
                record.TyreSize = context.ReadString(15);
                record.AuthorisedSpeed = context.ReadByte();
                record.OldOdometerValue = context.ReadOdometer();
                record.NewOdometerValue = context.ReadOdometer();
                record.OldTimeValue = context.ReadTimeReal();
                record.NewTimeValue = context.ReadTimeReal();
                record.NextCalibrationDate = context.ReadTimeReal();
                record.VUPartNumber = context.ReadString(16);
                record.VUSerialNumber = context.ReadString(8);
                record.SensorSerialNumber = context.ReadString(8);

                WorkshopCardCalibrationRecords.Add(record);
            }

            return true;
        }

        /// <summary>
        /// Public field initialised at construction, so it is never null. A second Read on the same
        /// instance appends to the records already there.
        /// </summary>
        public List<WorkshopCardCalibrationRecord> WorkshopCardCalibrationRecords = new List<WorkshopCardCalibrationRecord>();

        /// <summary>
        /// One calibration entry, holding the values read in order from 105 bytes of the section.
        /// </summary>
        public sealed class WorkshopCardCalibrationRecord
        {
            [XmlAttribute]
            public int CalibrationPurpose { get; set; }

            [XmlAttribute]
            public string VehicleIdentificationNumber { get; set; }

            [XmlAttribute]
            public int VehicleRegistrationNation { get; set; }

            [XmlAttribute]
            public string VehicleRegistrationNumber { get; set; }

            [XmlAttribute]
            public short WVehicleCharacteristicConstant { get; set; }

            [XmlAttribute]
            public short KConstantOfRecordingEquipment { get; set; }

            [XmlAttribute]
            public short LTyreCircumference { get; set; }

            [XmlAttribute]
            public string TyreSize { get; set; }

            [XmlAttribute]
            public int AuthorisedSpeed { get; set; }

            [XmlAttribute]
            public int OldOdometerValue { get; set; }

            [XmlAttribute]
            public int NewOdometerValue { get; set; }

            [XmlAttribute]
            public System.DateTime OldTimeValue { get; set; }

            [XmlAttribute]
            public System.DateTime NewTimeValue { get; set; }

            [XmlAttribute]
            public System.DateTime NextCalibrationDate { get; set; }

            [XmlAttribute]
            public string VUPartNumber { get; set; }

            [XmlAttribute]
            public string VUSerialNumber { get; set; }

            [XmlAttribute]
            public string SensorSerialNumber { get; set; }
        }
    }

    /// <summary>
    /// Driving licence section read through the PartitionItem path, filling three public fields
    /// instead of properties.
    /// </summary>
    public class EF_CardDrivingLicenceInformation : PartitionItem
    {
        [XmlAttribute]
        public string DrivingLicenceIssuingAuthority;
        [XmlAttribute]
        public int DrivingLicenceIssuingNation;
        [XmlAttribute]
        public string DrivingLicenceNumber;

        public EF_CardDrivingLicenceInformation() : base(ItemFileInfo)
        {
        }

        /// <summary>
        /// Static, so every instance passes the same id, name and 53-byte size to the base
        /// constructor.
        /// </summary>
        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo
        {
            Id = TachoCardFiles.EF_Driving_Licence_Info,
            Name = "EF_CardDrivingLicenceInformation",
            Size = 53
        };

        /// <summary>
        /// The reads consume 36 + 1 + 16 = 53 bytes, matching the declared Size.
        /// </summary>
        public override bool OnRead(PartitionItemReadingContext context)
        {
            DrivingLicenceIssuingAuthority = context.Converter.GetString(context.Stream, 36);
            // Stream.ReadByte returns -1 at end of stream, and that value would be stored as the
            // nation.
            DrivingLicenceIssuingNation = context.Stream.ReadByte();
            DrivingLicenceNumber = context.Converter.GetString(context.Stream, 16);
            return true;
        }
    }

    // Следующая загрузка
    public class EF_Card_Download : IEF
    {
        /// <summary>
        /// The only field of this section, read as one short.
        /// </summary>
        [XmlAttribute]
        public int NoOfCalibrationsSinceDownload { get; set; }


        /// <summary>
        /// Uses SmartCardFiles.EF_Card_Download.Size for the bounds check, then reads a single
        /// short.
        /// </summary>
        public override bool Read(ReadingContext context)
        {
            var sfi = SmartCardFiles.EF_Card_Download;

            // Reading goes on only when strictly more than Size bytes remain. With Size 2, exactly
            // 2 remaining bytes are rejected.
            if (((context.Stream.Length - context.Stream.Position) <= sfi.Size))
            {
                context.WarningList.Add(string.Format("Размер раздела выходит за границы файла. Раздел: {0:X} [{1} bytes]. Позиция в файле: {2} [{3} bytes].", sfi.Id, sfi.Size, context.Stream.Position, context.Stream.Length));
                return false;
            }

            NoOfCalibrationsSinceDownload = context.ReadShort();

            return true;
        }
    }

    /// <summary>
    /// Driver card application identification read in one pass, including the equipment type and
    /// structure version that EF_Application_Identification_Header reads separately on the IEF
    /// path.
    /// </summary>
    public class EF_DriverCardApplicationIdentification : PartitionItem
    {
        public EF_DriverCardApplicationIdentification() : base(ItemFileInfo)
        {
        }

        /// <summary>
        /// Same id, name and size as the descriptor of EF_Application_Identification_Driver_new,
        /// which wraps this class.
        /// </summary>
        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo
        {
            Id = TachoCardFiles.EF_Application_Identification,
            Name = "EF_Application_Identification_Driver",
            Size = 10
        };

        [XmlAttribute]
        public ASN.EquipmentType TypeOfTachographCardId { get; set; }

        [XmlAttribute]
        public string CardStructureVersion { get; set; }

        [XmlAttribute]
        public int NoOfEventsPerType { get; set; }

        [XmlAttribute]
        public int NoOfFaultsPerType { get; set; }

        [XmlAttribute]
        public int ActivityStructureLength { get; set; }

        [XmlAttribute]
        public int NoOfCardVehicleRecords { get; set; }

        [XmlAttribute]
        public int NoOfCardPlaceRecords { get; set; }

        /// <summary>
        /// After the type and the 2-character version, the counts take 1 + 1 + 2 + 2 + 1 = 7 bytes,
        /// in this order.
        /// </summary>
        public override bool OnRead(PartitionItemReadingContext context)
        {
            TypeOfTachographCardId = context.ReadEquipmentType();
            CardStructureVersion = context.ReadString(2);
            NoOfEventsPerType = context.ReadByte();
            NoOfFaultsPerType = context.ReadByte();
            ActivityStructureLength = context.ReadShort();
            NoOfCardVehicleRecords = context.ReadShort();
            NoOfCardPlaceRecords = context.ReadByte();

            return true;
        }
    }

    /// <summary>
    /// Certificate request section kept as raw bytes, serialised as hexBinary.
    /// </summary>
    public class EF_VU_Cert_Request : IEF
    {
        [XmlElement(DataType = "hexBinary")]
        public byte[] CACertificateGost { get; set; }

        public override bool Read(ReadingContext context)
        {
            var sfi = SmartCardFiles.EF_VU_Cert_Request;

            if (((context.Stream.Length - context.Stream.Position) <= sfi.Size))
            {
                context.WarningList.Add(string.Format("Размер раздела выходит за границы файла. Раздел: {0:X} [{1} bytes]. Позиция в файле: {2} [{3} bytes].", sfi.Id, sfi.Size, context.Stream.Position, context.Stream.Length));
                return false;
            }

            // The buffer length is the section size from SmartCardFiles, so the XML always holds
            // that many bytes.
            CACertificateGost = new byte[sfi.Size];
                
            context.Stream.Read(CACertificateGost, 0, sfi.Size);

            return true;
        }
    }

    /// <summary>
    /// Holds two consecutive 1024-byte certificate blocks, CA first and VU second. Swapping the two
    /// reads swaps their contents.
    /// </summary>
    public class EF_VU_Cert : IEF
    {
        [XmlElement(DataType = "hexBinary")]
        public byte[] CACertificateGOST { get; set; }

        [XmlElement(DataType = "hexBinary")]
        public byte[] VUCertificateGOST { get; set; }

        public override bool Read(ReadingContext context)
        {
            var sfi = SmartCardFiles.EF_VU_Cert;

            if (((context.Stream.Length - context.Stream.Position) <= sfi.Size))
            {
                context.WarningList.Add(string.Format("Размер раздела выходит за границы файла. Раздел: {0:X} [{1} bytes]. Позиция в файле: {2} [{3} bytes].", sfi.Id, sfi.Size, context.Stream.Position, context.Stream.Length));
                return false;
            }

            // Each block is exactly 1024 bytes, and the second read starts where the first ended.
            CACertificateGOST = new byte[1024];
            context.Stream.Read(CACertificateGOST, 0, 1024);

            VUCertificateGOST = new byte[1024];
            context.Stream.Read(VUCertificateGOST, 0, 1024);

            return true;
        }
    }

    /// <summary>
    /// Company activity section: a 2-byte newest-record pointer followed by 46-byte control
    /// records, counted from DataSize.
    /// </summary>
    public class EF_Company_Activity_Data : IEF
    {
        public const int HeaderSize = 2;
        public const int RecordSize = 46;

        [XmlAttribute]
        public int CompanyPointerNewestRecord { get; set; }

        public override bool Read(ReadingContext context)
        {
            var sfi = SmartCardFiles.EF_Company_Activity_Data;

            // DataSize below the header is rejected explicitly. DataSize 94 gives (94 - 2) % 46 =
            // 0 and passes, and DataSize 50 gives 2 and fails.
            if (context.DataSize < HeaderSize || (context.DataSize - HeaderSize)%RecordSize != 0)
            {
                context.WarningList.Add(string.Format("Неверный размер раздела. Размер раздела должен быть кратный {4}. Раздел: {0:X} [{1} bytes]. Позиция в файле: {2} [{3} bytes].", sfi.Id, sfi.Size, context.Stream.Position, context.Stream.Length, RecordSize));
                return false;
            }

            // The pointer is read first because the records follow it directly.
            CompanyPointerNewestRecord = context.ReadShort();

            // For example, DataSize 94 yields 2 records, and DataSize 2 yields 0, leaving only the
            // pointer set.
            var numberOfRecords = (context.DataSize - HeaderSize)/RecordSize;

            // Field order and widths must add up to RecordSize, or later records are misaligned.
            for (var i = 0; i < numberOfRecords; i++)
            {
                var record = new CompanyActivityRecord();
                record.ControlType = context.ReadByte();
                record.ControlTime = context.ReadTimeReal();
                record.CardType = context.ReadByte();
                record.CardIssuingMemberState = context.ReadByte();
                record.CardNumber = context.ReadString(16);
                record.VehicleRegistrationNation = context.ReadByte();
                record.VehicleRegistrationNumber = context.ReadString(14);
                record.ControlDownloadPeriodBegin = context.ReadTimeReal();
                record.ControlDownloadPeriodEnd = context.ReadTimeReal();

                CompanyActivityRecords.Add(record);
            }

            return true;
        }

        /// <summary>
        /// Never null. Records are appended, so reading twice into one instance accumulates both
        /// passes.
        /// </summary>
        public List<CompanyActivityRecord> CompanyActivityRecords = new List<CompanyActivityRecord>();
    }

    /// <summary>
    /// One control entry of the company section. It has the same shape as ControlActivityRecord but
    /// is a separate type.
    /// </summary>
    public sealed class CompanyActivityRecord
    {
        [XmlAttribute]
        public int ControlType { get; set; }
        [XmlAttribute]
        public System.DateTime ControlTime { get; set; }
        [XmlAttribute]
        public int CardType { get; set; }
        [XmlAttribute]
        public int CardIssuingMemberState { get; set; }
        [XmlAttribute]
        public string CardNumber { get; set; }
        [XmlAttribute]
        public int VehicleRegistrationNation { get; set; }
        [XmlAttribute]
        public string VehicleRegistrationNumber { get; set; }
        [XmlAttribute]
        public System.DateTime ControlDownloadPeriodBegin { get; set; }
        [XmlAttribute]
        public System.DateTime ControlDownloadPeriodEnd { get; set; }
    }

    /// <summary>
    /// Root object for XML output, tying the read sections to their warnings and the file
    /// description.
    /// </summary>
    [XmlRoot(ElementName = "DFTachograph")]
    public class DFTachograph
    {
        /// <summary>
        /// XmlSerializer requires a public parameterless constructor to deserialise.
        /// </summary>
        public DFTachograph()
        {
        }

        /// <summary>
        /// Copies both sequences into new lists. warningList is enumerated twice, once by Count and
        /// once by the copy.
        /// </summary>
        public DFTachograph(IEnumerable<IEF> efList, IEnumerable<string> warningList, DDDFileDescription dddFileDesc)
        {
            EFList = new List<IEF>(efList);
            // An empty warning sequence becomes null, so XmlSerializer omits the WarningList
            // element instead of writing an empty one.
            WarningList = warningList.Count() == 0 ? null : new List<string>(warningList);
            Desc = dddFileDesc;
        }

        public List<IEF> EFList { get; set; }
        public List<string> WarningList { get; set; }

        public DDDFileDescription Desc { get; set; }
    }

    /// <summary>
    /// File summary carried alongside the sections. EF_Application_Identification fills the card
    /// type fields through context.Desc while reading.
    /// </summary>
    public class DDDFileDescription
    {
        public string FileName { get; set; }
        public System.DateTime? Date { get; set; }

        /// <summary>
        /// Stored as int. EF_Application_Identification writes it through a byte cast of the
        /// equipment type.
        /// </summary>
        public int TypeOfTachographCardId { get; set; }

        public string TypeOfTachographCard { get; set; }
        public string CardNumber { get; set; }
        public System.DateTime? CardExpiryDate { get; set; }

        public string Holder { get; set; }

        public System.DateTime UploadTime { get; set; }
    }

    /// <summary>
    /// Archive request section, read as one 14-character string after the usual bounds check.
    /// </summary>
    public class EF_Archive_Requests : IEF
    {
        [XmlAttribute]
        public string ArchiveRequests { get; set; }

        public override bool Read(ReadingContext context)
        {
            var sfi = SmartCardFiles.EF_Archive_Requests;

            if (((context.Stream.Length - context.Stream.Position) <= sfi.Size))
            {
                context.WarningList.Add(string.Format("Размер раздела выходит за границы файла. Раздел: {0:X} [{1} bytes]. Позиция в файле: {2} [{3} bytes].", sfi.Id, sfi.Size, context.Stream.Position, context.Stream.Length));
                return false;
            }

            // Exactly 14 characters are read regardless of the declared section size.
            ArchiveRequests = context.ReadString(14);

            return true;
        }
    }

    // Начальные данные
    public sealed class EF_Application_Identification : IEF
    {
        /// <summary>
        /// Set first in Read and kept even when the card-specific read that follows fails.
        /// </summary>
        public EF_Application_Identification_Header Header { get; set; }

        /// <summary>
        /// Typed as IEF so any of the four card-specific classes fits. The XmlInclude list on IEF
        /// lets the serializer write the concrete type.
        /// </summary>
        public IEF Application_Identification { get; set; }

        /// <summary>
        /// Reads in two stages: the header decides which card-specific section follows at the
        /// current stream position.
        /// </summary>
        public override bool Read(ReadingContext context)
        {
            Header = new EF_Application_Identification_Header();

            // Header.Read returns false for any card type outside the four handled below, so
            // nothing after this runs for such cards.
            if (!Header.Read(context))
            {
                return false;
            }

            // The description is updated before the card-specific read, so it names the card type
            // even when that read fails.
            context.Desc.TypeOfTachographCardId = (byte) Header.TypeOfTachographCardId;
            context.Desc.TypeOfTachographCard = Header.TypeOfTachographCard;

            // Each case creates a fresh section, stores it and returns its Read result as the
            // result of this whole section.
            switch (Header.TypeOfTachographCardId)
            {
                case ASN.EquipmentType.DriverCard:
                    Application_Identification = new EF_Application_Identification_Driver();
                    return Application_Identification.Read(context);

                case ASN.EquipmentType.WorkshopCard:
                    Application_Identification = new EF_Application_Identification_Workshop();
                    return Application_Identification.Read(context);

                case ASN.EquipmentType.ControlCard:
                    Application_Identification = new EF_Application_Identification_Control();
                    return Application_Identification.Read(context);

                case ASN.EquipmentType.CompanyCard:
                    Application_Identification = new EF_Application_Identification_Company();
                    return Application_Identification.Read(context);

                // Because Header.Read already rejects other types, only a header that passed is
                // switched on here.
                default:
                    throw new System.NotSupportedException();
            }
        }
    }

    /// <summary>
    /// First part of the application identification: equipment type, 2-character structure version
    /// and a display label derived from the type.
    /// </summary>
    public sealed class EF_Application_Identification_Header : IEF
    {
        [XmlAttribute]
        public ASN.EquipmentType TypeOfTachographCardId { get; set; }

        [XmlAttribute]
        public string TypeOfTachographCard { get; set; }

        [XmlAttribute]
        public string CardStructureVersion { get; set; }

        /// <summary>
        /// Returns false without adding a warning when too few bytes remain or the type is not one
        /// of the four handled card types.
        /// </summary>
        public override bool Read(ReadingContext context)
        {
            // Requires strictly more bytes than the header size from SmartCardFiles.
            if (((context.Stream.Length - context.Stream.Position) <= SmartCardFiles.EF_Application_Identification_Header.Size))
            {
                return false;
            }

            // Type of tachograph card identification
            TypeOfTachographCardId = context.Converter.GetEquipmentType(context.Stream);

            // Card structure version
            CardStructureVersion = context.Converter.GetString(context.Stream, 2);

            // Определение типа карты
            switch (TypeOfTachographCardId)
            {
                // Driver Card
                case ASN.EquipmentType.DriverCard:
                    // The label is Russian display text written to the XML next to the numeric
                    // type. For example, DriverCard gives the driver card label and returns true.
                    TypeOfTachographCard = "Карта водителя";
                    return true;

                // Workshop Card
                case ASN.EquipmentType.WorkshopCard:
                    TypeOfTachographCard = "Карта мастерской";
                    return true;

                // Control Card
                case ASN.EquipmentType.ControlCard:
                    TypeOfTachographCard = "Карта контролера";
                    return true;

                // Company Card
                case ASN.EquipmentType.CompanyCard:
                    TypeOfTachographCard = "Карта предприятия";
                    return true;

                // The type and version have already been read, so the stream has advanced even
                // though false is returned.
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// Driver-specific remainder that follows the header, holding record counts for the driver card
    /// structures.
    /// </summary>
    public sealed class EF_Application_Identification_Driver : IEF
    {
        [XmlAttribute]
        public int NoOfEventsPerType { get; set; }

        [XmlAttribute]
        public int NoOfFaultsPerType { get; set; }

        [XmlAttribute]
        public int ActivityStructureLength { get; set; }

        [XmlAttribute]
        public int NoOfCardVehicleRecords { get; set; }

        [XmlAttribute]
        public int NoOfCardPlaceRecords { get; set; }

        public override bool Read(ReadingContext context)
        {
            // Fails silently, with no warning, when no more than the section size remains.
            if (((context.Stream.Length - context.Stream.Position) <= SmartCardFiles.EF_Application_Identification_Driver.Size))
            {
                return false;
            }

            // Число записей для одного типа событий и неисправностей
            NoOfEventsPerType = context.Stream.ReadByte();
            // Bytes are consumed in order 1 + 1 + 2 + 2 + 1 = 7. Single bytes use Stream.ReadByte
            // and shorts use the converter.
            NoOfFaultsPerType = context.Stream.ReadByte();

            // Длина структуры записей деятельности водителя в штатном режиме
            ActivityStructureLength = context.Converter.GetShort(context.Stream);

            // Число записей для транспортных средств, выбранных водителем
            NoOfCardVehicleRecords = context.Converter.GetShort(context.Stream);

            // Число записей для мест пересечения границ, подтвержденных оператором карты
            NoOfCardPlaceRecords = context.Stream.ReadByte();

            return true;
        }
    }

    /// <summary>
    /// Workshop-specific remainder: the driver fields plus a calibration record count.
    /// </summary>
    public sealed class EF_Application_Identification_Workshop : IEF
    {
        [XmlAttribute]
        public int NoOfEventsPerType { get; set; }

        [XmlAttribute]
        public int NoOfFaultsPerType { get; set; }

        [XmlAttribute]
        public int ActivityStructureLength { get; set; }

        [XmlAttribute]
        public int NoOfCardVehicleRecords { get; set; }

        [XmlAttribute]
        public int NoOfCardPlaceRecords { get; set; }

        [XmlAttribute]
        public int NoOfCalibrationRecords { get; set; }

        public override bool Read(ReadingContext context)
        {
            // Unlike the driver, control and company variants, this one adds a warning before
            // failing.
            if (((context.Stream.Length - context.Stream.Position) <= SmartCardFiles.EF_Application_Identification_Workshop.Size))
            {
                context.WarningList.Add("jjj");

                return false;
            }

            // Число записей для одного типа событий и неисправностей 
            //  Примечание. При формировании результирующего файла мастерской должен использоваться максимально возможный размер записей журнала
            //  событий и неисправностей (20 для событий и 5 для неисправностей).
            NoOfEventsPerType = context.Stream.ReadByte();
            // The workshop layout reads 1 + 1 + 2 + 2 + 1 + 1 = 8 bytes, with the calibration
            // count last.
            NoOfFaultsPerType = context.Stream.ReadByte();

            // Длина структуры записей деятельности мастерской 
            // бит 15..0 = Длина транспортной части файла
            ActivityStructureLength = context.Converter.GetShort(context.Stream);

            // Количество записей для транспортных средств,
            // которые испытывала мастерская.
            // Примечание. При формировании результирующего файла для мастерской должен использоваться максимально возможный размер
            //   записи о транспортном средстве (39).
            NoOfCardVehicleRecords = context.Converter.GetShort(context.Stream);

            // Число записей для мест пересечения границ, подтвержденных оператором карты (границ обработки).
            // Примечание. При формировании результирующего файла для мастерской должен использоваться максимально возможный размер записи
            //   о пересечении границ, подтвержденных оператором карты (границ обработки) (100).
            NoOfCardPlaceRecords = context.Stream.ReadByte();

            // Число записей для калибровок, подтвержденных оператором карты (границ обработки).
            NoOfCalibrationRecords = context.Stream.ReadByte();

            return true;
        }
    }

    /// <summary>
    /// Control card remainder after the header: a single short count.
    /// </summary>
    public sealed class EF_Application_Identification_Control : IEF
    {
        [XmlAttribute]
        public int NoOfControlActivityRecords { get; set; }

        public override bool Read(ReadingContext context)
        {
            if (((context.Stream.Length - context.Stream.Position) <= SmartCardFiles.EF_Application_Identification_Control.Size))
            {
                return false;
            }

            // Only one short is read, so the stream moves by that width alone.
            NoOfControlActivityRecords = context.Converter.GetShort(context.Stream);

            return true;
        }
    }

    /// <summary>
    /// Company card remainder. Its layout matches the control card: one short count.
    /// </summary>
    public sealed class EF_Application_Identification_Company : IEF
    {
        [XmlAttribute]
        public int NoOfControlActivityRecords { get; set; }

        public override bool Read(ReadingContext context)
        {
            if (((context.Stream.Length - context.Stream.Position) <= SmartCardFiles.EF_Application_Identification_Company.Size))
            {
                return false;
            }
            // The count is read with the converter's short reader, as in the control variant.
            NoOfControlActivityRecords = context.Converter.GetShort(context.Stream);
            return true;
        }
    }

    /// <summary>
    /// Card certificate read as a raw block through the PartitionItem path.
    /// </summary>
    public class EF_Card_Certificate_GOST : PartitionItem
    {
        public EF_Card_Certificate_GOST() : base(ItemFileInfo)
        {
        }

        [XmlElement(DataType = "hexBinary")]
        public byte[] CardCertificateGost { get; set; }

        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo
        {
            Id = TachoCardFiles.EF_Card_CertificateGOST,
            Name = "EF_Card_CertificateGOST",
            Size = 1000
        };

        public override bool OnRead(PartitionItemReadingContext context)
        {
            // The length comes from SmartCardFiles rather than ItemFileInfo, so changing
            // ItemFileInfo.Size alone does not change how many bytes are read.
            CardCertificateGost = new byte[SmartCardFiles.EF_Card_CertificateGOST.Size];
            context.Stream.Read(CardCertificateGost, 0, SmartCardFiles.EF_Card_CertificateGOST.Size);
            return true;
        }
    }

    /// <summary>
    /// CA certificate read as a raw block. It mirrors EF_Card_Certificate_GOST.
    /// </summary>
    public class EF_CA_Certificate_GOST : PartitionItem
    {
        public EF_CA_Certificate_GOST() : base(ItemFileInfo)
        {
        }

        [XmlElement(DataType = "hexBinary")]
        public byte[] CACertificateGost { get; set; }

        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo
        {
            Id = TachoCardFiles.EF_CA_CertificateGOST,
            Name = "EF_CA_CertificateGOST",
            Size = 1000
        };

        public override bool OnRead(PartitionItemReadingContext context)
        {
            // The length here also comes from SmartCardFiles, not ItemFileInfo.
            CACertificateGost = new byte[SmartCardFiles.EF_CA_CertificateGOST.Size];
            context.Stream.Read(CACertificateGost, 0, SmartCardFiles.EF_CA_CertificateGOST.Size);
            return true;
        }
    }

    /// <summary>
    /// Holds the single time value of the driver card download section.
    /// </summary>
    public class EF_Card_Download_Driver : PartitionItem
    {
        public EF_Card_Download_Driver() : base(ItemFileInfo)
        {
        }

        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo
        {
            Id = TachoCardFiles.EF_Card_Download_Driver,
            Name = "EF_Card_Download_Driver",
            Size = 4
        };

        [XmlAttribute]
        public System.DateTime LastCardDownload { get; set; }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            // Converted from the stream by the context's converter in one call.
            LastCardDownload = context.Converter.ToTimeReal(context.Stream);
            return true;
        }
    }

    /// <summary>
    /// Certificate request held as raw bytes, guarded by the usual bounds check.
    /// </summary>
    public class EF_Cert_Request : IEF
    {
        [XmlElement(DataType = "hexBinary")]
        public byte[] Cert_Request { get; set; }

        public override bool Read(ReadingContext context)
        {
            var sfi = SmartCardFiles.EF_Cert_Request;

            if (((context.Stream.Length - context.Stream.Position) <= sfi.Size))
            {
                context.WarningList.Add(string.Format("Размер раздела выходит за границы файла. Раздел: {0:X} [{1} bytes]. Позиция в файле: {2} [{3} bytes].", sfi.Id, sfi.Size, context.Stream.Position, context.Stream.Length));
                return false;
            }

            // The buffer is sized from SmartCardFiles.EF_Cert_Request.Size and filled from the
            // current stream position.
            Cert_Request = new byte[sfi.Size];

            context.Stream.Read(Cert_Request, 0, sfi.Size);

            return true;
        }
    }

    /// <summary>
    /// Control card activity section. Its layout and size checks match EF_Company_Activity_Data,
    /// but it stores ControlActivityRecord entries.
    /// </summary>
    public class EF_Controller_Activity_Data : IEF
    {
        public const int HeaderSize = 2;
        public const int RecordSize = 46;

        [XmlAttribute]
        public int ControlPointerNewestRecord { get; set; }

        public override bool Read(ReadingContext context)
        {
            var sfi = SmartCardFiles.EF_Controller_Activity_Data;

            // For example, DataSize 48 gives 46 % 46 = 0 and passes, and DataSize 1 is rejected by
            // the header check before the modulo.
            if (context.DataSize < HeaderSize || (context.DataSize - HeaderSize)%RecordSize != 0)
            {
                context.WarningList.Add(string.Format("Неверный размер раздела. Размер раздела должен быть кратный {4}. Раздел: {0:X} [{1} bytes]. Позиция в файле: {2} [{3} bytes].", sfi.Id, sfi.Size, context.Stream.Position, context.Stream.Length, RecordSize));
                return false;
            }

            ControlPointerNewestRecord = context.ReadShort();

            // The record count is derived only from DataSize. ControlPointerNewestRecord does not
            // limit how many records are read.
            var numberOfRecords = (context.DataSize - HeaderSize)/RecordSize;

            for (var i = 0; i < numberOfRecords; i++)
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

                ControlActivityRecords.Add(record);
            }
            return true;
        }

        public List<ControlActivityRecord> ControlActivityRecords = new List<ControlActivityRecord>();
    }

    /// <summary>
    /// One control entry, with the same fields and widths as CompanyActivityRecord.
    /// </summary>
    public sealed class ControlActivityRecord
    {
        [XmlAttribute]
        public int ControlType { get; set; }
        [XmlAttribute]
        public System.DateTime ControlTime { get; set; }
        [XmlAttribute]
        public int CardType { get; set; }
        [XmlAttribute]
        public int CardIssuingMemberState { get; set; }
        [XmlAttribute]
        public string CardNumber { get; set; }
        [XmlAttribute]
        public int VehicleRegistrationNation { get; set; }
        [XmlAttribute]
        public string VehicleRegistrationNumber { get; set; }
        [XmlAttribute]
        public System.DateTime ControlDownloadPeriodBegin { get; set; }
        [XmlAttribute]
        public System.DateTime ControlDownloadPeriodEnd { get; set; }
    }
}
