/*
 * Declares SmartCardFileInfo, a descriptor of Id, Name and Size, and a static catalogue of shared
 * descriptors with fixed header and record sizes. It also declares a message-only exception. Items
 * elsewhere pass these descriptors to the PartitionItem base. VUCertificate,
 * MemberStateCertificate and VehicleIdentificationNumber read exactly fileInfo.Size from theirs.
 * Entries without a Size keep the UInt16 default of 0, and several entries share one
 * TachoCardFiles Id while differing in Name and Size.
 */
using System;
using System.Xml.Serialization;

namespace EvvaZa.Services
{
    /// <summary>
    /// A descriptor handed to PartitionItem constructors. In the readers shown, Size sets the byte
    /// count for the certificate and VIN items.
    /// </summary>
    public class SmartCardFileInfo
    {
        /// <summary>
        /// Several catalogue entries reuse one Id, so Id alone does not pick out a descriptor. The
        /// VU entries and the item descriptors leave it at the enum default.
        /// </summary>
        public TachoCardFiles Id;
        public string Name;
        /// <summary>
        /// UInt16 caps Size at 65535, and the largest value set here is 2048. An unset Size is 0.
        /// </summary>
        public UInt16 Size;
    }

    public static class SmartCardFiles
    {
        /// <summary>
        /// Header and record sizes for catalogue entries below whose Size stays 0. They are plain
        /// constants, and no descriptor here refers to them.
        /// </summary>
        public const int EF_Calibration_HeaderSize = 3;
        public const int EF_Calibration_RecordSize = 105;

        public const int EF_Controllor_Activity_Data_HeaderSize = 2;
        public const int EF_Controllor_Activity_Data_RecordSize = 46;

        public const int EF_Company_Activity_Data_HeaderSize = 2;
        public const int EF_Company_Activity_Data_RecordSize = 46;

        /// <summary>
        /// These two are typed byte, unlike the int constants around them, so any value above 255
        /// would not compile.
        /// </summary>
        public const byte EF_Events_Data_RecordSize = 24;
        public const byte EF_Events_Data_PackageSize = 6;

        public const int EF_Faults_Data_RecordSize = 24;
        public const int EF_Faults_Data_PackageSize = 2;

        public const int EF_Driver_Activity_Data_HeaderSize = 4;

        public const int EF_Vehicles_Used_HeaderSize = 2;
        public const int EF_Vehicles_Used_RecordSize = 31;

        public const int EF_Places_HeaderSize = 1;
        public const int EF_Places_RecordSize = 10; 

		#region внешнии

        /// <summary>
        /// Fixed-size entries carry Id, Name and Size together.
        /// </summary>
        public static readonly SmartCardFileInfo EF_ICC = new SmartCardFileInfo { Id = TachoCardFiles.EF_ICC, Name = "EF_ICC", Size = 25 };

        public static readonly SmartCardFileInfo EF_IC = new SmartCardFileInfo { Id = TachoCardFiles.EF_IC, Name = "EF_IC", Size = 8 };

        /// <summary>
        /// No Size, so it is 0. The Header, Driver, Workshop, Control and Company variants below
        /// share this Id, with sizes 3, 10, 8, 2 and 2.
        /// </summary>
        public static readonly SmartCardFileInfo EF_Application_Identification = new SmartCardFileInfo { Id = TachoCardFiles.EF_Application_Identification, Name = "EF_Application_Identification" };

        public static readonly SmartCardFileInfo EF_Application_Identification_Header = new SmartCardFileInfo { Id = TachoCardFiles.EF_Application_Identification, Name = "EF_Application_Identification_Header", Size = 3 };

        public static readonly SmartCardFileInfo EF_Application_Identification_Driver = new SmartCardFileInfo { Id = TachoCardFiles.EF_Application_Identification, Name = "EF_Application_Identification_Driver", Size = 10 };

        public static readonly SmartCardFileInfo EF_Application_Identification_Workshop = new SmartCardFileInfo { Id = TachoCardFiles.EF_Application_Identification, Name = "EF_Application_Identification_Workshop", Size = 8 };

        public static readonly SmartCardFileInfo EF_Application_Identification_Control = new SmartCardFileInfo { Id = TachoCardFiles.EF_Application_Identification, Name = "EF_Application_Identification_Control", Size = 2 };

