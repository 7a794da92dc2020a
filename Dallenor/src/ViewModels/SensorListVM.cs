using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dallenor.Controls;
using Dallenor.iOSImpl;
using Dallenor.Models;
using Dallenor.Strings;
using Dallenor.Utils;
using Xamarin.Forms;

namespace Dallenor.ViewModels
{
    internal class SensorListVM : BaseDataLoadVM<List<Sensor>>, INotifyPropertyChanged, BroadcastReceiver
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The actual collection displayed. If the edit-drag and drop mode is disabled
        /// this collection contains only visible sensors.
        /// </summary>
        public ObservableCollection<Sensor> Collection { get; set; }

        /// <summary>
        /// This collection contains all sensors including the invisible ones. This 
        /// is important for the drag & drop functionality.
        /// </summary>
        public List<UIReorderElement> UIElements { get; set; }

        /// <summary>
        /// Interface which allows are the inter-page navigation from within the VM.
        /// </summary>
        private INavigation mInterPageNavigation;
        public INavigation InterPageNavigation
        {
            get { return mInterPageNavigation; }
            set { mInterPageNavigation = value; }
        }

        private EditContentPage editContentPage;
        private ListView listView;

        /// <summary>
        /// Command which handles clickable sensor - tapped and opens the sensor's page.
        /// </summary>
        public ICommand ItemTappedCommand { get; protected set; }

        /// <summary>
        /// Command callback object shared among cell. On command is execute the associated action is performed - e.g. the 
        /// sensor is moved around or its visibility status changes. 
        /// </summary>
        public OrderCommand OrderCommand { get; private set; }

        /// <summary>
        /// This is the height of one cell in the list view. This should be as consistent as possible, as this is a list
        /// and not a grid - the cell's sizes cannot be adjusted automatically to fill the available space. 
        /// </summary>
        public int RowHeight {
            get {
                var editModeEnabled = EditMode.Instance.IsSensorEditEnabled;

                // Edit mode cells carry the reorder and visibility controls and need the taller
                // row.
                if (editModeEnabled) {
                    return 123;
                }

                return 76;
            }
        }

        /// <summary>
        /// This var holds the value about diagnostics mode. If the app is in diagnostics, we're showing shorter texts.
        /// </summary>
        private bool isDiagnosticsModeEnabled = false;
        public bool IsDiagnosticsModeEnabled
        {
            get { return isDiagnosticsModeEnabled; }
            private set
            {
                if (isDiagnosticsModeEnabled != value)
                {
                    isDiagnosticsModeEnabled = value;
                    // PropertyChanged is raised without a null check, so a listener must be
                    // attached before this value can change.
                    PropertyChanged(this, new PropertyChangedEventArgs("IsDiagnosticsModeEnabled"));
                    // The two label texts depend on diagnostics mode, so their bindings are
                    // notified here as well.
                    PropertyChanged(this, new PropertyChangedEventArgs("VlpOrProgrammingText"));
                    PropertyChanged(this, new PropertyChangedEventArgs("BLEProgrammingText"));
                }
            }
        }

        public string BLEProgrammingText {
            get {
                if (IsDiagnosticsModeEnabled) {
                    return Localization.SensorListBleProgramming_short;
                }
                return Localization.SensorListBleProgramming;
            }
        }


        public string VlpOrProgrammingText {
            get {
                if (IsDiagnosticsModeEnabled)
                {
                    return Localization.SensorListVlpOr_short;
                }
                return Localization.SensorListVlpOr;
            }
        }


        /// <summary>
        /// The constructor of the view model.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="editContentPage"></param>
        /// <param name="listView">The list view displaying the sensors.</param>
        public SensorListVM(IBaseView view, EditContentPage editContentPage, ListView listView) : base(view, dialogOnError:false) {
            this.editContentPage = editContentPage;
            this.listView = listView;

            // Marked dirty so the first appearance loads the sensors.
            IsDataDirty = true;
            // Callback method for the acutal sensor cells - clicking on a cell opens the sensor's detail.
            ItemTappedCommand = new Command((param) => {
                Sensor tappedSensor = param as Sensor;
                if (tappedSensor != null) {
                    NavigationFactory.OpenSensorPage(mInterPageNavigation, tappedSensor);
                }
            });

            OrderCommand = new OrderCommand(moveCallback, visibilityCallback);

            // A separate loader runs the upload so that its progress and errors go through its own
            // load cycle, with an error dialog, while the list loader shows no dialog.
            saveLoader = new SaveOrderLoader(this, view, true);

            // Registered weakly so the broadcast manager does not keep this view model alive.
            BroadcastManager.Instance.RegisterWeak(this);
        }

