// Stand-in for WMI (System.Management): only Win32_Service objects, bound to the services of the
// Service Control Manager stand-in.
using System.Collections;
using System.ServiceProcess;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementScope
    {
        public ManagementScope(string path)
        {
        }

        public void Connect()
        {
        }
    }

    public class ManagementBaseObject : IDisposable
    {
        internal virtual Hashtable Properties { get; } = new Hashtable();

        public object this[string propertyName]
        {
            get => Properties[propertyName];
            set => Properties[propertyName] = value;
        }

        public void Dispose()
        {
        }
    }

    public class InvokeMethodOptions
    {
    }

    public class ManagementObject : ManagementBaseObject
    {
        private readonly string serviceName;

        public ManagementObject(string path)
        {
            serviceName = Regex.Replace(Regex.Match(path, @"^Win32_Service\.Name='(.*)'$").Groups[1].Value, @"\\(.)", "$1");
        }

        internal override Hashtable Properties => ServiceController.Find(serviceName, false);

        public ManagementBaseObject GetMethodParameters(string methodName) => new ManagementBaseObject();

        /// <summary>
        /// This stub ignores methodName and options and writes the in-parameters straight into the
        /// service's properties, whereas WMI runs the named method on the service.
        /// </summary>
        public void InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            Hashtable service = Properties;
            foreach (DictionaryEntry parameter in inParameters.Properties)
                service[parameter.Key] = parameter.Value;
        }
    }
}
