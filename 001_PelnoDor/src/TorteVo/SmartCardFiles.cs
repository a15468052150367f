/*
 * Gathers the fixed byte sizes used to read tachograph card files into one static table of header
 * and record constants plus named SmartCardFileInfo descriptors keyed by TachoCardFiles
 * identifiers. Several descriptors share an identifier and differ only in Name and Size, one per
 * card type, so a caller picks the variant matching the inserted card. Descriptors for
 * record-based files omit Size and have matching header, record or package constants declared
 * above. The static readonly fields are initialized once, when the class is first used.
 */
using System;

namespace TorteVo
{
    public static class SmartCardFiles
    {
        /// <summary>
        /// Calibration sizes go with the EF_Calibration descriptor, which omits Size: a 3-byte
        /// header and 105-byte records.
        /// </summary>
        public const Int32 EF_Calibration_HeaderSize = 3;
        public const Int32 EF_Calibration_RecordSize = 105;

        /// <summary>
        /// The controller and company activity files use the same 2-byte header and 46-byte record
        /// sizes, so changing one pair does not change the other.
        /// </summary>
        public const Int32 EF_Controllor_Activity_Data_HeaderSize = 2;
        public const Int32 EF_Controllor_Activity_Data_RecordSize = 46;

        public const Int32 EF_Company_Activity_Data_HeaderSize = 2;
        public const Int32 EF_Company_Activity_Data_RecordSize = 46;

        /// <summary>
        /// These two are typed Byte rather than Int32, which limits them to 0 to 255; they widen
        /// implicitly wherever an int is expected.
        /// </summary>
        public const Byte EF_Events_Data_RecordSize = 24;
        public const Byte EF_Events_Data_PackageSize = 6;

        /// <summary>
        /// The faults record matches the events record at 24 bytes, but its package count is 2
        /// instead of 6.
        /// </summary>
        public const Int32 EF_Faults_Data_RecordSize = 24;
        public const Int32 EF_Faults_Data_PackageSize = 2;
        
        /// <summary>
        /// Only a header size is declared for driver activity; no record size exists here, and its
        /// descriptor also omits Size.
        /// </summary>
        public const Int32 EF_Driver_Activity_Data_HeaderSize = 4;
	
        /// <summary>
        /// The vehicles-used and places constants go with the EF_Vehicles_Used and EF_Places
        /// descriptors, neither of which sets Size.
        /// </summary>
        public const Int32 EF_Vehicles_Used_HeaderSize = 2;
        public const Int32 EF_Vehicles_Used_RecordSize = 31;

        public const Int32 EF_Places_HeaderSize = 1;
        public const Int32 EF_Places_RecordSize = 10;

