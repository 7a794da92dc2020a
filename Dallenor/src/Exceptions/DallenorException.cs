using System;

namespace Dallenor.Exceptions
{
    /// <summary>
    /// An error shown to the user. Both keys name Strings.Localization entries; ErrorMessage looks
    /// them up. The title is "Error" unless a subclass sets another.
    /// </summary>
    public class DallenorException : Exception
    {
        public DallenorException(string key, Exception innerException = null) : base(key, innerException)
        {
            LocalizationKey = key;
        }

        public string TitleLocalizationKey { get; protected set; } = "Error";

        public string LocalizationKey { get; }
    }

    /// <summary>
    /// ErrorMessage checks this type before DallenorException and gives it a fixed text.
    /// </summary>
    public class DatabaseWriteException : DallenorException
    {
        public DatabaseWriteException() : base("ErrorDatabaseWriteException") { }
    }

    public class ProfileDuplicateNameException : DallenorException
    {
        public ProfileDuplicateNameException() : base("ErrorDuplicateProfile") { }
    }

    /// <summary>
    /// Wraps a Bluetooth failure for display: a refused PIN reads as a wrong password, anything
    /// else as the generic write failure.
    /// </summary>
    public class BLEException : DallenorException
    {
        public BLEException(Exception e) : base(e is BLEWrongPasswordException ? "BLEWrongPassword" : "BLEGenericError", e)
        {
            TitleLocalizationKey = "BLEGenericErrorTitle";
        }
    }

    /// <summary>
    /// The fixture refused the PIN. Connection never retries on it.
    /// </summary>
    public class BLEWrongPasswordException : Exception { }

    /// <summary>
    /// The camera was closed while the light signal was being sent.
    /// </summary>
    public class CameraClosedException : Exception { }

    public class NoCameraConnectionException : Exception { }

    public class NoPermissionException : Exception { }
}
