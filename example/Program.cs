/*
 * Runs a service through its lifecycle with SERVICE_CONTROL and prints each result. This assembly
 * is installed, so its ExampleInstaller registers ExampleService, which is then checked, started,
 * checked, stopped, uninstalled and checked once more. IsServiceRunning is printed beside each
 * check and read after it, because the string is built left to right.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

// The service assembly: InstallService runs this installer, which registers the service.
[RunInstaller(true)]
public class ExampleInstaller : Installer
{
    public ExampleInstaller()
    {
        // ServiceName must equal the name that Main passes to the later calls, or those calls look
        // up a service that was never registered.
        Installers.Add(new ServiceInstaller { ServiceName = "ExampleService", DisplayName = "Example Service" });
    }
}

public static class Program
{
    public static void Main()
    {
        SERVICE_CONTROL.SERVICE_CONTROL Control = new SERVICE_CONTROL.SERVICE_CONTROL();
        string Path = typeof(Program).Assembly.Location;
        Console.WriteLine("InstallService: " + Control.InstallService("ExampleService", Path));
        Console.WriteLine("CheckWindowsService: " + Control.CheckWindowsService("ExampleService") + ", running: " + Control.IsServiceRunning);
        Console.WriteLine("StartService: " + Control.StartService("ExampleService"));
        Console.WriteLine("CheckWindowsService: " + Control.CheckWindowsService("ExampleService") + ", running: " + Control.IsServiceRunning);
        Console.WriteLine("StopService: " + Control.StopService("ExampleService"));
        Console.WriteLine("UninstallService: " + Control.UninstallService(Path));
        Console.WriteLine("CheckWindowsService: " + Control.CheckWindowsService("ExampleService"));
    }
}
