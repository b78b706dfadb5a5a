// Replacement for the maker's TrackIt.Core.Credential library: the credentials a component carries,
// the name and password it signs in with, and the error raised when a thread has no credentials.
using System;
using System.Runtime.Serialization;
using TrackIt.Framework.ErrorHandling;

namespace TrackIt.Core.Credential
{
    /// <summary>
    /// Credentials of a signed-in user or component.
    /// </summary>
    [Serializable]
    public class SecurityCredentials
    {
        private readonly string _userName;

        public SecurityCredentials(string userName)
        {
            _userName = userName;
        }

        public string UserName
        {
            get { return _userName; }
        }
    }

    /// <summary>
    /// Error codes of the credential library (cast to ErrorCode).
    /// </summary>
    public enum CredentialsErrorCode
    {
        NoCredentialsInContext = 200
    }

    /// <summary>
    /// Thrown when the calling thread holds no credentials.
    /// </summary>
    [Serializable]
    public class CredentialsNotInContextException : BaseException
    {
        public CredentialsNotInContextException(ErrorCode errorCode)
            : base(GetMessage(errorCode))
        {
        }

        protected CredentialsNotInContextException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        private static string GetMessage(ErrorCode errorCode)
        {
            string name = Enum.GetName(typeof(CredentialsErrorCode), (int)errorCode)
                ?? Enum.GetName(typeof(ErrorCode), errorCode)
                ?? ((int)errorCode).ToString();
            return name + ": no credentials were set for the calling thread";
        }
    }

    /// <summary>
    /// Name and password a component signs in with.
    /// </summary>
    public class ComponentName
    {
        private readonly string _name;
        private readonly string _password;

        public ComponentName(string name, string password)
        {
            _name = name;
            _password = password;
        }

        public string Name
        {
            get { return _name; }
        }

        public string Password
        {
            get { return _password; }
        }
    }
}
