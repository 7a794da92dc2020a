/*
 * Saves a newly built profile through the shared DataManager and, on success, closes the current
 * page and runs an optional callback. The profile comes from the supplied delegate at load time. A
 * duplicate name becomes an error dialog and a false result, and onLoadSuccess acts only on true.
 */
using Dallenor.Controls;
using Dallenor.Exceptions;
using Dallenor.Models;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dallenor.ViewModels
{
    public class SaveNewProfileLoader : BaseDataLoadVM<bool>
    {
        public delegate Profile GenerateProfile();

        private INavigation navigation;
        private GenerateProfile generateProfile;
        private bool modalWindow;
        private OnProfileSaved callback;

        public SaveNewProfileLoader(IBaseView view, INavigation navigation, GenerateProfile generateProfile, bool modalWindow, OnProfileSaved callback = null) : base(view, true)
        {
            this.navigation = navigation;
            this.generateProfile = generateProfile;
            this.modalWindow = modalWindow;
            this.callback = callback;
        }

        /// <summary>
        /// Any exception other than a duplicate name is left to the base loader.
        /// </summary>
        protected override async Task<bool> loadDataAsyncImpl(bool silentUpdate)
        {
            try
            {
                await DataManager.DefaultManager.SaveNewProfileAsync(generateProfile());
                return true;
            } 
            catch (ProfileDuplicateNameException)
            {
                await View.ShowMessageDialog(Strings.Localization.Error, Strings.Localization.ErrorDuplicateProfile, Strings.Localization.OK);
                return false;
            }
        }

        /// <summary>
        /// Neither true nor false is reported as an empty result.
        /// </summary>
        protected override bool IsEmptyResult(bool result)
        {
            return false;
        }

        protected override void onLoadSuccess(bool result)
        {
            if (result)
            {
                // The callback runs once this page has closed and the page below it shows again:
                // only a page that is shown and on top can pop itself.
                var below = callback == null ? null : navigation.NavigationStack.Reverse().Skip(1).FirstOrDefault();
                EventHandler appeared = null;
                // The handler removes itself before calling back, so the callback runs only on the
                // first reappearance.
                appeared = (s, e) => { below.Appearing -= appeared; callback(); };
                if (below != null) below.Appearing += appeared;
                if (modalWindow)
                {
                    View.PopModalAsync();
                }
                else
                {
                    View.PopAsync();
                }
                // With no page below to wait for, the callback is called right away if one was
                // given.
                if (below == null) callback?.Invoke();
            }
        }

        public delegate void OnProfileSaved();
    }
}
