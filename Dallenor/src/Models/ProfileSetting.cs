/*
 * One key/value entry of a Profile's settings, linked to its profile by ProfileId; Profile reads
 * and writes all of its typed options through a list of these.
 */
namespace Dallenor.Models
{
    public class ProfileSetting
    {
        public string Id { get; set; }
        public string ProfileId { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }

        public ProfileSetting()
        {
        }

        public ProfileSetting(string profileId, string key, string value)
        {
            this.ProfileId = profileId;
            this.Key = key;
            this.Value = value;
        }

        /// <summary>
        /// Field-by-field copy, used by Profile's copy constructor to clone each setting.
        /// </summary>
        public ProfileSetting(ProfileSetting org)
        {
            this.Id = org.Id;
            this.ProfileId = org.ProfileId;
            this.Key = org.Key;
            this.Value = org.Value;
        }

    }
}
