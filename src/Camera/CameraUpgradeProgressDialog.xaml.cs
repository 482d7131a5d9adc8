/*
 * Shows a window listing cameras whose firmware is being upgraded, bound to an observable
 * collection of status rows. When the window loads, it reads the status file through
 * Manager.LoadFirmwareStatus and merges the result in with Update. Update is public, so it can be
 * called again later to refresh the same rows.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace TALDEZA.TaldeTro.Camera
{
    /// <summary>
    /// Interaction logic for CameraUpgradeProgressDialog.xaml
    /// </summary>
    public partial class CameraUpgradeProgressDialog : Window
    {
        public ObservableCollection<CameraFirmwareStatus> AllCameraFirmwareStatus { get; set; }
        public CameraUpgradeProgressDialog()
        {
            InitializeComponent();
            AllCameraFirmwareStatus = new ObservableCollection<CameraFirmwareStatus>();
            // Binding against the window itself exposes AllCameraFirmwareStatus to the XAML.
            DataContext = this;
            this.Loaded += CameraUpgradeProgressDialog_Loaded;
        }

        private async void CameraUpgradeProgressDialog_Loaded(object sender, RoutedEventArgs e)
        {
            Update(await Manager.LoadFirmwareStatus());
        }

        public void Update(Dictionary<string, CameraFirmwareStatus> stati)
        {
            foreach (var k in stati.Keys)
            {
                // Rows are matched by their name property against the dictionary key. A matched
                // row is updated field by field, so its bindings see each change; can_upgrade is
                // not copied.
                var presetEntry = AllCameraFirmwareStatus.Where(x => x.name == k).FirstOrDefault();
                if (presetEntry != null)
                {
                    presetEntry.version_current = stati[k].version_current;
                    presetEntry.version_target = stati[k].version_target;
                    presetEntry.is_upgrading = stati[k].is_upgrading;
                    presetEntry.status = stati[k].status;
                }
                else if (stati[k].is_upgrading)
                {
                    // A camera not yet listed is added only while it is upgrading; one that is not
                    // upgrading is skipped.
                    AllCameraFirmwareStatus.Add(stati[k]);
                }
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
