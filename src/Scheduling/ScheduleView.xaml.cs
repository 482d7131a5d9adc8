/*
 * Shows a schedule and keeps its Now property in step with the clock of the connected core. While
 * the control is loaded, it polls the core every half-second. Each tick takes one of two HTTP
 * routes, chosen by CoreConnectionType. The first route sends a bearer-token request to a design
 * settings path built from the session endpoint and DesignGuid. The second route sends a request
 * through CommMethod and the shared web client. Both replies are XML, and the time/date element is
 * trimmed and parsed into Now; any failure is only logged, so Now keeps its last value.
 */
namespace TALDEZA.TaldeTro.Scheduling
{
    using System;
    using System.Net;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml;

    using TALDEZA.QSys.Discovery;
    using Common.Enums;

    /// <summary>
    /// Interaction logic for ScheduleView.xaml
    /// </summary>
    public partial class ScheduleView : UserControl, IHelpItem
    {

        #region Dependency Properties

        /// <summary>
        /// Read only on the second branch of the tick, where an invalid method makes the tick fall
        /// back to the local clock.
        /// </summary>
        public static DependencyProperty CommMethodProperty = DependencyProperty.Register("CommMethod", typeof(CommunicationMethod), typeof(ScheduleView));
        public CommunicationMethod CommMethod
        {
            get { return GetValue(CommMethodProperty) as CommunicationMethod; }
            set { SetValue(CommMethodProperty, value); }
        }

        /// <summary>
        /// Written by the tick below, so anything bound to it changes at most every half-second.
        /// </summary>
        public static DependencyProperty NowProperty = DependencyProperty.Register("Now", typeof(DateTime), typeof(ScheduleView));
        public DateTime Now
        {
            get { return (DateTime)GetValue(NowProperty); }
            set { SetValue(NowProperty, value); }
        }

		public static DependencyProperty CoreConnectionTypeProperty = DependencyProperty.Register("CoreConnectionType", typeof(CoreType), typeof(ScheduleView));
		public CoreType CoreConnectionType
	    {
		    get { return (CoreType)GetValue(CoreConnectionTypeProperty); }
		    set { SetValue(CoreConnectionTypeProperty, value); }
	    }

	    /// <summary>
	    /// Inserted into the request path on the first branch of the tick; not read anywhere else.
	    /// </summary>
	    public static DependencyProperty DesignGuidProperty = DependencyProperty.Register("DesignGuid", typeof(string), typeof(ScheduleView));
	    public string DesignGuid
	    {
		    get { return GetValue(DesignGuidProperty) as string; }
		    set { SetValue(DesignGuidProperty, value); }
	    }

        #endregion

		System.Windows.Threading.DispatcherTimer _Timer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
        public ScheduleView()
        {
            Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            InitializeComponent();

            // Polling runs only between Loaded and Unloaded, because the constructor does not
            // start the timer. Ticks run on the UI thread, and since the handler is async void, a
            // new tick can fire while an earlier request is still pending.
            _Timer.Tick += _Timer_Tick;

            Unloaded += (s, e) => _Timer.Stop();
            Loaded += (s, e) => _Timer.Start();
        }

        /// <summary>
        /// Get current time from core by polling every half-second.
        /// </summary>
        private async void _Timer_Tick(object sender, EventArgs e)
        {
	        try
	        {
			XmlDocument doc = new XmlDocument();
		        if (this.CoreConnectionType == CoreType.Q_SYS_Designer)
		        {
					Uri path = new Uri($"{Common.Auth.Session.Singleton.Endpoint}api/qsd/v0/designs/{DesignGuid}/settings/legacy/time");
			        using (System.Net.Http.HttpClient httpClient = new System.Net.Http.HttpClient())
			        {
				        // The Authorization header is added only when there is a non-empty access
				        // token; otherwise the request goes out without it.
				        if (!string.IsNullOrEmpty(Common.Auth.Session.Singleton.Token?.AccessToken))
				        {
					        httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Authorization",
						        $"Bearer {Common.Auth.Session.Singleton.Token?.AccessToken}");
				        }
				        httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("text/xml"));

				        doc.LoadXml(await httpClient.GetStringAsync(path));
			        }
		        }
		        else
		        {
			        if (!CommMethod.IsValid)
			        {
				        Now = DateTime.Now;
				        return;
			        }
			        var path = CommMethod.MakeUri("cgi-bin/time_get");
			        WebClient cli = MainControl.GetWebClient(true);
					
			        doc.LoadXml(await cli.DownloadStringTaskAsync(path));
		        }

				// A missing element yields an empty string. Only the first 19 characters are
				// parsed, and a value of 19 characters or fewer leaves Now unchanged.
				var date = GetElementText(doc, "time/date");
		        if (date.Length > 19)
		        {
			        date = date.Substring(0, 19);
			        Now = DateTime.Parse(date);
		        }
	        }
	        catch (Exception ex)
	        {
		        // Network, XML and parse failures all end here, and Now keeps its previous value.
		        Console.WriteLine(ex.Message);
	        }
		}

        /// <summary>
        /// Returns the text of the first XPath match, or an empty string when nothing matches or
        /// the match is not an element, so callers need no null check.
        /// </summary>
        string GetElementText(XmlNode node, string path)
        {
            XmlElement el = node.SelectSingleNode(path) as XmlElement;
            if (el == null)
            {
                return "";
            }
            return el.InnerText;
        }

        #region IHelpItem Members

        public string HelpLink
        {
            get { return "Command_Schedule"; }
        }

        #endregion
    }
}
