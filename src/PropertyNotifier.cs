using System;
using System.ComponentModel;
using System.Xml.Serialization;

using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using System.Windows;
namespace TALDEZA.TaldeTro
{
    /// <summary>
    /// Only raises PropertyChanged and never touches DesignSettings.IsDirty.
    /// </summary>
    public class SimplePropertyNotifier : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Non-virtual, so derived classes can notify without the extra work their
        /// OnPropertyChanged override adds.
        /// </summary>
        protected void _OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// Overidable to allow derived classes to trigger additional processing with
        /// property changes.  Needs to be called first as a good citizen.
        /// </summary>
        /// <param name="propName"></param>
        protected virtual void OnPropertyChanged(string propName)
        {
            _OnPropertyChanged(propName);
        }
    }
    /// <summary>
    /// Base class to hook into the inotify property-changed event.
    /// PropertyChanged -> IsDirty = true
    /// </summary>
    public class PropertyNotifier : SimplePropertyNotifier, EditHelper.IMultiEditTarget
    {
        /// <summary>
        /// Each instance gets a new Guid unless one is assigned, for example by a deserializer.
        /// </summary>
        private string _Guid = System.Guid.NewGuid().ToString();

        public string Guid
        {
            get { return _Guid; }
            set { _Guid = value; }
        }

        /// <summary>
        /// Not serialized. While true, changes still notify but do not mark the settings dirty.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public bool BlockUpdates { get; set; }


        protected override void OnPropertyChanged(string propName)
        {
            base.OnPropertyChanged(propName);

            // Dirty marking always goes to DesignSettings.Current, whichever settings object holds
            // this item.
            if (!BlockUpdates && DesignSettings.Current != null)
            {
                DesignSettings.Current.IsDirty = true;
            }
        }
    }
}
