#pragma warning disable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.Threading;

using TrackIt.Framework.Component;
using TrackIt.Framework.ErrorHandling;
using TrackIt.Core.Credential;
using TrackIt.Core.Configuration;
using TrackIt.Core.DataAccess;
using TrackIt.Core.Licensing;
using TrackIt.Core.Security;
using TrackIt.Core.ServiceManagement;
using TrackIt.Utility.Common;
using TrackIt.Utility.Common.Logging;

namespace TrackIt.Core.ServiceManagement.ServiceManagementImpl
{
	[System.Diagnostics.DebuggerNonUserCode]
	public sealed class ServiceManagementLocal : ServiceManagement
	{

		#region Fields
		//locks
		private static object ObjectLock = new object();
		/// <summary>
		/// Ensures that repeated dispose or release failures are logged once until a later success,
		/// rather than on every call.
		/// </summary>
		private static bool _logOnDisposeError = true;
		private static bool _logOnReleaseError = true;
		
		/// <summary>
		/// These statics are shared by every local wrapper in the process. They are written once
		/// under ObjectLock in GetImplementationInstance and read afterwards without a lock.
		/// </summary>
		private static string ImplementationClassName;
		private static InstanceInformation InstanceInfo;
		private static IInstanceCreationStrategy CreationStrategy;
		private static bool IsCreationStrategyInitialized;
		//members
		private bool _disposed;
		private SecurityCredentials _credentials;
		private ServiceManagementInterceptor _interceptor;
		private RemotingHelper _remotingHelper;
		private AbstractServiceManagementObserver _observer;

		#endregion //Fields


		#region Constructors
		
		/// <summary>
		/// Constructor
		/// </summary>
		public ServiceManagementLocal()
		{
		}

		/// <summary>
		/// Destructor
		/// </summary>
		~ServiceManagementLocal()
		{
			// Finalizer path: managed fields such as the remoting helper are skipped, but
			// OnDispose still releases the interceptor.
			Dispose(false);
		}

		#endregion //Constructors


		#region Properties

		/// <summary>
		/// Created on first use and dropped in Dispose(true). Not locked, so two threads racing on
		/// first use may each create a helper.
		/// </summary>
		private RemotingHelper RemotingHelper
		{
			get
			{
				if (_remotingHelper == null)
				{
					_remotingHelper = new RemotingHelper();
				}
				return _remotingHelper;
			}
		}

		private string _implementationAssemblyVersion;

		#endregion //Properties


		#region Methods

		#region Internal Methods

		#region ServiceManagement Members

		#region ServiceManagement Audit Members
		
