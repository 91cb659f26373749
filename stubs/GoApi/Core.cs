// Stand-in for the PowerOffice Go SDK and server: sign-in settings, with only the members that
// PowerOfficeImport uses. No token is issued; the client key names the client's books.
namespace GoApi.Core
{
    public class AuthorizationSettings
    {
        public string ApplicationKey { get; set; }
        public string ClientKey { get; set; }
        public BasicInMemoryTokenStore TokenStore { get; set; }
        public Global.Settings.EndPointMode EndPointHost { get; set; }
    }

    public class BasicInMemoryTokenStore
    {
    }
}

namespace GoApi.Core.Global
{
    public static class Settings
    {
        public enum EndPointMode { Production }
    }
}
