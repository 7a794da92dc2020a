/*
 * Represents the signed-in user: an id, a display name, an access token and its expiry, taken from
 * a sign-in result or from saved settings, plus details fetched later. Assigning Details
 * recomputes Permissions from its action list, and Permissions.ShowAllSensors writes through to
 * the shared sensor catalogue. SaveToSetting and CreateUserFromSettings store and restore the same
 * four fields plus the details.
 */
using Microsoft.Identity.Client;
using System;
using Dallenor.Utils;

namespace Dallenor.Models
{
    public class User
    {
        #region User data in Sensor Control

        public String Id { get; }

        public String Token { get; }

        private string displayName;
        public String DisplayName { 
            get
            {
                // A null Details or an empty name in it falls back to the name given at
                // construction.
                var detailsName = this.Details?.DisplayName;
                if (string.IsNullOrEmpty(detailsName))
                {
                    // fallback to auth name
                    return displayName;
                }
                else
                {
                    return detailsName;
                }
            }
        }

        // From API get user
        public UserDetails Details { 
            get
            {
                return details;
            }
            set
            {
                details = value;
                // Recomputed on every assignment, even with the same object; assigning null leaves
                // the current permissions as they are.
                updateUserPermissions();
            }
        }
        /// <summary>
        /// One object for the life of the user, changed in place by updateUserPermissions.
        /// </summary>
        public UserPermissions Permissions { get; private set; } = new UserPermissions();
        #endregion

        public User(String id, String name, String token, DateTimeOffset? tokenExpireTime)
        {
            Id = id;
            displayName = name;
            Token = token;
            tokenExpireOn = tokenExpireTime;
        }

        /// <summary>
        /// Takes the id, name, token and expiry from the sign-in result.
        /// </summary>
        public User(AuthenticationResult result)
        {
            var user = result.User;
            displayName = user.Name;
            Id = user.UniqueId;
            Token = result.Token;
            tokenExpireOn = result.ExpiresOn;
        }

        DateTimeOffset? tokenExpireOn;
        UserDetails details;

        private void updateUserPermissions()
        {
            UserDetails det = this.Details;
            if (det != null)
            {
                // Both flags start false, so a details object with no actions, or without the
                // matching actions, turns both permissions off.
                bool diagnostics = false;
                bool demo = false;
                var actions = det.Actions;
                if (actions != null)
                {
                    foreach (var action in actions)
                    {
                        // Only an exact match on the lowercase "diagnostics" or "demo" action with
                        // "view" access counts. One entry can set only one flag, but two separate
                        // entries can set both.
                        if (action.Action == "diagnostics" && action.Access == "view")
                        {
                            diagnostics = true;
                        }
                        else if (action.Action == "demo" && action.Access == "view")
                        {
                            demo = true;
                        }
                    }
                }
                Permissions.BLEDiagnostics = diagnostics;
                // Setting this rebuilds the sensor list and broadcasts a change, but only when the
                // value differs.
                Permissions.ShowAllSensors = demo;
            }
        }

        public bool TokenExpired
        {
            get
            {
                if (tokenExpireOn.HasValue)
                {
                    var now = DateTime.UtcNow;
                    var expires = tokenExpireOn.Value.UtcDateTime;
                    // Expired only when the expiry is strictly before the current UTC time; a user
                    // with no expiry never counts as expired.
                    return expires.CompareTo(now) == -1;
                }
                return false;
            }
        }

        public void SaveToSetting(Settings settings)
        {
            settings.UserId = this.Id;
            settings.UserToken = this.Token;
            settings.UserTokenExpire = this.tokenExpireOn;
            settings.UserDisplayName = this.displayName;
            UserDetails detail = this.Details;
            // With no details, stored details are removed, so an earlier user's details are not
            // restored later.
            if (detail != null)
                detail.SaveToSetting(settings);
            else
                UserDetails.RemoveUserFromSettings(settings);
        }

        public static User CreateUserFromSettings(Settings settings)
        {
            var user = new User(settings.UserId, settings.UserDisplayName, settings.UserToken, settings.UserTokenExpire);
            // Returns null unless both id and token were stored; Details is assigned after
            // construction so that permissions are computed from the restored details.
            if (user.Id != null && user.Token != null)
            {
                user.Details = UserDetails.CreateUserFromSettings(settings);
                return user;
            }
            return null;
        }

        public static void RemoveUserFromSettings(Settings settings)
        {
            settings.UserId = null;
            settings.UserToken = null;
            settings.UserTokenExpire = null;
            settings.UserDisplayName = null;
            UserDetails.RemoveUserFromSettings(settings);
        }
    }
}
