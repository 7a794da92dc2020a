/*
 * Keeps one shared catalogue of the supported sensor models, created on first access, along with
 * the option tables those models draw on: occupancy delays, dim-to-off delays, photocell set
 * points, on modes and test modes. The constructor fills the tables first and builds the sensors
 * last, because each SensorBuilder chain passes those lists in and indexes them for its defaults.
 * The sensor list is rebuilt from scratch when ShowAllSensors changes or when UpdateOrder gets an
 * empty order map. Otherwise UpdateOrder, SetVisibility and MoveSensor change UI order and
 * visibility on the existing objects. The lookup methods map display strings back to the option
 * objects.
 */
using System;
using System.Collections.Generic;
using Dallenor.Strings;
using Dallenor.Utils;
using Dallenor.LightProtocol;

namespace Dallenor.Models
{
    public class SensorsData
    {
        /// <summary>
        /// Set on the first read of Instance; HiddenSensors reads its set points through this field
        /// rather than through this.
        /// </summary>
        static SensorsData instance;
        /// <summary>
        /// Starts false, so the initSensors call in the constructor builds only the standard
        /// models.
        /// </summary>
        bool _showAllSensors;

        public static SensorsData Instance
        {
            get
            {
                // Built only on the first read; every later read returns the same object and the
                // same tables.
                if (instance == null) {
                    instance = new SensorsData();
                }
                return instance;
            }
        }

        /// <summary>
        /// Replaced by a new list each time initSensors runs, so a reference taken from an earlier
        /// read still points at the old list.
        /// </summary>
        public List<Sensor> Sensors { get; private set; }

        public List<TimeDelay> OccupancyTimeDelays { get; private set; }

        /// <summary>
        /// Eleven entries whose protocol values run 0 to 10 in list order, while the Ids do not
        /// follow that order: the first, text-only entry has Id 10, the 0 ms entry has Id 1 and the
        /// 30000 ms entry has Id 11.
        /// </summary>
        public List<TimeDelay> DimToOfDelays { get; private set; }

        /// <summary>
        /// Some models take this list as it is, others a filtered copy of it; see
        /// initPhotoCellSetPoints.
        /// </summary>
        public List<double> PhotoCellSetPoints { get; private set; }

        public List<OnMode> OnModes { get; private set; }

        public List<TestMode> TestModes { get; private set; }

        SensorsData()
        {
            initTimeValues();
            initDimToOfDelays();
            initPhotoCellSetPoints();
            initOnModes();
            initTestModes();
            // Runs last because the builders index OccupancyTimeDelays[4], DimToOfDelays[1] and
            // OnModes[0] and pass PhotoCellSetPoints, so all of these must already be filled; with
            // the lists still null the chains would fail.
            initSensors();
        }

        /// <summary>
        /// Two modes; OnModes[0], the auto entry, is the default picked by both WSX models.
        /// </summary>
        private void initOnModes()
        {
            OnModes = new List<OnMode>();
            OnModes.Add(new OnMode(1, 0, Localization.OnModeAuto));
            OnModes.Add(new OnMode(2, 1, Localization.OnModeManual));
        }

        private void initTestModes()
        {
            // Copies TestMode.AllValues into a new list, so adding to or removing from TestModes
            // leaves that source as it was.
            TestModes = new List<TestMode>(TestMode.AllValues);
        }

