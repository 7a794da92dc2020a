/*
 * Backs an account page. Its four text properties read the current DataManager user on every get,
 * and a null or empty value becomes a localized placeholder. The change-password and edit-profile
 * commands show loading, run the DataManager flow and, on success, reload through BaseDataLoadVM.
 * That reload only refreshes user details, after which onLoadSuccess raises PropertyChanged with
 * an empty name so that every binding reads the user again. A LOGIN_SUCCESS broadcast triggers the
 * same full refresh.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Dallenor.Controls;
using Dallenor.Models;
using Xamarin.Forms;

namespace Dallenor.ViewModels
{
    internal class MyAccountVM : BaseDataLoadVM<object>, INotifyPropertyChanged, BroadcastReceiver
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public MyAccountVM(IBaseView view) : base(view, true)
        {
            ChangePassword = new Command(async () =>
            {
                View.ShowLoading();
                var result = await DataManager.DefaultManager.ChangePasswordAsync(true);
                if (result.Success)
                {
                    // On success the loading indicator is left for the reload to handle; only the
                    // failure branch hides it here.
                    LoadDataAsync();
                }
                else
                {
                    View.HideLoading();
                }
            });

            EditProfile = new Command(async () =>
            {
                View.ShowLoading();
                var result = await DataManager.DefaultManager.EditProfileAsync();
                if (result.Success)
                {
                    LoadDataAsync();
                }
                else
                {
                    View.HideLoading();
                }
            });

            Utils.BroadcastManager.Instance.RegisterWeak(this);

            User user = DataManager.DefaultManager.User;
            // Loads only when a user exists, and passes whether Details are already present as the
            // load flag.
            if (user != null) LoadDataAsync(user.Details != null);
        }

        public string Surname
        {
            get
            {
                return getValue(DataManager.DefaultManager.User?.Details?.Surname);
            }
        }

        public string GivenName
        {
            get
            {
                return getValue(DataManager.DefaultManager.User?.Details?.GivenName);
            }
        }

        public string DisplayName
        {
            get
            {
                return getValue(DataManager.DefaultManager.User?.DisplayName);
            }
        }

        public string Email
        {
            get
            {
                return getValue(DataManager.DefaultManager.User?.Details?.Email);
            }
        }

        string getValue(string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                return str;
            }
            // For example, a user with no Surname shows MyAccountEmptyValue instead of a blank
            // field.
            return Strings.Localization.MyAccountEmptyValue;
        }

        public ICommand ChangePassword { get; private set; }
        public ICommand EditProfile { get; private set; }

        public void OnBroadcastReceived(string message)
        {
            if (message == BroadcastMessages.LOGIN_SUCCESS)
            {
                // An empty property name tells bindings that all properties may have changed.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
            }
        }

        protected override bool IsEmptyResult(object result)
        {
            // loadDataAsyncImpl always returns null, so reporting false here stops that null from
            // counting as an empty result.
            return false;
        }

        protected override async Task<object> loadDataAsyncImpl(bool silentUpdate)
        {
            // The result is not returned; the refreshed values are read back from
            // DataManager.DefaultManager.User by the property getters.
            await DataManager.DefaultManager.UpdateUserDetailsAsync(forceUpdate: false);
            return null;
        }

        protected override void onLoadSuccess(object result)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    }
}
