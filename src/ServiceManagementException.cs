/*
 * Builds the component's exceptions with a message made from an error code name and optional
 * arguments. The component's codes start at 100 and are cast to ErrorCode, so every constructor
 * ends in one formatting helper that picks the enum that names the value.
 */
using System;
using System.Runtime.Serialization;
using TrackIt.Framework.ErrorHandling;

namespace TrackIt.Core.ServiceManagement
{
    /// <summary>
    /// Error codes of the component; they are cast to ErrorCode, whose own values stay below 100.
    /// </summary>
    public enum ServiceManagementErrorCode
    {
        /// <summary>
        /// Later members count up from here, so Busy is 106 and InvalidId is 111; inserting a
        /// member shifts every value after it.
        /// </summary>
        ActionIdDoesNotMatchType = 100,
        ActionIdNotFound,
        ActionInUnknownState,
        ActionNotInProgress,
        AssetDiscoveryAlreadyInProgress,
        AuditMergeCannotBeStopped,
        Busy,
        CouldNoAccessAssetsToAudit,
        DeleteAuditBaseLineFilesError,
        ErrorCleaningAuditQueue,
        FailedToStartService,
        InvalidId,
        MergeAlreadyInProgress,
        NullOrEmptyParameter,
        PlugInException,
        ReceiveAlreadyInProgress,
        TooManyActionsRunning,
        UnknownMonitoringError
    }

    /// <summary>
    /// Error of the component; the message names the code and the arguments, as in "Busy" or
    /// "InvalidId: 1".
    /// </summary>
    [Serializable]
    public class ServiceManagementException : BaseException
    {
        /// <summary>
        /// Copies the inner exception's message; a null inner exception throws
        /// NullReferenceException before the base constructor runs.
        /// </summary>
        public ServiceManagementException(Exception innerException)
            : base(innerException.Message, innerException)
        {
        }

        public ServiceManagementException(ErrorCode errorCode, params object[] args)
            : base(Describe(errorCode, args))
        {
        }

        public ServiceManagementException(Exception innerException, ErrorCode errorCode, params object[] args)
            : base(Describe(errorCode, args), innerException)
        {
        }

        public ServiceManagementException(ServiceManagementErrorCode errorCode, params object[] args)
            : this((ErrorCode)errorCode, args)
        {
        }

        /// <summary>
        /// Passes no arguments, so the message is just the code name.
        /// </summary>
        public ServiceManagementException(Exception innerException, ServiceManagementErrorCode errorCode)
            : this(innerException, (ErrorCode)errorCode)
        {
        }

        /// <summary>
        /// Lets the [Serializable] exception be rebuilt when it is deserialized.
        /// </summary>
        protected ServiceManagementException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        private static string Describe(ErrorCode errorCode, object[] args)
        {
            // A value that ErrorCode defines keeps its ErrorCode name; any other is named as
            // ServiceManagementErrorCode, so 111 becomes InvalidId, and a value that neither enum
            // defines prints as its number.
            string code = Enum.IsDefined(typeof(ErrorCode), errorCode) ? errorCode.ToString() : ((ServiceManagementErrorCode)errorCode).ToString();
            // A params call with no arguments, or with a lone null, gives the bare name; args {1,
            // 2} give "InvalidId: 1, 2".
            return args == null || args.Length == 0 ? code : code + ": " + string.Join(", ", args);
        }
    }
}