        /// <summary>
        /// Twelve steps of 150000 ms (2.5 min) after a first 30000 ms entry; protocol values run
        /// 0 to 12 in list order. Models take OccupancyTimeDelays[4], 600000 ms, as default.
        /// </summary>
        private void initTimeValues()
        {
            // Ids run 1 to 13, one above each protocol value; the ceiling model offers only the
            // first nine entries.
            OccupancyTimeDelays = new List<TimeDelay>();
            OccupancyTimeDelays.Add(new TimeDelay(1, 0, 30000));
            OccupancyTimeDelays.Add(new TimeDelay(2, 1, 150000));
            OccupancyTimeDelays.Add(new TimeDelay(3, 2, 300000));
            OccupancyTimeDelays.Add(new TimeDelay(4, 3, 450000));
            OccupancyTimeDelays.Add(new TimeDelay(5, 4, 600000));
            OccupancyTimeDelays.Add(new TimeDelay(6, 5, 750000));
            OccupancyTimeDelays.Add(new TimeDelay(7, 6, 900000));
            OccupancyTimeDelays.Add(new TimeDelay(8, 7, 1050000));
            OccupancyTimeDelays.Add(new TimeDelay(9, 8, 1200000));
            OccupancyTimeDelays.Add(new TimeDelay(10, 9, 1350000));
            OccupancyTimeDelays.Add(new TimeDelay(11, 10, 1500000));
            OccupancyTimeDelays.Add(new TimeDelay(12, 11, 1650000));
            OccupancyTimeDelays.Add(new TimeDelay(13, 12, 1800000));
        }

        private void initDimToOfDelays()
        {
            DimToOfDelays = new List<TimeDelay>();
            // Built with the text constructor, so it carries no time and ToString shows the
            // localized text; DimToOfDelays[1], the 0 ms entry right after it, is the default for
            // every model that sets one.
            DimToOfDelays.Add(new TimeDelay(10, 0, Localization.DimToOfDelayNever));
            DimToOfDelays.Add(new TimeDelay(1, 1, 0));
            // Protocol value 2 is 30000 ms with Id 11; from the next entry on, the times rise by
            // 150000 ms up to 1200000 ms.
            DimToOfDelays.Add(new TimeDelay(11, 2, 30000));
            DimToOfDelays.Add(new TimeDelay(2, 3, 150000));
            DimToOfDelays.Add(new TimeDelay(3, 4, 300000));
            DimToOfDelays.Add(new TimeDelay(4, 5, 450000));
            DimToOfDelays.Add(new TimeDelay(5, 6, 600000));
            DimToOfDelays.Add(new TimeDelay(6, 7, 750000));
            DimToOfDelays.Add(new TimeDelay(7, 8, 900000));
            DimToOfDelays.Add(new TimeDelay(8, 9, 1050000));
            DimToOfDelays.Add(new TimeDelay(9, 10, 1200000));
        }

        private void initPhotoCellSetPoints()
        {
            List<double> setPoints = new List<double>();

            // Each pass rounds the loop value to one decimal before storing it and before the next
            // += 0.1, so floating error cannot pile up over the 99 steps; without the rounding,
            // the third value would be stored as 0.30000000000000004 instead of 0.3.
            for (double i = 0.1; i <= 9.9; i += 0.1) {
                i = Math.Round(i, 1);
                setPoints.Add(i);
            }
            // Whole numbers follow: 10 to 99, then 110 to 200, so no value from 100 to 109 is in
            // the list; in all 99 + 90 + 91 = 280 values, in ascending order.
            for (int i = 10; i <= 99; i++)
                setPoints.Add(i);
            for (int i = 110; i <= 200; i++)
                setPoints.Add(i);
            PhotoCellSetPoints = setPoints;
        }

        public bool ShowAllSensors {
            get => _showAllSensors;
            // Only a real change rebuilds the list and broadcasts SENSORS_DATA_CHANGED; setting
            // the same value does nothing. Sensors is replaced before the message is sent, so
            // receivers read the new list.
            set {
                if (value != _showAllSensors) {
                    _showAllSensors = value;
                    this.initSensors();
                    BroadcastManager.Instance.SendMessage(BroadcastMessages.SENSORS_DATA_CHANGED);
                }
            }
        }

