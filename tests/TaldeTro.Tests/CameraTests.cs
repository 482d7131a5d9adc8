using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using TALDEZA.TaldeTro.Camera;
using Xunit;

namespace TALDEZA.TaldeTro.Tests
{
    public class CameraTests
    {
        [Fact]
        public async Task SettingsRoundTripThroughCameraJson()
        {
            DesignSettings.Current.Reset();
            var dir = TestFiles.NewDesignFolder();
            File.Copy(Path.Combine(AppContext.BaseDirectory, "data", "camera", "settings", "camera.json"), Path.Combine(dir, "settings", "camera.json"));
            var file = AsyncFile.Local(dir);

            var m = await Camera.Manager.Load(file);
            // A stored block means manual multicast; a primary of None falls back to 1280x720.
            Assert.Equal((false, "239.1.1.0", Resolution.Resolution1280x720), (m.IsAutoMulticast, m.MulticastAddressBlock, m.PrimaryResolution));

            m.IsAutoMulticast = true;
            m.UserName = "admin";
            await m.Save(file);
            m = await Camera.Manager.Load(file);

            Assert.Equal((true, "", "admin"), (m.IsAutoMulticast, m.MulticastAddressBlock, m.UserName));
            Assert.Equal((Resolution.Resolution1280x720, Resolution.Resolution320x180, FrameRate.Rate50Hz), (m.PrimaryResolution, m.SecondaryResolution, m.CameraFrameRate));
        }

        [Fact]
        public async Task FirmwareStatusIsReadFromLoadedDesign()
        {
            DesignSettings.Current.Reset();
            await Camera.Manager.Load(AsyncFile.Local(Path.Combine(AppContext.BaseDirectory, "data", "camera")));

            var status = (await Camera.Manager.LoadFirmwareStatus())["Cam-1"];

            Assert.Equal(("Upgrading", "1.0.0 -> 1.1.0", true), (status.status, status.friendly_version, status.is_upgrading));
        }

        [Fact]
        public async Task FirmwareVersionChangeAnnouncesShownVersion()
        {
            DesignSettings.Current.Reset();
            await Camera.Manager.Load(AsyncFile.Local(Path.Combine(AppContext.BaseDirectory, "data", "camera")));
            var status = (await Camera.Manager.LoadFirmwareStatus())["Cam-1"];
            var changed = new List<string>();
            status.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // The upgrade dialog copies a newer status onto its row; its Version column shows friendly_version.
            status.version_current = "1.1.0";

            Assert.Contains("friendly_version", changed);
        }
    }
}
