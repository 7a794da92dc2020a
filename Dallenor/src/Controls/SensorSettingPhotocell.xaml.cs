/*
 * Builds a photocell sensor-setting control from a SensorSetting: the base receives the item, the
 * markup loads, then reordering is wired.
 */
using Xamarin.Forms;
using Dallenor.Models;

namespace Dallenor.Controls
{
    public partial class SensorSettingPhotocell : BaseSensorSetting
    {
        public SensorSettingPhotocell(SensorSetting item)
            : base(item)
        {
            InitializeComponent();
            // This comes after InitializeComponent so the markup's controls exist before
            // reordering is set up for this item.
            setupReorderingControls(reorderingControls, item);
        }
    }
}
