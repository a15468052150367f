/*
 * Declares the winscard.dll functions with their raw int status and turns a status into an
 * exception: Execute runs one native call and throws the CardReaderException mapped from its
 * result. The list, status and connect calls bind the ANSI entry points by name, so reader names
 * cross as single-byte strings.
 */
using System;
using System.Runtime.InteropServices;
using PelnoDor.Infrastructure.PCSC;

namespace TorteVo.PCSC
{
    /// <summary>
    /// The Windows PC/SC API (winscard.dll, ANSI entry points) and the mapping of its return codes
    /// to exceptions.
    /// </summary>
    internal static class WinSCardDllImport
    {
        private const string WinSCard = "winscard.dll";

        /// <summary>
        /// Runs a PC/SC call and throws the exception its return code maps to.
        /// </summary>
        public static void Execute(Func<int> call)
        {
            Exception ex;
            // The int is reinterpreted bit for bit as the uint-based enum, so a status of
            // 0x80100002, negative as an int, maps to Canceled.
            if (TryToGetException((SCardReturnCodes)call(), out ex))
                throw ex;
        }

        public static bool TryToGetException(SCardReturnCodes retCode, out Exception exception)
        {
            // Any status but Success, including one with no enum member, yields an exception
            // carrying the code; Success yields null and false.
            exception = retCode == SCardReturnCodes.Success
                ? null
                : new CardReaderException(DescriptionAttribute.GetEnumDescription(retCode), retCode);
            return exception != null;
        }

        [DllImport(WinSCard)]
        public static extern int SCardEstablishContext(uint dwScope, IntPtr pvReserved1, IntPtr pvReserved2, out IntPtr phContext);

        [DllImport(WinSCard)]
        public static extern int SCardReleaseContext(IntPtr hContext);

        [DllImport(WinSCard, EntryPoint = "SCardListReadersA")]
        public static extern int SCardListReaders(IntPtr hContext, byte[] mszGroups, byte[] mszReaders, ref int pcchReaders);

        [DllImport(WinSCard, EntryPoint = "SCardGetStatusChangeA", CharSet = CharSet.Ansi)]
        public static extern int SCardGetStatusChange(IntPtr hContext, UInt32 dwTimeout, [In, Out] SCARD_READERSTATE[] rgReaderStates, UInt32 cReaders);

        [DllImport(WinSCard)]
        public static extern int SCardCancel(IntPtr hContext);

        [DllImport(WinSCard, EntryPoint = "SCardConnectA", CharSet = CharSet.Ansi)]
        public static extern int SCardConnect(IntPtr hContext, string szReader, uint dwShareMode, uint dwPreferredProtocols, out IntPtr phCard, out uint pdwActiveProtocol);

        [DllImport(WinSCard)]
        public static extern int SCardDisconnect(IntPtr hCard, uint dwDisposition);

        [DllImport(WinSCard)]
        public static extern int SCardTransmit(IntPtr hCard, ref SCARD_IO_REQUEST pioSendPci, byte[] pbSendBuffer, int cbSendLength, IntPtr pioRecvPci, byte[] pbRecvBuffer, ref int pcbRecvLength);
    }
}
