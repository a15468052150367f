/*
 * Carries what card items need while reading: the stream, the converter and a progress callback.
 */
using EvvaZa.Services.ASN;
using System;

namespace EvvaZa.Services
{
    public class PartitionItemReadingContext
    {
        public readonly Func<ProgressInfo, bool> progressHandler;

        public PartitionItemReadingContext(System.IO.Stream inputStream, ASN_1_Converter converter, Func<ProgressInfo, bool> progressHandler)
        {
            Stream = inputStream;
            Converter = converter;
            this.progressHandler = progressHandler;
        }

        public System.IO.Stream Stream { get; private set; }
        public ASN_1_Converter Converter { get; set; }

        /// <summary>
        /// Reports the stream position against its length and returns the handler's answer. The
        /// handler must not be null, and returning false makes the item's Read fail.
        /// </summary>
        internal bool ReportProgress(string message)
        {
            var info = new ProgressInfo();
            info.Message = message;
            info.CurProgress = Stream.Position;
            info.MaxProgress = Stream.Length;
            return progressHandler(info);
        }
    }
}
