/*
 * Builds a sensor-setting view from one setting and wires its reordering controls.
 */
using Dallenor.Models;
using Xamarin.Forms;

namespace Dallenor.Controls
{
    public partial class SensorSettingTesting : BaseSensorSetting
    {
        public SensorSettingTesting(SensorSetting item) : base(item)
        {
            InitializeComponent();

            // Must run after InitializeComponent, because reorderingControls is only assigned when
            // the XAML loads.
            setupReorderingControls(reorderingControls, item);
        }
    }
}
