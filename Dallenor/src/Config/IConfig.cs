/*
 * Exposes read-only platform settings: delays before heavy views, activities and pane switches,
 * device width, asset path and version.
 */
using System;

namespace Dallenor.Config
{
    public interface IConfig
    {
        int DelayBeforeInflatingHeavyViews { get; }
        int DelayBeforeInflatingHeavyActivities { get; }
        int DelayBeforeNavigationPaneSwitching { get; }
        int DeviceWidth { get; }
        string BaseAssetsPath { get; }
        string Version { get; }
    }
}