        private void initSensors()
        {

            // Each model gets its available options as lists from this object, and its defaults as
            // entries picked from those lists, e.g. OccupancyTimeDelays[4], the 600000 ms entry.
            Sensors = new List<Sensor>();
            Sensor sensor;

            // The first three models share one setup: photocell modes Disabled, OnOffPlusAdc and
            // NeverOffAdcOnly, a default set point of 50, and dimming floors of 10. FindAll keeps
            // the values p <= 150, that is 0.1 to 9.9, 10 to 99 and 110 to 150.
            sensor = new SensorBuilder(0, 4, Localization.SensorNameIntegratedEndMount)
                        .SetDescription("HALEON / LSX Series")
                        .SetImage("sensor_haleon.png")
                        .SetBLE(true)
                        .SetVLP(true)
                        .SetPhotoCellOnly(false)
                        .SetSupportsAutomaticSetpointCalibration(true)
                        .SetSupportsTestMode(true)

                        .SetAvailableOccupancyTimeDelays(OccupancyTimeDelays)
                        .SetDefaultOccupancyTimeDelay(OccupancyTimeDelays[4])

                        .SetAvailablePhotoCellModes(createPhotoCellModes(PhotoCellMode.Disabled, PhotoCellMode.OnOffPlusAdc, PhotoCellMode.NeverOffAdcOnly))
                        .SetDefaultPhotoCellMode(PhotoCellMode.Disabled)

                        .SetDefaultPhotoCellSetPoint1(50)
                        .SetAvailablePhotoCellSetPoints1(PhotoCellSetPoints.FindAll(p => p.CompareTo(150) <= 0))

                        .SetDimmingRangeSupport(true)
                        .SetDefaultDimmingRangeLow(10)
                        .SetDefaultDimmingRangeHigh(100)
                        .SetMinDimmingRangeLow(10)
                        .SetMinDimmingRangeHigh(10)
                        .SetAvailableDimToOfDelays(DimToOfDelays)
                        .SetDefaultDimToOfDelay(DimToOfDelays[1])
                        .Build();
            Sensors.Add(sensor);

            // Same settings as the model above; only the builder arguments, description and image
            // differ.
            sensor = new SensorBuilder(15, 5, Localization.SensorNameIntegrated)
                        .SetDescription("SBG Series")
                        .SetImage("sensor_sbg.png")
                        .SetBLE(true)
                        .SetVLP(true)
                        .SetPhotoCellOnly(false)
                        .SetSupportsAutomaticSetpointCalibration(true)
                        .SetSupportsTestMode(true)

                        .SetAvailableOccupancyTimeDelays(OccupancyTimeDelays)
                        .SetDefaultOccupancyTimeDelay(OccupancyTimeDelays[4])

                        .SetAvailablePhotoCellModes(createPhotoCellModes(PhotoCellMode.Disabled, PhotoCellMode.OnOffPlusAdc, PhotoCellMode.NeverOffAdcOnly))
                        .SetDefaultPhotoCellMode(PhotoCellMode.Disabled)

                        .SetDefaultPhotoCellSetPoint1(50)
                        .SetAvailablePhotoCellSetPoints1(PhotoCellSetPoints.FindAll(p => p.CompareTo(150) <= 0))

                        .SetDimmingRangeSupport(true)
                        .SetDefaultDimmingRangeLow(10)
                        .SetDefaultDimmingRangeHigh(100)
                        .SetMinDimmingRangeLow(10)
                        .SetMinDimmingRangeHigh(10)
                        .SetAvailableDimToOfDelays(DimToOfDelays)
                        .SetDefaultDimToOfDelay(DimToOfDelays[1])
                        .Build();
            Sensors.Add(sensor);

            // Same settings again as the two models above.
            sensor = new SensorBuilder(16, 6, Localization.SensorNameEndMount)
                        .SetDescription("SBO Series")
                        .SetImage("sensor_sbo.png")
                        .SetBLE(true)
                        .SetVLP(true)
                        .SetPhotoCellOnly(false)
                        .SetSupportsAutomaticSetpointCalibration(true)
                        .SetSupportsTestMode(true)

                        .SetAvailableOccupancyTimeDelays(OccupancyTimeDelays)
                        .SetDefaultOccupancyTimeDelay(OccupancyTimeDelays[4])

                        .SetAvailablePhotoCellModes(createPhotoCellModes(PhotoCellMode.Disabled, PhotoCellMode.OnOffPlusAdc, PhotoCellMode.NeverOffAdcOnly))
                        .SetDefaultPhotoCellMode(PhotoCellMode.Disabled)

                        .SetDefaultPhotoCellSetPoint1(50)
                        .SetAvailablePhotoCellSetPoints1(PhotoCellSetPoints.FindAll(p => p.CompareTo(150) <= 0)) 

                        .SetDimmingRangeSupport(true)
                        .SetDefaultDimmingRangeLow(10)
                        .SetDefaultDimmingRangeHigh(100)
                        .SetMinDimmingRangeLow(10)
                        .SetMinDimmingRangeHigh(10)
                        .SetAvailableDimToOfDelays(DimToOfDelays)
                        .SetDefaultDimToOfDelay(DimToOfDelays[1])

                        .Build();
            Sensors.Add(sensor);

            // Fourteen set points for the WSX on/off model, which include its default of 60. This
            // model turns dimming support off and sets no dim-to-off delays.
            List<double> setPointList = new List<double> { 2, 5, 10, 15, 20, 30, 40, 50, 60, 70, 80, 90, 100, 200 };
            sensor = new SensorBuilder(2, 0, Localization.SensorNameWallMountOnOff)
                        .SetImage("sensor_wsx.png")
                        .SetDescription("WSX PDT Series")
                        .SetBLE(false)
                        .SetVLP(true)
                        .SetPhotoCellOnly(false)
                        .SetSupportsAutomaticSetpointCalibration(true)
                        .SetSupportsTestMode(false)

                        .SetAvailableOccupancyTimeDelays(OccupancyTimeDelays)
                        .SetDefaultOccupancyTimeDelay(OccupancyTimeDelays[4])

                        .SetDimmingRangeSupport(false)

                        .SetAvailablePhotoCellModes(createPhotoCellModes(PhotoCellMode.Disabled, PhotoCellMode.InhibitOnly))
                        .SetDefaultPhotoCellMode(PhotoCellMode.Disabled)
                        .SetDefaultPhotoCellSetPoint1(60)
                        .SetAvailablePhotoCellSetPoints1(setPointList)
                        .SetAvailableOnModes(OnModes)
                        .SetDefaultOnMode(OnModes[0])
                        .Build();
            Sensors.Add(sensor);

            // Serves both set point 1 and set point 2 of the dimming wall model, and both
            // defaults, 64 and 24, are in it. The first entry is the ProtocolValues constant,
            // placed ahead of the numeric levels.
            List<double> setPointList2 = new List<double> { 
                ProtocolValues.DARKNES_DAYLIGHT_SET_POINT_SET_NOW,
                0.1, 1, 4, 8, 16, 24, 32, 48, 64, 80, 96, 128, 192, 256 };
            // The only model that sets GDH and a second set point, and the only one with automatic
            // set point calibration turned off.
            sensor = new SensorBuilder(3, 1, Localization.SensorNameWallMountDimming)
                        .SetImage("sensor_wsx_d.png")
                        .SetDescription("WSX PDT D Series")
                        .SetGDH(true)
                        .SetBLE(false)
                        .SetVLP(true)
                        .SetPhotoCellOnly(false)
                        .SetSupportsAutomaticSetpointCalibration(false)
                        .SetSupportsTestMode(true)

                        .SetAvailableOccupancyTimeDelays(OccupancyTimeDelays)
                        .SetDefaultOccupancyTimeDelay(OccupancyTimeDelays[4])

                        .SetAvailablePhotoCellModes(createPhotoCellModes(PhotoCellMode.Disabled, PhotoCellMode.InhibitOnly, PhotoCellMode.OnOffPlusAdc))
                        .SetDefaultPhotoCellMode(PhotoCellMode.Disabled)
                        .SetDefaultPhotoCellSetPoint1(64)
                        .SetAvailablePhotoCellSetPoints1(setPointList2)
                        .SetDefaultPhotoCellSetPoint2(24)
                        .SetAvailablePhotoCellSetPoints2(setPointList2)
                        .SetDimmingRangeSupport(true)
                        .SetDefaultDimmingRangeLow(10)
                        .SetDefaultDimmingRangeHigh(100)
                        .SetMinDimmingRangeLow(10)
                        .SetMinDimmingRangeHigh(10)
                        .SetAvailableOnModes(OnModes)
                        .SetDefaultOnMode(OnModes[0])
                        .Build();
            Sensors.Add(sensor);

            // Eight set points, each double the one before, from 0.5 to 64; the default of 4 is
            // the fourth.
            List<double> setPointList3 = new List<double> { 0.5, 1, 2, 4, 8, 16, 32, 64 };
            // Offers the five photocell modes listed, and its dimming range goes down to 0 instead
            // of 10.
            sensor = new SensorBuilder(4, 3, Localization.SensorNameEndMount)
                        .SetDescription("LSXR Series")
                        .SetImage("sensor_lsxr.png")
                        .SetBLE(false)
                        .SetVLP(true)
                        .SetPhotoCellOnly(false)
                        .SetSupportsAutomaticSetpointCalibration(true)
                        .SetSupportsTestMode(true)
                        .SetAvailablePhotoCellModes(createPhotoCellModes(
                            PhotoCellMode.Disabled,
                            PhotoCellMode.FullControl,
                            PhotoCellMode.InhibitOnly,
                            PhotoCellMode.OnOffPlusAdc,
                            PhotoCellMode.NeverOffAdcOnly))
                        .SetDefaultPhotoCellMode(PhotoCellMode.Disabled)
                        .SetAvailableOccupancyTimeDelays(OccupancyTimeDelays)
                        .SetDefaultOccupancyTimeDelay(OccupancyTimeDelays[4])
                        .SetDefaultPhotoCellSetPoint1(4)
                        .SetAvailablePhotoCellSetPoints1(setPointList3)
                        .SetDimmingRangeSupport(true)
                        .SetDefaultDimmingRangeLow(0)
                        .SetDefaultDimmingRangeHigh(100)
                        .SetMinDimmingRangeLow(0)
                        .SetMinDimmingRangeHigh(0)
                        .SetAvailableDimToOfDelays(DimToOfDelays)
                        .SetDefaultDimToOfDelay(DimToOfDelays[1])
                        .Build();
            Sensors.Add(sensor);

            List<TimeDelay> ceilingTimeDelays = new List<TimeDelay> ();
            var ctd = OccupancyTimeDelays;
            // Copies the first nine occupancy delays, indexes 0 to 8, so 30000 ms up to 1200000
            // ms; the Count check stops early on a shorter table. ceilingTimeDelays[4] is then the
            // same 600000 ms object as OccupancyTimeDelays[4].
            for (int i = 0; i < ctd.Count && i < 9; ++i)
                ceilingTimeDelays.Add(ctd[i]);
            sensor = new SensorBuilder(8, 2, Localization.SensorNameCeilingMount)
                        .SetDescription("CM PDT, CMR PDT Series")
                        .SetImage("sensor_cm.png")
                        .SetBLE(false)
                        .SetVLP(true)
                        .SetPhotoCellOnly(true)
                        .SetSupportsAutomaticSetpointCalibration(true)
                        .SetSupportsTestMode(true)
                        .SetAvailableOccupancyTimeDelays(ceilingTimeDelays)
                        .SetDefaultOccupancyTimeDelay(ceilingTimeDelays[4])
                        .SetAvailablePhotoCellModes(createPhotoCellModes(
                            PhotoCellMode.Disabled,
                            PhotoCellMode.FullControl,
                            PhotoCellMode.InhibitOnly,
                            PhotoCellMode.OnOffPlusAdc,
                            PhotoCellMode.NeverOffAdcOnly))
                        .SetDefaultPhotoCellMode(PhotoCellMode.Disabled)
                        .SetDefaultPhotoCellSetPoint1(5)
                        .SetAvailablePhotoCellSetPoints1(PhotoCellSetPoints)
                        .SetDimmingRangeSupport(true)
                        .SetDefaultDimmingRangeLow(0)
                        .SetDefaultDimmingRangeHigh(100)
                        .SetMinDimmingRangeLow(0)
                        .SetMinDimmingRangeHigh(0)
                        .SetAvailableDimToOfDelays(DimToOfDelays)
                        .SetDefaultDimToOfDelay(DimToOfDelays[1])
                        .Build();
            Sensors.Add(sensor);

            // Differs from the first three models: BLE is off, it uses the full set point list,
            // and its default set point is 5.
            sensor = new SensorBuilder(1, 4, Localization.SensorNameIntegrated)
                        .SetDescription("VERTEX Series")
                        .SetImage("sensor_vertex.png")
                        .SetBLE(false)
                        .SetVLP(true)
                        .SetPhotoCellOnly(false)
                        .SetSupportsAutomaticSetpointCalibration(true)
                        .SetSupportsTestMode(true)

                        .SetAvailableOccupancyTimeDelays(OccupancyTimeDelays)
                        .SetDefaultOccupancyTimeDelay(OccupancyTimeDelays[4])

                        .SetAvailablePhotoCellModes(createPhotoCellModes(PhotoCellMode.Disabled, PhotoCellMode.OnOffPlusAdc, PhotoCellMode.NeverOffAdcOnly))
                        .SetDefaultPhotoCellMode(PhotoCellMode.Disabled)

                        .SetDefaultPhotoCellSetPoint1(5)
                        .SetAvailablePhotoCellSetPoints1(PhotoCellSetPoints)

                        .SetDimmingRangeSupport(true)
                        .SetDefaultDimmingRangeLow(10)
                        .SetDefaultDimmingRangeHigh(100)
                        .SetMinDimmingRangeLow(10)
                        .SetMinDimmingRangeHigh(10)
                        .SetAvailableDimToOfDelays(DimToOfDelays)
                        .SetDefaultDimToOfDelay(DimToOfDelays[1])
                        .Build();
            Sensors.Add(sensor);

            // Hidden models are added only while ShowAllSensors is true; sort then orders the
            // whole list and sets up the UI flags again.
            if (ShowAllSensors)
                this.Sensors.AddRange(HiddenSensors);
            sort();
        }

