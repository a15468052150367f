/*
 * Wraps one PC/SC card connection made through WinSCard calls on a caller-supplied context.
 * Connect stores the card handle and negotiated protocol in fields, and Transmit reuses both for
 * each APDU exchange. Disconnect, or the first explicit Dispose, disconnects with the eject action
 * and clears that state. The expected order is Connect, then any number of Transmit calls, then
 * Disconnect.
 */
using System;

namespace TorteVo.PCSC
{
    public class CardReader : IDisposable
    {
        private bool disposed = false;
        private readonly SCardContext sCardContext;
        private IntPtr cardPtr;
        private uint activeProtocol;

        public SCardContext Context
        {
            get { return sCardContext; }
        }

        public bool Connected { get; set; }

        /// <summary>
        /// Gets the name of the reader.
        /// </summary>
        public string Name { get; private set; }

        public CardReader(SCardContext smartCardContext)
        {
            // A null context is rejected at once, since Connect passes its Context to the native
            // connect call.
            if (ReferenceEquals(smartCardContext, null))
            {
                throw new ArgumentNullException(nameof(smartCardContext));
            }
            sCardContext = smartCardContext;
        }

        public virtual void Connect(string readerName, SCardShareMode shareMode, SCardProtocol protocol)
        {
            // The negotiated protocol goes into a local first, and it is copied to the field,
            // along with Name and Connected, only after Execute returns.
            uint activeProtocol = 0;
            WinSCardDllImport.Execute(() =>
            {
                return WinSCardDllImport.SCardConnect(
                    sCardContext.Context,
                    readerName,
                    (uint)shareMode,
                    (uint)protocol,
                    out cardPtr,
                    out activeProtocol);
            });
            this.activeProtocol = activeProtocol;
            Name = readerName;
            Connected = true;
        }

        public bool Disconnect()
        {
            if (!Connected)
            {
                return false;
            }
            // State is reset even when the native call fails, and only the return value reports
            // that failure.
            SCardReturnCodes returnCode = (SCardReturnCodes)WinSCardDllImport.SCardDisconnect(cardPtr, (uint)SCardDisconnectAction.Eject);
            this.activeProtocol = 0;
            Connected = false;
            return returnCode == SCardReturnCodes.Success;
        }

        public virtual ApduResponse Transmit(ApduRequest request, int recvLength)
        {
            // Two extra bytes hold the SW1/SW2 status word.
            int recvBufferSize = recvLength + 2;
            // For example, a recvLength of 256 gives a 258-byte buffer.
            byte[] recvBuffer = new byte[recvBufferSize];
            return Transmit(request, recvBuffer, recvBufferSize);
        }

        public virtual ApduResponse Transmit(ApduRequest request, byte[] recvBuffer, int recvBufferSize)
        {
            SCARD_IO_REQUEST pioSendRequest;
            // This is the protocol negotiated by Connect, and it is 0 after Disconnect.
            pioSendRequest.dwProtocol = activeProtocol;
            pioSendRequest.cbPciLength = 8;
            byte[] sendBuffer = request.ToArray();
            int sendLength = sendBuffer.Length;
            WinSCardDllImport.Execute(() =>
            {
                return WinSCardDllImport.SCardTransmit(
                    cardPtr,
                    ref pioSendRequest,
                    sendBuffer,
                    sendLength,
                    IntPtr.Zero,
                    recvBuffer,
                    ref recvBufferSize);
            });
            // recvBufferSize was passed by ref, so here it holds the byte count actually returned
            // rather than the buffer capacity.
            return new ApduResponse(recvBuffer, recvBufferSize);
        }

        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;
            // When disposing is false, nothing is released and disposed stays false.
            if (disposing == false) return;

            // When the reader is not connected, Disconnect returns false without a native call, so
            // only the flag changes.
            Disconnect();

            disposed = true;
        }
        #endregion
    }
}
