/*
 * Drives the up, down, add and remove buttons of one row in a reorderable list. The commands look
 * up the row's Item in List through ReorderUtils and report the outcome through the OrderCommand
 * callbacks, which do the actual moving or hiding. Position and visibility flags are read from
 * Item when one is set, otherwise from local fields. NotifyChange pushes the derived visibility
 * straight onto the view's containers. Item, List and OrderCommand must be assigned before any
 * command runs.
 */
using Dallenor.Models;
using Dallenor.Utils;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dallenor.ViewModels
{
    class ReorderingControlsVM : INotifyPropertyChanged
    {

        private Controls.ReorderingControls view;

        public ReorderingControlsVM(Controls.ReorderingControls view)
        {
            this.view = view;
            // A null result from ReorderUtils means no move is reported and the callback is
            // skipped.
            MoveUpCommand = new Command(param =>
            {
                var res = ReorderUtils.CalcMoveItemOrderUp(Item, List);
                if (res != null)
                {
                    OrderCommand.MoveCallback.Invoke(res.From, res.To);
                }
            });
            MoveDownCommand = new Command(param =>
            {

                var res = ReorderUtils.CalcMoveItemOrderDown(Item, List);
                if (res != null)
                {
                    OrderCommand.MoveCallback.Invoke(res.From, res.To);
                }
            });
            AddCommand = new Command(param =>
            {
                // FindPosition gives -1 when Item is not in List; only a found index is passed on,
                // with true to show the row again.
                var index = ReorderUtils.FindPosition(Item, List);
                if (index != -1)
                    OrderCommand.VisibilityCallback.Invoke(index, true);
            });
            RemoveCommand = new Command(param =>
            {
                // Same lookup as AddCommand, but false hides the row.
                var index = ReorderUtils.FindPosition(Item, List);
                if (index != -1)
                    OrderCommand.VisibilityCallback.Invoke(index, false);
            });
        }

        /// <summary>
        /// Setting Item refreshes the containers at once, since the flags below now come from the
        /// new element.
        /// </summary>
        UIReorderElement _item;
        public UIReorderElement Item
        {
            get
            {
                return _item;
            }

            set
            {
                _item = value;
                NotifyChange();
            }
        }



        public OrderCommand OrderCommand { get; set; }

        public ICommand MoveUpCommand { get; private set; }
        public ICommand MoveDownCommand { get; private set; }
        public ICommand AddCommand { get; private set; }
        public ICommand RemoveCommand { get; private set; }

        public bool IsItemVisible
        {
            get
            {
                return UIIsVisible;
            }
        }

        /// <summary>
        /// Example: a visible middle row shows the up arrow; the first row, or any hidden row, does
        /// not.
        /// </summary>
        public bool IsUpVisible
        {
            get
            {
                return !UIIsFirstItem && UIIsVisible;
            }
        }

        public bool IsDownVisible
        {
            get
            {
                return !UIIsLastItem && UIIsVisible;
            }
        }

        /// <summary>
        /// Defaults to true, so a row without an Item counts as visible. The getter ignores this
        /// field while Item is set, so the setter only changes the result while Item is null,
        /// though it still calls NotifyChange.
        /// </summary>
        private bool uiIsVisible = true;
        public bool UIIsVisible
        {
            get
            {
                if (_item != null)
                    return _item.UIIsVisible;
                else
                    return uiIsVisible;
            }
            set
            {
                uiIsVisible = value;
                NotifyChange();
            }
        }

        private bool uiIsLastItem;
        public bool UIIsLastItem
        {
            get
            {
                if (_item != null)
                    return _item.UIIsLastItem;
                else
                    return uiIsLastItem;
            }
            set
            {
                uiIsLastItem = value;
                NotifyChange();
            }
        }

        private bool uiIsFirstItem;
        public bool UIIsFirstItem
        {
            get
            {
                if (_item != null)
                    return _item.UIIsFirstItem;
                else
                    return uiIsFirstItem;
            }
            set
            {
                uiIsFirstItem = value;
                NotifyChange();
            }
        }

        public List<UIReorderElement> List { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged(string propertyName)
        {
            if (_item != null)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Does nothing until Item is set. Plus and minus appear only when Item allows removal:
        /// plus for a hidden row to restore it, minus for a visible one to hide it.
        /// </summary>
        public void NotifyChange()
        {
            if (_item != null)
            {
                view.ContainerUp.IsVisible = IsUpVisible;
                view.ContainerDown.IsVisible = IsDownVisible;

                if (_item != null)
                {
                    view.ContainerPlus.IsVisible = !UIIsVisible && Item.UIAllowRemove;
                    view.ContainerMinus.IsVisible = UIIsVisible && Item.UIAllowRemove;
                }
                else
                {
                    view.ContainerPlus.IsVisible = !UIIsVisible;
                    view.ContainerMinus.IsVisible = UIIsVisible;
                }
            }
        }

    }
}
