/*
 * Managed layout of the PC/SC reader state record used when waiting for reader or card status
 * changes.
 */
using System;
using System.Runtime.InteropServices;

namespace TorteVo.PCSC
{
    public struct SCARD_READERSTATE
    {
        public string m_szReader;
        public IntPtr m_pvUserData;
        /// <summary>
        /// The caller's last known state bits; m_dwEventState receives the state reported back.
        /// </summary>
        public uint m_dwCurrentState;
        public uint m_dwEventState;
        public uint m_cbAtr;
        /// <summary>
        /// The ATR buffer is marshaled inline as exactly 36 bytes, and m_cbAtr gives how many of
        /// them are valid.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]
        public byte[] m_rgbAtr;
    }
}
