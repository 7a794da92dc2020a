/*
 * Represents one reorderable setting row of a sensor. It holds a fixed identity (Id, SensorId,
 * SensorType and Type) and mutable display state. Each UI property raises PropertyChanged on every
 * set, even when the value is unchanged, so bound views refresh whenever order, visibility or
 * first/last flags are rewritten.
 */
using System;
using System.ComponentModel;
using Dallenor.Controls;
using Dallenor.Utils;
using Dallenor.ViewModels;
using Xamarin.Forms;

namespace Dallenor.Models
{
    public class SensorSetting : UIReorderElement, INotifyPropertyChanged
    {
        private int uiOrder;
        /// <summary>
        /// New settings start visible and stay so until an order or visibility update changes this.
        /// </summary>
        private bool uiIsVisible = true;
        private bool uiIsFirstItem;
        private bool uiIsLastItem;

        public int UIOrder
        {
            set
            {
                uiOrder = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UIOrder)));
            }

            get
            {
                return uiOrder;
            }
        }

        public bool UIIsVisible
        {
            set
            {
                uiIsVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UIIsVisible)));
            }
            get
            {
                return uiIsVisible;
            }
        }

        public bool UIIsFirstItem
        {
            set
            {
                uiIsFirstItem = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UIIsFirstItem)));
            }
            get
            {
                return uiIsFirstItem;
            }
        }

        public bool UIIsLastItem
        {
            set
            {
                uiIsLastItem = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UIIsLastItem)));
            }

            get
            {
                return uiIsLastItem;
            }
        }

        /// <summary>
        /// Pin settings report that they cannot be removed; every other type reports that it can.
        /// </summary>
        public bool UIAllowRemove
        {
            get
            {
                return Type != SensorSettingType.Pin;
            }
        }


        public int Id { get; private set; }
        public int SensorId { get; private set; }
        public int SensorType { get; private set; }
        public SensorSettingType Type { get; private set; }

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion INotifyPropertyChanged implementation

        /// <summary>
        /// SensorSettingsData passes a fixed order slot per setting type here, which later stored
        /// orders may replace through UIOrder.
        /// </summary>
        public SensorSetting(int sensorId, int sensorType, int id, int order, SensorSettingType type)
        {
            SensorId = sensorId;
            SensorType = sensorType;
            Id = id;
            UIOrder = order;
            Type = type;
        }
    }
}
