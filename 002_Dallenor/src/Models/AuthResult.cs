using System;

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
