/*
 * Caps an Entry's text length: the handler is hooked to TextChanged on attach and unhooked on
 * detach, and any edit that pushes the text past MaxLength is reverted to the previous text.
 */
using Xamarin.Forms;

namespace Dallenor.Controls
{
    /// <summary>
    /// Behavior for an Entry to set the max length
    /// </summary>
    internal class EntryMaxLengthBehavior : Behavior<Entry>
    {
        /// <summary>
        /// Get or set max length
        /// </summary>
        public int MaxLength { get; set; }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);

            bindable.TextChanged += OnEntryTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            base.OnDetachingFrom(bindable);

            bindable.TextChanged -= OnEntryTextChanged;
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;

            // Null text gives a null length, and a lifted comparison with null is false, so null
            // text is never reverted.
            int? newTextLength = entry.Text?.Length;
            // With MaxLength 5, typing a sixth character gives length 6 > 5, so the old
            // five-character text is restored; the default MaxLength of 0 reverts any non-empty
            // text.
            if (newTextLength > MaxLength)
            {
                // Unhooking first keeps the handler from running again on its own assignment
                // below.
                entry.TextChanged -= OnEntryTextChanged;

                // Prevent input
                entry.Text = e.OldTextValue;

                entry.TextChanged += OnEntryTextChanged;
            }
        }
    }
}
