// Stand-in for the Windows Firewall type library's interop types (NetFwTypeLib): declarations only,
// as there is no COM here to create the firewall's objects.
namespace NetFwTypeLib
{
    public enum NET_FW_SCOPE_
    {
        NET_FW_SCOPE_ALL = 0
    }

    public enum NET_FW_IP_VERSION_
    {
        NET_FW_IP_VERSION_ANY = 2
    }

    public interface INetFwAuthorizedApplication
    {
        string Name { get; set; }
        string ProcessImageFileName { get; set; }
        NET_FW_SCOPE_ Scope { get; set; }
        NET_FW_IP_VERSION_ IpVersion { get; set; }
        bool Enabled { get; set; }
    }

    public interface INetFwAuthorizedApplications
    {
        void Add(INetFwAuthorizedApplication app);
    }

    public interface INetFwProfile
    {
        INetFwAuthorizedApplications AuthorizedApplications { get; }
    }

    public interface INetFwPolicy
    {
        INetFwProfile CurrentProfile { get; }
    }

    public interface INetFwMgr
    {
        INetFwPolicy LocalPolicy { get; }
    }
}
