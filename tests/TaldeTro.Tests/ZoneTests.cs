/*
 * Writes the shared design's zones into a PagingConfig element and reads them back. Local zones
 * keep their names and tags. A remote zone survives only when its group is one of the remote
 * destinations. A dummy zone keeps its type.
 */
using System.Linq;
using TALDEZA.TaldeTro.Tags;
using TALDEZA.TaldeTro.Zones;
using Xunit;

namespace TALDEZA.TaldeTro.Tests
{
    public class ZoneTests
    {
        [Fact]
        public void ZonesRoundTripAndRemoteZoneNeedsRemoteDestination()
        {
            var ds = DesignSettings.Current;
            ds.Reset();
            // Two local zones; the second keeps its default name, "Zone 2".
            ds.ZoneCount = 2;
            ds.RemoteDestinations.Clear();
            // Annex is the only remote destination, so only remote zones grouped under Annex can
            // be read back.
            ds.RemoteDestinations.Add("Annex");
            var tag = new Tag("Lobby");
            ds.TagManager.Tags.Add(tag);
            ds.Zones[0].Name = "Hall";
            ds.Zones[0].Tags.Add(tag);
            var bar = new Zone { Name = "Bar", Group = "Annex", IsLocal = false };
            bar.Tags.Add(tag);
            ds.Zones.Add(bar);
            // Gone is not a remote destination, so this zone is missing after the read.
            ds.Zones.Add(new Zone { Name = "Old", Group = "Gone", IsLocal = false });
            ds.Zones.Add(new DummyZone { Name = "big dummy", Group = "Annex", IsLocal = false });

            var saved = TestFiles.WritePagingConfig(Zone.ToXml);
            ds.ZoneCount = 2;
            Zone.FromXml(TestFiles.ReadRoot(saved));

            // The local zones come first, then Bar and the dummy zone; Old is dropped.
            Assert.Equal(new[] { "Hall", "Zone 2", "Bar", "big dummy" }, ds.Zones.Select(z => z.Name));
            Assert.Equal(tag, Assert.Single(ds.Zones[0].Tags));
            var remote = ds.Zones[2];
            Assert.Equal(("Annex", false), (remote.Group, remote.IsLocal));
            Assert.Equal(tag, Assert.Single(remote.Tags));
            Assert.IsType<DummyZone>(ds.Zones[3]);
        }
    }
}
