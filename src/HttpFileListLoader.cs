/*
 * Lists the files under a remote path recursively and reports them, relative to that path, through
 * FileListDone. AsyncGet starts an HttpGetDirectoryTaskRecursive. Its TaskDone callback collects
 * the names and raises the event through Dispatcher when one is set.
 */
using System;
using System.Collections.Generic;
using TALDEZA.TaldeTro.AudioFiles;
using TALDEZA.QSys.Discovery;
using System.Windows.Threading;

namespace TALDEZA.TaldeTro
{
	class HttpFileListEventArgs : EventArgs
	{
		public List<string> Files { get; set; }
		public Exception Error { get; set; }
	}

	class HttpFileListLoader
	{
		public Dispatcher Dispatcher { get; set; }

		public void AsyncGet(CommunicationMethod commMethod, string path)
		{
			HttpGetDirectoryTaskRecursive _getFilesRecursively = new HttpGetDirectoryTaskRecursive()
			{
				CommMethod = commMethod,
				RemotePath = path,
			};
			_getFilesRecursively.TaskDone += new Task.TaskDoneHandler((t) =>
			{
				// A task error becomes Error, but the files gathered so far are still listed.
				HttpFileListEventArgs args = new HttpFileListEventArgs() { Files = new List<string>(), Error = t.IsError ? new Exception(t.Error) : null };
				// Make the filenames relative
				foreach (File f in _getFilesRecursively.Files)
				{
					// Skips . and ..; e.g. /audio/a/b.wav under /audio becomes /a/b.wav.
					if (f.Name != "." && f.Name != "..")
						args.Files.Add(f.FullPath.Substring(path.Length));
				}
				if (FileListDone != null)
				{
					if (Dispatcher != null)
					{
						Dispatcher.BeginInvoke(new Action(() =>
						{
							FileListDone(this, args);
						}));
					}
					else
					{
						FileListDone(this, args);
					}
				}
			});
			_getFilesRecursively.Go();
		}
		public delegate void FileListDoneHandler(object sender, HttpFileListEventArgs e);
		public event FileListDoneHandler FileListDone;
	}
}
