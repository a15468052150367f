using System;
using System.Text;

namespace TorteVo.PCSC
{
    /// <summary>
    /// Represents the Microsoft Windows PC/SC resource manager context. 
    /// </summary>
    public class SCardContext : IDisposable
    {
        private bool disposed = false;
        private IntPtr contextPtr;

        /// <summary>
        /// Gets the value of the Microsoft Windows PC/SC resource manager context.
        /// </summary>
        public IntPtr Context
        {
            get { return contextPtr; }
        }

        /// <summary>
        /// Establishes the resource manager context, which is the scope for database operations.
        /// </summary>
        public void Open(ContextScope scope)
        {
            WinSCardDllImport.Execute(() =>
            {
                // Fills the handle that every other method passes to native calls, so Open must
                // run before GetReaders, SCardGetStatusChange or SCardCancel.
                return WinSCardDllImport.SCardEstablishContext((uint)scope, IntPtr.Zero, IntPtr.Zero, out contextPtr);
            });
        }
        
        #region IDisposable Members

        /// <summary>
        /// Releases all resources used by the <see cref="SCardContext"></see> object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Release the native context handle.
        /// </summary>
        /// <param name="disposing">Whether the method call comes from the Dispose method (its value is true) or from the finalizer (its value is false).</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // A context that was never opened has no handle to release.
                    if (contextPtr != IntPtr.Zero)
                    {
                        WinSCardDllImport.Execute(() =>
                        {
                            return WinSCardDllImport.SCardReleaseContext(contextPtr);
                        });
                    }
                }

                // Clearing the handle and setting the flag make a second Dispose call do nothing.
                contextPtr = IntPtr.Zero;
                disposed = true;
            }
        }

        #endregion

        #region Service support methods

        /// <summary>
        /// Get available card readers.
        /// </summary>
        /// <returns>Array containing the reader names.</returns>
        internal string[] GetReaders()
        {
            string[] readers;

            try
            {
                int pcchReaders = 0;
                // The first call passes no buffer and only reports the needed length in
                // pcchReaders; the second fills the buffer of that size.
                WinSCardDllImport.Execute(() =>
                {
                    return WinSCardDllImport.SCardListReaders(contextPtr, null, null, ref pcchReaders);
                });

                byte[] mszReaders = new byte[pcchReaders];
                WinSCardDllImport.Execute(() =>
                {
                    return WinSCardDllImport.SCardListReaders(contextPtr, null, mszReaders, ref pcchReaders);
                });

                // The list is NUL-separated and ends in two NULs, which are cut off. Example:
                // "A\0B\0\0" (length 5) becomes "A\0B", then splits to {"A", "B"}.
                string stringReaders = Encoding.ASCII.GetString(mszReaders).Substring(0, pcchReaders - 2);
                readers = stringReaders.Split(new char[] { (char)0x00 }, StringSplitOptions.RemoveEmptyEntries);
            }
            catch (CardReaderException ex)
            {
                // When no readers are attached, the call reports an error code, which is turned
                // into an empty array; any other code is rethrown.
                if (ex.RetCode != SCardReturnCodes.NoReadersAvailable)
                {
                    throw;
                }
                readers = new string[0];
            }

            return readers;
        }

        /// <summary>
        /// Returns when the status has changed on the specified readers or when the specified timeout value has elapsed.
        /// </summary>
        /// <param name="timeout">Timeout</param>
        /// <param name="readerStates">Array of reader states.</param>
        /// <returns>Whether the function completed successfully (otherwise the function timed out).</returns>
        internal bool SCardGetStatusChange(UInt32 timeout, SCARD_READERSTATE[] readerStates)
        {
            // Called directly rather than through Execute so Timeout and Canceled can be returned
            // as false instead of thrown. The native call writes the new states back into
            // readerStates.
            SCardReturnCodes retCode = (SCardReturnCodes)WinSCardDllImport.SCardGetStatusChange(contextPtr, timeout,
                                                readerStates, (UInt32)readerStates.Length);
                        
            if (retCode == SCardReturnCodes.Timeout)
            {
                return false;
            }
            // Canceled is what SCardCancel on this context produces; callers cannot tell it from a
            // timeout.
            if (retCode == SCardReturnCodes.Canceled)
            {
                return false;
            }
            Exception ex; 
            // Any other code that maps to an exception is thrown; codes that map to none count as
            // success.
            if (WinSCardDllImport.TryToGetException(retCode, out ex))
            {
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// Terminates all pending actions within a specific resource manager context.
        /// </summary>
        internal void SCardCancel()
        {
            // A pending SCardGetStatusChange on this context then returns Canceled, which it
            // reports as false.
            WinSCardDllImport.Execute(() =>
            {
                return WinSCardDllImport.SCardCancel(contextPtr);
            });
        }
        #endregion
    }
}
