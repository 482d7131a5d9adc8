/*
 * Checks the SNMP manager. Each v3 password must report an error through the indexer when it is
 * under eight characters, tested at seven and at zero. An empty snmp.json must load with the
 * default v2 community.
 */
using System.IO;
using System.Threading.Tasks;
using TALDEZA.TaldeTro.Snmp;
using Xunit;

namespace TALDEZA.TaldeTro.Tests
{
    public class SnmpTests
    {
        [Theory]
        [InlineData("V3AuthPassword", "passwor", false)]
        [InlineData("V3AuthPassword", "password", true)]
        [InlineData("V3PrivPassword", "", false)]
        [InlineData("V3PrivPassword", "password", true)]
        public void V3PasswordsNeedEightCharacters(string property, string password, bool valid)
        {
            DesignSettings.Current.Reset();
            var m = new Snmp.Manager { V3AuthPassword = password, V3PrivPassword = password };

            // Both passwords get the row's value, but the indexer is asked only for the one the
            // row names, and null there means valid.
            Assert.Equal(valid ? null : "Password must be at least 8 characters", m[property]);
        }

        [Fact]
        public async Task EmptySettingsFileLoadsDefaults()
        {
            // An interrupted save can leave snmp.json empty.
            DesignSettings.Current.Reset();
            var dir = TestFiles.NewDesignFolder();
            File.WriteAllText(Path.Combine(dir, "settings", "snmp.json"), "");

            var m = await Snmp.Manager.Load(AsyncFile.Local(dir));

            Assert.Equal("public", m?.V2Community);
        }
    }
}
