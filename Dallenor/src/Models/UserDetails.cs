/*
 * Holds the signed-in user's profile and permitted actions, persisted as JSON through Settings.
 * Expired is true when no fetch time is known or when that time is more than five minutes old. An
 * object made with new counts from its construction. One loaded by CreateUserFromSettings has its
 * time cleared and so always reports expired.
 */
using System;
using Dallenor.Azure;
using Dallenor.Models;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;

namespace Dallenor.Models
{
    public class UserAction
    {
        public string Action { get; set; }
        public string Access { get; set; }

        public UserAction()
        {}

        public UserAction(string action, string access)
        {
            Action = action;
            Access = access;
        }
    }

    public class UserDetails
    {
        public string Surname { get; set; } = "";
        public string DisplayName { get; set; } = "";
        public string GivenName { get; set; } = "";
        public string Email { get; set; } = "";

        public UserAction[] Actions { get; set; }

        /// <summary>
        /// Json.NET does not write this private field, so a deserialized object gets the
        /// constructor's current time, which CreateUserFromSettings then clears.
        /// </summary>
        private DateTimeOffset? lastUpdate;

        public bool Expired
        {
            get
            {
                if (!lastUpdate.HasValue)
                {
                    return true;
                }
                DateTime now = DateTime.UtcNow;
                DateTime getTime = lastUpdate.Value.UtcDateTime;
                getTime = getTime.AddMinutes(5);
                // CompareTo returns -1 only when getTime is earlier than now. Details updated at
                // time T therefore stay fresh up to exactly T plus five minutes.
                int cmp = getTime.CompareTo(now);
                return cmp == -1;
            }
        }

        public UserDetails() 
        {
            // Taken as local time, but Expired converts it to UTC, so the device's offset does not
            // affect the comparison.
            lastUpdate = DateTimeOffset.Now;
        }

        public void SaveToSetting(Settings settings)
        {
            settings.UserDetails = this;
        }

        public static UserDetails CreateUserFromSettings(Settings settings)
        {
            var userDetails = settings.UserDetails;
            if (userDetails != null)
            {
                userDetails.lastUpdate = null;
                return userDetails;
            }

            return null;
        }

        public static void RemoveUserFromSettings(Settings settings)
        {
            settings.UserDetails = null;
        }
    }
}
