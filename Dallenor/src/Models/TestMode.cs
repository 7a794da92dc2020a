/*
 * Defines the two test-mode choices as fixed instances, each with an id and a localization key.
 * LocalizedName looks up its text on every read. The private constructor means AllValues lists
 * every instance that can exist.
 */
using System.Resources;
using Xamarin.Forms;
using Dallenor.Strings;

namespace Dallenor.Models
{
    public class TestMode
    {
        public static readonly TestMode Disable = new TestMode(0, "TestModeDisable");
        public static readonly TestMode Enable = new TestMode(1, "TestModeEnable");

        public static readonly TestMode[] AllValues = {
            Disable,
            Enable
        };

        string LocalizationKey { get; }

        public string LocalizedName
        {
            get
            {
                return StringResources.Get(LocalizationKey);
            }
        }

        public int Id { get; }

        private TestMode(int id, string localizationKey)
        {
            Id = id;
            LocalizationKey = localizationKey;
        }
    }

}
