/*
 * What happens to the card on disconnect: leave it, reset it, power it down or eject it.
 */
namespace TorteVo.PCSC
{
    internal enum SCardDisconnectAction
    {
        Leave = 0,
        Reset = 1,
        Unpower = 2,
        Eject = 3
    }
}
