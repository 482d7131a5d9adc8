/*
 * Base for HTTP tasks. It creates one WebClient per task on first use through
 * MainControl.GetWebClient, so Cancel can abort that request. It also helps build query strings,
 * read XML replies and copy async completion errors into Error.
 */
using System;
using System.Net;
using System.Xml;
using Common = TALDEZA.Common;
using TALDEZA.QSys.Discovery;

namespace TALDEZA.TaldeTro.AudioFiles
{
    public class HttpTask : Task
    {
        /// <summary>
        /// LoadXml throws on a reply that is not well-formed XML. When an element at the
        /// case-sensitive path HTML/BODY/fault exists, its "fault" attribute becomes the exception
        /// message.
        /// </summary>
        public static void CheckResult(string result)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(result);
            XmlElement fault = doc.SelectSingleNode("HTML/BODY/fault") as XmlElement;
            if (fault != null)
            {
                throw new Exception(fault.GetAttribute("fault"));
            }
        }

        WebClient _TheClient;

        /// <summary>
        /// Does nothing if the WebClient was never accessed.
        /// </summary>
        public override void Cancel()
        {
            if (_TheClient != null)
            {
                _TheClient.CancelAsync();
            }
        }

        /// <summary>
        /// Read only when the WebClient is first created, so it must be set before _Go touches
        /// WebClient.
        /// </summary>
        bool _allowStreaming = false;
        public bool AllowStreaming
        {
            get { return _allowStreaming; }
            set
            {
                if (_allowStreaming != value)
                {
                    _allowStreaming = value;
                }
            }
        }

        protected WebClient WebClient
        {
            get
            {
                if (_TheClient == null)
                {
                    _TheClient = MainControl.GetWebClient(AllowStreaming, true);
                }
                return _TheClient;
            }
        }

        public CommunicationMethod CommMethod
        {
            get;
            set;
        }

        /// <summary>
        /// Returns "" when the path matches nothing or matches a non-element.
        /// </summary>
        protected string GetElementText(XmlNode el, string path)
        {
            XmlElement newEl = el.SelectSingleNode(path) as XmlElement;
            if (newEl == null) return "";
            return newEl.InnerText;
        }

        /// <summary>
        /// UriBuilder.Query returns a leading "?", which Substring(1) strips before the setter adds
        /// it back. Example: "?a=1" plus "file=x" becomes "a=1&amp;file=x". A lone "?" counts as
        /// empty.
        /// </summary>
        protected void AddQuery(UriBuilder ub, string query)
        {
            if (ub.Query != null && ub.Query.Length > 1)
            {
                ub.Query = ub.Query.Substring(1) + "&" + query;
            }
            else
            {
                ub.Query = query;
            }
        }

        /// <summary>
        /// Strips only one leading slash: "/Audio/a.wav" becomes "Audio/a.wav".
        /// </summary>
        protected string RemoveBeginSlash(string str)
        {
            if (str.StartsWith("/"))
            {
                return str.Substring(1);
            }
            return str;
        }

        /// <summary>
        /// A null argument or a null Error leaves Error unchanged.
        /// </summary>
        protected void CheckError(System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (e != null && e.Error != null)
            {
                Error = e.Error.Message;
            }
        }
    }
}
