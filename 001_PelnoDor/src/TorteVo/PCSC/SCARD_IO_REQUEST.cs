/*
 * PC/SC protocol control header: protocol identifier and the header's length in bytes.
 */
namespace TorteVo.PCSC
{
    public struct SCARD_IO_REQUEST
    {
        public uint dwProtocol;
        public uint cbPciLength;
    }
}
