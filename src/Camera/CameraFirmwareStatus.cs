/*
 * Holds one camera's firmware upgrade state as a bindable row: its name, a status text, current
 * and target versions, and whether it is upgrading or can be upgraded. Each setter stores the
 * value and raises PropertyChanged only when the value differs, so bindings refresh without
 * redundant events. Manager.LoadFirmwareStatus deserializes these rows from the status file, and
 * CameraUpgradeProgressDialog.Update copies fresh values into rows already shown.
 */
using System.ComponentModel;

namespace TALDEZA.TaldeTro.Camera
{
    [System.Serializable]
    public class CameraFirmwareStatus : INotifyPropertyChanged
    {
        private string _name;
        private string _status;
        private string _targetVersion;
        private string _currentVersion;
        private bool _upgrading;
        private bool _upgradable;

        public string name
        {
            get { return _name; }
            set 
            { 
                if (_name != value)
                {
                    _name = value;
                    NotifyOfPropertyChange("name");
                }
            }
        }

        public string status
        {
            get { return _status; }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    NotifyOfPropertyChange("status");
                }
            }
        }

        public string version_target
        {
            get { return _targetVersion; }
            set
            {
                if (_targetVersion != value)
                {
                    _targetVersion = value;
                    NotifyOfPropertyChange("version_target");
                    // friendly_version is computed from both versions and has no setter, so it
                    // must be announced here and in version_current.
                    NotifyOfPropertyChange("friendly_version");
                }
            }
        }

        public string version_current
        {
            get { return _currentVersion; }
            set
            {
                if (_currentVersion != value)
                {
                    _currentVersion = value;
                    NotifyOfPropertyChange("version_current");
                    NotifyOfPropertyChange("friendly_version");
                }
            }
        }

        /// <summary>
        /// Built on every read, so current "1.2" and target "1.4" give "1.2 -&gt; 1.4"; a null
        /// version contributes an empty string to the concatenation.
        /// </summary>
        public string friendly_version
        {
            get
            {
                return version_current + " -> " + version_target;
            }
        }
        public bool is_upgrading
        {
            get { return _upgrading; }
            set
            {
                if (_upgrading != value)
                {
                    _upgrading = value;
                    NotifyOfPropertyChange("is_upgrading");
                }
            }
        }
        public bool can_upgrade
        {
            get { return _upgradable; }
            set
            {
                if (_upgradable != value)
                {
                    _upgradable = value;
                    NotifyOfPropertyChange("can_upgrade");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyOfPropertyChange(string property)
        {
            // Copying the delegate to a local keeps the null check and the call on the same value,
            // even if a handler unsubscribes between them.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(property));
        }
    }
}
