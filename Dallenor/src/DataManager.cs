/*
 * Keeps the user's data in a local SQLite store that syncs with an Azure Mobile Apps backend, and
 * handles sign-in through MSAL B2C policies; there is one lazily created instance. The data is
 * profiles with their settings, sensor order, sensor-settings order and custom BLE device names.
 * Reads come from the local sync tables. Writes change those tables and then push every pending
 * change through SyncToAzureAsync. Pulls are wrapped in AzureOperationRunner by the
 * create...SyncRunner helpers and run through SyncFromAzureAsync, which records pulled, purged and
 * failed flags in Settings; these flags choose full or incremental pulls and tell CheckSync what
 * to retry when the network returns. Sign-in attempts are queued behind a ManualResetEventSlim, a
 * successful sign-in starts background pulls, and logging out purges every table and the in-memory
 * order caches in SensorsData and SensorSettingsData.
 */
using Dallenor.Azure;
using Dallenor.Exceptions;
using Dallenor.Models;
using Dallenor.Strings;
using Dallenor.Utils;
using Microsoft.Identity.Client;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dallenor
{
    public class DataManager
    {
        /// <summary>
        /// Instance returned by DefaultManager; TestSetup replaces it with one built by the empty
        /// constructor.
        /// </summary>
        private static DataManager defaultInstance = null;

        /// <summary>
        /// Query IDs passed to PullAsync make pulls incremental, because the sync framework
        /// remembers how far it pulled under that ID. Passing null instead of the ID makes the pull
        /// fetch everything again.
        /// </summary>
        private const string SENSOR_ORDER_QUERY_ID = "sensorsOrder";
        private const string SENSOR_SETTINGS_ORDER_QUERY_ID = "sensorsSettingsOrder";
        private const string BLE_DEVICE_NAME_QUERY_ID = "bleDeviceName";

        private User user;

        /// <summary>
        /// All HTTP traffic from the client and from SendAzureRequest goes through this handler.
        /// startAuthenticateAsync changes its DNS refresh timeout for the length of an interactive
        /// sign-in and restores it afterwards.
        /// </summary>
        private AzureHttpHandler azureHttpHandler;
        private MobileServiceClient client;
        private MobileServiceSQLiteStore store;

        private IMobileServiceSyncTable<Profile> profileTable;
        private IMobileServiceSyncTable<ProfileSetting> profileSettingsTable;
        private IMobileServiceSyncTable<SensorOrder> sensorOrderTable;
        private IMobileServiceSyncTable<SensorSettingsOrder> sensorSettingsOrderTable;
        private IMobileServiceSyncTable<BLEDeviceName> bleDeviceNameTable;

        private Random random;

        /// <summary>
        /// Starts signaled so that the first AuthenticateAsync goes straight through. Each sign-in
        /// attempt resets it and sets it again in its finally block, so overlapping attempts wait
        /// their turn. CheckAppVersion shows its dialogs only while it is set, that is, while no
        /// sign-in is running.
        /// </summary>
        private ManualResetEventSlim authenticationResetEventSlim = new ManualResetEventSlim(true);
        /// <summary>
        /// LogOut and a failed automatic login set this to false, and any user-triggered
        /// AuthenticateAsync sets it back to true. While it is false, a login that the user did not
        /// trigger returns a failed AuthResult without showing any sign-in UI.
        /// </summary>
        private bool allowProgramaticallyTriggeredLogin = true;

        /// <summary>
        /// Guards against overlap: a call to CheckAppVersion or CheckUserDetailsAsync made while an
        /// earlier one is still running returns at once and sends no second request.
        /// </summary>
        private bool checkAppVersionInProgress;
        private bool userDetailsInProgress;

        /// <summary>
        /// The first access runs the full private constructor, which opens the local database and
        /// may start a user-details refresh.
        /// </summary>
        public static DataManager DefaultManager
        {
            get
            {
                if (defaultInstance == null)
                {
                    defaultInstance = new DataManager();
                }
                return defaultInstance;
            }
        }

        /// <summary>
        /// The instance built here runs a constructor that does nothing, so Settings, client and
        /// all tables stay null; only members that touch none of them can be used on it.
        /// </summary>
        public static void TestSetup()
        {
            defaultInstance = new DataManager(0);
        }

        public Settings Settings { get; private set; }

        /// <summary>
        /// Created on first use, and the same generator is kept for every later
        /// BLESecurityPackageCounter read.
        /// </summary>
        private Random Random
        {
            get
            {
                if (random == null)
                {
                    random = new Random();
                }
                return random;
            }
        }

        /// <summary>
        /// The parameter only tells this constructor apart from the full one.
        /// </summary>
        private DataManager(int dummy)
        {
            
        }

        private DataManager()
        {
            Settings = new Settings();

            // The handler is given this manager before the client that sends all its requests
            // through it is created.
            azureHttpHandler = new AzureHttpHandler(this);
            client = new MobileServiceClient(Settings.ServiceUrl, azureHttpHandler);

            // Restores a user saved in Settings. The User setter saves the user back and puts its
            // token on client.CurrentUser, so this step must come after the client exists.
            User = User.CreateUserFromSettings(Settings);
            if (User != null)
            {
                // Not awaited: it only sends a request when the restored user's details are
                // missing or expired.
                CheckUserDetailsAsync();
            }

            try
            {
                // The platform supplies the database file path through DependencyService.
                string databasePath = DependencyService.Get<IAzureDatabase>().GetDatabaseFilePath();
                store = new MobileServiceSQLiteStore(databasePath);
                // Each entity type is defined on the store before the sync context is initialized
                // with it; the sync tables below work only on defined tables.
                store.DefineTable<Profile>();
                store.DefineTable<ProfileSetting>();
                store.DefineTable<SensorOrder>();
                store.DefineTable<SensorSettingsOrder>();
                store.DefineTable<BLEDeviceName>();

                client.SyncContext.InitializeAsync(store);

                // These sync tables read and write the local store; they reach the network only on
                // PullAsync and on the context-wide PushAsync.
                profileTable = client.GetSyncTable<Profile>();
                profileSettingsTable = client.GetSyncTable<ProfileSetting>();
                sensorOrderTable = client.GetSyncTable<SensorOrder>();
                sensorSettingsOrderTable = client.GetSyncTable<SensorSettingsOrder>();
                bleDeviceNameTable = client.GetSyncTable<BLEDeviceName>();
            }
            catch
            {

            }

            // When the device reconnects, CheckSync(false) retries any push or pull that Settings
            // marks as failed.
            CrossConnectivity.Current.ConnectivityChanged += networkConnectionChanged;
        }

        /// <summary>
        /// Each read returns a fresh value from Random.Next, a non-negative number below
        /// int.MaxValue; it is not an increasing counter.
        /// </summary>
        public int BLESecurityPackageCounter
        {
            get
            {
                return Random.Next();
            }
        }

        #region Implementation of AzureAppVersion

        /// <summary>
        /// Fetches api/version from the backend. A newer API version forces the user out to the
        /// update-required page, while a newer application version only shows a notice. Any error
        /// is ignored, and the finally block clears the guard so the next call can run.
        /// </summary>
        public async void CheckAppVersion()
        {
            Utils.Logger.D("Check app version, in progress: " + checkAppVersionInProgress);
            if (checkAppVersionInProgress)
            {
                return;
            }
            checkAppVersionInProgress = true;
            try
            {
                Models.Version version = await SendAzureRequest<Models.Version>("api/version");

                // Dialogs are shown only when the app is in the foreground and no sign-in attempt
                // holds the authentication event.
                if (ApplicationState.Instance.IsForeground && authenticationResetEventSlim.IsSet)
                {
                    if (version.IsApiVersionNewer())
                    {
                        await Application.Current.MainPage?.DisplayAlert(null, Localization.NewApiVersionDescription,
                            Localization.NewVersionButton);
                        // Logging out purges local user data before the root page is replaced with
                        // the update-required landing page.
                        await LogOut();
                        Application.Current.MainPage = NavigationFactory.CreateUpdateRequiredLanding();
                    }
                    else if (version.IsApplicationVersionNewer())
                    {
                        await Application.Current.MainPage?.DisplayAlert(null, Localization.NewApplicationVersionDescription,
                            Localization.NewVersionButton);
                    }
                }
            }
            catch
            {

            }
            finally
            {
                checkAppVersionInProgress = false;
            }
        }

        #endregion

        #region Implementation of AzureBLEDeviceNames

        /// <summary>
        /// Looks only at the local table. When no mapping exists the original name is returned, so
        /// a device with no stored row for "Sensor-A" shows as "Sensor-A".
        /// </summary>
        public async Task<string> GetBLEDeviceCustomName(string originalName)
        {
            List<string> read = await bleDeviceNameTable.Where(n => n.OriginalName == originalName)
                .Select(n => n.CustomName).Take(1).ToListAsync();
            return 0 == read.Count ? originalName : read[0];
        }

        /// <summary>
        /// Stores a custom name for a device. It pulls first so the lookup also sees rows that came
        /// from the server; a network failure is ignored and the local table is used. Setting the
        /// name back to the original removes the mapping, and the method pushes only when a row was
        /// inserted, updated or deleted.
        /// </summary>
        public async Task SaveBLEDeviceCustomName(string originalName, string customName)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    // A null query ID, which happens when this type is purged or has never been
                    // pulled, forces a full pull instead of an incremental one.
                    await bleDeviceNameTable.PullAsync(shouldFullSync(AzureDataType.BLE_DEVICE_NAME, false) ? null : BLE_DEVICE_NAME_QUERY_ID,
                                bleDeviceNameTable.CreateQuery());
                }
                catch
                {
                    //network error, ignore it and continue with local sql
                }
            }

            bool recordUpdated = false;

            List<BLEDeviceName> read = await bleDeviceNameTable.Where(n => n.OriginalName == originalName).Take(1).ToListAsync();
            if (read.Count > 0)
            {
                read[0].CustomName = customName;
                // A name that equals the original means no mapping, so the row is deleted rather
                // than kept as a mapping to itself.
                if (originalName == customName)
                {
                    await bleDeviceNameTable.DeleteAsync(read[0]);
                }
                else
                {
                    await bleDeviceNameTable.UpdateAsync(read[0]);
                }
                recordUpdated = true;
            }
            else if (originalName != customName)
            {
                await bleDeviceNameTable.InsertAsync(new BLEDeviceName(originalName, customName));
                recordUpdated = true;
            }

            if (recordUpdated)
            {
                await SyncToAzureAsync();
            }
        }

        /// <summary>
        /// Runs the device-name pull without throwing. A failure is recorded in Settings so that
        /// CheckSync can retry it later.
        /// </summary>
        public async void SyncBLEDeviceCustomNames()
        {
            await SyncFromAzureAsync(AzureDataType.BLE_DEVICE_NAME, createAzureBLEDeviceNameSyncRunner(), false, false);
        }

        #endregion

        #region Implementation of AzureSensorSettingsOrder

        /// <summary>
        /// After this the next GetSensorSettingsAsync reloads its order from the local table.
        /// </summary>
        public void InvalidateSensorSettingOrdersCache()
        {
            SensorSettingsData.Instance.ClearOrder();
        }

        /// <summary>
        /// Both branches load the cached order from the local table, which does nothing if it is
        /// already loaded. With sync, a background pull is also started and not awaited. That
        /// pull's runner clears the cache and broadcasts SENSORS_SETTINGS_ORDER_CHANGES, so callers
        /// see server changes on their next call. The result always comes from SensorSettingsData.
        /// </summary>
        public async Task<List<SensorSetting>> GetSensorSettingsAsync(int sensorId, int sensorType, bool sync)
        {
            if (sync)
            {
                await LoadSensorSettingOrders(sensorId, sensorType, false);

                SyncFromAzureAsync(AzureDataType.SENSORS_SETTINGS_ORDER, createAzureSensorSettingsOrderSyncRunner(), false, false);
            }
            else
            {
                await LoadSensorSettingOrders(sensorId, sensorType, false);
            }
            return SensorSettingsData.Instance.GetSettings(sensorId, sensorType);
        }

        /// <summary>
        /// Replaces the stored rows for one sensor id and type with the current in-memory list. It
        /// pulls first, deletes every matching local row, inserts one row per setting with its
        /// UIOrder and visibility, then pushes. Pulling first means rows that came from the server
        /// are deleted too, and those deletes go out with the push.
        /// </summary>
        public async Task SaveSensorSettingsOrderToAzure(int sensorId, int sensorType)
        {
            List<SensorSetting> write = SensorSettingsData.Instance.GetSettings(sensorId, sensorType);
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    await sensorSettingsOrderTable.PullAsync(shouldFullSync(AzureDataType.SENSORS_SETTINGS_ORDER, false) ? null : SENSOR_SETTINGS_ORDER_QUERY_ID,
                                sensorSettingsOrderTable.CreateQuery());
                }
                catch
                {
                    //network error, ignore it and continue with local sql
                }
            }

            List<SensorSettingsOrder> read = await sensorSettingsOrderTable
                .Where(s => s.SensorId == sensorId && s.SensorType == sensorType).ToListAsync();
            try
            {
                foreach (SensorSettingsOrder o in read)
                {
                    await sensorSettingsOrderTable.DeleteAsync(o);
                }
            }
            catch
            {
                // A failure while deleting becomes a DatabaseWriteException. Failures while
                // inserting afterwards are not wrapped and reach the caller as they are.
                throw new DatabaseWriteException();
            }
            foreach (SensorSetting setting in write)
            {
                await sensorSettingsOrderTable.InsertAsync(new SensorSettingsOrder(setting.SensorId, setting.SensorType, setting.Id,
                    setting.UIOrder, setting.UIIsVisible));
            }
            await SyncToAzureAsync();
        }

        #endregion

        #region Implementation of AzureSensorsOrder

        /// <summary>
        /// Only clears the loaded flag; the next LoadSensorOrders call without force reads the
        /// local table again.
        /// </summary>
        public void InvalidateSensorOrdersCache()
        {
            SensorsData.Instance.IsOrderLoaded = false;
        }

        /// <summary>
        /// Does no I/O. With visibleOnly the list is filtered by ReorderUtils; otherwise the cached
        /// list itself is returned.
        /// </summary>
        public List<Sensor> GetSensorsCached(bool visibleOnly)
        {
            return visibleOnly ? ReorderUtils.GetOnlyVisible(SensorsData.Instance.Sensors) :
                SensorsData.Instance.Sensors;
        }

        /// <summary>
        /// Works like GetSensorSettingsAsync. The background sensor-order pull reloads the cache
        /// itself and broadcasts SENSORS_DATA_CHANGED when it is done.
        /// </summary>
        public async Task<List<Sensor>> GetSensorsAsync(bool sync, bool visibleOnly)
        {
            if (sync)
            {
                await LoadSensorOrders(false);

                SyncFromAzureAsync(AzureDataType.SENSORS_ORDER, createAzureSensorsOrderSyncRunner(), false, false);
            }
            else
            {
                await LoadSensorOrders(false);
            }
            return GetSensorsCached(visibleOnly);
        }

        /// <summary>
        /// Same pattern as SaveSensorSettingsOrderToAzure, but the whole sensor-order table is
        /// deleted and rewritten from SensorsData.Sensors.
        /// </summary>
        public async Task SaveSensorsOrderToAzure()
        {
            List<Sensor> write = SensorsData.Instance.Sensors;
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    await sensorOrderTable.PullAsync(shouldFullSync(AzureDataType.SENSORS_ORDER, false) ? null : SENSOR_ORDER_QUERY_ID,
                                sensorOrderTable.CreateQuery());
                }
                catch
                {
                    //network error, ignore it and continue with local sql
                }
            }

            List<SensorOrder> read = await sensorOrderTable.ToListAsync();
            try
            {
                foreach (SensorOrder o in read)
                {
                    await sensorOrderTable.DeleteAsync(o);
                }
            }
            catch
            {
                throw new DatabaseWriteException();
            }
            foreach (Sensor sensor in write)
            {
                await sensorOrderTable.InsertAsync(new SensorOrder(sensor.Id, sensor.UIOrder, sensor.UIIsVisible));
            }
            await SyncToAzureAsync();
        }

        #endregion

        #region Implementation of AzureProfiles

        public async Task<List<Profile>> GetProfilesAsync(bool sync, int? filterSensorId, ProfileType? filterProfileType)
        {
            // Once profiles have been pulled, later syncs run in the background and broadcast when
            // finished. The first pull is awaited, silent and throwing, so an offline device makes
            // the caller get the "network is not connected" exception instead of an empty list.
            if (sync)
            {
                if (Settings.IsDatabasePulled(AzureDataType.PROFILES))
                {
                    SyncFromAzureAsync(AzureDataType.PROFILES, createAzureProfilesSyncRunner(false), false, false);
                }
                else
                {
                    await SyncFromAzureAsync(AzureDataType.PROFILES, createAzureProfilesSyncRunner(true), true, true);
                }
            }

            // The filter applies only when both values are given. For example, sensor id 5 with a
            // null type returns every profile.
            if (filterSensorId != null && filterProfileType != null)
            {
                return await profileTable
                    .Where(p => p.SensorId == filterSensorId && p.Type == filterProfileType).OrderBy(p => p.Name).ToListAsync();
            }
            else
            {
                return await profileTable.OrderBy(p => p.Name).ToListAsync();
            }
        }

        public async Task SaveNewProfileAsync(Profile profile)
        {
            // Clearing the Id lets the insert assign a new one, which the loop below then copies
            // into each setting as its ProfileId.
            profile.Id = null;
            // Checks for a duplicate name without regard to case, and only in the local table. For
            // example, saving "Office" when "office" exists throws ProfileDuplicateNameException
            // before anything is written.
            string name = profile.Name.ToLower();
            List<Profile> existed = await profileTable.Where(p => p.Name.ToLower() == name).ToListAsync();

            if (existed.Count >= 1)
            {
                throw new ProfileDuplicateNameException();
            }

            try
            {
                await profileTable.InsertAsync(profile);
                List<ProfileSetting> settings = profile.Settings;
                foreach (ProfileSetting setting in settings)
                {
                    setting.ProfileId = profile.Id;
                    // Clearing each setting's Id makes every setting insert as a new row instead
                    // of reusing an Id from another profile.
                    setting.Id = null;
                    await profileSettingsTable.InsertAsync(setting);
                }

                // The broadcast comes before the push; a failed push only sets AzurePushFailed and
                // does not undo the local save.
                BroadcastManager.Instance.SendMessage(BroadcastMessages.PROFILES_CHANGES);
            }
            catch
            {
                // Simple error/conflict handling.
                // A real application would handle the various errors like network conditions,
                // server conflicts and others via the IMobileServiceSyncHandler.
                if (profile.Id != null)
                {
                    await profileTable.DeleteAsync(profile);
                }
                List<ProfileSetting> settings = profile.Settings;
                foreach (ProfileSetting ps in settings)
                {
                    if (ps.Id != null)
                    {
                        await profileSettingsTable.DeleteAsync(ps);
                    }
                }
                throw new DatabaseWriteException();
            }

            await SyncToAzureAsync();
        }

        /// <summary>
        /// Deletes the profile locally, broadcasts the change and pushes, all inside an
        /// AzureOperationRunner. Any failure is reported as a DatabaseWriteException.
        /// </summary>
        public async Task DeleteProfileAsync(Profile profile)
        {
            AzureOperationRunner runner = new AzureOperationRunner(async (isNewAuthToken) =>
            {
                await profileTable.DeleteAsync(profile);
                List<ProfileSetting> settings = profile.Settings;
                // Only settings that are present in profile.Settings and have an Id are deleted;
                // rows that were not loaded onto the object are left as they are.
                if (settings != null)
                {
                    foreach (ProfileSetting s in settings)
                    {
                        if (s.Id != null)
                        {
                            await profileSettingsTable.DeleteAsync(s);
                        }
                    }
                }

                BroadcastManager.Instance.SendMessage(BroadcastMessages.PROFILES_CHANGES);

                await SyncToAzureAsync();
            });

            try
            {
                await runner.ExecuteAsync();
            }
            catch
            {
                throw new DatabaseWriteException();
            }
        }

        public async Task LoadFullProfileAsync(Profile profile)
        {
            // The condition is true for a null list, because null > 0 is false, and for an empty
            // list. A profile whose settings are already loaded is left as it is.
            if (!(profile.Settings?.Count > 0))
            {
                List<ProfileSetting> settings = await
                    profileSettingsTable.Where(s => s.ProfileId == profile.Id).ToListAsync();

                profile.Settings = settings;
            }
        }

        #endregion

        #region AzureDataManager

        /// <summary>
        /// PushAsync sends every pending local operation for all tables in the sync context, not
        /// only the caller's table. Being offline or failing only sets AzurePushFailed for
        /// CheckSync to retry; this method never throws.
        /// </summary>
        private async Task SyncToAzureAsync()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                Settings.AzurePushFailed = true;
                return;
            }

            AzureOperationRunner runner = new AzureOperationRunner(async (isNewAuthToken) =>
            {
                await client.SyncContext.PushAsync();
            });

            try
            {
                await runner.ExecuteAsync();

                Settings.AzurePushFailed = false;
            }
            catch
            {
                Settings.AzurePushFailed = true;
            }
        }

        /// <summary>
        /// On success it marks the type as pulled and not purged and clears its failure flag, so
        /// later pulls of that type are incremental. Being offline or failing sets the failure
        /// flag; the error is rethrown only when throwException is set.
        /// </summary>
        private async Task SyncFromAzureAsync(AzureDataType type, AzureOperationRunner runner, bool throwException, bool silentSync)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                Settings.SetAzurePullFailed(type, true);
                if (throwException)
                {
                    throw new Exception("network is not connected");
                }
                return;
            }

            try
            {
                await runner.ExecuteAsync();
                Settings.SetDatabasePulled(type, true);
                Settings.SetDatabasePurged(type, false);
                Settings.SetAzurePullFailed(type, false);
            }
            catch (Exception e)
            {
                Settings.SetAzurePullFailed(type, true);
                if (throwException)
                {
                    throw e;
                }
            }
        }

        #endregion

        #region IAzureSync

        /// <summary>
        /// The setter keeps Settings and client.CurrentUser in step with the field. Null removes
        /// the stored user and clears the client's user; a user is saved and its token becomes the
        /// client's authentication token.
        /// </summary>
        public User User
        {
            get
            {
                return user;
            }

            private set
            {
                user = value;
                if (user == null)
                {
                    client.CurrentUser = null;
                    User.RemoveUserFromSettings(Settings);
                }
                else
                {
                    user.SaveToSetting(Settings);
                    client.CurrentUser = new MobileServiceUser(user.Id)
                    {
                        MobileServiceAuthenticationToken = user.Token
                    };
                }
            }
        }

        /// <summary>
        /// A cached, unexpired user counts as signed in without any network call. Otherwise MSAL
        /// tries to get a token silently for the sign-in policy. If that fails while a user was
        /// set, the user is logged out, which purges local data, and false is returned.
        /// </summary>
        public async Task<bool> IsLoggedInAsync()
        {
            if (User != null && !User.TokenExpired)
            {
                return true;
            }
            try
            {
                PublicClientApplication pca = new PublicClientApplication("https://login.microsoftonline.com/your-tenant.onmicrosoft.com", "YOUR_CLIENT_ID");
                AuthenticationResult result = await pca.AcquireTokenSilentAsync(Constants.AZURE_SCOPES, "", "https://login.microsoftonline.com/your-tenant.onmicrosoft.com", "B2C_1_SignInUp", false);
                User = new User(result);
                return true;
            }
            catch (Exception)
            {
                if (User != null)
                {
                    await LogOut();
                }
                return false;
            }
        }

        public async Task LogOut()
        {
            // Blocks automatic logins until the user starts a sign-in again, then clears the MSAL
            // token cache and the user before purging local data.
            allowProgramaticallyTriggeredLogin = false;
            PublicClientApplication pca = new PublicClientApplication("https://login.microsoftonline.com/your-tenant.onmicrosoft.com", "YOUR_CLIENT_ID");
            pca.UserTokenCache.Clear("YOUR_CLIENT_ID");

            User = null;
            await ClearUserDatabase();
        }

        public bool IsDiagnosticsModeEnabled
        {
            get
            {
                User user = User;
                return user != null && user.Permissions.BLEDiagnostics;
            }
        }

        public async Task ClearUserDatabase()
        {
            // The flags are set first so that each type's next pull is a full one (null query ID)
            // even if a purge below fails.
            Settings.SetDatabasePurged(AzureDataType.PROFILES, true);
            Settings.SetDatabasePurged(AzureDataType.SENSORS_ORDER, true);
            Settings.SetDatabasePurged(AzureDataType.SENSORS_SETTINGS_ORDER, true);
            Settings.SetDatabasePurged(AzureDataType.BLE_DEVICE_NAME, true);

            Settings.SetDatabasePulled(AzureDataType.PROFILES, false);
            Settings.SetDatabasePulled(AzureDataType.SENSORS_ORDER, false);
            Settings.SetDatabasePulled(AzureDataType.SENSORS_SETTINGS_ORDER, false);
            Settings.SetDatabasePulled(AzureDataType.BLE_DEVICE_NAME, false);

            await profileTable.PurgeAsync();
            await profileSettingsTable.PurgeAsync();
            await sensorOrderTable.PurgeAsync();
            await sensorSettingsOrderTable.PurgeAsync();
            await bleDeviceNameTable.PurgeAsync();

            // The in-memory caches are cleared too, so no order from the previous user survives
            // the purge.
            InvalidateSensorOrdersCache();

            SensorSettingsData.Instance.ClearAllData();
        }

        public async Task<AuthResult> EditProfileAsync()
        {
            // force is true, so the interactive page is always shown instead of returning the
            // existing login.
            return await startAuthenticateAsync("B2C_1_Profile", true, true);
        }

        public async Task<AuthResult> ChangePasswordAsync(bool enableBackNavigation)
        {
            return await startAuthenticateAsync("B2C_1_PwdReset", true, enableBackNavigation);
        }

        public Task<AuthResult> AuthenticateLoginAsync(bool triggeredByUser)
        {
            return AuthenticateAsync("B2C_1_SignInUp", triggeredByUser);
        }

        public Task<AuthResult> AuthenticateSignUpAsync()
        {
            return AuthenticateAsync("B2C_1_SignUp", true);
        }

        /// <summary>
        /// Only one attempt runs at a time, because each waits for the authentication event and
        /// resets it. Wait blocks its thread, so it runs inside Task.Run.
        /// </summary>
        private async Task<AuthResult> AuthenticateAsync(string policy, bool triggeredByUser)
        {
            if (triggeredByUser)
            {
                allowProgramaticallyTriggeredLogin = true;
            }

            try
            {
                await Task.Run(() =>
                {
                    // Wait and Reset under one lock, so two sign-ins cannot both pass.
                    lock (authenticationResetEventSlim)
                    {
                        authenticationResetEventSlim.Wait();
                        authenticationResetEventSlim.Reset();
                    }
                });

                // Checked after waiting, so it sees the flag as left by any sign-in that finished
                // while this call was waiting.
                if (!triggeredByUser && !allowProgramaticallyTriggeredLogin)
                {
                    return new AuthResult(new Exception("auto login triggered programatically is not possible in current state"));
                }

                bool forgotPassword = false;
                AuthResult result;
                // A failure whose message contains the code below switches the next attempt to the
                // password-reset policy. If the reset fails, the loop goes back to the original
                // policy; any other failure ends the loop.
                while (true)
                {
                    if (forgotPassword)
                    {
                        result = await ChangePasswordAsync(false);
                    }
                    else
                    {
                        result = await startAuthenticateAsync(policy, false, false);
                    }
                    if (result.Success)
                    {
                        // Not awaited; it refreshes the user's details only when they are missing
                        // or expired.
                        CheckUserDetailsAsync();
                        return result;
                    }
                    if (forgotPassword)
                    {
                        forgotPassword = false;
                    }
                    else
                    {
                        string message = result.Exception?.Message;
                        if (message != null && message.Contains("AADB2C90118"))
                        {
                            forgotPassword = true;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                // A failed automatic login blocks further automatic ones until the user starts a
                // sign-in.
                if (!triggeredByUser)
                {
                    allowProgramaticallyTriggeredLogin = false;
                }
                return result;
            }
            finally
            {
                // Released in finally, so an attempt that throws does not leave later attempts
                // waiting.
                authenticationResetEventSlim.Set();
            }
        }

        /// <summary>
        /// Without force, an existing or silently refreshed login returns success with no UI.
        /// Otherwise it clears web view cookies and runs an interactive ForceLogin for the given
        /// policy. Errors come back as a failed AuthResult and are never thrown.
        /// </summary>
        private async Task<AuthResult> startAuthenticateAsync(string policy, bool force, bool enableBackNavigation)
        {
            if (!force && await IsLoggedInAsync())
            {
                return new AuthResult(User);
            }

            IAzureAuthenticate authenticator = DependencyService.Get<IAzureAuthenticate>();
            authenticator.ClearWebViewCookies();
            PublicClientApplication pca = new PublicClientApplication("https://login.microsoftonline.com/your-tenant.onmicrosoft.com", "YOUR_CLIENT_ID");
            pca.PlatformParameters = authenticator.CreatePlaytformParameters();
            // DNS caching is switched off during the interactive flow, and the previous timeout is
            // restored in finally.
            int prevDnsRefreshTimeout = azureHttpHandler.DnsRefreshTimeout;
            try
            {
                User oldUser = User;

                azureHttpHandler.DisableDnsCache();
                AuthenticationResult result = await pca.AcquireTokenAsync(Constants.AZURE_SCOPES, "", UiOptions.ForceLogin, string.Empty, null, "https://login.microsoftonline.com/your-tenant.onmicrosoft.com", policy);
                User = new User(result);
                // User already holds the new account here. A different account id purges the
                // previous account's local data before any pull starts.
                if (oldUser != null && oldUser.Id != User.Id)
                {
                    await ClearUserDatabase();
                }
                // These background pulls are not awaited. Sensor order is not pulled here; it is
                // pulled through GetSensorsAsync or CheckSync.
                SyncFromAzureAsync(AzureDataType.PROFILES, createAzureProfilesSyncRunner(false), false, false);
                SyncFromAzureAsync(AzureDataType.SENSORS_SETTINGS_ORDER, createAzureSensorSettingsOrderSyncRunner(), false, false);
                SyncFromAzureAsync(AzureDataType.BLE_DEVICE_NAME, createAzureBLEDeviceNameSyncRunner(), false, false);

                BroadcastManager.Instance.SendMessage(BroadcastMessages.LOGIN_SUCCESS);
                return new AuthResult(User);
            }
            catch (Exception e)
            {
                return new AuthResult(e);
            }
            finally
            {
                azureHttpHandler.DnsRefreshTimeout = prevDnsRefreshTimeout;
            }
        }

        #endregion

        #region SensorSettings

        /// <summary>
        /// Changes only the in-memory order; SaveSensorSettingsOrderToAzure writes it to storage.
        /// </summary>
        public void MoveSensorSetting(int sensorId, int sensorType, int from, int to)
        {
            SensorSettingsData.Instance.MoveSetting(sensorId, sensorType, from, to);
        }

        public void SetSensorSettingVisibility(int sensorId, int sensorType, int pos, bool visible)
        {
            SensorSettingsData.Instance.SetVisibility(sensorId, sensorType, pos, visible);
        }

        #endregion

        #region SensorOrder

        /// <summary>
        /// Changes only the in-memory order; SaveSensorsOrderToAzure writes it to storage.
        /// </summary>
        public void MoveSensor(int from, int to)
        {
            SensorsData.Instance.MoveSensor(from, to);
        }

        public void SetSensorVisibility(int pos, bool visible)
        {
            SensorsData.Instance.SetVisibility(pos, visible);
        }

        #endregion

        #region delays

        /// <summary>
        /// Linear search of the cached list; returns null when the id is not found. The two lookups
        /// below work the same way.
        /// </summary>
        public TimeDelay GetOccupancyTimeDelay(int id)
        {
            foreach (TimeDelay timeDelay in SensorsData.Instance.OccupancyTimeDelays)
            {
                if (timeDelay.Id == id)
                {
                    return timeDelay;
                }
            }
            return null;
        }

        public TimeDelay GetDimToOfTimeDelay(int id)
        {
            foreach (TimeDelay timeDelay in SensorsData.Instance.DimToOfDelays)
            {
                if (timeDelay.Id == id)
                {
                    return timeDelay;
                }
            }
            return null;
        }

        public OnMode GetOnMode(int id)
        {
            foreach (OnMode onMode in SensorsData.Instance.OnModes)
            {
                if (onMode.Id == id)
                {
                    return onMode;
                }
            }
            return null;
        }

        #endregion

        #region sensors

        /// <summary>
        /// Returns the first cached sensor with this id, or null.
        /// </summary>
        public Sensor GetSensorById(int id)
        {
            foreach (Sensor sensor in SensorsData.Instance.Sensors)
            {
                if (sensor.Id == id)
                {
                    return sensor;
                }
            }
            return null;
        }

        #endregion

        #region pin codes

        /// <summary>
        /// Keeps one last-used PIN for each transport, selected by the ble flag.
        /// </summary>
        public string GetSensorPin(bool ble)
        {
            return ble ? Settings.LastBlePinCode : Settings.LastVlpPinCode;
        }

        public void SetSensorPin(bool ble, string pin)
        {
            if (ble)
            {
                Settings.LastBlePinCode = pin;
            }
            else
            {
                Settings.LastVlpPinCode = pin;
            }
        }

        #endregion

        #region user details

        /// <summary>
        /// Starts a request only when a user exists and the details are missing or expired. The
        /// guard is set only then; errors are swallowed and finally clears the guard.
        /// </summary>
        public async void CheckUserDetailsAsync()
        {
            Utils.Logger.D("check user details, in progress: " + userDetailsInProgress);
            if (userDetailsInProgress)
            {
                return;
            }
            try
            {
                User currentUser = User;
                if (currentUser != null && (currentUser.Details == null || currentUser.Details.Expired))
                {
                    userDetailsInProgress = true;
                    await UpdateUserDetailsAsync(true);
                }
            }
            catch
            {

            }
            finally
            {
                userDetailsInProgress = false;
            }
        }

        public async Task UpdateUserDetailsAsync(bool forceUpdate)
        {
            // The value is null when there is no user or no details, and that case also sends a
            // request.
            bool? updatedDetailsRequired = User?.Details?.Expired;

            if (forceUpdate || !updatedDetailsRequired.HasValue || updatedDetailsRequired == true)
            {
                Utils.Logger.D("Updating user details");
                UserDetails details = await SendAzureRequest<UserDetails>("api/userinfo");

                // The user is read again after the await, and the details are applied only if
                // someone is still signed in. With no user the fetched details are dropped.
                User user = User;
                if (user != null)
                {
                    details.SaveToSetting(Settings);
                    user.Details = details;
                    BroadcastManager.Instance.SendMessage(BroadcastMessages.USER_DETAILS_UPDATED);
                }
            }
        }

        /// <summary>
        /// Sends a GET to ServiceUrl with the endpoint appended without a separator. The
        /// ZUMO-API-VERSION header is the one Azure Mobile Apps servers expect on requests made
        /// without the SDK.
        /// </summary>
        private async Task<T> SendAzureRequest<T>(string endpoint)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, Settings.ServiceUrl + endpoint);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            request.Headers.Add("ZUMO-API-VERSION", "2.0.0");

            var response = await azureHttpHandler.SendAsync(request);
            if (response.IsSuccessStatusCode)
            {
                string json = await response.Content.ReadAsStringAsync();
                // JSON is deserialized on a thread-pool task instead of the calling thread.
                return await Task.Factory.StartNew(() =>
                {
                    return JsonConvert.DeserializeObject<T>(json);
                });
            }
            // A status other than success throws. Callers such as CheckAppVersion and
            // CheckUserDetailsAsync swallow the exception.
            throw new Exception("request failed with status code: " + response.StatusCode);
        }

        #endregion

        /// <summary>
        /// Runs only when online with a signed-in, unexpired user. It pushes first, then pulls each
        /// type whose last pull failed, one after another; forceSync pushes and pulls everything.
        /// </summary>
        public async void CheckSync(bool forceSync)
        {
            if (CrossConnectivity.Current.IsConnected && User != null && !User.TokenExpired)
            {
                if (Settings.AzurePushFailed || forceSync)
                {
                    await SyncToAzureAsync();
                }
                if (Settings.IsAzurePullFailed(AzureDataType.PROFILES) || forceSync)
                {
                    await SyncFromAzureAsync(AzureDataType.PROFILES, createAzureProfilesSyncRunner(false), false, false);
                }
                if (Settings.IsAzurePullFailed(AzureDataType.SENSORS_ORDER) || forceSync)
                {
                    await SyncFromAzureAsync(AzureDataType.SENSORS_ORDER, createAzureSensorsOrderSyncRunner(), false, false);
                }
                if (Settings.IsAzurePullFailed(AzureDataType.SENSORS_SETTINGS_ORDER) || forceSync)
                {
                    await SyncFromAzureAsync(AzureDataType.SENSORS_SETTINGS_ORDER, createAzureSensorSettingsOrderSyncRunner(), false, false);
                }
                if (Settings.IsAzurePullFailed(AzureDataType.BLE_DEVICE_NAME) || forceSync)
                {
                    await SyncFromAzureAsync(AzureDataType.BLE_DEVICE_NAME, createAzureBLEDeviceNameSyncRunner(), false, false);
                }
            }
        }

        private void networkConnectionChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (e.IsConnected)
            {
                CheckSync(false);
            }
        }

        #region helpers

        /// <summary>
        /// Skips the table read when this sensor's order is already cached, unless force is set.
        /// Rows are keyed by SettingId.
        /// </summary>
        private async Task LoadSensorSettingOrders(int sensorId, int sensorType, bool force)
        {
            if (!force && SensorSettingsData.Instance.IsOrderLoaded(sensorId, sensorType))
            {
                return;
            }
            List<SensorSettingsOrder> read = await
                sensorSettingsOrderTable.Where(s => s.SensorId == sensorId && s.SensorType == sensorType)
                .ToListAsync();

            Dictionary<int, SensorSettingsOrder> orders = new Dictionary<int, SensorSettingsOrder>();
            foreach (SensorSettingsOrder order in read)
            {
                insertOrderToDictionary(orders, order, order.SettingId);
            }

            SensorSettingsData.Instance.UpdateOrder(sensorId, sensorType, orders);
        }

        /// <summary>
        /// Skips the table read when the sensor order is already cached, unless force is set. Rows
        /// are keyed by SensorId.
        /// </summary>
        private async Task LoadSensorOrders(bool force)
        {
            if (!force && SensorsData.Instance.IsOrderLoaded)
            {
                return;
            }

            List<SensorOrder> read = await sensorOrderTable.ToListAsync();
            Dictionary<int, SensorOrder> orders = new Dictionary<int, SensorOrder>();
            foreach (SensorOrder r in read)
            {
                insertOrderToDictionary(orders, r, r.SensorId);
            }

            SensorsData.Instance.UpdateOrder(orders);
        }

        /// <summary>
        /// A later entry replaces an earlier one with the same id; for example, with two rows for
        /// id 3, the one read second is kept.
        /// </summary>
        private void insertOrderToDictionary<T>(Dictionary<int, T> orders, T entry, int id)
        {
            if (orders.ContainsKey(id))
            {
                orders.Remove(id);
            }
            orders.Add(id, entry);
        }

        /// <summary>
        /// A full pull is needed after a purge, with a new authentication token, or before the
        /// first successful pull. For example, after ClearUserDatabase this stays true until
        /// SyncFromAzureAsync succeeds for that type.
        /// </summary>
        private bool shouldFullSync(AzureDataType type, bool isNewAuthToken)
        {
            return Settings.IsDatabasePurged(type) || isNewAuthToken || !Settings.IsDatabasePulled(type);
        }

        #region syncRunners

        private AzureOperationRunner createAzureProfilesSyncRunner(bool silentSync)
        {
            return new AzureOperationRunner(async (isNewAuthToken) =>
            {
                // One decision covers both profile tables, so settings are pulled fully whenever
                // profiles are; silentSync only suppresses the broadcast.
                bool fullSync = shouldFullSync(AzureDataType.PROFILES, isNewAuthToken);
                await profileTable.PullAsync(
                        fullSync ? null : "allProfiles",
                        profileTable.CreateQuery());
                await profileSettingsTable.PullAsync(
                        fullSync ? null : "allProfileSettings",
                        profileSettingsTable.CreateQuery());

                if (!silentSync)
                {
                    BroadcastManager.Instance.SendMessage(BroadcastMessages.PROFILES_CHANGES);
                }
            });
        }

        private AzureOperationRunner createAzureSensorsOrderSyncRunner()
        {
            return new AzureOperationRunner(async (isNewAuthToken) =>
            {
                bool fullSync = shouldFullSync(AzureDataType.SENSORS_ORDER, isNewAuthToken);
                await sensorOrderTable.PullAsync(fullSync ? null : SENSOR_ORDER_QUERY_ID,
                            sensorOrderTable.CreateQuery());

                // Reloads the cache with force, because the pull may have changed rows that are
                // already cached.
                await LoadSensorOrders(true);
                BroadcastManager.Instance.SendMessage(BroadcastMessages.SENSORS_DATA_CHANGED);
            });
        }

        private AzureOperationRunner createAzureSensorSettingsOrderSyncRunner()
        {
            return new AzureOperationRunner(async (isNewAuthToken) =>
            {
                bool fullSync = shouldFullSync(AzureDataType.SENSORS_SETTINGS_ORDER, isNewAuthToken);
                await sensorSettingsOrderTable.PullAsync(fullSync ? null : SENSOR_SETTINGS_ORDER_QUERY_ID,
                            sensorSettingsOrderTable.CreateQuery());

                // Clears the cache instead of reloading, since the order is cached for each
                // sensor; the next GetSensorSettingsAsync reads the table again.
                SensorSettingsData.Instance.ClearOrder();
                BroadcastManager.Instance.SendMessage(BroadcastMessages.SENSORS_SETTINGS_ORDER_CHANGES);
            });
        }

        private AzureOperationRunner createAzureBLEDeviceNameSyncRunner()
        {
            return new AzureOperationRunner(async (isNewAuthToken) =>
            {
                bool fullSync = shouldFullSync(AzureDataType.BLE_DEVICE_NAME, isNewAuthToken);
                // This pull only updates the local table and broadcasts nothing;
                // GetBLEDeviceCustomName reads the table on every call.
                await bleDeviceNameTable.PullAsync(fullSync ? null : BLE_DEVICE_NAME_QUERY_ID,
                            bleDeviceNameTable.CreateQuery());
            });
        }

        #endregion

        #endregion
    }
}
