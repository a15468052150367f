/*
 * PC/SC reader and card state bits used in the current and event state fields of
 * SCARD_READERSTATE; values combine as flags.
 */
namespace TorteVo.PCSC
{
    public enum SCARD_CARD_STATE
    {
        UNAWARE = 0x0000,
        IGNORE = 0x0001,
        /// <summary>
        /// Set in the event state when it differs from the current state the caller passed in.
        /// </summary>
        CHANGED = 0x0002,
        UNKNOWN = 0x0004,
        UNAVAILABLE = 0x0008,
        EMPTY = 0x0010,
        PRESENT = 0x0020,
        ATRMATCH = 0x0040,
        EXCLUSIVE = 0x0080,
        INUSE = 0x0100,
        MUTE = 0x0200,
        UNPOWERED = 0x0400
    }
}