        /// <summary>
        /// Builds two new photocell-only models on each read; neither sets occupancy delays,
        /// photocell modes or a dimming range. The static instance it reads is already set at this
        /// point, because ShowAllSensors starts false and so cannot be true while the constructor
        /// runs.
        /// </summary>
        private List<Sensor> HiddenSensors
        {
            get
            {
                List<Sensor> list = new List<Sensor>();

                Sensor sensor;
                sensor = new SensorBuilder(13, 3, Localization.SensorNameIntegrated)
                                .SetDescription("MSD, nES Series")
                                .SetImage("sensor_msd_nes.png")
                                .SetBLE(false)
                                .SetVLP(true)
                                .SetPhotoCellOnly(true)
                                .SetSupportsAutomaticSetpointCalibration(true)
                                .SetSupportsTestMode(false)

                                .SetDimmingRangeSupport(false)

                                .SetDefaultPhotoCellSetPoint1(5)
                                .SetAvailablePhotoCellSetPoints1(instance.PhotoCellSetPoints)
                                .Build();
                list.Add(sensor);

                sensor = new SensorBuilder(12, 7, Localization.SensorNameBoxEndMount)
                                .SetDescription("CMB, CMRB Series")
                                .SetImage("sensor_cmb.png")
                                .SetBLE(false)
                                .SetVLP(true)
                                .SetPhotoCellOnly(true)
                                .SetSupportsAutomaticSetpointCalibration(true)

                                .SetDimmingRangeSupport(false)
                                .SetSupportsTestMode(false)

                                .SetDefaultPhotoCellSetPoint1(5)
                                .SetAvailablePhotoCellSetPoints1(instance.PhotoCellSetPoints)
                                .Build();
                list.Add(sensor);

                return list;
            }
        }

