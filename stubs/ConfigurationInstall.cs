// Stand-in for the Windows installer machinery (System.Configuration.Install): an installer runs
// its children's steps; AssemblyInstaller takes the [RunInstaller(true)] installers of an assembly.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace System.Configuration.Install
{
    public class Installer : Component
    {
        public List<Installer> Installers { get; } = new List<Installer>();

        public virtual void Install(IDictionary stateSaver) => Installers.ForEach(i => i.Install(stateSaver));

        public virtual void Commit(IDictionary savedState) => Installers.ForEach(i => i.Commit(savedState));

        public virtual void Uninstall(IDictionary savedState) => Installers.ForEach(i => i.Uninstall(savedState));
    }

    public class AssemblyInstaller : Installer
    {
        /// <summary>
        /// This stub loads the assembly and creates its installers in the constructor and ignores
        /// commandLine, whereas the real AssemblyInstaller keeps the path and loads the assembly
        /// only when it installs or uninstalls.
        /// </summary>
        public AssemblyInstaller(string fileName, string[] commandLine)
        {
            foreach (Type type in Assembly.LoadFrom(fileName).GetExportedTypes())
            {
                if (typeof(Installer).IsAssignableFrom(type)
                    && Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute)) is RunInstallerAttribute run && run.RunInstaller)
                    Installers.Add((Installer)Activator.CreateInstance(type));
            }
        }

        public bool UseNewContext { get; set; }
    }
}