        public static readonly SmartCardFileInfo EF_ICC                                         = new SmartCardFileInfo { Id = TachoCardFiles.EF_ICC, Name = "EF_ICC", Size = 25 };                                                  //25 byte
        public static readonly SmartCardFileInfo EF_IC                                          = new SmartCardFileInfo { Id = TachoCardFiles.EF_IC, Name = "EF_IC", Size = 8 };                                                     //8 byte
        /// <summary>
        /// Five descriptors share the EF_Application_Identification identifier: a 3-byte header
        /// variant plus per-card-type sizes of 10, 11, 5 and 5 bytes, so the identifier alone
        /// cannot choose a size.
        /// </summary>
        public static readonly SmartCardFileInfo EF_Application_Identification_Header           = new SmartCardFileInfo { Id = TachoCardFiles.EF_Application_Identification, Name = "EF_Application_Identification_Header", Size = 3 };            //0x3 byte
        public static readonly SmartCardFileInfo EF_Application_Identification_Driver           = new SmartCardFileInfo { Id = TachoCardFiles.EF_Application_Identification, Name = "EF_Application_Identification_Driver", Size = 10 };            //0xA byte
        public static readonly SmartCardFileInfo EF_Application_Identification_Workshop         = new SmartCardFileInfo { Id = TachoCardFiles.EF_Application_Identification, Name = "EF_Application_Identification_Workshop", Size = 11 };            //0xB byte
        public static readonly SmartCardFileInfo EF_Application_Identification_Control          = new SmartCardFileInfo { Id = TachoCardFiles.EF_Application_Identification, Name = "EF_Application_Identification_Control", Size = 5 };            //0x5 byte
        public static readonly SmartCardFileInfo EF_Application_Identification_Company          = new SmartCardFileInfo { Id = TachoCardFiles.EF_Application_Identification, Name = "EF_Application_Identification_Company", Size = 5 };            //0x5 byte
        /// <summary>
        /// The certificate and request buffers are fixed caps here, from 1000 to 2048 bytes,
        /// independent of the record constants above.
        /// </summary>
        public static readonly SmartCardFileInfo EF_Card_CertificateGOST                        = new SmartCardFileInfo { Id = TachoCardFiles.EF_Card_CertificateGOST, Name = "EF_Card_CertificateGOST", Size = 1000 };                                           //1000 byte
        public static readonly SmartCardFileInfo EF_Key_Identificators                          = new SmartCardFileInfo { Id = TachoCardFiles.EF_Key_Identificators, Name = "EF_Key_Identificators", Size = 16 };                                              //16 byte
        public static readonly SmartCardFileInfo EF_Temporary_Cert                              = new SmartCardFileInfo { Id = TachoCardFiles.EF_Temporary_Cert, Name = "EF_Temporary_Cert", Size = 1024 };                                                     //1024 byte
        public static readonly SmartCardFileInfo EF_Cert_Request                                = new SmartCardFileInfo { Id = TachoCardFiles.EF_Cert_Request, Name = "EF_Cert_Request", Size = 1024 };                                                     //1024 byte
        public static readonly SmartCardFileInfo EF_VU_Cert                                     = new SmartCardFileInfo { Id = TachoCardFiles.EF_VU_Cert, Name = "EF_VU_Cert", Size = 2048 };                                                          //2048 byte
        public static readonly SmartCardFileInfo EF_Archive_Requests                            = new SmartCardFileInfo { Id = TachoCardFiles.EF_Archive_Requests, Name = "EF_Archive_Requests", Size = 14 };                                                   //14 byte
        public static readonly SmartCardFileInfo EF_VU_Cert_Request                             = new SmartCardFileInfo { Id = TachoCardFiles.EF_VU_Cert_Request, Name = "EF_VU_Cert_Request", Size = 1024 };                                                  //1024 byte
        public static readonly SmartCardFileInfo EF_CA_CertificateGOST                          = new SmartCardFileInfo { Id = TachoCardFiles.EF_CA_CertificateGOST, Name = "EF_CA_CertificateGOST", Size = 1000 };                                              //1000 byte
        /// <summary>
        /// Four card-type variants share EF_Identification; only this one's Name lacks a suffix,
        /// being just "EF_Identification", so any lookup by Name must use that exact string.
        /// </summary>
        public static readonly SmartCardFileInfo EF_Identification_Driver                       = new SmartCardFileInfo { Id = TachoCardFiles.EF_Identification, Name = "EF_Identification"  , Size = 143 };                                                    //143 byte
        /// <summary>
        /// The workshop and control sizes are both 211 and the company size is 139; these match the
        /// last offsets read by the Deserialize methods in the identification classes.
        /// </summary>
        public static readonly SmartCardFileInfo EF_Identification_Workshop                     = new SmartCardFileInfo { Id = TachoCardFiles.EF_Identification, Name = "EF_Identification_Workshop", Size = 211 };                                                   //211 byte
        public static readonly SmartCardFileInfo EF_Identification_Control                      = new SmartCardFileInfo { Id = TachoCardFiles.EF_Identification, Name = "EF_Identification_Control", Size = 211 };                                                   //211 byte
        public static readonly SmartCardFileInfo EF_Identification_Company                      = new SmartCardFileInfo { Id = TachoCardFiles.EF_Identification, Name = "EF_Identification_Company", Size = 139 };                                                   //139 byte
        public static readonly SmartCardFileInfo EF_Card_Download_Driver                        = new SmartCardFileInfo { Id = TachoCardFiles.EF_Card_Download_Driver, Name = "EF_Card_Download_Driver", Size = 4 };                                                //4 byte
        public static readonly SmartCardFileInfo EF_Card_Download                               = new SmartCardFileInfo { Id = TachoCardFiles.EF_Card_Download, Name = "EF_Card_Download", Size = 2 };                                                       //2 byte
        public static readonly SmartCardFileInfo EF_Driving_Licence_Info                        = new SmartCardFileInfo { Id = TachoCardFiles.EF_Driving_Licence_Info, Name = "EF_Driving_Licence_Info", Size = 53 };                                                //53 byte
        /// <summary>
        /// Size is left unset for the record-based files from here through EF_Places, apart from
        /// EF_Sensor_Installation_Data; their lengths come from the header and record constants
        /// instead.
        /// </summary>
        public static readonly SmartCardFileInfo EF_Calibration                                 = new SmartCardFileInfo { Id = TachoCardFiles.EF_Calibration, Name = "EF_Calibration" };
        public static readonly SmartCardFileInfo EF_Controllor_Activity_Data                    = new SmartCardFileInfo { Id = TachoCardFiles.EF_Controllor_Activity_Data, Name = "EF_Controllor_Activity_Data" };
        public static readonly SmartCardFileInfo EF_Company_Activity_Data                       = new SmartCardFileInfo { Id = TachoCardFiles.EF_Company_Activity_Data, Name = "EF_Company_Activity_Data" };
        /// <summary>
        /// One of the few fixed-size entries in this record-based group, at 16 bytes.
        /// </summary>
        public static readonly SmartCardFileInfo EF_Sensor_Installation_Data                   = new SmartCardFileInfo { Id = TachoCardFiles.EF_Sensor_Installation_Data, Name = "EF_Sensor_Installation_Data", Size = 16 };                                             //16 byte
        public static readonly SmartCardFileInfo EF_Events_Data                                 = new SmartCardFileInfo { Id = TachoCardFiles.EF_Events_Data, Name = "EF_Events_Data" };
        public static readonly SmartCardFileInfo EF_Faults_Data                                 = new SmartCardFileInfo { Id = TachoCardFiles.EF_Faults_Data, Name = "EF_Faults_Data" };
        public static readonly SmartCardFileInfo EF_Driver_Activity_Data                        = new SmartCardFileInfo { Id = TachoCardFiles.EF_Driver_Activity_Data, Name = "EF_Driver_Activity_Data" };                                   
        public static readonly SmartCardFileInfo EF_Vehicles_Used                               = new SmartCardFileInfo { Id = TachoCardFiles.EF_Vehicles_Used, Name = "EF_Vehicles_Used" };
        public static readonly SmartCardFileInfo EF_Places                                      = new SmartCardFileInfo { Id = TachoCardFiles.EF_Places, Name = "EF_Places" };
        public static readonly SmartCardFileInfo EF_Current_Usage                               = new SmartCardFileInfo { Id = TachoCardFiles.EF_Current_Usage, Name = "EF_Current_Usage", Size = 19 };                                               //19 byte
        /// <summary>
        /// Its Size of 46 equals the controller and company activity record size, although those
        /// files are listed without a Size.
        /// </summary>
        public static readonly SmartCardFileInfo EF_Control_Activity_Data                       = new SmartCardFileInfo { Id = TachoCardFiles.EF_Control_Activity_Data, Name = "EF_Control_Activity_Data", Size = 46 };
        /// <summary>
        /// Has the largest fixed size outside the certificate buffers, 280 bytes.
        /// </summary>
        public static readonly SmartCardFileInfo EF_Specific_Conditions                         = new SmartCardFileInfo { Id = TachoCardFiles.EF_Specific_Conditions, Name = "EF_Specific_Conditions", Size = 280 };                                            //280 byte

    }
}
