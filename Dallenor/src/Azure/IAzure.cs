/*
 * Declares the platform services the Azure code needs: authentication parameters and web view
 * cookie clearing, a local database file path, and access to the DNS refresh timeout.
 */
using Microsoft.Identity.Client;

namespace Dallenor.Azure
{
    public interface IAzureAuthenticate
    {
        IPlatformParameters CreatePlaytformParameters();
        void ClearWebViewCookies();
    }

    public interface IAzureDatabase
    {
        string GetDatabaseFilePath();
    }

    public interface IServicePointManager
    {
        int DnsRefreshTimeout { get; set; }
    }
}
