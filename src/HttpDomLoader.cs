/*
 * Downloads a document over HTTP on port 80, parses it as XML and reports the outcome through
 * DomLoaderDone. AsyncGet starts the download. The completion handler fills DomLoaderEventArgs
 * with the parsed XmlDocument or the error, then raises the event through Dispatcher when one is
 * set, otherwise directly on the completing thread.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Threading;

namespace TALDEZA.TaldeTro
{
	class DomLoaderEventArgs : EventArgs
	{
		private System.Xml.XmlDocument _Document;
		public System.Xml.XmlDocument Document
		{
			get
			{
				// Reading Document rethrows any download or parse error, so callers meet the
				// failure where they use the result.
				if (Error != null)
					throw Error;
				return _Document;
			}
			set
			{
				_Document = value;
			}
		}

		public Exception Error { get; set; }
	}

	class HttpDomLoader
	{
		public Dispatcher Dispatcher { get; set; }

		public delegate void DomLoaderDoneHandler(object sender, DomLoaderEventArgs e);

		public event DomLoaderDoneHandler DomLoaderDone;

		public void AsyncGet(string address, string path, bool useCredentials)
		{
			WebClient wc = MainControl.GetWebClient(true);

			wc.DownloadDataCompleted += new DownloadDataCompletedEventHandler(wc_DownloadDataCompleted);
			UriBuilder builder = new UriBuilder("http", address, 80, path);
			wc.DownloadDataAsync(builder.Uri);
		}

		void wc_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
		{
			DomLoaderEventArgs args = new DomLoaderEventArgs();
			args.Error = e.Error;
			try
			{
				if (e.Error == null)
				{
					args.Document = new System.Xml.XmlDocument();
					// A null XmlResolver stops the parser from fetching external resources the
					// document refers to.
					args.Document.XmlResolver = null;
					using (System.IO.MemoryStream ms = new System.IO.MemoryStream(e.Result))
					{
						args.Document.Load(ms);
					}
				}
			}
			catch (Exception ex)
			{
				args.Error = ex;
			}
			if (DomLoaderDone != null)
			{
				if (Dispatcher != null)
				{
					Dispatcher.BeginInvoke(new Action(() => DomLoaderDone(this, args)));
				}
				else
				{
					DomLoaderDone(this, args);
				}
			}
		}
	}
}
