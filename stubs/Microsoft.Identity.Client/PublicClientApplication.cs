// Stand-in for Microsoft.Identity.Client, the old preview MSAL API. The sign-in service is not rebuilt:
// AcquireTokenAsync signs in the account named by the environment variable DALLENOR_ACCOUNT; with none named it
// throws MsalException("authentication_canceled"), as a user's Back would. With DALLENOR_FORGOT_PASSWORD=1 the
// policies B2C_1_SignInUp/B2C_1_SignUp answer "AADB2C90118" until a B2C_1_PwdReset sign-in succeeds in this process.
// The token is an unsigned JWT whose payload is {"sub","name","policy","exp"}; the last result is cached per
// clientId in msal_<clientId>.json in MyDocuments (PlatformParameters comes from the Android stand-in). Each
// interactive sign-in prints its policy and account, as its page would show them.
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Microsoft.Identity.Client
{
    public interface IPlatformParameters
    {
    }

    public enum UiOptions { ForceLogin }

    public class MsalException : Exception
    {
        public MsalException(string errorCode, string message = null) : base(message ?? errorCode)
        {
            ErrorCode = errorCode;
        }

        public string ErrorCode { get; }
    }

    public interface IUser
    {
        string Name { get; }
        string UniqueId { get; }
    }

    // The result carries its one user: the signed-in account is both Name and UniqueId.
    public class AuthenticationResult : IUser
    {
        [JsonConstructor]
        internal AuthenticationResult(string uniqueId, string token, DateTimeOffset expiresOn)
        {
            UniqueId = uniqueId;
            Token = token;
            ExpiresOn = expiresOn;
        }

        [JsonIgnore] public IUser User => this;
        [JsonIgnore] public string Name => UniqueId;
        public string UniqueId { get; }
        public string Token { get; }
        public DateTimeOffset ExpiresOn { get; }
    }

    public class TokenCache
    {
        internal static string PathFor(string clientId) => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create), "msal_" + clientId + ".json");

        public void Clear(string clientId) => File.Delete(PathFor(clientId));
    }

    public class PublicClientApplication
    {
        static bool passwordReset;
        readonly string clientId;

        public PublicClientApplication(string authority, string clientId)
        {
            this.clientId = clientId;
        }

        public IPlatformParameters PlatformParameters { get; set; }

        public TokenCache UserTokenCache { get; } = new TokenCache();

        public Task<AuthenticationResult> AcquireTokenSilentAsync(string[] scopes, string userIdentifier, string authority, string policy, bool forceRefresh) => Task.Run(() =>
        {
            string path = TokenCache.PathFor(clientId);
            var result = File.Exists(path) ? JsonConvert.DeserializeObject<AuthenticationResult>(File.ReadAllText(path)) : null;
            if (result == null || forceRefresh || result.ExpiresOn <= DateTimeOffset.UtcNow)
                throw new MsalException("user_interaction_required", "No unexpired token in the cache.");
            return result;
        });

        public Task<AuthenticationResult> AcquireTokenAsync(string[] scopes, string loginHint, UiOptions options, string extraQueryParameters, string[] additionalScope, string authority, string policy) => Task.Run(() =>
        {
            string account = Environment.GetEnvironmentVariable("DALLENOR_ACCOUNT");
            Console.WriteLine("[sign-in] " + policy + ": " + (string.IsNullOrEmpty(account) ? "cancelled" : account));
            if (string.IsNullOrEmpty(account))
                throw new MsalException("authentication_canceled", "User canceled authentication.");
            if (Environment.GetEnvironmentVariable("DALLENOR_FORGOT_PASSWORD") == "1" && !passwordReset
                && (policy == "B2C_1_SignInUp" || policy == "B2C_1_SignUp"))
                throw new MsalException("access_denied", "AADB2C90118: The user has forgotten their password.");
            if (policy == "B2C_1_PwdReset")
                passwordReset = true;

            DateTimeOffset expiresOn = DateTimeOffset.UtcNow.AddHours(1);
            string token = Base64Url(new { alg = "none", typ = "JWT" }) + "."
                + Base64Url(new { sub = account, name = account, policy, exp = expiresOn.ToUnixTimeSeconds() }) + ".";
            var result = new AuthenticationResult(account, token, expiresOn);
            File.WriteAllText(TokenCache.PathFor(clientId), JsonConvert.SerializeObject(result));
            return result;
        });

        static string Base64Url(object json) =>
            Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(json))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