        private void notifyUiElementsChanged() {
            PropertyChanged(this, new PropertyChangedEventArgs("UIElements"));
        }

        /// <summary>
        /// Called when the callback object is moved around - with this we only reorder the Sensors in the model and the database
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        private void moveCallback(int from, int to) {

            // Animations are switched off around the in-place move so the list does not animate
            // each intermediate change; the service is only present where IiOSUtils is registered,
            // hence the null checks.
            IiOSUtils iosUtils = DependencyService.Get<IiOSUtils>();
            if (iosUtils != null) {
                iosUtils.AnimationsEnabled = false;
            }

            // The stored order, Collection and UIElements are moved with the same indexes, so all
            // three must share one ordering; updating only some of them would leave the UI and the
            // saved order out of step.
            DataManager.DefaultManager.MoveSensor(from, to);
            ReorderUtils.Move(from, to, Collection);
            ReorderUtils.Move(from, to, UIElements);

            notifyUiElementsChanged();

            if (iosUtils != null) {
                iosUtils.AnimationsEnabled = true;
            }

            // Any move puts the page into the unsaved state; nothing is sent online until save is
            // clicked.
            editContentPage.ChangeEditModeToSave();
        }

        /// <summary>
        /// Called when the callback object's has changed its sensor's visibility.
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="visible"></param>
        private void visibilityCallback(int pos, bool visible) {
            IiOSUtils iosUtils = DependencyService.Get<IiOSUtils>();
            if (iosUtils != null) {
                iosUtils.AnimationsEnabled = false;
            }

            // The same position is applied to the stored sensors and both collections, so pos must
            // be valid for each of them.
            DataManager.DefaultManager.SetSensorVisibility(pos, visible);
            ReorderUtils.SetVisibility(pos, visible, Collection);
            ReorderUtils.SetVisibility(pos, visible, UIElements);

            notifyUiElementsChanged();

            if (iosUtils != null) {
                iosUtils.AnimationsEnabled = true;
            }

            // A visibility change, like a move, only switches the page to the save state; the
            // order and visibility are uploaded on save.
            editContentPage.ChangeEditModeToSave();

        }

        public bool IsEditModeEnabled {
            get {
                return EditMode.Instance.IsSensorEditEnabled;
            }
        }

        private void notifyEditModeChanged() {
            PropertyChanged(this, new PropertyChangedEventArgs("IsEditModeEnabled"));
        }

        public void onEditModeEnableClicked() {
            // Entering edit mode reloads the cached list including hidden sensors.
            refreshList();
            notifyEditModeChanged();
        }

        public void onEditModeCancelClicked() {
            // Cancelling rebuilds from the cache.
            refreshList();
            notifyEditModeChanged();
        }

        private SaveOrderLoader saveLoader;
        public void onEditModeSaveClicked() {
            saveLoader.LoadDataAsync(false);
        }

        public override void OnAppearing() {
            base.OnAppearing();

            // Make sure something's happen on the data screen once the app is open
            DataManager.DefaultManager.CheckUserDetailsAsync();
        }

        /// <summary>
        /// Refreshes the sensor list - shows/hides the sensors based on edit mode.
        /// </summary>
        private void refreshList() {
            bool showVisibleSensorsOnly = !EditMode.Instance.IsSensorEditEnabled;
            // Rebuilt from the cache without a network call; outside edit mode only visible
            // sensors are shown.
            this.Collection = new ObservableCollection<Sensor>(DataManager.DefaultManager.GetSensorsCached(showVisibleSensorsOnly));

            // RowHeight is notified because it depends on the edit mode this refresh follows.
            PropertyChanged(this, new PropertyChangedEventArgs("RowHeight"));
            PropertyChanged(this, new PropertyChangedEventArgs("Collection"));

            // An empty list shows the empty view here directly, since this path does not go
            // through the loader's empty-result handling.
            if (Collection.Count == 0)
            {
                showEmptyView();
            }
            else
            {
                hideAllMessages();
            }
        }

