using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml;
using Newtonsoft.Json;
using TALDEZA.Common.Auth;
using TALDEZA.QSys.Discovery;

namespace TALDEZA.TaldeTro
{
    /// <summary>
    /// Reads and writes the files of a design: in a local folder (IsLocal), on a Core through
    /// WClient, or through Reflect with HClient against Session.Singleton.Endpoint. Names may
    /// start with "/"; errors (WebException, HttpRequestException, IOException) reach the caller,
    /// but for LoadJsonMedia.
    /// </summary>
    public class AsyncFile
    {
        public WebClient WClient { get; set; }
        public HttpClient HClient { get; set; }
        public string LocalPath { get; set; }
        public bool IsLocal { get; set; }
        public bool IsReflect { get; set; }
        public CommunicationMethod CommunicationMethod { get; set; }
        public string DesignGuid { get; set; }

        public static AsyncFile Local(string folder)
        {
            return new AsyncFile { LocalPath = folder, IsLocal = true };
        }

        /// <summary>
        /// A name without an extension gets ".xml".
        /// </summary>
        public async Task<XmlDocument> LoadXml(string name)
        {
            if (Path.GetExtension(name) == "")
            {
                name += ".xml";
            }
            var doc = new XmlDocument();
            using (var s = await Load(name))
            {
                doc.Load(s);
            }
            return doc;
        }

        public async Task<Stream> Load(string name)
        {
            if (IsLocal)
            {
                return File.OpenRead(Path.Combine(LocalPath, name.TrimStart('/')));
            }
            if (IsReflect)
            {
                return new MemoryStream(await HClient.GetByteArrayAsync(ReflectUri("designs/" + DesignGuid + "/" + name.TrimStart('/'))));
            }
            return new MemoryStream(await WClient.DownloadDataTaskAsync(CommunicationMethod.MakeUri(string.Format("/designs/{0}/{1}", DesignGuid, name.TrimStart('/')))));
        }

        /// <summary>
        /// Writes the whole stream, whatever its position, to name + ext.
        /// </summary>
        public async Task Save(Stream stream, string name, string ext = "")
        {
            var data = new MemoryStream();
            stream.Position = 0;
            await stream.CopyToAsync(data);
            byte[] bytes = data.ToArray();
            string file = name.TrimStart('/') + ext;

            if (IsLocal)
            {
                File.WriteAllBytes(Path.Combine(LocalPath, file), bytes);
            }
            else if (IsReflect)
            {
                var response = await HClient.PutAsync(ReflectUri("designs/" + DesignGuid + "/" + file), new ByteArrayContent(bytes));
                response.EnsureSuccessStatusCode();
            }
            else
            {
                UriBuilder ub = CommunicationMethod.UriBuilder("cgi-bin/settings_put");
                ub.Query = string.Format("design_code={0}&file=/{1}", DesignGuid, file);
                await WClient.UploadDataTaskAsync(ub.Uri, "PUT", bytes);
            }
        }

        /// <summary>
        /// Reflect only: the media paths under dir, as the JSON list the endpoint returns; null
        /// when the listing cannot be had (an error status, no network, a time-out).
        /// </summary>
        public async Task<List<string>> LoadJsonMedia(string dir)
        {
            string json;
            try
            {
                json = await HClient.GetStringAsync(ReflectUri("api/v0/media?dir=" + Uri.EscapeDataString(dir)));
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                return null;
            }
            return JsonConvert.DeserializeObject<List<string>>(json);
        }

        private static Uri ReflectUri(string path)
        {
            return new Uri(Session.Singleton.Endpoint + path);
        }
    }
}
