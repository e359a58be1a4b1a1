/*
 * Checks SERVICE_CONTROL against the in-memory service classes. Each test installs the test
 * assembly itself, so TestServiceInstaller registers TestService with the display name Test
 * Service. xUnit builds a fresh instance for each test: its constructor starts a timer that closes
 * open forms, and its Dispose uninstalls the service. As a result, the shared service list is
 * empty when the next test installs.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.Linq;
using System.Management;
using System.ServiceProcess;
using System.Windows.Forms;
using Xunit;

// The test assembly is the service assembly that the tests install.
[RunInstaller(true)]
public class TestServiceInstaller : Installer
{
    public TestServiceInstaller()
    {
        Installers.Add(new ServiceInstaller { ServiceName = ServiceControlTests.Name, DisplayName = "Test Service" });
    }
}

public class ServiceControlTests : IDisposable
{
    public const string Name = "TestService";
    private static readonly string Path = typeof(ServiceControlTests).Assembly.Location;
    private readonly SERVICE_CONTROL.SERVICE_CONTROL Control = new SERVICE_CONTROL.SERVICE_CONTROL();

    // A failure's MessageBox blocks: a timer on the test's thread closes it, and counts it.
    private readonly Timer Closer = new Timer { Interval = 100 };
    private int Messages;

    public ServiceControlTests()
    {
        // The open forms are copied with ToList before any is closed, because closing a form takes
        // it out of the collection being walked.
        Closer.Tick += (s, e) => Application.OpenForms.Cast<Form>().ToList().ForEach(f => { f.Close(); Messages++; });
        Closer.Start();
    }

    public void Dispose()
    {
        // Without this, a later test's Install would fail, because ServiceInstaller refuses a
        // service name that already exists.
        Control.UninstallService(Path);
        Closer.Dispose();
    }

    private void Install() => Assert.True(Control.InstallService(Name, Path));

    [Fact]
    public void CheckFindsServiceByNameOrDisplayNameAndReportsItsState()
    {
        Assert.False(Control.CheckWindowsService(Name));
        Install();
        // The service is looked up by its display name, not its service name.
        Assert.True(Control.CheckWindowsService("Test Service"));
        Assert.True(Control.StartService(Name));
        Assert.True(Control.CheckWindowsService(Name));
        Assert.True(Control.IsServiceRunning);
        Assert.True(Control.StopService(Name));
        Assert.True(Control.CheckWindowsService(Name));
        Assert.False(Control.IsServiceRunning);
    }

    [Fact]
    public void StartServiceStartsIt()
    {
        Install();
        Assert.True(Control.StartService(Name));
        Assert.Equal(ServiceControllerStatus.Running, new ServiceController(Name).Status);
    }

    [Fact]
    public void StopServiceStopsIt()
    {
        Install();
        Control.StartService(Name);
        Assert.True(Control.StopService("Test Service"));
        Assert.Equal(ServiceControllerStatus.Stopped, new ServiceController(Name).Status);
    }

    [Fact]
    public void InstallServiceRegistersItStoppedWithDesktopInteract()
    {
        Install();
        Assert.Equal(ServiceControllerStatus.Stopped, new ServiceController(Name).Status);
        // This passes only if InstallService set DesktopInteract through a ManagementObject, whose
        // properties here are the service's own table.
        Assert.Equal(true, new ManagementObject("Win32_Service.Name='" + Name + "'")["DesktopInteract"]);
    }

    [Fact]
    public void UninstallServiceRemovesIt()
    {
        Install();
        Assert.True(Control.UninstallService(Path));
        Assert.DoesNotContain(ServiceController.GetServices(), s => s.DisplayName == "Test Service");
    }

    [Fact]
    public void FailuresShowAMessageAndReturnFalse()
    {
        Assert.False(Control.StartService("Missing"));
        Assert.False(Control.StopService("Missing"));
        Assert.False(Control.InstallService(Name, "missing.dll"));
        Assert.False(Control.UninstallService("missing.dll"));
        // There are four failing calls above, and each is expected to show exactly one message
        // that the timer closes and counts.
        Assert.Equal(4, Messages);
    }
}
