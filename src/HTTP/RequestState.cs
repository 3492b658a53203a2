using System.Threading;
using System.Security.Cryptography;

using Ionic.Zlib;

using HTTP;

namespace HTTP
{
    /// <summary>
    /// Possible states of the HTTPRequest's object.
    /// </summary>
    public enum RequestState
    {
        /// <summary>
        /// Default state of a newly created HTTPRequest object.
        /// </summary>
        Waiting = 0,

        /// <summary>
        /// A connection to server has been established and http data are being received.
        /// </summary>
        Reading = 1,

        /// <summary>
        /// Completely downloaded.
        /// </summary>
        Done    = 2,

        /// <summary>
        /// The request timed out.
        /// </summary>
        Timeout = 3
    }
}