        public static readonly SmartCardFileInfo EF_Application_Identification_Company = new SmartCardFileInfo { Id = TachoCardFiles.EF_Application_Identification, Name = "EF_Application_Identification_Company", Size = 2 };

        public static readonly SmartCardFileInfo EF_Card_CertificateGOST = new SmartCardFileInfo { Id = TachoCardFiles.EF_Card_CertificateGOST, Name = "EF_Card_CertificateGOST", Size = 1000 };

        public static readonly SmartCardFileInfo EF_Key_Identificators = new SmartCardFileInfo { Id = TachoCardFiles.EF_Key_Identificators, Name = "EF_Key_Identificators", Size = 16 };

        public static readonly SmartCardFileInfo EF_Temporary_Cert = new SmartCardFileInfo { Id = TachoCardFiles.EF_Temporary_Cert, Name = "EF_Temporary_Cert", Size = 1024 };

        public static readonly SmartCardFileInfo EF_Cert_Request = new SmartCardFileInfo { Id = TachoCardFiles.EF_Cert_Request, Name = "EF_Cert_Request", Size = 1024 };

        /// <summary>
        /// 2048 is the largest Size in the catalogue and still well inside the UInt16 range.
        /// </summary>
        public static readonly SmartCardFileInfo EF_VU_Cert = new SmartCardFileInfo { Id = TachoCardFiles.EF_VU_Cert, Name = "EF_VU_Cert", Size = 2048 };

        public static readonly SmartCardFileInfo EF_Archive_Requests = new SmartCardFileInfo { Id = TachoCardFiles.EF_Archive_Requests, Name = "EF_Archive_Requests", Size = 14 };

        public static readonly SmartCardFileInfo EF_VU_Cert_Request = new SmartCardFileInfo { Id = TachoCardFiles.EF_VU_Cert_Request, Name = "EF_VU_Cert_Request", Size = 1024 };

        public static readonly SmartCardFileInfo EF_CA_CertificateGOST = new SmartCardFileInfo { Id = TachoCardFiles.EF_CA_CertificateGOST, Name = "EF_CA_CertificateGOST", Size = 1000 };

        /// <summary>
        /// Информация о водителе/мастерской/специальной карте
        /// </summary>
        public static readonly SmartCardFileInfo EF_Identification_Driver = new SmartCardFileInfo { Id = TachoCardFiles.EF_Identification, Name = "EF_Identification", Size = 143 };
        /// <summary>
        /// Информация о водителе/мастерской/специальной карте
        /// </summary>
        public static readonly SmartCardFileInfo EF_Identification_Workshop = new SmartCardFileInfo { Id = TachoCardFiles.EF_Identification, Name = "EF_Identification_Workshop", Size = 211 };
        /// <summary>
        /// Информация о водителе/мастерской/специальной карте
        /// </summary>
        public static readonly SmartCardFileInfo EF_Identification_Control = new SmartCardFileInfo { Id = TachoCardFiles.EF_Identification, Name = "EF_Identification_Control", Size = 211 };
        /// <summary>
        /// Информация о водителе/мастерской/специальной карте
        /// </summary>
        public static readonly SmartCardFileInfo EF_Identification_Company = new SmartCardFileInfo { Id = TachoCardFiles.EF_Identification, Name = "EF_Identification_Company", Size = 139 };

        /// <summary>
        /// This Id is distinct from EF_Card_Download, which has Size 2 rather than 4.
        /// </summary>
        public static readonly SmartCardFileInfo EF_Card_Download_Driver = new SmartCardFileInfo { Id = TachoCardFiles.EF_Card_Download_Driver, Name = "EF_Card_Download_Driver", Size = 4 };

        public static readonly SmartCardFileInfo EF_Card_Download = new SmartCardFileInfo { Id = TachoCardFiles.EF_Card_Download, Name = "EF_Card_Download", Size = 2 };

        public static readonly SmartCardFileInfo EF_Driving_Licence_Info = new SmartCardFileInfo { Id = TachoCardFiles.EF_Driving_Licence_Info, Name = "EF_Driving_Licence_Info", Size = 53 };

        /// <summary>
        /// No Size, so it is 0. EF_Calibration_HeaderSize (3) and EF_Calibration_RecordSize (105)
        /// above carry this entry's name prefix.
        /// </summary>
        public static readonly SmartCardFileInfo EF_Calibration = new SmartCardFileInfo { Id = TachoCardFiles.EF_Calibration, Name = "EF_Calibration" };

