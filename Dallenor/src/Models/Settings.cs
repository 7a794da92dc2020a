/*
 * Wraps the platform key-value store from Plugin.Settings with typed properties for sync status,
 * the backend address, the signed-in user and PIN and security state. Flags kept per data type
 * build their key from a prefix plus the enum's integer value. Strings read back as null when
 * missing or empty, except LastBlePinCode, which falls back to an empty string. Every instance
 * reads CrossSettings.Current, so all instances see the same stored values.
 */
using System;
using Dallenor.Azure;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;
using System.Xml;

namespace Dallenor.Models
{
    public class Settings
    {

        private ISettings settings;
        public Settings()
        {
            settings = Plugin.Settings.CrossSettings.Current;
        }

        private void setValue<T>(string key, T value)
        {
            settings.AddOrUpdateValue(key, value);
        }

        private T getValue<T>(string key, T defaultValue)
        {
            return settings.GetValueOrDefault(key, defaultValue);
        }

        /// <summary>
        /// Collapses missing and empty values to null so callers test only one case. Storing ""
        /// therefore reads back as null.
        /// </summary>
        private String getStringNullIfEmpty(string key)
        {
            string s = settings.GetValueOrDefault<string>(key, null);
            if (string.IsNullOrEmpty(s))
            {
                s = null;
            }
            return s;
        }

        /// <summary>
        /// For example, an AzureDataType whose value is 2 reads the key "AzurePullFailed_2". A
        /// missing key reads as false.
        /// </summary>
        public bool IsAzurePullFailed(AzureDataType type)
        {
            return getValue<bool>("AzurePullFailed_" + (int)type, false);
        }

        public void SetAzurePullFailed(AzureDataType type, bool failed)
        {
            setValue<bool>("AzurePullFailed_" + (int)type, failed);
        }

        /// <summary>
        /// Address of the backend service.
        /// </summary>
        public string ServiceUrl
        {
            get
            {
                // Falls back to the built-in address when no value is stored. This property has no
                // setter.
                return getValue<string>("ServiceUrl", "https://api.example/");
            }
        }

        public bool AzurePushFailed
        {
            get
            {
                return getValue<bool>("AzurePushFailed", false);
            }
            set
            {
                setValue<bool>("AzurePushFailed", value);
            }
        }


        /// <summary>
        /// Stored as JSON text. Setting null stores the text "null", which deserializes back to
        /// null, so the getter returns null.
        /// </summary>
        public UserDetails UserDetails
        {
            get
            {
                string userString = getStringNullIfEmpty("UserDetails");
                if (userString == null)
                {
                    return null;
                }
                return JsonConvert.DeserializeObject<UserDetails>(userString);
            }
            set
            {
                setValue<string>("UserDetails", JsonConvert.SerializeObject(value));
            }
        }

        public string UserDisplayName
        {
            get
            {
				return getStringNullIfEmpty("UserName");
            }
            set
            {
                setValue<string>("UserName", value);
            }
        }

        public String UserId
        {
            get
            {
                return getStringNullIfEmpty("UserId");
            }
            set
            {
                setValue<string>("UserId", value);
            }
        }

        public String UserToken
        {
            get
            {
                return getStringNullIfEmpty("UserToken");
            }
            set
            {
                setValue<string>("UserToken", value);
            }
        }

        public DateTimeOffset? UserTokenExpire
        {
            get
            {
                // Read as an XML Schema date-time string, which keeps the offset on a round trip.
                // A missing or empty value gives null.
                string str = getStringNullIfEmpty("UserTokenExpire");
                if (!string.IsNullOrEmpty(str))
                {
                    return XmlConvert.ToDateTimeOffset(str);
                }
                return null;
            }
            set
            {
                setValue<string>("UserTokenExpire", (value == null) ? null : XmlConvert.ToString(value.Value));
            }
        }

        public Boolean IsDatabasePurged(AzureDataType type)
        {
            return getValue<bool>("DatabaseIsPurged_" + (int)type, false);
        }

        public void SetDatabasePurged(AzureDataType type, bool purged)
        {
            setValue<bool>("DatabaseIsPurged_" + (int)type, purged);
        }

        public bool IsDatabasePulled(AzureDataType type)
        {
            return getValue<bool>("DatabaseIsPulled_" + (int)type, false);
        }

        public void SetDatabasePulled(AzureDataType type, bool pulled)
        {
            setValue<bool>("DatabaseIsPulled_" + (int)type, pulled);
        }

        public String LastVlpPinCode
        {
            get
            {
                return getStringNullIfEmpty("LastVlpPinCode");
            }
            set
            {
                setValue<string>("LastVlpPinCode", value);
            }
        }

		/// <summary>
		/// Unlike the other string properties, this one falls back to an empty string rather than
		/// null when nothing is stored.
		/// </summary>
		public String LastBlePinCode
		{
			get
			{
				return getValue<string>("LastBlePinCode", "");
			}
			set
			{
				setValue<string>("LastBlePinCode", value);
			}
		}


		/// <summary>
		/// Reads 0 until a value has been stored.
		/// </summary>
		public int BLESecurityPackageCounter
		{
			get
			{
				return getValue<int>("BLESecurityPackageCounter", 0);
			}
			set
			{
				setValue<int>("BLESecurityPackageCounter", value);
			}
		}
    }
}
