/*
 * Runs design loading and saving over HTTP against a local CoreServer. The constructor copies
 * SampleData to a temp folder and starts the server with 0 as its port, and the tests read the
 * actual port from _Core.Port. Dispose stops the server and deletes the folder. Design, settings
 * and inventory paths go through an AsyncFile built by CoreFile, Reflect media listings go through
 * an HttpClient, and LoadDesign repeats the app's load order.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using CoreStandIn;
using TALDEZA.Common.Auth;
using TALDEZA.QSys.Discovery;
using TALDEZA.TaldeTro.Configuration;
using Xunit;

namespace TALDEZA.TaldeTro.Tests
{
    /// <summary>
    /// Starting against a Core: each test gets its own copy of the sample data and a stand-in Core
    /// that asks for Basic (User/Password) or Bearer (Token) authorization.
    /// </summary>
    public class StartTests : IDisposable
    {
        const string User = "admin";
        const string Password = "secret";
        const string Token = "token-1";
        const string DesignGuid = "1e9b0e15-69cd-4a4f-8793-016def72da05";

        /// <summary>
        /// A Guid in the folder name keeps each test's copy apart, because xUnit makes a new class
        /// instance, and so a new folder and server, for every test.
        /// </summary>
        readonly string _Folder = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid());
        readonly CoreServer _Core;

        public StartTests()
        {
            var sample = Path.Combine(AppContext.BaseDirectory, "SampleData");
            foreach (var f in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
            {
                // GetRelativePath keeps the SampleData tree layout under the test folder.
                // CreateDirectory is needed because File.Copy does not create missing folders.
                var to = Path.Combine(_Folder, Path.GetRelativePath(sample, f));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(f, to);
            }
            _Core = new CoreServer(_Folder, 0, User, Password, Token);
            _Core.Start();
        }

        public void Dispose()
        {
            _Core.Dispose();
            Directory.Delete(_Folder, true);
        }

        AsyncFile CoreFile(string password)
        {
            // Only the password varies between calls, so WrongPasswordGives401 can use the same
            // builder with a bad one.
            return new AsyncFile
            {
                WClient = new WebClient { Credentials = new NetworkCredential(User, password) },
                CommunicationMethod = new CommunicationMethod("127.0.0.1", _Core.Port),
                DesignGuid = DesignGuid
            };
        }

        /// <summary>
        /// The load order of MainControl.Load for the paging settings and UCIs.
        /// </summary>
        static async Task LoadDesign(AsyncFile file, DesignSettings ds)
        {
            // Reset comes first so the UCI test's second call reads the design afresh. The UCI
            // config is read after the paging config and before the design file.
            ds.Reset();
            ParseResources.LoadPagingConfig(await file.LoadXml(ParseResources.FileName), ds);
            ParseResources.LoadUciConfig(await file.LoadXml(ParseResources.UCIFileName), ds);
            Parser.Load(await file.LoadXml(Extract.FileName));
        }

        [Fact]
        public async Task AsyncFileRoundTripsDesignFileOnCore()
        {
            var file = CoreFile(Password);
            var doc = await file.LoadXml(Extract.FileName);
            // The Guid attribute is changed only to tell the saved copy apart from the one served
            // at first.
            doc.DocumentElement.SetAttribute("Guid", "saved");
            using (var ms = new MemoryStream())
            {
                doc.Save(ms);
                await file.Save(ms, Extract.FileName, ".xml");
            }

            Assert.Equal("saved", (await file.LoadXml(Extract.FileName)).DocumentElement.GetAttribute("Guid"));
        }

        [Fact]
        public async Task WrongPasswordGives401()
        {
            // The failed request surfaces as a WebException, whose Response is cast to
            // HttpWebResponse to read the status code.
            var ex = await Assert.ThrowsAsync<WebException>(() => CoreFile("wrong").LoadXml("/inventory"));
            Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)ex.Response).StatusCode);
        }

        [Fact]
        public async Task ReflectListsMediaAsJsonOrNull()
        {
            // Reflect requests use the Session endpoint and a Bearer header on the HttpClient
            // instead of the WebClient credentials.
            Session.Singleton.Endpoint = $"http://127.0.0.1:{_Core.Port}/";
            var client = new HttpClient();
            client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", "Bearer " + Token);
            var file = new AsyncFile { IsReflect = true, HClient = client, DesignGuid = DesignGuid };

            // The result lists file paths under the /media/media prefix rather than the folder
            // path that was asked for.
            Assert.Equal(new[] { "/media/media/Preambles/chime.wav" }, await file.LoadJsonMedia("/media/Preambles"));
            // A listing that cannot be had (here a missing folder, 404) is null, as MainControl.LoadMedia expects.
            Assert.Null(await file.LoadJsonMedia("/media/Missing"));
        }

        [Fact]
        public async Task SnmpSoftphoneAndContactsLoadAndSaveOnCore()
        {
            DesignSettings.Current.Reset();
            var file = CoreFile(Password);
            var snmp = await Snmp.Manager.Load(file);
            var phones = await Softphone.Manager.Load(file);
            var contacts = await Contacts.Manager.Load(file);
            // Load falls back to defaults on any failure, so these are values only the file has.
            Assert.Equal("admin", snmp.V3AuthUserName);
            Assert.Equal(new[] { "G722", "PCMU", "G729" }, phones.Codecs.Select(c => c.Name));
            Assert.Equal("Lobby", Assert.Single(phones.Softphones).CIDName);
            Assert.Equal(new[] { "1001", "1002" }, Assert.Single(contacts.Books).Entries.Select(e => e.Number));

            // One value changes in each manager, and each is checked after its own reload, so a
            // Save that wrote nothing would fail.
            snmp.V2Community = "private";
            phones.SIPPort = 5070;
            contacts.Books[0].Entries.RemoveAt(0);
            await snmp.Save(file);
            await phones.Save(file);
            await contacts.Save(file);

            Assert.Equal("private", (await Snmp.Manager.Load(file)).V2Community);
            Assert.Equal(5070, (await Softphone.Manager.Load(file)).SIPPort);
            Assert.Equal("1002", Assert.Single((await Contacts.Manager.Load(file)).Books[0].Entries).Number);
        }

        [Fact]
        public async Task UcisWrittenByToXmlComeBackOntoLoadedList()
        {
            var ds = DesignSettings.Current;
            var file = CoreFile(Password);
            await LoadDesign(file, ds);
            var uci = Assert.Single(ds.UciManager.UCIs);
            Assert.Equal(("Lobby Panel", "Lobby Panel.uci"), (uci.Name, uci.FileName));
            uci.IsLogonRequired = true;
            uci.AllowedUsers.Add(ds.UserManager.Users.Single(u => u.Name == "Operator"));
            uci.AllowedTags.Add(ds.TagManager.Tags.Single());

            // Extract.Save writes the priority colours (WPF), so the UCIs go into the paging
            // settings here the way it writes them.
            var doc = await file.LoadXml(Extract.FileName);
            // The existing UCIs element is removed first, so the one ToXml appends is the only one
            // read back.
            doc.DocumentElement.RemoveChild(doc.DocumentElement["UCIs"]);
            // The writer from AppendChild adds ToXml's output as the last child of the root, and
            // disposing it commits the nodes before doc.Save.
            using (var writer = doc.DocumentElement.CreateNavigator().AppendChild())
            {
                ds.UciManager.ToXml(writer);
            }
            using (var ms = new MemoryStream())
            {
                doc.Save(ms);
                await file.Save(ms, Extract.FileName, ".xml");
            }
            // Reloading rebuilds the UCI from the saved file, so the logon flag and the allowed
            // user and tag checked below come from the XML.
            await LoadDesign(file, ds);

            uci = Assert.Single(ds.UciManager.UCIs);
            Assert.Equal(("Lobby Panel.uci", true), (uci.FileName, uci.IsLogonRequired));
            Assert.Equal("Operator", Assert.Single(uci.AllowedUsers).Name);
            Assert.Equal("Lobby", Assert.Single(uci.AllowedTags).Name);
        }

        [Fact]
        public async Task SoftphoneUpdateMapsCoreStatusOntoPhones()
        {
            DesignSettings.Current.Reset();
            var phones = await Softphone.Manager.Load(CoreFile(Password));
            // The server has no status for this added phone, so after Update it shows Failed with
            // NO STATUS.
            phones.Softphones.Add(new Softphone.Softphone { Name = "Softphone-2" });
            // Update asks without credentials, of a Core that asks for them elsewhere.
            await phones.Update(new CommunicationMethod("127.0.0.1", _Core.Port));

            // Softphone-1 has an empty message, so it shows its state.
            Assert.Equal(new[] { (Softphone.PhoneState.Registered, "Registered"), (Softphone.PhoneState.Failed, "NO STATUS") },
                phones.Softphones.Select(p => (p.State, p.StatusString)));

            // With the Core gone every phone fails with the error.
            _Core.Dispose();
            await phones.Update(new CommunicationMethod("127.0.0.1", _Core.Port));
            Assert.All(phones.Softphones, p => Assert.Equal(Softphone.PhoneState.Failed, p.State));
            // The status text must differ from both texts seen while the server answered, so it
            // holds the failed request's error instead.
            Assert.DoesNotContain(phones.Softphones, p => p.StatusString == "NO STATUS" || p.StatusString == "Registered");
        }
    }
}
