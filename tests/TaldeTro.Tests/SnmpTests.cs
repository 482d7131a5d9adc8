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

            Assert.Equal(valid ? null : "Password must be at least 8 characters", m[property]);
        }
    }
}
