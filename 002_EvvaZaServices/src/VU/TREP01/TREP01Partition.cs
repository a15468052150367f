using EvvaZa.Services.EF;

namespace EvvaZa.Services.VU.TREP01
{
    /// <summary>
    /// Holds the single 0x01 partition of a file.
    /// </summary>
    public class TREP01Partition
    {
        // Certificate of the member state that generated authorised VU data recordings

        public MemberStateCertificate MemberStateCertificate { get; set; }

        // Certificate for the VU unit

        public VUCertificate VUCertificate { get; set; }

        // Vehicle identification (VIN)

        public VehicleIdentificationNumber VehicleIdentificationNumber { get; set; }

        // Vehicle registration number

        public VehicleRegistrationIdentification VehicleRegistrationIdentification { get; set; }

        // Gives the time of the download

        public TimeReal CurrentDateTime { get; set; }

        // beginning of downloadable period and end of downloadable period

        public VuDownloadablePeriod VuDownloadablePeriod { get; set; }

        // inserted cards

        public CardSlotsStatus CardSlotsStatus { get; set; }

        // Gives the time of the download and points back at earliest downloadable activities

        public VuDownloadActivityData VuDownloadActivityData { get; set; }

        // locks set within the VU

        public VuCompanyLocksData VuCompanyLocksData { get; set; }

        // Control activities with records for control card holder name and control card number

        public VuControlActivityData VuControlActivityData { get; set; }

        /// <summary>
        /// Signature read last from the stream, after all the data above.
        /// </summary>
        public Signature Signature { get; set; }
    }
}
