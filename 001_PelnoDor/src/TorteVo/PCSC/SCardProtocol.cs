/*
 * Transmission protocol bits: T=0, T=1, or T0T1 for either, which is their bitwise OR.
 */
namespace TorteVo.PCSC
{
    public enum SCardProtocol
    {
        T0 = 1,
        T1 = 2,
        T0T1 = 3
    }
}
