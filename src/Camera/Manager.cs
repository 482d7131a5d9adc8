/*
 * Wraps a GlobalCameraConfiguration as a bindable settings model: each property reads or writes
 * the wrapped object and raises change notifications, including for values derived from it. Static
 * Load reads settings/camera.json through an AsyncFile, falls back to defaults on any failure, and
 * stores that AsyncFile for the static firmware-status and upgrade-list methods, so Load must run
 * before them. Init and both Save overloads keep the multicast flag and address block consistent,
 * and the indexer validates the block for the UI. The file also holds XAML helpers for enum values
 * and descriptions, and the IPAddress arithmetic used for the multicast range.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;
using TALDEZA.TaldeTro.Inventory;
using TALDEZA.TaldeTro.Camera;

namespace TALDEZA.TaldeTro.Camera
{
    [Serializable]
    public class Manager : PropertyNotifier, IDataErrorInfo
    {
        static private string _GlobalConfigFile = "settings/camera.json";
        private GlobalCameraConfiguration _configuration;
        /// <summary>
        /// Set only by Load and shared by all instances; the static firmware-status and
        /// upgrade-list methods read it, so they depend on Load having run.
        /// </summary>
        static AsyncFile _asyncFile = null;

        [JsonIgnore]
        public ObservableCollection<Resolution> PrimaryResolutions { get; private set; }
        [JsonIgnore]
        public ObservableCollection<Resolution> SecondaryResolutions { get; private set; }
        public List<FrameRate> FrameRates { get; private set; }

        /// <summary>
        /// Read by LoadFirmwareStatus as a dictionary of status rows, which the dialog matches by
        /// camera name.
        /// </summary>
        static private string _StatusFileLocation = "settings/cameras_needing_upgrades.json";
        /// <summary>
        /// Holds a JSON array of camera names, read by LoadCameraUpgradeList and overwritten whole
        /// by SaveCameraUpgradeList.
        /// </summary>
        static private string _UpgradeFileLocation = "settings/cameras_to_upgrade.json";

        static Manager()
        {
            // The subscription is made once, when the type is first used, and only if
            // DesignSettings.Current already exists at that moment.
            if (DesignSettings.Current != null)
            { 
                DesignSettings.Current.PropertyChanged += Current_PropertyChanged;
            }
        }

        public Resolution PrimaryResolution 
        { 
            get
            {
                return _configuration.PrimaryResolution;
            }
            set
            { 
                if (_configuration.PrimaryResolution != value)
                { 
                    _configuration.PrimaryResolution = value; 
                    // Runs after the store so a None primary is replaced before observers are
                    // notified; the nested setter call stops because the new value is no longer
                    // None.
                    CheckResoutionList();
                    OnPropertyChanged("PrimaryResolution");
                }
            }
        }

        public Resolution SecondaryResolution
        {
            get
            {
                return _configuration.SecondaryResolution;
            }
            set
            {
                if (_configuration.SecondaryResolution != value)
                {
                    _configuration.SecondaryResolution = value;
                    CheckResoutionList();
                    OnPropertyChanged("SecondaryResolution");
                }
            }
        }

        /// <summary>
        /// Only the primary resolution is forced off None, to 1280x720; the secondary may stay None
        /// because None is one of its offered choices.
        /// </summary>
        private void CheckResoutionList()
        {
            if (PrimaryResolution == Resolution.None)
                PrimaryResolution = Resolution.Resolution1280x720;
        }

        public FrameRate CameraFrameRate
        {
            get
            {
                return _configuration.CameraFrameRate;
            }
            set
            {
                if (_configuration.CameraFrameRate != value)
                {
                    _configuration.CameraFrameRate = value;
                    OnPropertyChanged("CameraFrameRate"); 
                }
            }
        }

        [DefaultValue(true)]
        public bool IsAutoMulticast
        {
            get
            {
                return _configuration.IsAutoMulticast;
            }
            set
            {
                if (_configuration.IsAutoMulticast != value)
                {
                    _configuration.IsAutoMulticast = value;
                    OnPropertyChanged("IsAutoMulticast");
                }
            }
        }
         
        public string MulticastAddressBlock
        {
            get
            {
                return _configuration.MulticastAddressBlock;
            }
            set
            {
                 if (_configuration.MulticastAddressBlock != value)
                {
                    _configuration.MulticastAddressBlock = value;
                    OnPropertyChanged("MulticastAddressBlock");
                    // Both derived multicast properties are computed from this block, so they are
                    // announced as well.
                    OnPropertyChanged("LastMulticastAddress");
                    OnPropertyChanged("UsingMulticastNotice");
                }
            }
        }

        private int GetMACAddress(int p)
        {
            return p;
        }

        public string LastMulticastAddress
        {
            get
            {
                IPAddress ipa; 

                if (this.CameraCount > 0 && IPAddress.TryParse(this.MulticastAddressBlock, out ipa))
                {
                    return ipa.Add((CameraCount * 2) - 1).ToString();
                }

                return string.Empty;
            }
        }

        public string UsingMulticastNotice
        {
            get
            {
                if (this.CameraCount > 0 && !string.IsNullOrEmpty(this.MulticastAddressBlock))
                { 
                    if (CameraCount == 1)
                    {
                        return String.Format("Using multicast address {0}.", this.MulticastAddressBlock);
                    }
                    return String.Format("Using multicast addresses {0} through {1}.", this.MulticastAddressBlock, this.LastMulticastAddress);
                }

                return string.Empty;
            }
        }

        public bool IsSecureRTSP
        {
            get
            {
                return _configuration.IsSecureRTSP;
            }
            set
            {
                if (_configuration.IsSecureRTSP != value)
                {
                    _configuration.IsSecureRTSP = value;
                    OnPropertyChanged("IsSecureRTSP");
                }
            }
        }

        public string UserName
        {
            get
            {
                return _configuration.UserName;
            }
            set
            {
                if (_configuration.UserName != value)
                {
                    _configuration.UserName = value;
                    OnPropertyChanged("UserName");
                }
            }
        }

        public string Password
        {
            get
            {
                return _configuration.Password;
            }
            set
            {
                if (_configuration.Password != value)
                {
                    _configuration.Password = value;
                    OnPropertyChanged("Password");
                }
            }
        }

        public bool HasCameras
        {
            get
            {
                return true;
            }
        }

        public uint CameraCount
        {
            get
            {
                // Without loaded settings, inventory or device list the count is 0, which empties
                // both the last multicast address and the notice.
                if (DesignSettings.Current != null && DesignSettings.Current.Inventory != null
                    && DesignSettings.Current.Inventory.Devices != null)
                {
                    // Only inventory devices whose part number starts with "PTZ" count as cameras.
                    return (uint)DesignSettings.Current.Inventory.Devices.Where(x => x.PartNumber.StartsWith("PTZ")).Count();
                }
                return (uint)0;
            }
        }

        public void Init()
        {
            // The stored IsAutoMulticast flag is overridden here: auto mode is on when the loaded
            // block is empty and off when it is not.
            if (string.IsNullOrEmpty(this.MulticastAddressBlock))
            {
                IsAutoMulticast = true;
            }
            else
            {
                IsAutoMulticast = false;
            }

            if (IsAutoMulticast)
                MulticastAddressBlock = "";

            // A file carrying a None primary resolution is corrected to 1280x720 here.
            CheckResoutionList();

            // The image sources are computed getters, so bound images are refreshed explicitly
            // after loading.
            OnPropertyChanged("OfflineImageSource");
            OnPropertyChanged("PrivacyImageSource");
        }

        public Version Version
        {
            get
            {
                // Parses the stored text with new Version, which accepts two to four numeric parts
                // and throws on anything else.
                return new Version(_configuration.Version);
            }
            set
            {
                _configuration.Version = value.ToString(3);
            }
        }

        private static void Current_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        public Manager(GlobalCameraConfiguration cfg)
        {
            _configuration = cfg;
            // The offered choices are three primary resolutions, three secondary ones plus None,
            // and frame rates of 60 or 50 Hz.
            this.PrimaryResolutions = new ObservableCollection<Resolution>();

            this.PrimaryResolutions.Add(Resolution.Resolution1920x1080);
            this.PrimaryResolutions.Add(Resolution.Resolution1280x720);
            this.PrimaryResolutions.Add(Resolution.Resolution1024x576);

            this.SecondaryResolutions = new ObservableCollection<Resolution>();
            this.SecondaryResolutions.Add(Resolution.Resolution640x360);
            this.SecondaryResolutions.Add(Resolution.Resolution480x270);
            this.SecondaryResolutions.Add(Resolution.Resolution320x180);
            this.SecondaryResolutions.Add(Resolution.None);

            this.FrameRates = new List<FrameRate>();
            this.FrameRates.Add(FrameRate.Rate60Hz);
            this.FrameRates.Add(FrameRate.Rate50Hz);
        }

        public static async Task<Manager> Load(AsyncFile asyncFile)
        {
            // Stored before reading, so the static methods use this AsyncFile even when this load
            // fails.
            _asyncFile = asyncFile;
            Manager cfg = null;
            try
            {
                var jser = new JsonSerializer();
                using (var fs = await asyncFile.Load(_GlobalConfigFile))
                {
                    using (var sr = new StreamReader(fs))
                    {
                        // A missing file, bad JSON or a null result all end in the catch: a null
                        // configuration fails inside Init, so it also falls back to defaults.
                        cfg = new Manager((GlobalCameraConfiguration)jser.Deserialize(sr, typeof(GlobalCameraConfiguration)));
                        cfg.Init();
                    }
                }
            }
            catch (Exception)
            {
                cfg = new Manager(new GlobalCameraConfiguration());
                cfg.Init();
            }

            return cfg; 
        }

        public static async Task<Dictionary<string, CameraFirmwareStatus>> LoadFirmwareStatus()
        {
            Dictionary<string, CameraFirmwareStatus> dictionary = null;
            try
            {
                var jser = new JsonSerializer();
                using (var fs = await _asyncFile.Load(_StatusFileLocation))
                {
                    using (var sr = new StreamReader(fs))
                    {
                        // A file holding JSON null gives an empty dictionary through ??, and a
                        // missing or unreadable file gives one through the catch, so callers never
                        // receive null.
                        dictionary = (Dictionary<string, CameraFirmwareStatus>)jser.Deserialize(sr, typeof(Dictionary<string, CameraFirmwareStatus>)) ?? new Dictionary<string, CameraFirmwareStatus>();
                    }
                }
            }
            catch (Exception)
            {
                dictionary = new Dictionary<string, CameraFirmwareStatus>();
            }

            return dictionary;
        }

        public static async Task<List<string>> LoadCameraUpgradeList()
        {
            List<string> cameraNames = null;
            try
            {
                var jser = new JsonSerializer();
                using (var fs = await _asyncFile.Load(_UpgradeFileLocation))
                {
                    using (var sr = new StreamReader(fs))
                    {
                        // Same fallback as LoadFirmwareStatus: JSON null or any read failure
                        // yields an empty list.
                        cameraNames = (List<string>)jser.Deserialize(sr, typeof(List<string>)) ?? new List<string>();
                    }
                }
            }
            catch (Exception)
            {
                cameraNames = new List<string>();
            }

            return cameraNames;
        }

        public static async Task SaveCameraUpgradeList(List<string> cameraNames)
        {
            // The whole list replaces the file's contents; with no catch here, unlike the loaders,
            // a failure reaches the caller.
            var jcontent = JsonConvert.SerializeObject(cameraNames);
            using (var ms = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(jcontent)))
            {
                await _asyncFile.Save(ms, _UpgradeFileLocation, "");
            }
        }

        public CameraImage PrivacyImage
        {
            get
            {
                return _configuration.PrivacyImage;
            }
            set
            {
                // Compared by reference, so editing the current CameraImage's Data in place raises
                // nothing; only assigning a different object refreshes PrivacyImageSource.
                if (_configuration.PrivacyImage != value)
                {
                    _configuration.PrivacyImage = value;
                    OnPropertyChanged("PrivacyImage");
                    OnPropertyChanged("PrivacyImageSource");
                }
            }
        }

        public CameraImage ExitingPrivacyImage
        {
            get
            {
                return _configuration.ExitingPrivacyImage;
            }
            set
            {
                if (_configuration.ExitingPrivacyImage != value)
                {
                    _configuration.ExitingPrivacyImage = value;
                    OnPropertyChanged("ExitingPrivacyImage");
                    OnPropertyChanged("ExitingPrivacyImageSource");
                }
            }
        }

        public CameraImage OfflineImage
        {
            get
            {
                return _configuration.OfflineImage;
            }
            set
            {
                if (_configuration.OfflineImage != value)
                {
                    _configuration.OfflineImage = value;
                    OnPropertyChanged("OfflineImage");
                    OnPropertyChanged("OfflineImageSource");
                }
            }
        }

        public BitmapImage PrivacyImageSource
        {
            get
            {
                // Decodes the base64 data again on every read; empty Data gives a blank
                // BitmapImage instead.
                if (!String.IsNullOrEmpty(_configuration.PrivacyImage.Data))
                    return CameraImage.ConvertDataToImageSource(_configuration.PrivacyImage.Data);
                else
                    return new BitmapImage();
            }
        }

        public BitmapImage ExitingPrivacyImageSource
        {
            get
            {
                if (!String.IsNullOrEmpty(_configuration.ExitingPrivacyImage.Data))
                    return CameraImage.ConvertDataToImageSource(_configuration.ExitingPrivacyImage.Data);
                else
                    return new BitmapImage();
            }
        }

        public BitmapImage OfflineImageSource
        {
            get
            {
                if (!String.IsNullOrEmpty(_configuration.OfflineImage.Data))
                    return CameraImage.ConvertDataToImageSource(_configuration.OfflineImage.Data);
                else
                    return new BitmapImage();
            }
        }

        public Image Base64ToImage(string base64String)
        {
            // Convert Base64 String to byte[]
            byte[] imageBytes = Convert.FromBase64String(base64String);
            // Not disposed here: GDI+ reads the stream for as long as the image lives.
            MemoryStream ms = new MemoryStream(imageBytes, 0, imageBytes.Length);
            Image image = Image.FromStream(ms, true);
            return image;
        }

        public string ImageToBase64(Image image, System.Drawing.Imaging.ImageFormat format)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Convert Image to byte[]
                image.Save(ms, format);
                // ToArray copies only the bytes written, not the stream's spare buffer capacity.
                byte[] imageBytes = ms.ToArray();

                // Convert byte[] to Base64 String
                string base64String = Convert.ToBase64String(imageBytes);
                return base64String;
            }
        }

        public void Save(string path)
        {
            // Stamps the running application's version before writing.
            Version = DesignSettings.CurrentVersion;
            if (IsAutoMulticast)
                MulticastAddressBlock = "";

            // Normalizes the pair before writing: afterwards IsAutoMulticast is true exactly when
            // the block is empty, so manual mode with an empty block is saved as auto.
            if (string.IsNullOrEmpty(this.MulticastAddressBlock))
            {
                IsAutoMulticast = true;
            }

            var jcontent = JsonConvert.SerializeObject(_configuration);

            // Writes synchronously to the given path, whereas the overload below goes through
            // AsyncFile to the fixed settings path.
            File.WriteAllText(path, jcontent);
        }

        public async Task Save(AsyncFile asyncFile)
        {
            Version = DesignSettings.CurrentVersion;
            if (IsAutoMulticast)
                MulticastAddressBlock = "";
            if (string.IsNullOrEmpty(this.MulticastAddressBlock))
            {
                IsAutoMulticast = true;
            }

            var jcontent = JsonConvert.SerializeObject(_configuration);

            using (var ms = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(jcontent)))
            { 
                await asyncFile.Save(ms, _GlobalConfigFile, "");
            }
        }

        /// <summary>
        /// No object-level error; validation is per property through the indexer.
        /// </summary>
        public string Error => "";

        public string this[string columnName]
        {
            get
            {
                string result = null;

                // Only the block is checked, and only in manual mode; null means no error, so auto
                // mode never reports one.
                if (columnName == "MulticastAddressBlock" && this.IsAutoMulticast == false)
                {
                    if (!IsIPv4(MulticastAddressBlock))
                        result = "Please enter a valid IP address."; 
                }
                return result;
            }
        }

        public static bool IsIPv4(string ipAddress)
        {
            if (Regex.IsMatch(ipAddress, @"^\d{1,3}(\.\d{1,3}){3}$"))
            {
                // FirstOrDefault returns null when no group exceeds 255.
                return ipAddress.Split('.').FirstOrDefault(s => int.Parse(s) > 255) == null;
            }
            return false;
        }
    }

    /// <summary>
    /// XAML markup extension that supplies every value of the given enum type, for example as a
    /// list source.
    /// </summary>
    public sealed class EnumValues : MarkupExtension
    {
        private readonly Type _enumType;

        public EnumValues(Type enumType)
        {
            _enumType = enumType;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Enum.GetValues(_enumType);
        }
    }
    
    /// <summary>
    /// One-way converter that shows an enum value's Description attribute text, or its field name
    /// when it has none; null or non-enum input gives null.
    /// </summary>
    public sealed class EnumValueToDecriptionConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is null)
            {
                return null;
            }
            var type = value.GetType();
            if (!type.IsEnum)
            {
                return null;
            }
            
            var field = type.GetField(value.ToString());
            var attribute = field.GetCustomAttributes(typeof(DescriptionAttribute), true).Cast<DescriptionAttribute>().FirstOrDefault();
            return attribute != null ? attribute.Description : field.Name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public static class Extensions
    {
        public static IPAddress Add(this IPAddress a, uint x)
        {
            return Int32ToIp(IpToInt32(a) + x);
        }

        public static IPAddress Subtract(this IPAddress a, uint x)
        {
            return Int32ToIp(IpToInt32(a) - x);
        }

        static uint IpToInt32(IPAddress ip)
        {
            byte[] bytes = ip.GetAddressBytes();
            // GetAddressBytes returns network (big-endian) order, and reversing on little-endian
            // machines lets ToUInt32 read the bytes as an ordinary number.
            if (BitConverter.IsLittleEndian) Array.Reverse(bytes);
            return BitConverter.ToUInt32(bytes, 0);
        }

        static IPAddress Int32ToIp(uint ipAddress)
        {
            byte[] bytes = BitConverter.GetBytes(ipAddress);
            // Reversed back to network order before building the address.
            if (BitConverter.IsLittleEndian) Array.Reverse(bytes);
            return new IPAddress(bytes);
        }
    }
}
