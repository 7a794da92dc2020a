namespace Dallenor
{
    public static class Constants
    {
        /// <summary>
        /// The scope asked for at sign-in; a placeholder like the tenant and client id in
        /// DataManager.
        /// </summary>
        public static readonly string[] AZURE_SCOPES = { "https://your-tenant.onmicrosoft.com/api/read" };
    }
}
