// Stand-in for the Core device: a plain file server over one data folder for tests, not a
// rebuilt device. Layout and URLs: see README.md next to this file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace CoreStandIn
{
    public sealed class CoreServer : IDisposable
    {
        private readonly string _Root;
        private readonly string _Basic;
        private readonly string _Bearer;
        private readonly HttpListener _Listener = new HttpListener();

        /// <summary>
        /// Port 0 picks a free port; Port tells which. With user (and password) every request
        /// needs that Basic header, with bearerToken that Bearer header; either one passes.
        /// GET of qtel_status.xml and of a media file is open.
        /// </summary>
        public CoreServer(string dataFolder, int port, string user = null, string password = null, string bearerToken = null)
        {
            _Root = Path.GetFullPath(dataFolder);
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            if (!string.IsNullOrEmpty(user))
            {
                _Basic = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
            }
            if (!string.IsNullOrEmpty(bearerToken))
            {
                _Bearer = "Bearer " + bearerToken;
            }
            _Listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        }

        public int Port { get; }

        public void Start()
        {
            _Listener.Start();
            Task.Run(Loop);
        }

        public void Dispose()
        {
            _Listener.Close();
        }

        private async Task Loop()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await _Listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            var res = ctx.Response;
            try
            {
                string path = Uri.UnescapeDataString(req.Url.AbsolutePath).Trim('/');
                // The softphone status poll and the media player's preview send no credentials.
                bool open = req.HttpMethod == "GET" && (path == "qtel_status.xml" || (path.StartsWith("media/") && File.Exists(Resolve(path))));
                string auth = req.Headers["Authorization"];
                if (!open && (_Basic != null || _Bearer != null) && (auth == null || (auth != _Basic && auth != _Bearer)))
                {
                    if (_Basic != null)
                    {
                        res.AddHeader("WWW-Authenticate", "Basic realm=\"Core\"");
                    }
                    Send(res, 401, "text/plain", "Unauthorized");
                    return;
                }

                var query = ParseQuery(req.Url.Query);
                bool write = req.HttpMethod == "PUT" || req.HttpMethod == "POST";

                if (path == "cgi-bin/settings_put")
                {
                    if (!query.ContainsKey("file"))
                    {
                        Send(res, 200, "text/plain", "OK");
                        return;
                    }
                    WriteFile(req, Resolve("designs/" + query["design_code"] + "/" + query["file"]));
                    Send(res, 200, "text/plain", "OK");
                }
                else if (path == "cgi-bin/media_put")
                {
                    WriteFile(req, Resolve("media/" + query["file"]));
                    Send(res, 200, "text/plain", "OK");
                }
                else if (path == "cgi-bin/media_mkdir")
                {
                    Directory.CreateDirectory(Resolve("media/" + query["path"]));
                    Send(res, 200, "text/plain", "OK");
                }
                else if (path == "cgi-bin/media_delete")
                {
                    string full = Resolve("media/" + query["file"]);
                    if (Directory.Exists(full))
                        Directory.Delete(full, true);
                    else if (File.Exists(full))
                        File.Delete(full);
                    else
                        throw new FileNotFoundException("Not found: " + query["file"]);
                    Send(res, 200, "text/plain", "OK");
                }
                else if (path == "cgi-bin/media_rename")
                {
                    string from = Resolve("media/" + query["old_name"]);
                    string to = Resolve("media/" + query["new_name"]);
                    if (Directory.Exists(from))
                        Directory.Move(from, to);
                    else
                        File.Move(from, to);
                    Send(res, 200, "text/plain", "OK");
                }
                else if (path == "cgi-bin/time_get" || (path.StartsWith("api/qsd/v0/designs/") && path.EndsWith("/settings/legacy/time")))
                {
                    Send(res, 200, "text/xml", "<time><date>" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture) + "</date></time>");
                }
                else if (path == "api/v0/media")
                {
                    string dir = Resolve(query["dir"]);
                    if (!Directory.Exists(dir))
                        throw new FileNotFoundException("Not found: " + query["dir"]);
                    var files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                        .Select(f => "/media/" + Path.GetRelativePath(_Root, f).Replace('\\', '/'));
                    Send(res, 200, "application/json", JsonSerializer.Serialize(files));
                }
                else if (path.StartsWith("designs/") && write)
                {
                    WriteFile(req, Resolve(path));
                    Send(res, 200, "text/plain", "OK");
                }
                else if (path == "media" || path.StartsWith("media/"))
                {
                    string full = Resolve(path);
                    if (Directory.Exists(full))
                        Send(res, 200, "text/xml", Listing(path.Length > 5 ? path.Substring(6) : ""));
                    else
                        SendFile(res, full);
                }
                else
                {
                    SendFile(res, Resolve(path));
                }
            }
            catch (Exception ex)
            {
                int status = ex is FileNotFoundException || ex is DirectoryNotFoundException ? 404
                    : ex is KeyNotFoundException || ex is ArgumentException ? 400
                    : ex is IOException ? 409 : 500;
                try
                {
                    Send(res, status, "text/xml", "<HTML><BODY><fault fault=\"" + SecurityElement.Escape(ex.Message) + "\"/></BODY></HTML>");
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Maps a path relative to the data folder; ".." is refused. A missing file falls back to
        /// a sibling whose name differs only in case (Reflect asks for "settings/schedule.xml").
        /// </summary>
        private string Resolve(string relative)
        {
            relative = relative.Replace('\\', '/').Trim('/');
            if (relative.Split('/').Contains(".."))
                throw new ArgumentException("Path outside the data folder");
            string full = Path.GetFullPath(Path.Combine(_Root, relative));
            if (full != _Root && !full.StartsWith(_Root + Path.DirectorySeparatorChar))
                throw new ArgumentException("Path outside the data folder");
            string dir = Path.GetDirectoryName(full);
            if (!File.Exists(full) && !Directory.Exists(full) && Directory.Exists(dir))
            {
                string name = Path.GetFileName(full);
                full = Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileName(f), name, StringComparison.OrdinalIgnoreCase)) ?? full;
            }
            return full;
        }

        /// <summary>
        /// The media listing of one folder; mediaPath is relative to media/ ("" for the top).
        /// </summary>
        private string Listing(string mediaPath)
        {
            string full = Resolve("media/" + mediaPath);
            var sb = new StringBuilder();
            sb.AppendFormat("<HTML><BODY><filelist bytes_available=\"{0}\">", new DriveInfo(full).AvailableFreeSpace);
            if (mediaPath != "")
            {
                int cut = mediaPath.LastIndexOf('/');
                Entry(sb, "directory", "..", cut < 0 ? "" : mediaPath.Substring(0, cut));
            }
            string prefix = mediaPath == "" ? "" : mediaPath + "/";
            foreach (var d in Directory.GetDirectories(full).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal))
                Entry(sb, "directory", d, prefix + d);
            foreach (var f in Directory.GetFiles(full).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal))
                Entry(sb, "file", f, prefix + f);
            sb.Append("</filelist></BODY></HTML>");
            return sb.ToString();
        }

        private static void Entry(StringBuilder sb, string element, string name, string mediaPath)
        {
            sb.AppendFormat("<{0} hidden=\"false\" read_only=\"false\"><name>{1}</name><media_path>{2}</media_path></{0}>",
                element, SecurityElement.Escape(name), SecurityElement.Escape(mediaPath));
        }

        /// <summary>
        /// Query values are unescaped; a '+' stays a '+'.
        /// </summary>
        private static Dictionary<string, string> ParseQuery(string query)
        {
            var result = new Dictionary<string, string>();
            foreach (var part in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                string key = eq < 0 ? part : part.Substring(0, eq);
                result[Uri.UnescapeDataString(key)] = eq < 0 ? "" : Uri.UnescapeDataString(part.Substring(eq + 1));
            }
            return result;
        }

        private static void WriteFile(HttpListenerRequest req, string full)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            using (var fs = File.Create(full))
            {
                req.InputStream.CopyTo(fs);
            }
        }

        private static void SendFile(HttpListenerResponse res, string full)
        {
            if (!File.Exists(full))
                throw new FileNotFoundException("Not found");
            Send(res, 200, "application/octet-stream", File.ReadAllBytes(full));
        }

        private static void Send(HttpListenerResponse res, int status, string contentType, string body)
        {
            Send(res, status, contentType + "; charset=utf-8", Encoding.UTF8.GetBytes(body));
        }

        private static void Send(HttpListenerResponse res, int status, string contentType, byte[] bytes)
        {
            res.StatusCode = status;
            res.ContentType = contentType;
            res.ContentLength64 = bytes.Length;
            res.OutputStream.Write(bytes, 0, bytes.Length);
            res.Close();
        }
    }
}
