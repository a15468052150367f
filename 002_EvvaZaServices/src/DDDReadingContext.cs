/*
 * Bundles an input stream and a progress callback with a new, empty DDDFileData created at
 * construction; Content can be replaced only from inside the class.
 */
namespace EvvaZa.Services
{
    using System;
    using System.IO;
    using EF;

    class DDDReadingContext
    {
        private Action<DDDFileData> progressHandler;


        public DDDReadingContext(Stream stream, Action<DDDFileData> progressHandler)
        {
            this.Stream = stream;
            this.progressHandler = progressHandler;
            Content = new DDDFileData();
        }

        public Stream Stream { get; set; }
        public DDDFileData Content { get; private set; }
    }
}
