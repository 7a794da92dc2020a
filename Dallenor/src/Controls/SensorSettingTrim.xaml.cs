/*
 * Builds a sensor setting control from its XAML layout, then attaches reordering controls for the
 * given setting.
 */
using Xamarin.Forms;

using Dallenor.Models;

namespace Dallenor.Controls
{
    public partial class SensorSettingTrim : BaseSensorSetting
    {
        public SensorSettingTrim(SensorSetting item) : base(item)
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the reorderingControls element from
            // the XAML.
            setupReorderingControls(reorderingControls, item);
        }
    }
}
