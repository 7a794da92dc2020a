/*
 * Defines enabled and disabled display states, and a view contract that exposes a state and its
 * disabled opacity.
 */
using Xamarin.Forms;
using Dallenor.Models;

namespace Dallenor.Controls
{
    public enum ViewState
    {
        Enabled,
        DisabledDimmed,
        DisabledOverrideAll,
        DisabledDimmedOverrideAll
    }

    public interface AnimatedView
    {
        double OpacityDisabled { get; }
        ViewState State { get; set; }
    }
}
