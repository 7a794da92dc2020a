/*
 * Builds a sensor setting control from its model, loading its markup before wiring reordering
 * controls.
 */
namespace Dallenor.Controls
{
    public partial class SensorSettingOccupancy : BaseSensorSetting
    {
        public SensorSettingOccupancy(Models.SensorSetting item)
            : base(item)
        {
            InitializeComponent();

            // This must follow InitializeComponent, which creates the reorderingControls element
            // passed here.
            setupReorderingControls(reorderingControls, item);
        }
    }
}
