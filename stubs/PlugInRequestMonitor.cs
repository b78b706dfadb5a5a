// Stand-in for the plug-in request monitor service and the COM plug-ins it runs (not rebuilt): each
// monitor cycle answers the .MAF request files of the requests folder the way the monitor does
// (.MAF -> .MIP -> .MRF with a Description line) without running any plug-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TrackIt.Core.Configuration;
using TrackIt.Framework.Component;
using TrackIt.Utility.Common.Logging;

namespace TrackIt.Core
{
    /// <summary>
    /// The hosted monitor service "PlugInRequestMonitor".
    /// </summary>
    public class PlugInRequestMonitor : MonitorServiceSessionBase
    {
        private const string SectionName = "PlugInRequestMonitor";
        private const string CancelMailMonitorFile = "CancelMailMonitor.tmp";

        private static readonly object _statesLock = new object();
        private static readonly object _folderLock = new object();
        private static readonly Dictionary<Guid, bool> _plugInRunningStates = LoadPlugInRunningStates();

        private int _requestsAnswered;
        private string _lastRequest = "None";

        /// <summary>
        /// Whether the plug-in of each request GUID of the settings runs now (all false at first).
        /// </summary>
        public static Dictionary<Guid, bool> PlugInRunningStates
        {
            get { return _plugInRunningStates; }
        }

        public override string ServiceName
        {
            get { return "PlugInRequestMonitor"; }
        }

        /// <summary>
        /// True when the requests folder exists.
        /// </summary>
        public override object VerifyConfiguration(object configurationParameters)
        {
            return Directory.Exists(GetRequestsFolder());
        }

        public override StatusValueCollection GetStatusValues()
        {
            StatusValueCollection values = new StatusValueCollection();
            values.Add(new StatusValue("Requests folder", GetRequestsFolder()));
            lock (_folderLock)
            {
                values.Add(new StatusValue("Requests answered", _requestsAnswered.ToString(CultureInfo.InvariantCulture)));
                values.Add(new StatusValue("Last request", _lastRequest));
            }
            return values;
        }

        /// <summary>
        /// Answers every complete .MAF file of the requests folder.
        /// </summary>
        protected override void ExecuteMonitorCycle()
        {
            string folder = GetRequestsFolder();
            if (!Directory.Exists(folder))
            {
                Log.Debug(LoggingCategory, "Requests folder {0} does not exist.", folder);
                return;
            }

            int failures = 0;
            lock (_folderLock)
            {
                // No mail is ever being received, so a mail monitor cancel needs no more than this.
                File.Delete(Path.Combine(folder, CancelMailMonitorFile));

                foreach (string file in Directory.GetFiles(folder))
                {
                    if (string.Equals(Path.GetExtension(file), ".MAF", StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            AnswerRequest(file);
                        }
                        catch (IOException e)
                        {
                            failures++;
                            Log.Error(LoggingCategory, e, "Could not answer request {0}.", file);
                        }
                    }
                }
            }
            if (failures > 0)
            {
                throw new IOException(string.Format("{0} request file(s) could not be answered.", failures));
            }
        }

        private void AnswerRequest(string requestFile)
        {
            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                // Fails while the requester still writes the file; it is taken in a later cycle.
                using (StreamReader reader = new StreamReader(new FileStream(requestFile, FileMode.Open, FileAccess.Read, FileShare.Read)))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        int separator = line.IndexOf('=');
                        if (separator > 0)
                        {
                            values[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                        }
                    }
                }
            }
            catch (IOException)
            {
                return;
            }
            string objectText;
            if (!values.TryGetValue("Object", out objectText))
            {
                return;
            }

            string requestName;
            values.TryGetValue("Request", out requestName);
            string assets;
            string description = string.Format("{0} request{1} {2} (stand-in: no plug-in was run).",
                requestName,
                values.TryGetValue("WS_NUM", out assets) ? string.Format(" for {0} asset(s)", assets.Split(',').Length) : string.Empty,
                values.ContainsKey("Cancel") && values["Cancel"] == "1" ? "cancelled" : "completed");
            Guid plugIn;
            bool known = Guid.TryParse(objectText, out plugIn) && SetRunning(plugIn, true);
            try
            {
                string inProgressFile = Path.ChangeExtension(requestFile, ".MIP");
                string completedFile = Path.ChangeExtension(requestFile, ".MRF");
                File.Delete(inProgressFile);
                File.Move(requestFile, inProgressFile);

                List<string> response = new List<string>();
                response.Add("Description=" + description);
                if (!known)
                {
                    response.Add("Exception=No plug-in is registered for object " + objectText);
                }
                // Written aside and then renamed, so a reader never sees half a response.
                string temporaryFile = completedFile + ".tmp";
                File.WriteAllLines(temporaryFile, response.ToArray());
                File.Delete(completedFile);
                File.Move(temporaryFile, completedFile);
                File.Delete(inProgressFile);
            }
            finally
            {
                if (known)
                {
                    SetRunning(plugIn, false);
                }
            }

            _requestsAnswered++;
            _lastRequest = Path.GetFileName(requestFile);
            Log.InfoForce(LoggingCategory, "Answered request {0}: {1}", _lastRequest, description);
        }

        /// <summary>
        /// Sets the running state of a GUID from the settings; false for any other GUID.
        /// </summary>
        private static bool SetRunning(Guid plugIn, bool running)
        {
            lock (_statesLock)
            {
                if (!_plugInRunningStates.ContainsKey(plugIn))
                {
                    return false;
                }
                _plugInRunningStates[plugIn] = running;
                return true;
            }
        }

        private static string GetRequestsFolder()
        {
            string folder = RampComponentConfiguration.GetComponentConfiguration(SectionName).GetParameter("RequestsFolder").Value;
            return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder));
        }

        private static Dictionary<Guid, bool> LoadPlugInRunningStates()
        {
            Dictionary<Guid, bool> states = new Dictionary<Guid, bool>();
            try
            {
                ConfigurationSection requests = RampComponentConfiguration.GetComponentConfiguration(SectionName).GetSubsection("requests");
                foreach (ConfigurationParameter parameter in requests.GetParameters().Values)
                {
                    Guid plugIn;
                    if (Guid.TryParse(parameter.Value, out plugIn))
                    {
                        states[plugIn] = false;
                    }
                    else
                    {
                        ConfigurationLog.Error(string.Format("Plug-in request {0}: {1} is not a GUID.", parameter.Name, parameter.Value));
                    }
                }
            }
            catch (Exception e)
            {
                ConfigurationLog.Error(e, "Could not read the plug-in request GUIDs.");
            }
            return states;
        }
    }
}
