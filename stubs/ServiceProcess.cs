// Stand-in for the Windows Service Control Manager (System.ServiceProcess): the registered
// services live in memory, each a table of its properties.
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Linq;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        Running = 4
    }

    public class ServiceController : IDisposable
    {
        internal static readonly List<Hashtable> Services = new List<Hashtable>();

        private readonly string name;

        public ServiceController(string name)
        {
            this.name = name;
        }

        public static ServiceController[] GetServices()
        {
            return Services.Select(s => new ServiceController((string)s["Name"])).ToArray();
        }

        internal static Hashtable Find(string name, bool orDisplayName)
        {
            return Services.Find(s => (string)s["Name"] == name || (orDisplayName && (string)s["DisplayName"] == name))
                ?? throw new InvalidOperationException("Service " + name + " was not found on computer '.'.");
        }

        public string ServiceName => (string)Find(name, true)["Name"];

        public string DisplayName => (string)Find(name, true)["DisplayName"];

        public ServiceControllerStatus Status => (ServiceControllerStatus)Find(name, true)["Status"];

        /// <summary>
        /// In this stub the status changes at once. The real Start only sends a request to the
        /// Service Control Manager, so the status passes through StartPending, and Status keeps its
        /// cached value until Refresh is called.
        /// </summary>
        public void Start() => Find(name, true)["Status"] = ServiceControllerStatus.Running;

        public void Stop() => Find(name, true)["Status"] = ServiceControllerStatus.Stopped;

        public void Dispose()
        {
        }
    }

    public class ServiceInstaller : Installer
    {
        public string ServiceName { get; set; }

        public string DisplayName { get; set; }

        public override void Install(IDictionary stateSaver)
        {
            if (Services.Exists(s => (string)s["Name"] == ServiceName))
                throw new InvalidOperationException("The specified service already exists.");
            Services.Add(new Hashtable { ["Name"] = ServiceName, ["DisplayName"] = DisplayName, ["Status"] = ServiceControllerStatus.Stopped });
        }

        public override void Uninstall(IDictionary savedState)
        {
            Services.RemoveAll(s => (string)s["Name"] == ServiceName);
        }

        private static List<Hashtable> Services => ServiceController.Services;
    }
}