        protected override bool IsEmptyResult(List<Sensor> result)
        {
            return result.Count == 0;
        }

        protected override async Task<List<Sensor>> loadDataAsyncImpl(bool silentUpdate)
        {
            bool showVisibleSensorsOnly = !EditMode.Instance.IsSensorEditEnabled;
            // A silent update passes false for the first argument of GetSensorsAsync.
            return await DataManager.DefaultManager.GetSensorsAsync(!silentUpdate, showVisibleSensorsOnly);
        }

        protected override void onLoadSuccess(List<Sensor> result)
        {
            // Diagnostics mode is read again on every load so the shorter texts follow the current
            // user.
            IsDiagnosticsModeEnabled = DataManager.DefaultManager.IsDiagnosticsModeEnabled;

            Collection = new ObservableCollection<Sensor>(result);
            // UIElements always holds every sensor, hidden ones included, while Collection holds
            // only visible sensors outside edit mode; reorder and visibility indexes refer to the
            // full list.
            UIElements = new List<UIReorderElement>(DataManager.DefaultManager.GetSensorsCached(visibleOnly: false));
            PropertyChanged(this, new PropertyChangedEventArgs("Collection"));
            notifyUiElementsChanged();

            // With one sensor or none there is nothing to reorder, so the edit toolbar item is
            // removed and any open edit mode is closed and its list rebuilt.
            if (UIElements.Count > 1)
            {
                editContentPage.AddEditToolbarItem(UIElements.Count);
            }
            else
            {
                editContentPage.RemoveEditToolbarItem();
                editContentPage.CloseEditMode();
                // Rebuilds the list for the closed edit mode and notifies the binding.
                onEditModeCancelClicked();
            }
        }

        protected override void OnEmptyResult()
        {
            base.OnEmptyResult();

            UIElements = new List<UIReorderElement>(DataManager.DefaultManager.GetSensorsCached(visibleOnly: false));
            notifyUiElementsChanged();
            // An empty visible list can still have hidden sensors, so the edit item stays
            // available with the full count to let the user unhide them.
            editContentPage.AddEditToolbarItem(UIElements.Count);

            Collection = new ObservableCollection<Sensor>();
            PropertyChanged(this, new PropertyChangedEventArgs("Collection"));
        }

        /// <summary>
        /// Called when a broadcast message is received
        /// <param name="message">The message received</param>
        /// </summary>
        public void OnBroadcastReceived(string message)
        {
            if (message == BroadcastMessages.SENSORS_DATA_CHANGED) {
                // Only marks the data dirty; the list reloads on the next load cycle rather than
                // immediately.
                IsDataDirty = true;
            }
            else if (message == BroadcastMessages.USER_PERMISSION_CHANGE_BLE_DIAGNOSTICS)
            {
                // A user admin change may switch diagnostics mode, which changes only the label
                // texts.
                IsDiagnosticsModeEnabled = DataManager.DefaultManager.IsDiagnosticsModeEnabled;
            }
        }

        private class SaveOrderLoader : BaseDataLoadVM<object> {

            private SensorListVM vm;

            public SaveOrderLoader(SensorListVM vm, IBaseView view, bool dialogOnError) : base(view, dialogOnError) {
                this.vm = vm;
            }

            protected override bool IsEmptyResult(object result)
            {
                // The save returns no data, so its result is never treated as empty.
                return false;
            }

            protected override async Task<object> loadDataAsyncImpl(bool silentUpdate)
            {
                await DataManager.DefaultManager.SaveSensorsOrderToAzure();
                return null;
            }

            protected override void onLoadSuccess(object result)
            {
                // After a successful save the edit mode is closed if it is still open, and the
                // list is rebuilt from the cache in the resulting mode.
                if (vm.IsEditModeEnabled)
                {
                    vm.editContentPage.CloseEditMode();
                    vm.notifyEditModeChanged();
                }
                vm.refreshList();
            }
        }
    }
}