        public bool IsOrderLoaded { get; set; }

        /// <summary>
        /// Applies saved order and visibility by matching dictionary keys to sensor Ids. Sensors
        /// with no key keep their values, and keys with no matching sensor are ignored; e.g. a map
        /// holding only key 0 changes only the sensor whose Id is 0.
        /// </summary>
        public void UpdateOrder(Dictionary<int, SensorOrder> orders)
        {
            if (orders.Count > 0) {
                foreach (var sensor in this.Sensors) {
                    var id = sensor.Id;
                    if (orders.ContainsKey(id)) {
                        var order = orders[id];
                        sensor.UIOrder = order.Order;
                        sensor.UIIsVisible = order.Visible;
                    }
                }
                sort();
            } else {
                this.initSensors();
            }
            // Set in both branches, including the one for an empty map.
            this.IsOrderLoaded = true;
        }

        /// <summary>
        /// Sets visibility of item this.sensors[pos]
        /// </summary>
        /// <param name="pos">Position of item in list (start from 0)</param>
        /// <param name="visible">New value (true==visible)</param>
        public void SetVisibility(int pos, bool visible)
        {
            ReorderUtils.SetVisibility(pos, visible, this.Sensors);
            // The UI flags of the whole list are set up again after the single item has changed.
            ReorderUtils.SetupUIFlags(this.Sensors);
        }

