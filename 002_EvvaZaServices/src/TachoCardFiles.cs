/*
 * Names the two-byte identifiers of tachograph card files as hexadecimal ushort values, so code
 * can refer to each file by name.
 */
namespace EvvaZa.Services
{
    public enum TachoCardFiles : ushort
    {
        EF_ICC                  = 0x0002,
        EF_IC                   = 0x0005,
        DF_Tachograph           = 0x0500,
        EF_Application_Identification    = 0x0501,
        /// <summary>
        /// The members from here to 0xC208 all share the high byte 0xC2.
        /// </summary>
        EF_Card_CertificateGOST = 0xC200,
        EF_Key_Identificators   = 0xC201,
        EF_Temporary_Cert       = 0xC203,
        EF_Cert_Request         = 0xC204,
        EF_VU_Cert              = 0xC205,
        EF_Archive_Requests     = 0xC206,
        EF_VU_Cert_Request      = 0xC207,
        EF_CA_CertificateGOST   = 0xC208,

        /// <summary>
        /// These members are listed out of numeric order; casting any other ushort to this enum
        /// still succeeds and yields an unnamed value.
        /// </summary>
        EF_Card_Download        = 0x0509,
        EF_Identification       = 0x0520,
        EF_Card_Download_Driver = 0x050E,
        EF_Calibration          = 0x050A,
        EF_Sensor_Installation_Data = 0x050B,
        EF_Controller_Activity_Data = 0x050C,
        EF_Company_Activity_Data = 0x050D,
        EF_Driving_Licence_Info = 0x0521,
        EF_Events_Data          = 0x0502,
        EF_Faults_Data          = 0x0503,
        EF_Driver_Activity_Data = 0x0504,
        EF_Vehicles_Used        = 0x0505,
        EF_Places               = 0x0506,
        EF_Current_Usage        = 0x0507,
        EF_Control_Activity_Data = 0x0508,
        EF_Specific_Conditions  = 0x0522
    }
}
