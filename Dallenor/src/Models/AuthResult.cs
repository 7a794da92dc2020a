using System;
using Microsoft.Identity.Client;

namespace Dallenor.Models
{
    /// <summary>
    /// Exactly one of Exception and User is set. Success tells which one.
    /// </summary>
    public class AuthResult
    {
        public bool Success { get; }

        public Exception Exception { get; }

        public User User { get; }

        /// <summary>
        /// True when the user cancelled the sign-in, which callers do not report as an error.
        /// </summary>
        public bool IsCancelled => (Exception as MsalException)?.ErrorCode == "authentication_canceled";

        public AuthResult(Exception exception)
        {
            this.Success = false;
            this.Exception = exception;
        }

        public AuthResult(User user)
        {
            this.Success = true;
            this.User = user;
        }
    }
}