        /// <summary>
        /// Move item @param from to @param to in this.sensors
        /// </summary>
        public void MoveSensor(int from, int to)
        {
            // UI properties are swapped first, while from and to still name the items at their
            // original positions; the list move follows.
            ReorderUtils.SwapUiProperties(from, to, this.Sensors);
            ReorderUtils.Move(from, to, this.Sensors);
        }


        private void sort()
        {
            List<Sensor> list = this.Sensors;
			// Sorts Sensors in place; SetupUIFlags then runs on the final order.
			list.Sort(new UIReorderElementComparer<Sensor>());
            ReorderUtils.SetupUIFlags(list);
        }

        /// <summary>
        /// Copies the params array into a new list, so every model gets its own list of modes.
        /// </summary>
        private List<PhotoCellMode> createPhotoCellModes(params PhotoCellMode[] modes)
        {
            var list = new List<PhotoCellMode>();
            foreach (var mode in modes)
            {
                list.Add(mode);
            }
            return list;
        }

        /// <summary>
        /// Linear search on an exact match with ToString(); returns the first match, or null when
        /// nothing matches.
        /// </summary>
        public OnMode GetOnModeFromString(string str)
        {
            foreach (var onmode in OnModes)
            {
                if (onmode.ToString() == str)
                {
                    return onmode;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches on LocalizedName rather than on ToString(), unlike the other lookups.
        /// </summary>
        public TestMode GetTestModeFromString(string str)
        {
            foreach (var testMode in TestModes)
            {
                if (testMode.LocalizedName == str)
                {
                    return testMode;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares with TimeDelay.ToString(), so str must be in the same localized format; e.g.
        /// the 150000 ms entry matches the minutes format filled with 2.5.
        /// </summary>
        public TimeDelay GetOccupancyTimeDelayFromString(String str)
        {
            foreach (var delay in OccupancyTimeDelays)
            {
                if (delay.ToString() == str)
                {
                    return delay;
                }
            }
            return null;
        }

        /// <summary>
        /// The text-only entry matches its translation; every other entry matches its formatted
        /// time.
        /// </summary>
        public TimeDelay GetDimToOfDelayFromString(String str)
        {
            foreach (var delay in DimToOfDelays)
            {
                if (delay.ToString() == str)
                {
                    return delay;
                }
            }
            return null;
        }
    }
}
