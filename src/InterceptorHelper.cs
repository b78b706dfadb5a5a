/*
 * Resolves once per process which interceptor class to create, then returns a new interceptor on
 * every call. The first caller reads the class name from the deployment spec inside a lock. A
 * second check of the volatile flag inside that lock lets later callers skip the lock entirely. A
 * configured name must resolve through Type.GetType. Each call then instantiates the resolved
 * type, or a plain ServiceManagementInterceptor when no type was resolved.
 */
using System;
using System.Diagnostics;
using TrackIt.Framework.ErrorHandling;
using TrackIt.Utility.Common;

namespace TrackIt.Core.ServiceManagement.ServiceManagementImpl
{
    [DebuggerNonUserCode]
    internal static class InterceptorHelper
    {
        private static Type _interceptorClassReflectedType;
        private static volatile bool _interceptorClassInitialized;
        private static object _interceptorCreationLock = new object();

        /// <summary>
        /// Only the resolved Type is cached; the interceptor object itself is new on each call.
        /// </summary>
        public static ServiceManagementInterceptor GetInterceptorInstance()
        {
            ServiceManagementInterceptor interceptor = null;

            if (!_interceptorClassInitialized)
            {
                lock (_interceptorCreationLock)
                {
                    if (!_interceptorClassInitialized)
                    {
                        // Set once the lookup ends (in the finally below), so a thread that sees
                        // it also sees the resolved type; a failed lookup is never retried, and
                        // later calls fall back to the default interceptor.
                        try
                        {
                            string interceptorClassName = ServiceManagement.ConfigurationManager.DeploymentSpec.InterceptorClass;
                            // A null or empty name leaves the cached type null, so every call
                            // returns the default interceptor.
                            if (ValueUtility.IsNotEmptyOrNullString(interceptorClassName))
                            {
                                _interceptorClassReflectedType = Type.GetType(interceptorClassName);
                                if (_interceptorClassReflectedType == null)
                                {
                                    throw new ServiceManagementException(ErrorCode.ComponentInitializationError, "Service Interceptor type: " + interceptorClassName);
                                }
                            }
                        }
                        catch (BaseException) { throw; }
                        catch (Exception e)
                        {
                            throw new ServiceManagementException(e, ErrorCode.ComponentInitializationError, "Service Interceptor");
                        }
                        finally
                        {
                            _interceptorClassInitialized = true;
                        }
                    }
                }
            }
            if (_interceptorClassReflectedType != null)
            {
                // CreateInstance needs a public parameterless constructor, and the cast throws
                // InvalidCastException if the configured type does not derive from
                // ServiceManagementInterceptor.
                interceptor = (ServiceManagementInterceptor)Activator.CreateInstance(_interceptorClassReflectedType);
            }
            else
            {
                interceptor = new ServiceManagementInterceptor();
            }

            return interceptor;
        }
    }
}
