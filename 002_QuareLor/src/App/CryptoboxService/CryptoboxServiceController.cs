using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using Microsoft.Win32;

namespace App.CryptoboxService
{
    /// <summary>
    /// Owns the lifetime of the local key service: starts or resumes it, then applies its
    /// configuration file.
    /// </summary>
    internal class CryptoboxServiceController : RuntimeHost, QuareLor.ILocalCBManager, QuareLor.CBIOS.ICryptoboxManager, IDisposable
    {
        private const string CBIOSServiceName = "CBIOSServer";

        /// <summary>
        /// Looks up the service by name among all installed services. Throws if it is not
        /// installed, so callers never get null.
        /// </summary>
        private ServiceController GetCbiosService()
        {
            var service = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == StringLookup.GetString(19026));
            if (service == null)
                throw new InvalidOperationException(string.Format(StringLookup.GetString(18947), StringLookup.GetString(19026)));
            return service;
        }

        /// <summary>
        /// Checks if the Cbios Service is running
        /// </summary>
        /// <returns></returns>
        public bool IsServiceRunning()
        {
            // The controller is disposed after each query, so every call reads a fresh status.
            using (var controller = GetCbiosService())
                return controller.Status == ServiceControllerStatus.Running;
        }

        /// <summary>
        /// Brings the service to Running from any stopped or paused state. It returns at once if
        /// the service is already running.
        /// </summary>
        private void StartCbiosService()
        {
            if (IsServiceRunning())
                return;

            using (var serviceController = GetCbiosService())
            {
                bool isRunning = false;
                // StartPending and ContinuePending match no case, so nothing is sent and the wait
                // below still runs.
                switch (serviceController.Status)
                {
                    case ServiceControllerStatus.Stopped:
                    case ServiceControllerStatus.StopPending:
                        // A service that is still stopping refuses a start, so it is first waited
                        // for until it has stopped; the wait below covers the time it needs to get
                        // to Running.
                        serviceController.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, ResourceData.GetInt(2)));
                        serviceController.Start();
                        break;
                    case ServiceControllerStatus.Running:
                        isRunning = true;
                        break;
                    case ServiceControllerStatus.PausePending:
                    case ServiceControllerStatus.Paused:
                        serviceController.Continue();
                        break;
                }

                // this blocks until the service is running
                if (!isRunning)
                    serviceController.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, ResourceData.GetInt(2)));

                // Refresh updates the cached status after the wait, before the controller is
                // disposed.
                serviceController.Refresh();
            }
        }

        /// <summary>
        /// Starts the service and applies the setting from its configuration file
        /// </summary>
        public void Start()
        {
            // The service must be running before its setting is read and applied.
            StartCbiosService();

            // The configuration file sits in the same folder as the service executable.
            string configPath = Path.Combine(GetServerPath(StringLookup.GetString(19026)), StringLookup.GetString(19038));
            var iniFile = new IniFile(configPath);
            string value = iniFile.ReadValue(StringLookup.GetString(19010), StringLookup.GetString(19017));
            Connect(StringLookup.GetString(19020), value);
        }

        /// <summary>
        /// Reads the service's image path from the machine registry and returns its folder. The key
        /// is closed before returning.
        /// </summary>
        private string GetServerPath(string serviceName)
        {
            string keyPath = string.Concat(StringLookup.GetString(19066), serviceName);
            RegistryKey found = Registry.LocalMachine.OpenSubKey(keyPath);
            string imagePath = found.GetValue(StringLookup.GetString(19103)).ToString();
            found.Close();
            // A quoted image path (the form that may carry arguments after it) is read up to its
            // closing quote.
            if (imagePath.StartsWith("\""))
                imagePath = imagePath.Substring(1, imagePath.IndexOf('"', 1) - 1);
            return Path.GetDirectoryName(imagePath);
        }
    }
}