        /// <summary>
        /// No Size. It is a separate entry from EF_Control_Activity_Data further down, which has
        /// its own Id and Size 46.
        /// </summary>
        public static readonly SmartCardFileInfo EF_Controller_Activity_Data = new SmartCardFileInfo { Id = TachoCardFiles.EF_Controller_Activity_Data, Name = "EF_Controller_Activity_Data" };

        public static readonly SmartCardFileInfo EF_Company_Activity_Data = new SmartCardFileInfo { Id = TachoCardFiles.EF_Company_Activity_Data, Name = "EF_Company_Activity_Data" };

        public static readonly SmartCardFileInfo EF_Sensor_Installation_Data = new SmartCardFileInfo { Id = TachoCardFiles.EF_Sensor_Installation_Data, Name = "EF_Sensor_Installation_Data", Size = 16 };

        /// <summary>
        /// No Size. The byte-typed EF_Events_Data constants, 24 and 6, share its prefix.
        /// </summary>
        public static readonly SmartCardFileInfo EF_Events_Data = new SmartCardFileInfo { Id = TachoCardFiles.EF_Events_Data, Name = "EF_Events_Data" };

        public static readonly SmartCardFileInfo EF_Faults_Data = new SmartCardFileInfo { Id = TachoCardFiles.EF_Faults_Data, Name = "EF_Faults_Data" };

        /// <summary>
        /// No Size. Only a header size, 4, is declared under its prefix.
        /// </summary>
        public static readonly SmartCardFileInfo EF_Driver_Activity_Data = new SmartCardFileInfo { Id = TachoCardFiles.EF_Driver_Activity_Data, Name = "EF_Driver_Activity_Data" };

        public static readonly SmartCardFileInfo EF_Vehicles_Used = new SmartCardFileInfo { Id = TachoCardFiles.EF_Vehicles_Used, Name = "EF_Vehicles_Used" };

        /// <summary>
        /// No Size. EF_Places_HeaderSize (1) and EF_Places_RecordSize (10) share its prefix.
        /// </summary>
        public static readonly SmartCardFileInfo EF_Places = new SmartCardFileInfo { Id = TachoCardFiles.EF_Places, Name = "EF_Places" };

        public static readonly SmartCardFileInfo EF_Current_Usage = new SmartCardFileInfo { Id = TachoCardFiles.EF_Current_Usage, Name = "EF_Current_Usage", Size = 19 };

        public static readonly SmartCardFileInfo EF_Control_Activity_Data = new SmartCardFileInfo { Id = TachoCardFiles.EF_Control_Activity_Data, Name = "EF_Control_Activity_Data", Size = 46 };

        /// <summary>
        /// Shares EF_Specific_Conditions with the workshop entry below. The two differ only by Name
        /// and Size, 280 against 10.
        /// </summary>
        public static readonly SmartCardFileInfo EF_Driver_Specific_Conditions = new SmartCardFileInfo { Id = TachoCardFiles.EF_Specific_Conditions, Name = "EF_Driver_Specific_Conditions", Size = 280 };

        public static readonly SmartCardFileInfo EF_WorkShop_Specific_Conditions = new SmartCardFileInfo { Id = TachoCardFiles.EF_Specific_Conditions, Name = "EF_WorkShop_Specific_Conditions", Size = 10 };

        #endregion
        #region VU

        /// <summary>
        /// VU entries set no Id, so it stays at the enum default. The VU item constructors reach
        /// them by reference rather than by Id.
        /// </summary>
        public static readonly SmartCardFileInfo MemberStateCertificate = new SmartCardFileInfo() { Name = "MemberStateCertificate", Size = 194 };

        public static readonly SmartCardFileInfo VUCertificate = new SmartCardFileInfo() { Name = "VUCertificate", Size = 194 };

        /// <summary>
        /// Size 17 is the string length that VehicleIdentificationNumber reads.
        /// </summary>
        public static readonly SmartCardFileInfo VehicleIdentificationNumber = new SmartCardFileInfo() { Name = "VehicleIdentificationNumber", Size = 17 };

        #endregion
    }

    /// <summary>
    /// Carries only a message, with no stream position, unlike DDDFileReadingException.
    /// </summary>
    public class TachoCardReaderException : Exception
    {
        public TachoCardReaderException(String message)
            : base(message)
        { }
    }
}
