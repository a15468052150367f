/*
 * Reader sharing mode on connect: exclusive, shared, or direct access to the reader.
 */
namespace TorteVo.PCSC
{
    public enum SCardShareMode
    {
        Exclusive = 1,
        Shared = 2,
        Direct = 3
    }
}
