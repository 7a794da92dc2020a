/*
 * Maintains the rows of a Bluetooth fixture list inside a popup's item container, where each row
 * is a FixtureRowItem built by a caller-supplied creator. New rows are placed by a binary search
 * on received signal strength and the alternating highlight is repaired afterwards. Other methods
 * walk every child to change checkboxes, sending status or a per-device result, so every child
 * must be a FixtureRowItem or the casts throw.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Dallenor.Controls;
using Dallenor.Bluetooth;
using Dallenor.Extensions;

namespace Dallenor.Views
{
    public class BLEFixturesRowsView
    {
        /// <summary>
        /// Lets the caller decide how a row is built for a given device; the result is inserted
        /// directly into the container.
        /// </summary>
        public delegate FixtureRowItem ViewCreator(IBaseView baseView, IDevice fixture);

        private IBaseView baseView;
        private PopupLayout popupLayout;
        private StackLayout itemsContainer;

        private ViewCreator viewCreator;

        public BLEFixturesRowsView(IBaseView baseView, BLEFixturesList bleFixturesList, ViewCreator viewCreator)
        {
            this.baseView = baseView;
            this.viewCreator = viewCreator;

            popupLayout = bleFixturesList;
            itemsContainer = bleFixturesList.ItemsContainer;
        }

        public void AddFixtureRowItem(IDevice fixture)
        {
            IList<View> containers = itemsContainer.Children;

            // The position comes from a binary search over the existing rows using the RSSI
            // comparator, so the rows must already be in that comparator's order for the result to
            // be meaningful.
            int index = containers.BinarySearch(createChildViewComparator(fixture.Rssi));
            if(index < 0)
            {
                // A negative search result is turned into an insertion point as -(index + 1); for
                // example -3 becomes 2.
                index = (index + 1) * -1;
            }

            // Inserting shifts every later row down by one, so only rows from this index onward
            // need their even/odd highlight recomputed; inserting at 2 turns the old row 2 into
            // row 3 and clears its highlight.
            containers.Insert(index, viewCreator(baseView, fixture));

            // re-highlight the list.
            for (int i = index; i < containers.Count; i++)
            {
                ((FixtureRowItem)containers[i]).Highlight = (i % 2) == 0;
            }
        }

        public void ClearFixtureRowItems()
        {
            // The popup is dismissed before its rows are removed.
            popupLayout.DismissPopup();
            itemsContainer.Children.Clear();
        }


        public void DeselectAllFixtures()
        {
            foreach (var child in itemsContainer.Children)
            {
                var fixtureCheckbox = ((FixtureRowItem)child).CheckBox;

                if (fixtureCheckbox.Checked)
                    fixtureCheckbox.Checked = false;

            }
        }

        public void SelectAllFixtures()
        {
            foreach (var child in itemsContainer.Children)
            {
                var fixtureCheckbox = ((FixtureRowItem)child).CheckBox;

                if (!fixtureCheckbox.Checked)
                    fixtureCheckbox.Checked = true;
            }
        }

        public void NotifyRowsSendingStatus()
        {
            foreach(var child in itemsContainer.Children)
            {
                ((FixtureRowItem)child).NotifySendingStatus();
            }
        }

        public void SetFixtureResultIndicator(IDevice device, bool? success)
        {
            IList<View> childViews = itemsContainer.Children;

            for (int i = 0; i < childViews.Count; i++)
            {
                var rowItem = (FixtureRowItem)childViews[i];

                // The match is by reference, and only the first matching row is updated; an
                // unknown device leaves every row unchanged.
                if (rowItem.Fixture == device)
                {
                    rowItem.SetConnectionResultIndicator(success);
                    return;
                }
            }
        }

        private IListExtensions.Comparator<View> createChildViewComparator(double rssi)
        {
            return view =>
            {
                IDevice device = ((FixtureRowItem)view).Fixture;
                // For example, a new RSSI of -70 against a row at -60 gives -1; equal readings
                // give 0.
                if (rssi < device.Rssi)
                    return -1;

                if (rssi > device.Rssi)
                    return 1;

                return 0;
            };
        }
    }
}
