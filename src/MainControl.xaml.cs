/*
 * Loads a design's administration settings from a Core or from local files into the shared
 * DesignSettings.Current, lets the user edit them, and writes them back. Static helpers reach the
 * most recently constructed instance through Singleton, so other code can build credentialed web
 * and HTTP clients and design URIs. Setting LocalPath, changing CommMethod, or switching the
 * connection type to ReflectCore triggers Load. Load resets the settings, checks authorization,
 * reads each settings file in a fixed order, picks the current user, and for remote connections
 * starts two 5-second polls: one refreshes the media lists, the other reloads when the settings
 * file's Guid changes. A 401 or 403 response raises the password prompt, and Password_Click, log
 * off and switch user all run Load again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Data;
using System.Windows.Controls.Primitives;

using TALDEZA.TaldeTro.Configuration;
using TALDEZA.TaldeTro.Inventory;
using TALDEZA.TaldeTro.ExternalControls;
using TALDEZA.TaldeTro.Security;
using Util = TALDEZA.TaldeTro.Util;

using TALDEZA.QSys.Discovery;
using System.Net.Http;
using TALDEZA.Common.Auth;
using TALDEZA.Common.Enums;

namespace TALDEZA.TaldeTro
{
    /// <summary>
    /// Interaction logic for MainControl.xaml
    /// </summary>
    public partial class MainControl : UserControl
    {
        /// <summary>
        /// Drives _ReloadTimer_Tick's media refresh. Only Load starts it, and only for non-local
        /// connections; it stops when CommMethod turns invalid outside Reflect mode.
        /// </summary>
        private DispatcherTimer _ReloadTimer = new DispatcherTimer();
        /// <summary>
        /// Drives the Guid poll in _SettingsTimer_Tick. Save stops it, and so does the tick itself
        /// before it reloads or prompts; the next successful remote Load starts it again.
        /// </summary>
        private DispatcherTimer _SettingsTimer = new DispatcherTimer();

        public static RoutedUICommand LogOff = new RoutedUICommand("Log Off", "Log Off", typeof(MainControl));
        public static RoutedUICommand SwitchUser = new RoutedUICommand("Switch User", "Switch User", typeof(MainControl));
        public static string ADMINISTRATOR_APPLICATION_TITLE => "Administrator";
        public static string ADMINISTRATOR_USER_EDITOR_NAME => "User";


        /// <summary>
        /// The constructor assigns it, so it holds the last MainControl built. The static helpers
        /// read credentials, CommMethod and DesignGuid through it and return null or an anonymous
        /// client while it is unset.
        /// </summary>
        private static MainControl Singleton { set; get; }

        // note: override GetWebRequest
        private class PreAuthWebClient : WebClient
        {
            /// <summary>
            /// Copied onto each HTTP request's AllowWriteStreamBuffering in GetWebRequest.
            /// </summary>
            public bool AllowStreamBuffering { get; set; }
            public bool Expect100Continue { get; set; }

            /// <summary>
            /// Applies the client's settings to every request it creates. PreAuthenticate makes
            /// later requests to the same URI send credentials up front instead of waiting for a
            /// challenge. Expect100Continue is set on the ServicePoint, which requests to the same
            /// host share.
            /// </summary>
            protected override WebRequest GetWebRequest(Uri address)
            {
                WebRequest wr = base.GetWebRequest(address);
                // Non-HTTP requests, such as file URIs, are returned unchanged.
                if (wr is HttpWebRequest)
                {
                    HttpWebRequest hwr = (HttpWebRequest)wr;
                    hwr.ServicePoint.Expect100Continue = this.Expect100Continue;
                    hwr.PreAuthenticate = true;
                    hwr.AllowWriteStreamBuffering = this.AllowStreamBuffering;
                }

                return wr;
            }

            public PreAuthWebClient()
            {
                // Off by default, so requests skip the 100-Continue handshake unless a caller
                // turns it on.
                this.Expect100Continue = false;
            }
        }

        /// <summary>
        /// A non-empty UserName yields a client carrying UserName and CurrentPassword as a
        /// NetworkCredential. An empty UserName, as after ClearCredentials or SwitchUser, yields a
        /// client with no credentials.
        /// </summary>
        public static WebClient GetWebClient(bool allowStreamBuffering, bool expect100Continue)
        {
            if (Singleton != null && !string.IsNullOrEmpty(Singleton.UserName))
            {
                return new PreAuthWebClient() { AllowStreamBuffering = allowStreamBuffering, Credentials = new NetworkCredential(Singleton.UserName, Singleton.CurrentPassword) };
            }
            else
            {
                return new PreAuthWebClient() { AllowStreamBuffering = allowStreamBuffering, Expect100Continue = expect100Continue };
            }
        }

        /// <summary>
        /// Same as the two-argument overload with expect100Continue false.
        /// </summary>
        public static WebClient GetWebClient(bool allowStreamBuffering)
        {
            return MainControl.GetWebClient(allowStreamBuffering, false);
        }
        /// <summary>
        /// Each call returns a new HttpClient. A bearer Authorization header is added only when the
        /// session holds a non-empty access token. TryAddWithoutValidation stores the header text
        /// without parsing it.
        /// </summary>
        public static HttpClient GetHttpClient()
        {
            var client = new HttpClient();
            if(!string.IsNullOrEmpty(Session.Singleton.Token?.AccessToken))
            {
                client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", $"Bearer {Session.Singleton.Token.AccessToken}");
            }
            return client;
        }


        /// <summary>
        /// Only the name is cleared; CurrentPassword keeps its value. With an empty name,
        /// GetWebClient stops attaching credentials.
        /// </summary>
        public void ClearCredentials()
        {
            UserName = "";
        }

        /// <summary>
        /// Kept in step with the password box by _Password_PasswordChanged. It serves as the web
        /// credential password and as the PIN compared in a local Load.
        /// </summary>
        public string CurrentPassword;

        public delegate void OnHelpHandler(object sender, string helpString);
        public static event OnHelpHandler OnHelp;


        /// <summary>
        /// Raises the static OnHelp event; nothing happens when no handler is attached.
        /// </summary>
        public static void OpenHelp(object sender, string helpString)
        {
            if (OnHelp != null)
            {
                OnHelp(sender, helpString);
            }
        }
        /// <summary>
        /// The <see cref="CurrentUser" /> dependency property's name.
        /// </summary>
        public static DependencyProperty CurrentUserProperty = DependencyProperty.Register("CurrentUser", typeof(User), typeof(MainControl));

        /// <summary>
        /// Starts as the guest account in the constructor. Load replaces it after a local PIN
        /// check, or with a full-permission user for remote connections.
        /// </summary>
        public User CurrentUser
        {
            get => GetValue(CurrentUserProperty) as User;
            set => SetValue(CurrentUserProperty, value);
        }


        /// <summary>
        /// The <see cref="UserName" /> dependency property's name.
        /// </summary>
        public static DependencyProperty UserNameProperty = DependencyProperty.Register("UserName", typeof(string), typeof(MainControl), new PropertyMetadata(""));

        public string UserName
        {
            get => GetValue(UserNameProperty) as string;
            set => SetValue(UserNameProperty, value);
        }


        /// <summary>
        /// The <see cref="IsPasswordRequired" /> dependency property's name.
        /// </summary>
        public static DependencyProperty IsPasswordRequiredProperty = DependencyProperty.Register("IsPasswordRequired", typeof(bool), typeof(MainControl));

        /// <summary>
        /// Set true by CheckUnauthorizedOrForbidden and by a failed local PIN check. Password_Click
        /// and Password_Cancel set it false.
        /// </summary>
        public bool IsPasswordRequired
        {
            get => (bool)GetValue(IsPasswordRequiredProperty);
            set => SetValue(IsPasswordRequiredProperty, value);
        }

        /// <summary>
        /// The <see cref="StatusMessage" /> dependency property's name.
        /// </summary>
        public static DependencyProperty StatusMessageProperty = DependencyProperty.Register("StatusMessage", typeof(string), typeof(MainControl));

        /// <summary>
        /// Each Load and Save step writes its progress here. On failure,
        /// CheckUnauthorizedOrForbidden copies the last value into ErrorMessage, so the error names
        /// the step that failed.
        /// </summary>
        public string StatusMessage
        {
            get => GetValue(StatusMessageProperty) as string;
            set => SetValue(StatusMessageProperty, value);
        }


        /// <summary>
        /// The <see cref="ErrorMessage" /> dependency property's name.
        /// </summary>
        public static DependencyProperty ErrorMessageProperty = DependencyProperty.Register("ErrorMessage", typeof(string), typeof(MainControl));

        /// <summary>
        /// Filled by CheckUnauthorizedOrForbidden and emptied by Clear_Error_Click.
        /// </summary>
        public string ErrorMessage
        {
            get => GetValue(ErrorMessageProperty) as string;
            set => SetValue(ErrorMessageProperty, value);
        }


        /// <summary>
        /// The <see cref="DesignGuid" /> dependency property's name.
        /// </summary>
        public static DependencyProperty DesignGuidProperty =
            DependencyProperty.Register("DesignGuid", typeof(string), typeof(MainControl));

        /// <summary>
        /// The design segment of every remote path and of the settings_put query built below.
        /// </summary>
        public string DesignGuid
        {
            get => GetValue(DesignGuidProperty) as string;
            set => SetValue(DesignGuidProperty, value);
        }


        /// <summary>
        /// For example, DesignGuid "abc" and fileName "x.png" give
        /// CommMethod.MakeUri("/designs/abc/x.png").
        /// </summary>
        public static System.Uri GetRemoteFileUri(string fileName)
        {
            if (Singleton != null)
            {
                return Singleton.CommMethod.MakeUri(string.Format("/designs/{0}/{1}", Singleton.DesignGuid, fileName));
            }
            return null;
        }

        /// <summary>
        /// Returns null until a MainControl has been constructed.
        /// </summary>
        public static CommunicationMethod GetCommunicationMethod()
        {
            if (Singleton != null)
            {
                return Singleton.CommMethod;
            }
            return null;
        }

        /// <summary>
        /// For example, DesignGuid "abc" and fileName "a.xml" give
        /// cgi-bin/settings_put?design_code=abc&amp;file=/settings/a.xml.
        /// </summary>
        public static System.Uri GetSettingsPutUri(string fileName)
        {
            if (Singleton != null)
            {
                UriBuilder ub = Singleton.CommMethod.UriBuilder("cgi-bin/settings_put");
                ub.Query = string.Format("design_code={0}&file={1}", Singleton.DesignGuid, "/settings/" + fileName);

                return ub.Uri;
            }
            return null;
        }

        /// <summary>
        /// The <see cref="LocalPath" /> dependency property's name.
        /// </summary>
        public static DependencyProperty LocalPathProperty = DependencyProperty.Register("LocalPath", typeof(string), typeof(MainControl),
                        new PropertyMetadata(OnLocalPathChanged));

        /// <summary>
        /// A changed value runs OnLocalPathChanged, which switches to local mode and reloads. WPF
        /// calls the callback only when the effective value changes, so setting the same path again
        /// does not reload.
        /// </summary>
        public string LocalPath
        {
            get => GetValue(LocalPathProperty) as string;

            set => SetValue(LocalPathProperty, value);
        }

        /// <summary>
        /// Handles changes to LocalPath property.
        /// </summary>
        private static async void OnLocalPathChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Paging is turned off before every local load. Load handles its own exceptions, so
            // this async void callback does not surface them.
            DesignSettings.Current.HasPaging = false;

            (sender as MainControl).IsLocal = true;
            await (sender as MainControl).Load();
        }


        /// <summary>
        /// The <see cref="CommMethod" /> dependency property's name.
        /// </summary>
        public static DependencyProperty CommMethodProperty = DependencyProperty.Register("CommMethod", typeof(CommunicationMethod), typeof(MainControl), new PropertyMetadata(new CommunicationMethod(), OnCommMethodChanged));

        /// <summary>
        /// The metadata default is one CommunicationMethod instance, which every MainControl that
        /// has not set its own value shares.
        /// </summary>
        public CommunicationMethod CommMethod
        {
            get => GetValue(CommMethodProperty) as CommunicationMethod;
            set => SetValue(CommMethodProperty, value);
        }
        private static void OnCommMethodChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Reloads only when an old value existed and is not Equals to the new one. Assigning
            // an equal but separate object changes the property without a reload.
            if (e.OldValue is CommunicationMethod && !(e.OldValue as CommunicationMethod).Equals(e.NewValue as CommunicationMethod))
            {
                (sender as MainControl).OnCommMethodChanged();
            }
        }
        /// <summary>
        /// Always returns to the first tab. An invalid CommMethod outside Reflect mode stops both
        /// polls and loads nothing.
        /// </summary>
        private async void OnCommMethodChanged()
        {
            // Assumes _Tabs has at least one item.
            _Tabs.SelectedIndex = 0;
            if (CommMethod.IsValid || this.IsReflect)
            {
                this.IsLocal = false;
                await Load();
            }
            else
            {
                _ReloadTimer.Stop();
                _SettingsTimer.Stop();
            }
        }

        /// <summary>
        /// The <see cref="CoreConnectionType" /> dependency property's name.
        /// </summary>
        public static DependencyProperty CoreConnectionTypeProperty = DependencyProperty.Register("CoreConnectionType", typeof(CoreType), typeof(MainControl), new PropertyMetadata(CoreType.Dedicated, OnConnectionTypeChanged));

        /// <summary>
        /// Entering ReflectCore sets IsReflect before OnCommMethodChanged, so Load runs even with
        /// an invalid CommMethod. Any other change only clears IsReflect and does not reload.
        /// </summary>
        private static void OnConnectionTypeChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if(!e.OldValue.Equals(e.NewValue) && (CoreType)e.NewValue == CoreType.ReflectCore)
            {
                (sender as MainControl).IsReflect = true;
                // This call is needed when the user is already connected to a reflect core, and then goes to disconnect.
                (sender as MainControl).OnCommMethodChanged();
            }
            else if(!e.OldValue.Equals(e.NewValue))
            {
                (sender as MainControl).IsReflect = false;
            }
        }

        public CoreType CoreConnectionType
        {
            get => (CoreType)GetValue(CoreConnectionTypeProperty);
            set => SetValue(CoreConnectionTypeProperty, value);
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        public MainControl()
        {
            // Singleton is set before InitializeComponent, so static helpers used during XAML
            // loading already see this instance. The user manager is initialized before
            // GuestAccount is read from it.
            MainControl.Singleton = this;
            this.Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);

            DesignSettings.Current.UserManager.Initialize();

            CurrentUser = DesignSettings.Current.UserManager.GuestAccount;

            InitializeComponent();

            // The XAML bindings resolve against this control's own dependency properties.
            this.DataContext = this;

            // Both timers are only set up here. Load starts them once a remote design has loaded.
            _ReloadTimer.Interval = TimeSpan.FromSeconds(5); // Every 5 seconds
            _ReloadTimer.Tick += new EventHandler(_ReloadTimer_Tick);
            _SettingsTimer.Interval = TimeSpan.FromSeconds(5);
            _SettingsTimer.Tick += new EventHandler(_SettingsTimer_Tick);

        }
        // ********** These variables are set in the constructor of the app
        public static bool IsDevelopmentMode { get; set; }
        public static bool IsBetaMode { get; set; }
        /// <summary>
        /// Writes the static flags, which every instance shares.
        /// </summary>
        public MainControl(bool isDevMode, bool isBetaMode) : this()
        {
            IsDevelopmentMode = isDevMode;
            IsBetaMode = isBetaMode;
        }
        /// <summary>
        /// Every access builds a new AsyncFile with new clients and a snapshot of the current path,
        /// mode, CommMethod and DesignGuid. Load, Save and LoadMedia each take one snapshot at the
        /// start and use it for every file.
        /// </summary>
        private AsyncFile AsyncFile
            => new AsyncFile
            {
                WClient = MainControl.GetWebClient(true),
                HClient = MainControl.GetHttpClient(),
                LocalPath = LocalPath,
                IsLocal = IsLocal,
                IsReflect = IsReflect,
                CommunicationMethod = CommMethod,
                DesignGuid = DesignGuid
            };
        /// <summary>
        /// Stored on DesignSettings.Current rather than on the control, so code that holds only the
        /// settings can read the mode too.
        /// </summary>
        public bool IsLocal
        {
            get => DesignSettings.Current.IsLocal;
            set => DesignSettings.Current.IsLocal = value;
        }
        public bool IsReflect
        {
            get => DesignSettings.Current.IsReflect;
            set => DesignSettings.Current.IsReflect = value;
        }

        /// <summary>
        /// Resets the shared settings, checks authorization for remote non-Reflect Cores, then
        /// reads inventory, paging, UCI, named controls, paging settings, schedule, SNMP, softphone
        /// and contacts in that order. Any exception ends the sequence at that step and goes to
        /// CheckUnauthorizedOrForbidden. The hidden-tab check at the end runs on success, failure
        /// and early return alike.
        /// </summary>
        private async Task Load()
        {
            DesignSettings.Current.Reset();
            // Used only by CheckAuth; the files are read through afile.
            var wc = GetWebClient(true);
            var afile = AsyncFile;

            try
            {
                // Checking authorization should generate unauthorized error
                if (!IsReflect && !IsLocal) { await CheckAuth(wc); }
                
                StatusMessage = "Loading inventory...";
                InventoryQueryer inv = DesignSettings.Current.Inventory;
                var doc = await afile.LoadXml("/inventory");
                inv.Load(doc);

                StatusMessage = "Loading paging configuration...";
                ParseResources.LoadPagingConfig(await afile.LoadXml(ParseResources.FileName), DesignSettings.Current);

                StatusMessage = "Loading user control interfaces...";
                ParseResources.LoadUciConfig(await afile.LoadXml(ParseResources.UCIFileName), DesignSettings.Current);

                StatusMessage = "Loading named controls...";
                Manager man = DesignSettings.Current.ExternalControls;
                doc = await afile.LoadXml("/ExternalControls");
                man.Load(doc);

                StatusMessage = "Loading paging settings...";
                Parser.Load(await afile.LoadXml(Extract.FileName));

                StatusMessage = "Loading schedule";
                Scheduling.Schedule schedule = DesignSettings.Current.Schedule;
                // Reflect Cores are asked for the schedule file under its lower-case name.
                doc = await afile.LoadXml(IsReflect ? Scheduling.Schedule.FileName.ToLower() : Scheduling.Schedule.FileName);
                schedule.Parse(doc);

                StatusMessage = "Loading SNMP settings...";
                DesignSettings.Current.SnmpManager = await Snmp.Manager.Load(afile);

                StatusMessage = "Loading softphone settings...";
                DesignSettings.Current.SoftphoneManager = await Softphone.Manager.Load(afile);

                StatusMessage = "Loading contacts...";
                DesignSettings.Current.ContactsManager = await Contacts.Manager.Load(afile);

                // Without a Core Manager, the load stops here. Initialize, the media refresh, the
                // timers and user selection are all skipped, and OnCancelPassword tells the host
                // the session was abandoned.
                if (!DesignSettings.Current.HasCoreManager)
                {
                    DesignSettings.Current.IsDirty = false;

                    System.Windows.MessageBox.Show("Q-SYS Administrator authentication has moved to Q-SYS Core Manager.  \r\nAn upgrade is required to use Q-SYS Administrator on this Core.", "An upgrade is required");
                    if (OnCancelPassword != null)
                        OnCancelPassword(this, new System.EventArgs());

                    return;
                }

                // Initialize clears IsDirty after DesignSettings initializes. ResetMedia then
                // rebuilds the media lists for remote designs only.
                Initialize();
                ResetMedia();

                StatusMessage = "";

                // Local files never change underneath the editor, so nothing is polled for them.
                if (!IsLocal)
                {
                    _ReloadTimer.Start();
                    _SettingsTimer.Start();
                }

                // Go through standard user check for local connections (no auth)
                // Core Manager handles authorization for the rest
                if (IsLocal)
                {
                    // For local files there is no server check, so the user named by UserName
                    // (else the guest) must match the entered PIN and every user needs
                    // administration access, or the password prompt is shown again; only a user
                    // who passes becomes current.
                    var user = DesignSettings.Current.UserManager.Users.FirstOrDefault(u => u.Name == UserName)
                        ?? DesignSettings.Current.UserManager.GuestAccount;
                    if ((user.IsGuest != true && user.Pin != CurrentPassword) || user.IsAdministrationInterfaceAllowed != true)
                    {
                        // Empties the box, so the prompt opens blank.
                        _Password.Password = string.Empty;
                        IsPasswordRequired = true;
                    }
                    else
                    {
                        CurrentUser = user;
                    }
                }
                else
                {
                    // A remote Core has already authorized the request, so the user is granted
                    // every permission here.
                    SetCoreManagerCurrentUser(UserName);
                }

                DesignSettings.Current.IsDirty = false;
            }
            catch (Exception ex)
            {
                // A 401 or 403 opens the password prompt; any other error is shown through
                // ErrorMessage.
                CheckUnauthorizedOrForbidden(ex);
            }

            // Make sure we're not on a hidden tab now
            if (!(_Tabs.SelectedItem as UIElement).IsVisible)
            {
                // Selects the first visible tab. The selection stays unchanged if no tab is
                // visible.
                for (int i = 0; i < _Tabs.Items.Count; i++)
                {
                    UIElement e = _Tabs.Items[i] as UIElement;
                    if (e != null && e.IsVisible)
                    {
                        _Tabs.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        #region Core Manager Auth
        /// <summary>
        /// Builds a user named after UserName with all permissions and every access flag on.
        /// </summary>
        private void SetCoreManagerCurrentUser(string username)
        {
            var user = new User();
            user.Name = this.UserName;
            user.Permissions = UserPermissions.All;
            user.IsUploadAndConnectAllowed = true;
            user.IsAdministrationInterfaceAllowed = true;
            user.IsExternalControlAllowed = true;
            user.IsMediaFileAccessAllowed = true;
            this.CurrentUser = user;
        }
        #endregion

        /// <summary>
        /// Writes the schedule, paging settings, SNMP, softphone and contacts only when there are
        /// unsaved edits, then always reloads from the source. Because it is async void, callers
        /// return before the save finishes.
        /// </summary>
        private async void Save()
        {
            // Records whether polling was running, so a failed save can put the timer back as it
            // was.
            bool polling = _SettingsTimer.IsEnabled;
            try
            {
                var af = AsyncFile;
                // Stopped so the settings poll does not see the saved Guid as a change by someone
                // else and reload in the middle of the save; the Load at the end restarts it, and
                // a failed save sets it back as it was.
                _SettingsTimer.Stop();

                StatusMessage = "Saving settings...";

                if (!IsReflect && !IsLocal) { await CheckAuth(af.WClient); }
                if (DesignSettings.Current.IsDirty)
                {
                    StatusMessage = "Saving schedule...";
                    await DesignSettings.Current.Schedule.Save(af);
                    StatusMessage = "Saving settings...";
                    await Extract.Save(af, DesignSettings.Current);
                    StatusMessage = "Saving SNMP settings...";
                    await DesignSettings.Current.SnmpManager.Save(af);
                    StatusMessage = "Saving softphone settings...";
                    await DesignSettings.Current.SoftphoneManager.Save(af);
                    StatusMessage = "Saving contacts...";
                    await DesignSettings.Current.ContactsManager.Save(af);
                }
                StatusMessage = "Saving Done";
                // Leaves "Saving Done" visible for one second before clearing it and reloading.
                await Task.Delay(TimeSpan.FromSeconds(1));
                StatusMessage = string.Empty;

                DesignSettings.Current.IsDirty = false;
                await Load();
                // Only once the save went through; after a failure the unsaved edits stay
                // flagged, so the close and save prompts still warn about them.
                DesignSettings.Current.IsDirty = false;
            }
            catch (Exception ex)
            {
                _SettingsTimer.IsEnabled = polling;
                if (!CheckUnauthorizedOrForbidden(ex))
                    MessageBox.Show(string.Format("Error saving settings : {0}", ex.Message), "Settings Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// True only for a WebException whose response is an HttpWebResponse with status 401. Other
        /// exception types, or a WebException without a response such as a timeout, give false.
        /// </summary>
        private bool Is401Unauthorized(Exception ex)
        {
            if (ex is WebException)
            {
                var response = (ex as WebException).Response as HttpWebResponse;
                if (response != null)
                {
                    return response.StatusCode == HttpStatusCode.Unauthorized;
                }
            }
            return false;
        }
        /// <summary>
        /// Same test as Is401Unauthorized, for status 403.
        /// </summary>
        private bool Is403Forbidden(Exception ex)
        {
            if (ex is WebException)
            {
                var response = (ex as WebException).Response as HttpWebResponse;
                if (response != null)
                {
                    return response.StatusCode == HttpStatusCode.Forbidden;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns true when it opened the password prompt. Otherwise it builds a message such as
        /// "Error : timed out\r\n  (Loading inventory...)", clears the status and returns false, so
        /// Save shows its own error box.
        /// </summary>
        private bool CheckUnauthorizedOrForbidden(Exception ex)
        {
            if (Is401Unauthorized(ex) || Is403Forbidden(ex))
            {
                _Password.Password = string.Empty;
                IsPasswordRequired = true;
                return true;
            }
            ErrorMessage = string.Format("Error : {1}\r\n  ({0})", this.StatusMessage, ex.Message);
            StatusMessage = "";
            return false;
        }
        /// <summary>
        /// Clears IsDirty after initialization, so setup done by DesignSettings.Initialize does not
        /// count as a user edit.
        /// </summary>
        private void Initialize()
        {
            DesignSettings.Current.Initialize();
            DesignSettings.Current.IsDirty = false;
        }

        /// <summary>
        /// Starts Preambles with a single "" entry and empties Messages before refreshing both.
        /// Local designs keep their lists untouched.
        /// </summary>
        private void ResetMedia()
        {
            if (!IsLocal)
            {
                DesignSettings.Current.Preambles.Clear();
                DesignSettings.Current.Preambles.Add("");
                DesignSettings.Current.Messages.Clear();

                LoadMedia();
            }
        }

        /// <summary>
        /// A listing that ended with an error leaves the list unchanged.
        /// </summary>
        private void MergeLists(HttpFileListEventArgs ea, System.Collections.ObjectModel.Collection<string> list, bool removeDefaults)
        {
            if (ea.Error == null)
            {
                MergeLists(ea.Files, list, removeDefaults);
            }
        }

        /// <summary>
        /// Updates the list in place instead of replacing it. Files that pass
        /// Util.AudioFiles.IsValid are added if missing, and entries no longer listed are removed.
        /// When removeDefaults is true, the "" entry survives. Example: list ["", "a.wav", "b.wav"]
        /// with files ["b.wav", "c.wav"] and removeDefaults true becomes ["", "b.wav", "c.wav"].
        /// </summary>
        private void MergeLists(List<string> files, System.Collections.ObjectModel.Collection<string> list, bool removeDefaults)
        {
            HashSet<string> toDelete = new HashSet<string>(list);
            if (removeDefaults)
            {
                toDelete.Remove("");
            }

            foreach (var f in files.Where((f) => Util.AudioFiles.IsValid(f)))
            {
                if (!toDelete.Remove(f))
                {
                    list.Add(f);
                }
            }
            // anything remaining should be deleted
            foreach (var f in toDelete)
            {
                list.Remove(f);
            }
        }

        /// <summary>
        /// Reflect Cores are read through JSON media listings. Other remote Cores are read through
        /// two HttpFileListLoader requests, whose FileListDone handlers merge the results later.
        /// Local designs load nothing.
        /// </summary>
        private async void LoadMedia()
        {
            var af = AsyncFile;

            if (!IsLocal && IsReflect)
            {
                // JSON get request for Reflect Core Media
                var files = await af.LoadJsonMedia("/media/Preambles");
                if (files != null)
                {
                    // Strips the prefix from each path; for example
                    // "/media/media/Preambles/intro.wav" becomes "intro.wav".
                    files = files.ConvertAll(s => s.Replace("/media/media/Preambles/", string.Empty));
                    MergeLists(files, DesignSettings.Current.Preambles, true);
                }
                files = await af.LoadJsonMedia("/media/Messages");
                if(files != null)
                {
                    files = files.ConvertAll(s => s.Replace("/media/media/Messages/", string.Empty));
                    MergeLists(files, DesignSettings.Current.Messages, false);
                }
            }
            else if(!IsLocal)
            {
                var pLoaderHandler = new HttpFileListLoader() { Dispatcher = Dispatcher };
                pLoaderHandler.FileListDone += (s, e2) =>
                {
                    MergeLists(e2, DesignSettings.Current.Preambles, true);
                };
                pLoaderHandler.AsyncGet(CommMethod, "Preambles/");

                HttpFileListLoader mLoaderHandler = new HttpFileListLoader() { Dispatcher = Dispatcher };
                mLoaderHandler.FileListDone += (s, e2) =>
                {
                    MergeLists(e2, DesignSettings.Current.Messages, false);
                };
                mLoaderHandler.AsyncGet(CommMethod, "Messages/");
            }
        }

        /// <summary>
        /// For example, GUID "abc" and file "a.xml" give
        /// CommMethod.MakeUri("/designs/abc/settings/a.xml").
        /// </summary>
        public static Uri GetSettingsUri(CommunicationMethod commMethod, string designGuid, string fileName)
        {
            string path = string.Format("/designs/{0}/settings/{1}", designGuid, fileName);
            return commMethod.MakeUri(path);
        }

        public Uri GetSettingsUri(string fileName)
        {
            return GetSettingsUri(this.CommMethod, DesignGuid, fileName);
        }

        /// <summary>
        /// Reads only the Guid from the remote paging settings file and compares it with the loaded
        /// one. Polling stops before the dialog or Load is awaited, because a DispatcherTimer can
        /// tick again during those waits and open a second prompt or load. If the user answers No,
        /// polling stays off until the next successful remote Load.
        /// </summary>
        async void _SettingsTimer_Tick(object sender, EventArgs e)
        {
            // Skipped while disconnected, so no request is made without a valid address.
            if (!CommMethod.IsValid) return;
            WebClient wc = GetWebClient(true);
            try
            {
                string curGuid = Parser.ParseGuid(await AsyncFile.LoadXml(Extract.FileName));

                if (DesignSettings.Current.Guid != curGuid)
                {
                    if (DesignSettings.Current.IsDirty)
                    {
                        _SettingsTimer.Stop();

                        if (System.Windows.MessageBox.Show(Window.GetWindow(this), "The system Design Settings have been changed, probably by another user.\r\n\r\nReload and lose local edits? (If you don't reload, but keep your local\r\nedits and then update the system with your edits, the settings currently\r\nin effect will be overwritten.)", "Design Settings Changed", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                        {
                            await Load();
                        }
                    }
                    else
                    {
                        _SettingsTimer.Stop();
                        await Load();
                    }
                }
            }
            // intentionally swallow error here, timeout may be from disconnecting from the core
            catch (Exception ex)
            {
                Console.WriteLine("error checking settings {0}", ex.Message);
            }
        }

        /// <summary>
        /// Refreshes the media lists every five seconds while CommMethod is valid.
        /// </summary>
        void _ReloadTimer_Tick(object sender, EventArgs e)
        {
            if (CommMethod.IsValid)
                LoadMedia();
        }

        /// <summary>
        /// Returns false only when there are unsaved edits and the user declines to discard them.
        /// </summary>
        public bool CanClose()
        {
            if (DesignSettings.Current.IsDirty)
            {
                if (MessageBox.Show("Close and lose changes?", "Close Admin Interface", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Save runs without being awaited, so this method returns before the save finishes.
        /// </summary>
        public void CheckSave()
        {
            if (DesignSettings.Current.IsDirty)
            {
                if (MessageBox.Show("Apply Administration Interface changes?", "Save Settings?", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    this.Save();
            }
        }

        private void UpdateConfig_Click(object sender, RoutedEventArgs e)
        {
            this.Save();
        }

        /// <summary>
        /// Fetches the settings_put address with the client's credentials. A 401 or 403 throws a
        /// WebException, which Load or Save routes to the password prompt.
        /// </summary>
        private async Task CheckAuth(WebClient wc)
        {
            StatusMessage = "Checking authorization...";
            var t = await wc.DownloadStringTaskAsync((MainControl.Singleton.CommMethod).MakeUri("cgi-bin/settings_put"));
        }

        /// <summary>
        /// Discards local edits by reloading everything from the source.
        /// </summary>
        private async void CancelConfig_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await Load();
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Error loading settings : {0}", ex.Message), "Settings Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Focus();
        }

        /// <summary>
        /// Chooses the help topic in this order: the nearest IHelpItem ancestor of the focused
        /// element, then the selected tab's content, then the general "Administration Interface"
        /// topic.
        /// </summary>
        private void HelpExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            IHelpItem helpItem = Util.GetParent<IHelpItem>(System.Windows.Input.Keyboard.FocusedElement);

            if (helpItem == null)
            {
                TabItem ti = _Tabs.SelectedItem as TabItem;
                if (ti != null)
                {
                    helpItem = ti.Content as IHelpItem;
                }
            }

            if (helpItem != null)
            {
                OpenHelp(this, helpItem.HelpLink);
            }
            else
            {
                OpenHelp(this, "Administration Interface");
            }
        }

        /// <summary>
        /// Hides the prompt and reloads with the current UserName and CurrentPassword. A failed
        /// check inside Load shows the prompt again.
        /// </summary>
        private async void Password_Click(object sender, RoutedEventArgs e)
        {
            IsPasswordRequired = false;
            await Load();

            e.Handled = true;
        }

        public event EventHandler OnCancelPassword;

        /// <summary>
        /// Notifies listeners before hiding the prompt.
        /// </summary>
        private void Password_Cancel(object sender, RoutedEventArgs e)
        {
            if (OnCancelPassword != null)
                OnCancelPassword(this, new EventArgs());

            IsPasswordRequired = false;
            e.Handled = true;
        }

        /// <summary>
        /// Moves keyboard focus to the element as soon as it appears.
        /// </summary>
        private void TextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((sender as FrameworkElement).IsVisible)
                (sender as FrameworkElement).Focus();
        }

        private void _Password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            CurrentPassword = _Password.Password;
        }

        private void Clear_Error_Click(object sender, RoutedEventArgs e)
        {
            ErrorMessage = "";

            e.Handled = true;
        }

        /// <summary>
        /// Opens the clicked element's context menu directly above it. Elements without a menu do
        /// nothing.
        /// </summary>
        private void userButtonClicked(object sender, RoutedEventArgs e)
        {
            var fe = sender as FrameworkElement;
            if (fe != null && fe.ContextMenu != null)
            {
                fe.ContextMenu.PlacementTarget = fe as UIElement;
                fe.ContextMenu.Placement = PlacementMode.Top;
                fe.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Enabled only when someone other than the guest account is current.
        /// </summary>
        private void Logoff_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CurrentUser != null && CurrentUser != DesignSettings.Current.UserManager.GuestAccount;
        }

        /// <summary>
        /// Reloads with the same name and an empty password, so the next authorization check runs
        /// without this user's password.
        /// </summary>
        private async void Logoff_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            UserName = this.CurrentUser.Name;
            CurrentPassword = "";
            await Load();
        }

        /// <summary>
        /// Re-initializes the user manager, returns to the guest account and clears the
        /// credentials. GetWebClient then builds anonymous clients for the reload.
        /// </summary>
        private async void SwitchUser_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            DesignSettings.Current.UserManager.Initialize();

            CurrentUser = DesignSettings.Current.UserManager.GuestAccount;

            UserName = "";
            CurrentPassword = "";
            await Load();
        }

    }

    /// <summary>
    /// A null or empty string maps to Hidden, which keeps its layout space; any other value maps to
    /// Visible. This is a one-way conversion.
    /// </summary>
    public class StringVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return string.IsNullOrEmpty(value as string) ? Visibility.Hidden : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class PermissionVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Missing or null values map to Collapsed. The parameter must name UserPermissions
        /// members, or Enum.Parse throws; a comma-separated list of names combines them, and
        /// HasFlag then requires every one. For example, permissions holding flags A and B with
        /// parameter "A" give Visible.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == System.Windows.DependencyProperty.UnsetValue || value == null)
                return Visibility.Collapsed;

            var permissions = (UserPermissions)value;
            var testPermission = (UserPermissions)Enum.Parse(typeof(UserPermissions), parameter.ToString());

            return permissions.HasFlag(testPermission) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
