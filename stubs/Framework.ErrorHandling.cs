// Replacement for the maker's TrackIt.Framework.ErrorHandling library: the error codes and the
// base exception that every component exception derives from.
using System;
using System.Runtime.Serialization;

namespace TrackIt.Framework.ErrorHandling
{
    /// <summary>
    /// Framework error codes. Components cast their own enums (starting at 100, 200, ...) to this type.
    /// </summary>
    public enum ErrorCode
    {
        ComponentInitializationError = 1,
        InvalidConfigurationValue = 2
    }

    /// <summary>
    /// Base of the framework's exceptions; crosses .NET Remoting.
    /// </summary>
    [Serializable]
    public class BaseException : Exception
    {
        protected BaseException(string message)
            : base(message)
        {
        }

        protected BaseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected BaseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