		/// <summary>
		/// Every forwarding member follows this pattern: entry trace, observer Pre hook, call
		/// through the interceptor, observer Post hook, exit trace. When the call or a hook throws,
		/// the Post hook and the exit trace are skipped. BaseException subclasses are rethrown
		/// unchanged, and any other exception is wrapped in a ServiceManagementException.
		/// </summary>
		public override int RequestAuditMergeAssets(
			IList<int> assetIds,
		bool trackProgress)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					// The observer sees the same list reference that is passed on. A Pre hook that
					// changes the list changes what the implementation receives.
					Observer.PreRequestAuditMergeAssets(assetIds,trackProgress);
				}
				//Try delegating the call
				int result = _interceptor.RequestAuditMergeAssets(assetIds,trackProgress);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					// The Post hooks get only the arguments, never the result.
					Observer.PostRequestAuditMergeAssets(assetIds,trackProgress);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				// Wrapping keeps the original exception as the cause, so callers only need to
				// handle the framework exception types.
				throw new ServiceManagementException(e);
			}
		}
		
		public override RequestProgress RequestDeleteAuditBaseLines(
			IList<string> baseLineFilesToDelete)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreRequestDeleteAuditBaseLines(baseLineFilesToDelete);
				}
				//Try delegating the call
				RequestProgress result = _interceptor.RequestDeleteAuditBaseLines(baseLineFilesToDelete);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostRequestDeleteAuditBaseLines(baseLineFilesToDelete);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override int RequestDiscoverAssets(
		bool trackProgress)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreRequestDiscoverAssets(trackProgress);
				}
				//Try delegating the call
				int result = _interceptor.RequestDiscoverAssets(trackProgress);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostRequestDiscoverAssets(trackProgress);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override int RequestMerge(
		bool trackProgress)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreRequestMerge(trackProgress);
				}
				//Try delegating the call
				int result = _interceptor.RequestMerge(trackProgress);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostRequestMerge(trackProgress);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override void CancelMergeRequest()
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreCancelMergeRequest();
				}
				//Try delegating the call
				_interceptor.CancelMergeRequest();
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostCancelMergeRequest();
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override void CancelReceiveRequest()
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreCancelReceiveRequest();
				}
				//Try delegating the call
				_interceptor.CancelReceiveRequest();
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostCancelReceiveRequest();
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override bool IsMAPIStayConnectedEnabled()
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreIsMAPIStayConnectedEnabled();
				}
				//Try delegating the call
				bool result = _interceptor.IsMAPIStayConnectedEnabled();
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostIsMAPIStayConnectedEnabled();
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override bool IsReceiveRunning()
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreIsReceiveRunning();
				}
				//Try delegating the call
				bool result = _interceptor.IsReceiveRunning();
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostIsReceiveRunning();
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override void RequestStopProgressTracking(
		int requestId)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreRequestStopProgressTracking(requestId);
				}
				//Try delegating the call
				_interceptor.RequestStopProgressTracking(requestId);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostRequestStopProgressTracking(requestId);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override void RequestStopRequest(
		int requestId)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreRequestStopRequest(requestId);
				}
				//Try delegating the call
				_interceptor.RequestStopRequest(requestId);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostRequestStopRequest(requestId);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override AuditRequestProgress RequestAuditProgress(int auditRequestId)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreRequestAuditProgress(auditRequestId);
				}
				//Try delegating the call
				AuditRequestProgress result = _interceptor.RequestAuditProgress(auditRequestId);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostRequestAuditProgress(auditRequestId);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override AssetDiscoveryRequestProgress RequestAssetDiscoveryProgress(int assetDiscoveryRequestId)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreRequestAssetDiscoveryProgress(assetDiscoveryRequestId);
				}
				//Try delegating the call
				AssetDiscoveryRequestProgress result = _interceptor.RequestAssetDiscoveryProgress(assetDiscoveryRequestId);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostRequestAssetDiscoveryProgress(assetDiscoveryRequestId);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override MergeRequestProgress RequestMergeProgress(int mergeRequestId)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreRequestMergeProgress(mergeRequestId);
				}
				//Try delegating the call
				MergeRequestProgress result = _interceptor.RequestMergeProgress(mergeRequestId);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostRequestMergeProgress(mergeRequestId);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override int RequestEmailReceive()
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreRequestEmailReceive();
				}
				//Try delegating the call
				int result = _interceptor.RequestEmailReceive();
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostRequestEmailReceive();
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		#endregion //ServiceManagement Audit Members
		
		#region ServiceManagement Service Configuration Members
		
		public override ServiceInfoDictionary ServicesStart()
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreServicesStart();
				}
				//Try delegating the call
				ServiceInfoDictionary result = _interceptor.ServicesStart();
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostServicesStart();
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceInfoDictionary ServicesStop()
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreServicesStop();
				}
				//Try delegating the call
				ServiceInfoDictionary result = _interceptor.ServicesStop();
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostServicesStop();
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceInfoDictionary ServicesRestart()
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreServicesRestart();
				}
				//Try delegating the call
				ServiceInfoDictionary result = _interceptor.ServicesRestart();
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostServicesRestart();
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceStatus ServiceStart(
		string serviceName)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreServiceStart(serviceName);
				}
				//Try delegating the call
				ServiceStatus result = _interceptor.ServiceStart(serviceName);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostServiceStart(serviceName);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceStatus ServiceStop(
		string serviceName)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreServiceStop(serviceName);
				}
				//Try delegating the call
				ServiceStatus result = _interceptor.ServiceStop(serviceName);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostServiceStop(serviceName);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceStatus ServiceRestart(
		string serviceName)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreServiceRestart(serviceName);
				}
				//Try delegating the call
				ServiceStatus result = _interceptor.ServiceRestart(serviceName);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostServiceRestart(serviceName);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		#endregion //ServiceManagement Service Configuration Members
		
		#region ServiceManagement ServiceStatus Members
		
		public override ServiceInfoDictionary GetServicesInfos()
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreGetServicesInfos();
				}
				//Try delegating the call
				ServiceInfoDictionary result = _interceptor.GetServicesInfos();
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostGetServicesInfos();
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceInfo GetServiceInfo(
		string serviceName)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreGetServiceInfo(serviceName);
				}
				//Try delegating the call
				ServiceInfo result = _interceptor.GetServiceInfo(serviceName);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostGetServiceInfo(serviceName);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceStatusDictionary GetServicesStatus()
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreGetServicesStatus();
				}
				//Try delegating the call
				ServiceStatusDictionary result = _interceptor.GetServicesStatus();
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostGetServicesStatus();
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceStatus GetServiceStatus(
		string serviceName)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreGetServiceStatus(serviceName);
				}
				//Try delegating the call
				ServiceStatus result = _interceptor.GetServiceStatus(serviceName);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostGetServiceStatus(serviceName);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override StatusValueCollection GetServiceStatusValues(
		string serviceName)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreGetServiceStatusValues(serviceName);
				}
				//Try delegating the call
				StatusValueCollection result = _interceptor.GetServiceStatusValues(serviceName);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostGetServiceStatusValues(serviceName);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		#endregion //ServiceManagement ServiceStatus Members
		
		#region ServiceManagement Monitor Members
		
		public override MonitorCycleEndStatus ExecuteMonitoringCycle(
		string monitorServiceName)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreExecuteMonitoringCycle(monitorServiceName);
				}
				//Try delegating the call
				MonitorCycleEndStatus result = _interceptor.ExecuteMonitoringCycle(monitorServiceName);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostExecuteMonitoringCycle(monitorServiceName);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override MonitorCycleBeginStatus BeginMonitoringCycle(
		string monitorServiceName)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreBeginMonitoringCycle(monitorServiceName);
				}
				//Try delegating the call
				MonitorCycleBeginStatus result = _interceptor.BeginMonitoringCycle(monitorServiceName);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostBeginMonitoringCycle(monitorServiceName);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override bool IsNonBlockingMonitoringCycleExecuting(
		string monitorServiceName)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreIsNonBlockingMonitoringCycleExecuting(monitorServiceName);
				}
				//Try delegating the call
				bool result = _interceptor.IsNonBlockingMonitoringCycleExecuting(monitorServiceName);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostIsNonBlockingMonitoringCycleExecuting(monitorServiceName);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override object VerifyMonitorConfiguration(
		string monitorServiceName,
		object configurationParameters)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreVerifyMonitorConfiguration(monitorServiceName, configurationParameters);
				}
				//Try delegating the call
				object result = _interceptor.VerifyMonitorConfiguration(monitorServiceName, configurationParameters);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostVerifyMonitorConfiguration(monitorServiceName, configurationParameters);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		#endregion //ServiceManagement Monitor Members
		
		#region ServiceManagement Generic WSCM Members
		
		public override ServiceInfoDictionary WSCMRestartServices()
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreWSCMRestartServices();
				}
				//Try delegating the call
				ServiceInfoDictionary result = _interceptor.WSCMRestartServices();
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostWSCMRestartServices();
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceInfoDictionary WSCMRestartServices(
		string hostName)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreWSCMRestartServices(hostName);
				}
				//Try delegating the call
				ServiceInfoDictionary result = _interceptor.WSCMRestartServices(hostName);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostWSCMRestartServices(hostName);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceInfoDictionary WSCMRestartServices(
		IEnumerable<string> windowsServicesNames)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreWSCMRestartServices(windowsServicesNames);
				}
				//Try delegating the call
				ServiceInfoDictionary result = _interceptor.WSCMRestartServices(windowsServicesNames);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostWSCMRestartServices(windowsServicesNames);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceInfoDictionary WSCMRestartServices(
		IEnumerable<string> windowsServicesNames,
		string hostName)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreWSCMRestartServices(windowsServicesNames, hostName);
				}
				//Try delegating the call
				ServiceInfoDictionary result = _interceptor.WSCMRestartServices(windowsServicesNames, hostName);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostWSCMRestartServices(windowsServicesNames, hostName);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceInfoDictionary WSCMRestartServices(
		ServiceInfoDictionary serviceInfoDictionary)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreWSCMRestartServices(serviceInfoDictionary);
				}
				//Try delegating the call
				ServiceInfoDictionary result = _interceptor.WSCMRestartServices(serviceInfoDictionary);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostWSCMRestartServices(serviceInfoDictionary);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceStatus WSCMRestartService(
		string windowsServiceName)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreWSCMRestartService(windowsServiceName);
				}
				//Try delegating the call
				ServiceStatus result = _interceptor.WSCMRestartService(windowsServiceName);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostWSCMRestartService(windowsServiceName);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceStatus WSCMRestartService(
		string windowsServiceName,
		string hostName)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreWSCMRestartService(windowsServiceName, hostName);
				}
				//Try delegating the call
				ServiceStatus result = _interceptor.WSCMRestartService(windowsServiceName, hostName);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostWSCMRestartService(windowsServiceName, hostName);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceStatus WSCMStartService(
		string windowsServiceName)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreWSCMStartService(windowsServiceName);
				}
				//Try delegating the call
				ServiceStatus result = _interceptor.WSCMStartService(windowsServiceName);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostWSCMStartService(windowsServiceName);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceInfoDictionary WSCMStartServices(
		IEnumerable<string> windowsServicesNames)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreWSCMStartServices(windowsServicesNames);
				}
				//Try delegating the call
				ServiceInfoDictionary result = _interceptor.WSCMStartServices(windowsServicesNames);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostWSCMStartServices(windowsServicesNames);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceInfoDictionary WSCMStartServices(
		IEnumerable<string> windowsServicesNames,
		string hostName)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreWSCMStartServices(windowsServicesNames, hostName);
				}
				//Try delegating the call
				ServiceInfoDictionary result = _interceptor.WSCMStartServices(windowsServicesNames, hostName);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostWSCMStartServices(windowsServicesNames, hostName);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceInfoDictionary WSCMStartServices(
		ServiceInfoDictionary serviceInfoDictionary)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreWSCMStartServices(serviceInfoDictionary);
				}
				//Try delegating the call
				ServiceInfoDictionary result = _interceptor.WSCMStartServices(serviceInfoDictionary);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostWSCMStartServices(serviceInfoDictionary);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceStatus WSCMStartService(
		string windowsServiceName,
		string hostName)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreWSCMStartService(windowsServiceName, hostName);
				}
				//Try delegating the call
				ServiceStatus result = _interceptor.WSCMStartService(windowsServiceName, hostName);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostWSCMStartService(windowsServiceName, hostName);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceStatus WSCMStopService(
		string windowsServiceName)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreWSCMStopService(windowsServiceName);
				}
				//Try delegating the call
				ServiceStatus result = _interceptor.WSCMStopService(windowsServiceName);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostWSCMStopService(windowsServiceName);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceInfoDictionary WSCMStopServices(
		IEnumerable<string> windowsServicesNames)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreWSCMStopServices(windowsServicesNames);
				}
				//Try delegating the call
				ServiceInfoDictionary result = _interceptor.WSCMStopServices(windowsServicesNames);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostWSCMStopServices(windowsServicesNames);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceInfoDictionary WSCMStopServices(
		IEnumerable<string> windowsServicesNames,
		string hostName)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreWSCMStopServices(windowsServicesNames, hostName);
				}
				//Try delegating the call
				ServiceInfoDictionary result = _interceptor.WSCMStopServices(windowsServicesNames, hostName);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostWSCMStopServices(windowsServicesNames, hostName);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceInfoDictionary WSCMStopServices(
		ServiceInfoDictionary serviceInfoDictionary)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreWSCMStopServices(serviceInfoDictionary);
				}
				//Try delegating the call
				ServiceInfoDictionary result = _interceptor.WSCMStopServices(serviceInfoDictionary);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostWSCMStopServices(serviceInfoDictionary);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceStatus WSCMStopService(
		string windowsServiceName,
		string hostName)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreWSCMStopService(windowsServiceName, hostName);
				}
				//Try delegating the call
				ServiceStatus result = _interceptor.WSCMStopService(windowsServiceName, hostName);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostWSCMStopService(windowsServiceName, hostName);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceStatus WSCMGetServiceStatus(
		string windowsServiceName)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreWSCMGetServiceStatus(windowsServiceName);
				}
				//Try delegating the call
				ServiceStatus result = _interceptor.WSCMGetServiceStatus(windowsServiceName);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostWSCMGetServiceStatus(windowsServiceName);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceStatus WSCMGetServiceStatus(
		string windowsServiceName,
		string hostName)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreWSCMGetServiceStatus(windowsServiceName, hostName);
				}
				//Try delegating the call
				ServiceStatus result = _interceptor.WSCMGetServiceStatus(windowsServiceName, hostName);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostWSCMGetServiceStatus(windowsServiceName, hostName);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceInfoDictionary WSCMGetServicesInfo(
		IEnumerable<string> windowsServicesNames)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreWSCMGetServicesInfo(windowsServicesNames);
				}
				//Try delegating the call
				ServiceInfoDictionary result = _interceptor.WSCMGetServicesInfo(windowsServicesNames);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostWSCMGetServicesInfo(windowsServicesNames);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceInfoDictionary WSCMGetServicesInfo(
		IEnumerable<string> windowsServicesNames,
		string hostName)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreWSCMGetServicesInfo(windowsServicesNames, hostName);
				}
				//Try delegating the call
				ServiceInfoDictionary result = _interceptor.WSCMGetServicesInfo(windowsServicesNames, hostName);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostWSCMGetServicesInfo(windowsServicesNames, hostName);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceInfoDictionary WSCMGetServicesInfo(
		string windowsServicesName)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreWSCMGetServicesInfo(windowsServicesName);
				}
				//Try delegating the call
				ServiceInfoDictionary result = _interceptor.WSCMGetServicesInfo(windowsServicesName);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostWSCMGetServicesInfo(windowsServicesName);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceInfoDictionary WSCMGetServicesInfo(
		string windowsServiceName,
		string hostName)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreWSCMGetServicesInfo(windowsServiceName, hostName);
				}
				//Try delegating the call
				ServiceInfoDictionary result = _interceptor.WSCMGetServicesInfo(windowsServiceName, hostName);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostWSCMGetServicesInfo(windowsServiceName, hostName);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		#endregion //ServiceManagement Generic WSCM Members
		
		#region ServiceManagement Logging Members
		
		public override bool IsFilteredLoggingEnabled()
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreIsFilteredLoggingEnabled();
				}
				//Try delegating the call
				bool result = _interceptor.IsFilteredLoggingEnabled();
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostIsFilteredLoggingEnabled();
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override void EnableFilteredLogging(
		bool enable)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreEnableFilteredLogging(enable);
				}
				//Try delegating the call
				_interceptor.EnableFilteredLogging(enable);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostEnableFilteredLogging(enable);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override void SetUnfilteredLoggingLevel(
		LoggingLevel loggingLevel,
		bool enable)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreSetUnfilteredLoggingLevel(loggingLevel, enable);
				}
				//Try delegating the call
				_interceptor.SetUnfilteredLoggingLevel(loggingLevel, enable);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostSetUnfilteredLoggingLevel(loggingLevel, enable);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override void SetServiceLoggingLevel(
		string serviceName,
		LoggingLevel loggingLevel,
		bool enable)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreSetServiceLoggingLevel(serviceName, loggingLevel, enable);
				}
				//Try delegating the call
				_interceptor.SetServiceLoggingLevel(serviceName, loggingLevel, enable);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostSetServiceLoggingLevel(serviceName, loggingLevel, enable);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override void SetServiceLoggingLevels(
		string serviceName,
		IEnumerable<LoggingLevel> loggingLevels,
		bool enable)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreSetServiceLoggingLevels(serviceName, loggingLevels, enable);
				}
				//Try delegating the call
				_interceptor.SetServiceLoggingLevels(serviceName, loggingLevels, enable);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostSetServiceLoggingLevels(serviceName, loggingLevels, enable);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override void DisableAllServicesLoggingLevels()
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreDisableAllServicesLoggingLevels();
				}
				//Try delegating the call
				_interceptor.DisableAllServicesLoggingLevels();
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostDisableAllServicesLoggingLevels();
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override void DisableServiceLogging(
		string serviceName)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreDisableServiceLogging(serviceName);
				}
				//Try delegating the call
				_interceptor.DisableServiceLogging(serviceName);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostDisableServiceLogging(serviceName);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override ServiceLog GetServiceLog(
		string serviceName)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreGetServiceLog(serviceName);
				}
				//Try delegating the call
				ServiceLog result = _interceptor.GetServiceLog(serviceName);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostGetServiceLog(serviceName);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override void ResetServiceLog(
		string serviceName)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreResetServiceLog(serviceName);
				}
				//Try delegating the call
				_interceptor.ResetServiceLog(serviceName);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostResetServiceLog(serviceName);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override void RegisterRemoteConsumer(
		RemoteConsumer remoteConsumer)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreRegisterRemoteConsumer(remoteConsumer);
				}
				//Try delegating the call
				_interceptor.RegisterRemoteConsumer(remoteConsumer);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostRegisterRemoteConsumer(remoteConsumer);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override void UnregisterRemoteConsumer(
		RemoteConsumer remoteConsumer)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreUnregisterRemoteConsumer(remoteConsumer);
				}
				//Try delegating the call
				_interceptor.UnregisterRemoteConsumer(remoteConsumer);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostUnregisterRemoteConsumer(remoteConsumer);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override void EnableRemotePublishing(
		bool enable)
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreEnableRemotePublishing(enable);
				}
				//Try delegating the call
				_interceptor.EnableRemotePublishing(enable);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostEnableRemotePublishing(enable);
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		public override bool IsRemotePublishingEnabled()
		{
			try
			{
				//Performs function entry trace
				Stopwatch stopWatch = Log.TraceIn(ServiceLoggingCategory);
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PreIsRemotePublishingEnabled();
				}
				//Try delegating the call
				bool result = _interceptor.IsRemotePublishingEnabled();
				//Notifies observer (if registered)
				if (Observer != null)
				{
					Observer.PostIsRemotePublishingEnabled();
				}
				//Performs function exit trace
				Log.TraceOut(ServiceLoggingCategory, stopWatch);
				
				return result;
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		#endregion //ServiceManagement Logging Members
		
		#endregion //ServiceManagement Members
		
		#region Component Members
		
		public override void Dispose()
		{
			Dispose(true);
			// The finalizer would only repeat the work that Dispose(true) has just completed.
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// Runs once; _disposed guards every later call. The remoting helper is touched only on
		/// explicit Dispose, never from the finalizer. OnDispose runs on both paths, so the
		/// interceptor is released even when the object is only finalized.
		/// </summary>
		private void Dispose(bool disposeManagedResources)
		{
			if (!_disposed)
			{
				if (disposeManagedResources)
				{
					if (_remotingHelper != null)
					{
						_remotingHelper.Dispose();
						_remotingHelper = null;
					}
				}
				//disposes of allocated remote resources
				OnDispose();
				//marks as disposed
				_disposed = true;
			}
		}
		
		/// <summary>
		/// initData must be SecurityCredentials or null. Any other type throws InvalidCastException
		/// before the try block, so it is not wrapped into a ServiceManagementException.
		/// </summary>
		public override void OnInit(object initData)
		{
			_credentials = (SecurityCredentials)initData;
			
			//Initialize interceptor class
			try
			{
				InitializeInterceptorInstance();
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				// Non-framework failures are wrapped with the initialization error code.
				// Exceptions already derived from BaseException pass through unchanged.
				throw new ServiceManagementException(e, ErrorCode.ComponentInitializationError, "ServiceManagementLocal");
			}
		}
		
		/// <summary>
		/// Reinit does not touch this wrapper's interceptor. Only a singleton implementation is
		/// reinitialized, and nothing happens before any instance has built the creation strategy.
		/// </summary>
		public override void OnReinit(object initData)
		{
			// Not bothering initializing ServiceManagementLocal.

			// But, Reinitialize ServiceManagementImpl for singleton creation strategy.
			if (IsCreationStrategyInitialized)
				if (CreationStrategy is TrackIt.Framework.Component.SingletonInstanceCreationStrategy)
				{
					lock(ObjectLock)
					{
						// Uses the static class name stored when the strategy was first built, and
						// the _credentials this instance received in OnInit. If OnInit never ran
						// on this instance, the singleton is reinitialized with null.
						ServiceManagementImpl serviceManagementImpl = (ServiceManagementImpl)(CreationStrategy.GetInstance(ServiceManagementLocal.ImplementationClassName));
						serviceManagementImpl.OnReinit(_credentials);
					}
				}
		}

		/// <summary>
		/// Order matters here. The implementation is resolved first, then wrapped in the secure
		/// delegator, and only then is the interceptor initialized with the credentials and given
		/// that delegator. Every forwarded call goes through _interceptor, so it stays null, and
		/// calls fail, until this method completes.
		/// </summary>
		private void InitializeInterceptorInstance()
		{
			// Instantiate ServiceManagementImpl
			//

			ServiceManagementImpl serviceManagementImpl = GetImplementationInstance();

			// Instantiate IServiceManagementSecureDelegator.
			//

			IServiceManagementSecureDelegator secureDelegator = new ServiceManagementSecure(serviceManagementImpl);

			//Retrieve an interceptor instance
			//
			_interceptor = InterceptorHelper.GetInterceptorInstance();

			//Initialize the Interceptor
			//
            _interceptor.OnInit(_credentials);

			//Sets the Interceptor's SecureDelegator
			//
			_interceptor.SecureDelegator = secureDelegator;
        }

        /// <summary>
        /// Resolves the implementation instance through the shared creation strategy. The strategy
        /// class is read from configuration and built only once per process under ObjectLock, and
        /// the flag is checked again inside the lock so that two threads that both saw it unset
        /// create only one strategy. The flag is set only after the strategy is created without an
        /// exception, so a failed attempt is retried on the next call.
        /// </summary>
        private ServiceManagementImpl GetImplementationInstance()
        {
            // Declare results.
            //

            ServiceManagementImpl serviceManagementImpl = null;
            // Read from the deployment settings on every call, so every instance tags its
            // implementation with the configured type, not only the one that built the strategy.
            InstanceCreationStrategyType instanceCreationStrategyType = ConfigurationManager.DeploymentSpec.InstanceCreationStrategy;

            // Lock to assure that there can only be one creation strategy for all strategies.
            //

            if (false == IsCreationStrategyInitialized)
                
				lock(ObjectLock)
                {
                    // Test again since strategies might be consumed by previous task while waiting in lock
                    //

                    if (false == IsCreationStrategyInitialized)
					{
						// Retrieve the implementation class name from the deployment file.
						//

						ImplementationClassName = ConfigurationManager.DeploymentSpec.ImplementationClass;

						// Retrieve the instance creation strategy type from the deployment file.
						//

						instanceCreationStrategyType = ConfigurationManager.DeploymentSpec.InstanceCreationStrategy;

                        // Retrieve component framework configuration data.
                        //

                        TrackIt.Core.Configuration.ConfigurationSection cfg = TrackIt.Core.Configuration.RampComponentConfiguration.GetComponentFrameworkConfigurationSection();

                        // Retrieve instance creation strategy from component framework configuration.
                        //

                        string instanceCreationStrategyClass = cfg.GetParameter(Enum.GetName(typeof(InstanceCreationStrategyType), instanceCreationStrategyType) + "InstanceCreationStrategy").GetAttribute("Class").Value;

                        // Get type for strategy.
                        //

                        Type instanceCreationStrategyClassType = Type.GetType(instanceCreationStrategyClass);

                        // Create instance creation strategy.
                        //

                        CreationStrategy = (IInstanceCreationStrategy)Activator.CreateInstance(instanceCreationStrategyClassType);

						//Trace
                        Log.Debug(ServiceLoggingCategory, "Using " + CreationStrategy + " to obtain instance of ServiceManagementImpl");



                    }

                    // Test if instance creation strategy object has beem created.
                    //

                    if (ReferenceEquals(CreationStrategy, null))
                        throw new ServiceManagementException(ErrorCode.ComponentInitializationError, "ServiceManagement Strategy");

                    // Test if instanciation of ServiceManagementImpl is allowed.
                    //

                    if (CreationStrategy is SingletonInstanceCreationStrategy)
                    {
						//Get the singleton instance and initialize it if has never been initialize before
                        serviceManagementImpl = (ServiceManagementImpl)(CreationStrategy.GetInstance(ImplementationClassName));
                        // The singleton is initialized only inside the one call that creates the
                        // strategy. Later callers get the same instance without a second OnInit,
                        // so credentials passed by later instances never reach it.
                        serviceManagementImpl.OnInit(_credentials);
                    }

                    // Set flag to indicate that can no longer create instance creation strategies.
                    //

                    IsCreationStrategyInitialized = true;
                }



            // Is instantiation of ServiceManagementImpl or it's derivatives allowed.
            //

            if (ReferenceEquals(serviceManagementImpl, null))
            {
                // Reached when the strategy is not a singleton, or when it is a singleton but was
                // set up by an earlier call. Only an always-create strategy gets OnInit here, so
                // instances from other strategies keep whatever initialization they already had.
                serviceManagementImpl = (ServiceManagementImpl)(CreationStrategy.GetInstance(ImplementationClassName));
                if (CreationStrategy is AlwaysCreateInstanceCreationStrategy)
                    serviceManagementImpl.OnInit(_credentials);
            }

            // Let ServiceManagementImpl know whent kind of instance it is.
			//

			serviceManagementImpl.CreationStrategyType = instanceCreationStrategyType;
            
			//Returns the ServiceManagementImpl instance
            return serviceManagementImpl;
        }
		
		/// <summary>
		/// Throws NullReferenceException, which is wrapped as a ServiceManagementException, if
		/// OnInit has not built the interceptor first.
		/// </summary>
		public override void OnRegister()
		{
			try
			{
				lock(ObjectLock)
				{
					_interceptor.OnRegister();
				}
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ServiceManagementException(e);
			}
		}
		
		/// <summary>
		/// Calls made after this one see a null _interceptor and fail, and the wrapping catch
		/// reports that as a ServiceManagementException.
		/// </summary>
		public override void OnDispose()
		{
			// do not call any base method here, 
			// as this method is supposed to be called by base.Dispose
			// which is supposed to first dispose the resources allocated by the derived
			// classes and then do any resource allocated by the base class, because
			// the base class is supposed to be servicing the derived classes.
			
			try
			{
				lock(ObjectLock)
				{
					if (_interceptor != null)
					{
						_interceptor.OnDispose();
					}
					// Logging is suppressed after the first failure. These flags are static, so a
					// failure in one instance also silences warnings from others until some
					// dispose succeeds and turns logging back on.
					_logOnDisposeError = true;
				}
			}
			catch (Exception e)
			{
				if (_logOnDisposeError)
				{
					Log.Warn(ServiceLoggingCategory, "Problems disposing Local Wrapper. Details: " + e.Message);
					_logOnDisposeError = false;
				}
			}
			finally
			{
				// These fields are cleared in finally, so the wrapper is detached even when the
				// interceptor throws while disposing.
				_interceptor = null;
				Observer = null;
			}
		}
		
		/// <summary>
		/// Unlike OnDispose, this keeps _interceptor and Observer, so the wrapper can still forward
		/// calls after a release.
		/// </summary>
		public override void OnRelease()
		{
			// do not call any base method here, 
			// as this method is supposed to be called by base.Dispose
			// which is supposed to first dispose the resources allocated by the derived
			// classes and then do any resource allocated by the base class, because
			// the base class is supposed to be servicing the derived classes.
			
			try
			{
				lock(ObjectLock)
				{
					if (_interceptor != null)
					{
						_interceptor.OnRelease();
					}
					_logOnReleaseError = true;
				}
			}
			catch (Exception e)
			{
				// Only the first failure in a run is warned about. The flag is reset by the next
				// successful release on any instance.
				if (_logOnReleaseError)
				{
					Log.Warn(ServiceLoggingCategory, "Problems releasing Local Wrapper. Details: " + e.Message);
					_logOnReleaseError = false;
				}
			}
		}



		#endregion //Component Members
		
		#region Monitor Members

		/// <summary>
		/// Can be set or cleared at any time without locking. Each forwarding method reads it again
		/// before the Pre hook and before the Post hook, so a change made during a call can mean a
		/// Pre hook runs without its Post hook, or the reverse.
		/// </summary>
		public override AbstractServiceManagementObserver Observer
		{
			get
			{
				return _observer;
			}
			set
			{
				_observer = value;
			}
		}

		public override string Host
		{
			get
			{
				return Environment.MachineName;
			}
			// The host is always the local machine name, so assigned values are dropped.
			set
			{
			}
		}
		
		public override int Port
		{
			get
			{
				// Reading the port creates the remoting helper lazily. After Dispose, that means a
				// new helper.
				return RemotingHelper.RemotingPort;
			}
			set
			{
				RemotingHelper.RemotingPort = value;
			}
		}
		
		public override InstanceInformation GetInstanceInformation()
		{

			// This cache is static, so the first instance to call fixes the URI, port and version
			// for the whole process. A port changed later is not reflected. The check is not
			// locked, so concurrent first calls may each build an object, and the last one written
			// is kept.
			if (InstanceInfo == null)
			{
				InstanceInfo = new InstanceInformation(
					"N/A",
					"ServiceManagement",
					"Service",
					RemotingHelper.GetLocalURI(),
					Environment.MachineName,
					RemotingHelper.RemotingPort.ToString(),
					RemotingHelper.RemotingRegistrationName,
					ServiceManagementLocal.ImplementationClassName,
					ComponentInstanceType.Local.ToString(),
					ImplementationAssemblyVersion);
			}
			return InstanceInfo;
		}
		
		private string ImplementationAssemblyVersion
		{
			get
			{
				if (_implementationAssemblyVersion == null)
				{
					// Cached per instance and computed from this instance's own assembly on first
					// read.
					_implementationAssemblyVersion = SystemUtility.GetAssemblyVersionAsString(this); 
				}
				return _implementationAssemblyVersion;
			}
			
		}

		public override bool IsRunning
		{
			get
			{
				// A local wrapper reports itself as running unconditionally. No check is made of
				// the interceptor or of the disposed state.
				return true;
			}
		}
		
		#endregion //Monitor Members
		
		#endregion //Internal Members
		
		#endregion //Methods
	}
}
