/*
 * Parses fixed-layout records from a shared reading context into objects that XmlSerializer can
 * write out. Every class except vuSoftwareIdentification derives from PartitionItem and passes a
 * SmartCardFileInfo descriptor to the base constructor. Each fills its properties in OnRead by
 * calling the PartitionItemReadingContext extension readers in a fixed order, then returns true.
 * Container types read a one-byte count and then build that many record objects, each of which
 * reads itself from the same context through Read. Nested parts are either another PartitionItem
 * read in turn or, for vuSoftwareIdentification, a plain object that its owner fills.
 */
using System;
using System.Xml.Serialization;
using EvvaZa.Services.ASN;

namespace EvvaZa.Services.EF
{
    /// <summary>
    /// Fault record read field by field. Its descriptor gives Size 82, but OnRead here never
    /// consults that Size.
    /// </summary>
    public class VuFaultRecord : PartitionItem
    {
        /// <summary>
        /// Static readonly fixes only the reference. SmartCardFileInfo exposes public fields, so
        /// assigning Name or Size anywhere changes the descriptor that every VuFaultRecord shares.
        /// </summary>
        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo() { Name = "VuFaultRecord", Size = 82 };

        public VuFaultRecord() : base(ItemFileInfo) { }

        [XmlAttribute]
        public Int32 faultType { get; set; }
        [XmlAttribute]
        public Int32 faultRecordPurpose {get;set;}
        [XmlAttribute]
        public DateTime faultBeginTime {get;set;}
        [XmlAttribute]
        public DateTime faultEndTime {get;set;}
        [XmlAttribute]
        public String cardNumberDriverSlotBegin {get;set;}
        [XmlAttribute]
        public String cardNumberCodriverSlotBegin {get;set;}
        [XmlAttribute]
        public String cardNumberDriverSlotEnd {get;set;}
        [XmlAttribute]
        public String cardNumberCodriverSlotEnd { get; set; }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            // All reads advance the one context.Stream, so this statement order is the layout: two
            // single-byte codes, the begin and end times, then four card numbers of length 18. At
            // end of stream ReadByte yields -1, which lands in faultType as is.
            faultType = context.ReadByte();
            faultRecordPurpose = context.ReadByte();
            faultBeginTime = context.ReadTimeReal();
            faultEndTime = context.ReadTimeReal();
            cardNumberDriverSlotBegin = context.ReadString(18);
            cardNumberCodriverSlotBegin = context.ReadString(18);
            cardNumberDriverSlotEnd = context.ReadString(18);
            cardNumberCodriverSlotEnd = context.ReadString(18);
            return true;
        }
    }

    public class VuControlActivityData : PartitionItem {

        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo() { Name = "VuControlActivityData", Size = 1};

        /// <summary>
        /// This is a public field, so XmlSerializer writes it as child elements. It starts empty
        /// and OnRead only appends, so reading twice into one instance keeps the earlier records.
        /// </summary>
        public System.Collections.Generic.List<VuControlActivityDataRecord> records = new System.Collections.Generic.List<VuControlActivityDataRecord>();

        public VuControlActivityData() : base(ItemFileInfo) { }


        [XmlAttribute]
        public Int32 noOfLocks { get; set; }

        public override bool OnRead(PartitionItemReadingContext context) {
            // The count is one byte, from 0 to 255. A 0, or -1 at end of stream, leaves records
            // empty. For a count of 2, two records are parsed straight after this byte.
            noOfLocks = context.ReadByte();
            for (int i = 0; i < noOfLocks; i++) {
                // A fresh record is made on each pass and reads from the shared context, so the
                // records are consumed back to back in stream order.
                var record = new VuControlActivityDataRecord();
                record.Read(context);
                records.Add(record);
            }
            return true;
        }
    }

    public class VuControlActivityDataRecord : PartitionItem
    {

        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo() { Name = "VuCompanyLocksRecord", Size = 31 };

        public VuControlActivityDataRecord() : base(ItemFileInfo) { }

        [XmlAttribute]
        public Int32 controlType { get; set; }
        [XmlAttribute]
        public DateTime controlTime { get; set; }
        [XmlAttribute]
        public String controlCardNumber { get; set; }
        [XmlAttribute]
        public DateTime downloadPeriodBeginTime { get; set; }
        [XmlAttribute]
        public DateTime downloadPeriodEndTime { get; set; }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            // The order fixes the layout: the type byte, the control time, a card number of length
            // 18, then the download period's begin and end times.
            controlType = context.ReadByte();
            controlTime = context.ReadTimeReal();
            controlCardNumber = context.ReadString(18);
            downloadPeriodBeginTime = context.ReadTimeReal();
            downloadPeriodEndTime = context.ReadTimeReal();
            return true;
        }
    }

    public class VuCompanyLocksData : PartitionItem
    {

        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo() { Name = "VuCompanyLocksData", Size = 1 };

        public System.Collections.Generic.List<VuCompanyLocksRecord> records = new System.Collections.Generic.List<VuCompanyLocksRecord>();

        public VuCompanyLocksData() : base(ItemFileInfo) { }


        [XmlAttribute]
        public Int32 noOfLocks { get; set; }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            // Same count-then-records scheme as VuControlActivityData, here with
            // VuCompanyLocksRecord items.
            noOfLocks = context.ReadByte();
            for (int i = 0; i < noOfLocks; i++)
            {
                var record = new VuCompanyLocksRecord();
                record.Read(context);
                records.Add(record);
            }
            return true;
        }
    }

    public class VuCompanyLocksRecord : PartitionItem {

        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo() { Name = "VuCompanyLocksRecord", Size = 98 };

        public VuCompanyLocksRecord() : base(ItemFileInfo) { }

        [XmlAttribute]
        public DateTime lockInTime { get; set; }
        [XmlAttribute]
        public DateTime lockOutTime {get;set;}
        [XmlAttribute]
        public String companyName { get; set; }
        [XmlAttribute]
        public String companyAddress { get; set; }
        [XmlAttribute]
        public String companyCardNumber { get; set; }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            // Lock-in and lock-out times come first, then a name and an address of length 36 each,
            // then a card number of length 18.
            lockInTime = context.ReadTimeReal();
            lockOutTime = context.ReadTimeReal();
            companyName = context.ReadString(36);
            companyAddress = context.ReadString(36);
            companyCardNumber = context.ReadString(18);
            return true;
        }
    }

    public class SensorPaired : PartitionItem
    {
        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo() { Name = "SensorPaired", Size = 20 };

        public SensorPaired() : base(ItemFileInfo) { }
        [XmlAttribute]
        public String sensorApprovalNumber { get; set; }
        [XmlAttribute]
        public DateTime sensorPairingDateFirst {get;set;}

        /// <summary>
        /// hexBinary makes XmlSerializer write the bytes as a hex-text child element instead of an
        /// attribute.
        /// </summary>
        [XmlElement(DataType="hexBinary")]
        public byte[] sensorSerialNumber { get; set; }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            // The stream order is serial, then approval number, then pairing time, which is not
            // the property declaration order. Only these reads set the parsing layout.
            sensorSerialNumber = context.ReadBytes(8);
            sensorApprovalNumber = context.ReadString(8);
            sensorPairingDateFirst = context.ReadTimeReal();
            return true;
        }
    }

    public class VuCalibrationData : PartitionItem {
        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo() { Name = "VuCalibrationData", Size = 1 };

        public System.Collections.Generic.List<VuCalibrationDataRecord> records = new System.Collections.Generic.List<VuCalibrationDataRecord>();

        public VuCalibrationData() : base(ItemFileInfo) { }

        [XmlAttribute]
        public Int32 noOfLocks { get; set; }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            // One count byte, then that many calibration records read back to back. A count of 0,
            // or end of stream, gives none.
            noOfLocks = context.ReadByte();
            for (int i = 0; i < noOfLocks; i++) {
                var record = new VuCalibrationDataRecord();
                record.Read(context);
                records.Add(record);
            }
            return true;
        }
    }

    public class VuCalibrationDataRecord : PartitionItem {
        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo() { Name = "VuCalibrationDataRecord", Size = 112 };

        public VuCalibrationDataRecord() : base(ItemFileInfo) { }

        [XmlAttribute]
        public Int32 calibrationPurpose {get;set;}
        [XmlAttribute]
        public string workshopName {get;set;}
        [XmlAttribute]
        public string workshopAddress {get;set;}
        [XmlAttribute]
        public string workshopCardNumber {get;set;}
        [XmlAttribute]
        public DateTime workshopCardExpiryDate {get;set;}
        [XmlAttribute]
        public string vehicleIdentificationNumber {get;set;}
        /// <summary>
        /// Without XmlAttribute, this nested object is serialized as a child element that holds its
        /// own attributes.
        /// </summary>
        public vehicleRegistrationIdentification vehicleRegistrationIdentification { get; set; }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            // Reads a purpose byte, a name and an address of length 36, a card number of length
            // 18, the card expiry time and a 17-long VIN, then the nested part.
            calibrationPurpose = context.ReadByte();
            workshopName = context.ReadString(36);
            workshopAddress = context.ReadString(36);
            workshopCardNumber = context.ReadString(18);
            workshopCardExpiryDate = context.ReadTimeReal();
            vehicleIdentificationNumber = context.ReadString(17);
            // Created fresh on each read and read from the same context right after the VIN, so
            // its fields continue the calibration record in the stream.
            vehicleRegistrationIdentification = new vehicleRegistrationIdentification();
            vehicleRegistrationIdentification.Read(context);

            return true;
        }
    }

    /// <summary>
    /// This lower-case type is distinct from VehicleRegistrationIdentification further down.
    /// Besides nation and number, it also reads tyre, speed, odometer and time values.
    /// </summary>
    public class vehicleRegistrationIdentification : PartitionItem {

        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo() { Name = "VuCalibrationDataRecord", Size = 55 };

        public vehicleRegistrationIdentification() : base(ItemFileInfo) { }

        [XmlAttribute]
        public Int32 vehicleRegistrationNation {get;set;}
        [XmlAttribute]
        public string vehicleRegistrationNumber {get;set;}
        [XmlAttribute]
        public Int32 wVehicleCharacteristicConstant {get;set;}
        [XmlAttribute]
        public Int32 kConstantOfRecordingEquipment {get;set;}
        [XmlAttribute]
        public Int32 lTyreCircumference {get;set;}
        [XmlAttribute]
        public string tyreSize {get;set;}
        [XmlAttribute]
        public Int32 authorisedSpeed {get;set;}
        [XmlAttribute]
        public Int32 oldOdometerValue {get;set;}
        [XmlAttribute]
        public Int32 newOdometerValue {get;set;}
        [XmlAttribute]
        public DateTime oldTimeValue {get;set;}
        [XmlAttribute]
        public DateTime newTimeValue {get;set;}
        [XmlAttribute]
        public DateTime nextCalibrationDate {get;set;}

        public override bool OnRead(PartitionItemReadingContext context)
        {
            vehicleRegistrationNation = context.ReadByte();
            vehicleRegistrationNumber = context.ReadString(14);
            // Three shorts decoded by the converter, followed by a tyre size string of length 15.
            wVehicleCharacteristicConstant = context.ReadShort();
            kConstantOfRecordingEquipment = context.ReadShort();
            lTyreCircumference = context.ReadShort();
            tyreSize = context.ReadString(15);
            authorisedSpeed = context.ReadByte();
            // Odometer values go through ReadOdometer, which delegates to the converter's
            // GetIntegerFrom3Bytes.
            oldOdometerValue = context.ReadOdometer();
            newOdometerValue = context.ReadOdometer();
            oldTimeValue = context.ReadTimeReal();
            newTimeValue = context.ReadTimeReal();
            nextCalibrationDate = context.ReadTimeReal();
            return true;
        }
    }

    public class VuOverSpeedingControlData : PartitionItem
    {
        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo() { Name = "VuOverSpeedingControlData", Size = 9 };

        public VuOverSpeedingControlData(): base(ItemFileInfo) { }

        [XmlAttribute]
        public DateTime lastOverspeedControlTime {get;set;}
        [XmlAttribute]
        public DateTime firstOverspeedSince { get; set; }
        [XmlAttribute]
        public Int32 numberOfOverspeedSince {get;set;}

        public override bool OnRead(PartitionItemReadingContext context)
        {
            // Two times, then a one-byte counter, so numberOfOverspeedSince ranges from 0 to 255,
            // or is -1 at end of stream.
            lastOverspeedControlTime = context.ReadTimeReal();
            firstOverspeedSince = context.ReadTimeReal();
            numberOfOverspeedSince = context.ReadByte();
            return true;
        }
    }

    public class VuIdentification : PartitionItem
    {
        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo() { Name = "VuIdentification", Size = 116 };

        public VuIdentification() : base(ItemFileInfo) { }

        [XmlAttribute]
        public String vuManufacturerName { get; set; }
        [XmlAttribute]
        public String vuManufacturerAddress { get; set; }
        [XmlAttribute]
        public String vuPartNumber { get; set; }
        [XmlElement(DataType="hexBinary")]
        public byte[] vuSerialNumber { get; set; }
        /// <summary>
        /// A plain object serialized as a child element. It is created only inside OnRead below.
        /// </summary>
        public vuSoftwareIdentification vuSoftwareIdentification { get; set; }


        public override bool OnRead(PartitionItemReadingContext context)
        {
            // Name and address of length 36, a part number of length 16, then 8 raw serial bytes.
            vuManufacturerName = context.ReadString(36);
            vuManufacturerAddress = context.ReadString(36);
            vuPartNumber = context.ReadString(16);
            vuSerialNumber = context.ReadBytes(8);
            // vuSoftwareIdentification is not a PartitionItem and has no Read, so its four values
            // are read here in place. They must stay after the serial number to keep the layout.
            vuSoftwareIdentification = new vuSoftwareIdentification();
            vuSoftwareIdentification.vuSoftwareVersion = context.ReadTimeReal();
            vuSoftwareIdentification.vuSoftInstallationDate = context.ReadTimeReal();
            vuSoftwareIdentification.vuManufacturingDate = context.ReadTimeReal();
            vuSoftwareIdentification.vuApprovalNumber = context.ReadString(8);
            return true;
        }
    }


    /// <summary>
    /// Holds the software version, installation and manufacturing times and an approval number. It
    /// has no descriptor and no reading logic of its own.
    /// </summary>
    public class vuSoftwareIdentification {
        [XmlAttribute]
        public DateTime vuSoftwareVersion { get; set; }
        [XmlAttribute]
        public DateTime vuSoftInstallationDate { get; set; }
        [XmlAttribute]
        public DateTime vuManufacturingDate { get; set; }
        [XmlAttribute]
        public String vuApprovalNumber { get; set; }
    }

    public class VuDownloadActivityData : PartitionItem
    {
        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo() { Name = "VuDownloadActivityData", Size = 58 };

        public VuDownloadActivityData() : base(ItemFileInfo) { }
        [XmlAttribute]
        public DateTime downloadingTime { get; set; }
        [XmlAttribute]
        public String fullCardNumber { get; set; }
        [XmlAttribute]
        public String companyOrWorkshopName { get; set; }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            // Download time, then a card number of length 18, then a name of length 36.
            downloadingTime = context.ReadTimeReal();
            fullCardNumber = context.ReadString(18);
            companyOrWorkshopName = context.ReadString(36);
            return true;
        }
    }

    public class VuDownloadablePeriod: PartitionItem
    {
        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo() { Name = "VuDownloadablePeriod", Size = 8 };

        public VuDownloadablePeriod() : base(ItemFileInfo) { }

        [XmlAttribute]
        public DateTime MinDownloadableTime { get; set; }
        [XmlAttribute]
        public DateTime MaxDownloadableTime { get; set; }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            // Two times in this order: the minimum first, then the maximum.
            MinDownloadableTime = context.ReadTimeReal();
            MaxDownloadableTime =context.ReadTimeReal();
            return true;
        }
    }

    /// <summary>
    /// Reads only nation and number. The XmlAttribute arguments rename them to RegistrationNation
    /// and RegistrationNumber in XML.
    /// </summary>
    public class VehicleRegistrationIdentification : PartitionItem
    {
        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo() { Name = "VehicleRegistrationIdentification", Size = 15 };

        public VehicleRegistrationIdentification() : base(ItemFileInfo) { }

        [XmlAttribute("RegistrationNation")]
        public Int32 VehicleRegistrationNation { get; set; }

        [XmlAttribute("RegistrationNumber")]
        public string VehicleRegistrationNumber { get; set; }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            // Calls Stream.ReadByte directly, which gives the same result as the ReadByte
            // extension: 0 to 255, or -1 at end of stream.
            VehicleRegistrationNation = context.Stream.ReadByte();
            VehicleRegistrationNumber = context.ReadString(14);
            return true;
        }
    }

    public class VUCertificate : PartitionItem
    {
        /// <summary>
        /// The descriptor comes from SmartCardFiles rather than a local ItemFileInfo, and its Size
        /// sets how much OnRead reads.
        /// </summary>
        public VUCertificate()
            : base(SmartCardFiles.VUCertificate)
        { }

        [XmlElement(DataType="hexBinary")]
        public byte[] Certificate { get; set; }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            // The buffer length is fileInfo.Size, which is 194 for SmartCardFiles.VUCertificate.
            // The bytes are kept raw, with no parsing.
            var buff = new byte[fileInfo.Size];
            context.Stream.Read(buff, 0, fileInfo.Size);
            Certificate = buff;

            return true;
        }
    }

    public class MemberStateCertificate : PartitionItem
    {
        public MemberStateCertificate()
            : base(SmartCardFiles.MemberStateCertificate)
        { }

        [XmlElement(DataType="hexBinary")]
        public byte[] Certificate { get; set; }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            // Same raw copy as VUCertificate, sized by SmartCardFiles.MemberStateCertificate,
            // which is also 194.
            var buff = new byte[fileInfo.Size];
            context.Stream.Read(buff, 0, fileInfo.Size);
            Certificate = buff;

            return true;
        }
    }

    public class VehicleIdentificationNumber : PartitionItem
    {
        public VehicleIdentificationNumber()
            : base(SmartCardFiles.VehicleIdentificationNumber)
        { }

        /// <summary>
        /// XmlText makes the string the element's text content rather than an attribute.
        /// </summary>
        [XmlText]
        public string IdentificationNumber { get; set; }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            // The length comes from the descriptor: 17 for
            // SmartCardFiles.VehicleIdentificationNumber.
            IdentificationNumber = context.ReadString(fileInfo.Size);
            return true;
        }
    }
}
