/*
 * Gives editable pages a single toolbar button that moves through Edit, Cancel and Save.
 * Subclasses hold the real edit state through the three abstract methods. The save flag decides
 * whether a tap in edit mode saves or cancels.
 */
using Xamarin.Forms;
using Dallenor.Strings;

namespace Dallenor.Controls
{
    public abstract class EditContentPage : DallenorContentPage
    {
        ToolbarItem editToolbarItem;
        bool editToolbarItemAdded;
        bool save;

        protected abstract bool IsEditModeEnabled();
        protected abstract void SetEditModeEnabled(bool enabled);
        protected abstract void CancelEditMode();

        public EditContentPage()
        {
            // The label is picked from the edit state at construction. In edit mode, a tap calls
            // the save hook if save is set; otherwise it leaves edit mode and then calls the
            // cancel hook.
            editToolbarItem = new ToolbarItem(IsEditModeEnabled() ? Localization.Save : Localization.Edit, null, () =>
            {
                if (IsEditModeEnabled())
                {
                    if (save)
                    {
                        onEditModeSaveClicked();
                    } else 
                    {
                        CloseEditMode();
                        onEditModeCancelClicked();
                    }
                }
                else
                {
                    onEditModeEnabledClicked();
                }
            });
        }

        /// <summary>
        /// Nothing is added when countUIElements is zero or negative, and the flag stops the item
        /// from being added twice.
        /// </summary>
        public void AddEditToolbarItem(int countUIElements)
        {
            //add only if not already added
            if (!editToolbarItemAdded && countUIElements > 0)
            {
                ToolbarItems.Add(editToolbarItem);

                editToolbarItemAdded = true;
            }
        }

        public void RemoveEditToolbarItem()
        {
            //remove only if already added
            if (editToolbarItemAdded)
            {
                ToolbarItems.Remove(editToolbarItem);

                editToolbarItemAdded = false;
            }
        }

        public override void OnPopped()
        {
            base.OnPopped();
            // Leaving the page throws away any edit in progress.
            CancelEditMode();
        }

        protected virtual void onEditModeEnabledClicked()
        {
            // On entering edit mode the button reads Cancel until ChangeEditModeToSave is called.
            save = false;
            editToolbarItem.Text = Localization.Cancel;
            SetEditModeEnabled(true);
        }

        /// <summary>
        /// The save branch calls only this hook, so an override has to call CloseEditMode itself to
        /// return the button to Edit.
        /// </summary>
        protected virtual void onEditModeSaveClicked()
        {

        }

        protected virtual void onEditModeCancelClicked()
        {

        }

        public void ChangeEditModeToSave()
        {
            // For example, after the first change the Cancel button turns into Save, and the next
            // tap goes to onEditModeSaveClicked.
            save = true;
            editToolbarItem.Text = Localization.Save; 
        }

        public void CloseEditMode()
        {
            // Clearing save means the next time edit mode opens, it starts with Cancel rather than
            // Save.
            save = false;
            editToolbarItem.Text = Localization.Edit;
            SetEditModeEnabled(false);
        }

    }
}
