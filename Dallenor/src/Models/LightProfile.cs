/*
 * Defines three profile types and a contract for reorderable list items: order, visibility,
 * first/last flags, removability and change notification.
 */
using System.ComponentModel;

namespace Dallenor.Models
{
    public enum ProfileType
    {
        VLP,
        BLE,
        VLP_PHOTOCELL_ONLY
    }

    public interface UIReorderElement : INotifyPropertyChanged
    {
        int Id { get; }
        int UIOrder { get; set; }
        bool UIIsVisible { get; set; }
        bool UIIsFirstItem { get; set; }
        bool UIIsLastItem { get; set; }
        bool UIAllowRemove { get; }
    }
}
