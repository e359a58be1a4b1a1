/*
 * Manages Windows services on the local machine: finding them, starting and stopping them, and
 * installing or uninstalling them from a service assembly file. CheckWindowsService scans every
 * installed service and records whether the match is running, and IsServiceRunning reads that
 * record, so it must be called first. Installing runs the assembly's installers, then uses WMI to
 * let the new service interact with the desktop, then adds the file to the firewall's list of
 * allowed applications through the COM firewall API. Each public method shows any error in a
 * message box and returns false instead of throwing.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.ServiceProcess;
using Type = System.Type;
using System.Management;
using System.Windows.Forms;
using NetFwTypeLib;
using Guid = System.Guid;
using Activator = System.Activator;

namespace SERVICE_CONTROL
{
    public class SERVICE_CONTROL
    {
        /// <summary>
        /// Class ID that GetFirewallManager turns into a COM type and casts to INetFwMgr; the
        /// ProgID below creates each authorized-application entry.
        /// </summary>
        private const string CLSID_FIREWALL_MANAGER = "{304CE942-6E39-40D8-943A-B913C40C9CD4}";
        private const string PROGID_AUTHORIZED_APPLICATION = "HNetCfg.FwAuthorizedApplication";

        /// <summary>
        /// Written only by CheckWindowsService, which resets it to false each time, so it stays
        /// false when the service is missing or the scan throws.
        /// </summary>
        private bool _ServiceRunning;

        /// <summary>
        /// Returns true when a service matches; the loop stops at the first match, so only that
        /// service's status is recorded.
        /// </summary>
        public bool CheckWindowsService(string SERVICE_NAME)
        {
            bool bExistServices = false;
            _ServiceRunning = false;
            try
            {
                System.ServiceProcess.ServiceController[] Services = System.ServiceProcess.ServiceController.GetServices();
                foreach (System.ServiceProcess.ServiceController Service in Services)
                {
                    // Matches the service name or DisplayName, as ServiceController does for
                    // StartService and StopService.
                    if (Service.ServiceName == SERVICE_NAME || Service.DisplayName == SERVICE_NAME)
                    {
                        bExistServices = true;
                        // Any status other than Running, such as StartPending or Paused, leaves
                        // the flag false.
                        if (Service.Status == ServiceControllerStatus.Running)
                        {
                            _ServiceRunning = true;
                        }
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // After an error the method returns false, the same result as for a service that
                // does not exist.
                MessageBox.Show(e.Message, "Fail to Check the Service : \n" + SERVICE_NAME);
            }

            return bExistServices;
        }

        /// <summary>
        /// Does not query the service; it returns the result of the last CheckWindowsService call.
        /// </summary>
        public bool IsServiceRunning
        {
            get
            {
                return _ServiceRunning;
            }
        }

        public bool StartService(string SERVICE_NAME)
        {
            try
            {
                using (ServiceController Service = new ServiceController(SERVICE_NAME))
                {
                    // Start is only requested from Stopped; in any other state the method returns
                    // true without acting. It also returns without waiting for the service to
                    // reach Running.
                    if (Service.Status == ServiceControllerStatus.Stopped)
                    {
                        Service.Start();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Fail to Start the Service : \n" + SERVICE_NAME);
                return false;
            }
        }

        public bool StopService(string SERVICE_NAME)
        {
            try
            {
                using (ServiceController Service = new ServiceController(SERVICE_NAME))
                {
                    // Only a Running service is told to stop; Paused or pending services are left
                    // as they are, and the result is still true.
                    if (Service.Status == ServiceControllerStatus.Running)
                    {
                        Service.Stop();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Fail to Stop the Service : \n" + SERVICE_NAME);
                return false;
            }
        }

        public bool InstallService(string SERVICE_NAME, string SERVICE_FILE_PATH)
        {
            // The same saved-state dictionary must be passed to Install and Commit so that Commit
            // sees what Install recorded.
            IDictionary hashtable = new Hashtable();
            try
            {
                using (AssemblyInstaller Installer = new AssemblyInstaller(SERVICE_FILE_PATH, null))
                {
                    Installer.UseNewContext = true;
                    Installer.Install(hashtable);
                    Installer.Commit(hashtable);
                }

                ManagementScope Scope = new ManagementScope(@"root\CIMV2");
                Scope.Connect();
                // Escapes backslashes before quotes so the added escape characters are not
                // doubled, and a null name becomes empty. For example, a'b becomes a\'b in the
                // object path.
                string escapedName = (SERVICE_NAME ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
                using (ManagementObject Service = new ManagementObject("Win32_Service.Name='" + escapedName + "'"))
                {
                    using (ManagementBaseObject inParams = Service.GetMethodParameters("Change"))
                    {
                        // Only DesktopInteract is set in the Change parameters.
                        inParams["DesktopInteract"] = true;
                        Service.InvokeMethod("Change", inParams, null);
                    }
                }

                // Adds a firewall entry named after the service, covering every scope and any IP
                // version. If a later step here throws, the steps already done are not undone.
                AuthorizeApplication(SERVICE_NAME, SERVICE_FILE_PATH, NET_FW_SCOPE_.NET_FW_SCOPE_ALL, NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY);

                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Fail to Install the Service : \n" + SERVICE_FILE_PATH);
                return false;
            }
        }

        /// <summary>
        /// The installers inside the assembly decide which service is removed, so no service name
        /// is needed, and uninstalling has no Commit step.
        /// </summary>
        public bool UninstallService(string SERVICE_FILE_PATH)
        {
            IDictionary hashtable = new Hashtable();
            try
            {
                using (AssemblyInstaller Installer = new AssemblyInstaller(SERVICE_FILE_PATH, null))
                {
                    Installer.UseNewContext = true;
                    Installer.Uninstall(hashtable);
                }
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Fail to Uninstall the Service : \n" + SERVICE_FILE_PATH);
                return false;
            }
        }

        /// <summary>
        /// Returns the local firewall manager object
        /// </summary>
        /// <returns></returns>
        private static INetFwMgr GetFirewallManager()
        {
            try
            {
                Type objectType = Type.GetTypeFromCLSID(new Guid(CLSID_FIREWALL_MANAGER));
                // The as cast yields null when the created object does not implement INetFwMgr,
                // and any exception also yields null.
                return Activator.CreateInstance(objectType) as NetFwTypeLib.INetFwMgr;
            }
            catch { return null; }
        }

        /// <summary>
        /// Authorize an application in the firewall service by path and make it active.
        /// </summary>
        /// <param name="title">Application name</param>
        /// <param name="applicationPath">Full path to the application executable</param>
        /// <param name="scope">Scope of the firewall access</param>
        /// <param name="ipVersion">IP version of the firewall access</param>
        /// <returns>true if succeeded</returns>
        private bool AuthorizeApplication(string title,
            string applicationPath, NET_FW_SCOPE_ scope,
            NET_FW_IP_VERSION_ ipVersion)
        {
            try
            {
                // Define the type for the object from its ProgID
                Type type = Type.GetTypeFromProgID(PROGID_AUTHORIZED_APPLICATION);

                // Create an instance of the object with the object type
                NetFwTypeLib.INetFwAuthorizedApplication auth = Activator.CreateInstance(type)
                    as NetFwTypeLib.INetFwAuthorizedApplication;

                // Prepare the object for the application authorization
                auth.Name = title;
                auth.ProcessImageFileName = applicationPath;
                auth.Scope = scope;
                auth.IpVersion = ipVersion;
                // The entry is enabled before it is added, so it is in effect as soon as Add
                // succeeds.
                auth.Enabled = true;
                NetFwTypeLib.INetFwMgr manager = GetFirewallManager();

                // Try adding a new authorized application
                try
                {
                    // Adds the entry only to the current profile of the local policy. If
                    // GetFirewallManager returned null, the null reference throws here and the
                    // method returns false.
                    manager.LocalPolicy.CurrentProfile.AuthorizedApplications.Add(auth);
                }
                catch { return false; }
            }
            catch { }
            return true;
        }
    }
}
