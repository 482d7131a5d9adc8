/*
 * Checks softphone setup. DefaultExtract merges the design's phones into a copied qtel_config.xml,
 * and the interface choices offered depend on the Core model.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TALDEZA.TaldeTro.Softphone;
using Xunit;

namespace TALDEZA.TaldeTro.Tests
{
    public class SoftphoneTests
    {
        [Fact]
        public async Task DefaultExtractMergesDesignPhonesWithSavedFile()
        {
            DesignSettings.Current.Reset();
            var dir = TestFiles.NewDesignFolder();
            File.Copy(Path.Combine(AppContext.BaseDirectory, "data", "softphone", "settings", "qtel_config.xml"), Path.Combine(dir, "settings", "qtel_config.xml"));
            var design = new List<Softphone.Softphone>
            {
                new Softphone.Softphone { Guid = "new", Name = "Dock" },
                new Softphone.Softphone { Guid = "kept", Name = "Lobby 2" },
            };

            // After the merge, the phone with Guid kept comes first with user 1001 and the new
            // phone follows with DefaultUser. The codecs follow Codec.List in order, and
            // HasContacts is set.
            Softphone.Manager.DefaultExtract(dir, design, true, false);

            var m = await Softphone.Manager.Load(AsyncFile.Local(dir));
            Assert.Equal(new[] { ("kept", "Lobby 2", "1001"), ("new", "Dock", "DefaultUser") }, m.Softphones.Select(p => (p.Guid, p.Name, p.UserName)));
            Assert.Equal(Codec.List.Select(c => c.Name), m.Codecs.Select(c => c.Name));
            Assert.True(m.HasContacts);
        }

        [Theory]
        [InlineData("Core250i", "LAN A,LAN B/AUX")]
        [InlineData("Core8", "LAN A,LAN B,AUX A,AUX B")]
        public void InterfaceChoicesFollowCoreModel(string model, string labels)
        {
            DesignSettings.Current.Reset();
            DesignSettings.Current.CoreModel = model;

            // Core250i offers three choices, with LAN B and AUX sharing one, while Core8 offers
            // four separate ones.
            Assert.Equal(labels, string.Join(",", Softphone.Manager.InterfaceChoices.Select(c => c.Label)));
        }
    }
}
