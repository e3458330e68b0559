using System;
using System.Collections.Generic;
using System.IO;

namespace GraphicServices
{
    /// <summary>
    /// A file answered by the graphic service: its stream and the headers of the answer
    /// </summary>
    public partial class FileResponse : IDisposable
    {
        private IDisposable _response;

        public int StatusCode { get; private set; }

        public IReadOnlyDictionary<string, IEnumerable<string>> Headers { get; private set; }

        public Stream Stream { get; private set; }

        public FileResponse(int statusCode, IReadOnlyDictionary<string, IEnumerable<string>> headers, Stream stream, IDisposable response)
        {
            StatusCode = statusCode;
            Headers = headers;
            Stream = stream;
            _response = response;
        }

        public void Dispose()
        {
            Stream.Dispose();
            _response?.Dispose();
        }
    }
}
