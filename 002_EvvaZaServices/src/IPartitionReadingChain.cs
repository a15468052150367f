/*
 * Contract for reading one partition from a stream into the file data, reporting progress through
 * a callback.
 */
using System;
using System.IO;
using EvvaZa.Services.EF;

namespace EvvaZa.Services
{
    public interface IPartitionReadingChain
    {
        void Read(Stream inputStream, DDDFileData fileContent, Func<ProgressInfo, bool> progressHandler);        
    }
}
