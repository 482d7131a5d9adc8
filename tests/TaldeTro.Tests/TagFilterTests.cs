/*
 * Checks that a tag filter over a mixed list of zones and commands applies the chosen tags on top
 * of the list's own base filter, and that a tag removed from the design also leaves the filter.
 * The test works on the shared DesignSettings.Current, so it resets it first.
 */
using System.Linq;
using TALDEZA.TaldeTro.Commands;
using TALDEZA.TaldeTro.Tags;
using TALDEZA.TaldeTro.Zones;
using Xunit;

namespace TALDEZA.TaldeTro.Tests
{
    public class TagFilterTests
    {
        [Fact]
        public void ShowsItemsWithAChosenTagWithinTheListsOwnFilter()
        {
            var ds = DesignSettings.Current;
            // DesignSettings.Current is shared by every test, so earlier tags or zones must be
            // cleared before counting anything.
            ds.Reset();
            var lobby = new Tag("Lobby");
            var hall = new Tag("Hall");
            ds.TagManager.Tags.Add(lobby);
            ds.TagManager.Tags.Add(hall);
            var inLobby = new Zone { Name = "A" };
            inLobby.Tags.Add(lobby);
            var inHall = new Zone { Name = "B" };
            inHall.Tags.Add(hall);
            var adHoc = new Command { IsAdHoc = true };
            adHoc.Tags.Add(lobby);
            object[] items = { inLobby, inHall, adHoc };
            // As FilterButton takes it from the commands list: ad hoc commands stay hidden.
            var filter = new TagFilterCollection(null) { BaseFilter = item => (item as Command)?.IsAdHoc != true };
            int changes = 0;
            filter.FilterNameChanged += s => changes++;

            // With no tag chosen, only the base filter applies: both zones show and the ad hoc
            // command is hidden.
            Assert.Equal(new[] { true, true, false }, items.Select(filter.Filter));
            filter.Add(lobby);
            // Choosing Lobby hides B, which carries only Hall; the ad hoc command stays hidden
            // although it has Lobby, so the base filter still decides.
            Assert.Equal(new[] { true, false, false }, items.Select(filter.Filter));

            // A tag that leaves the design (its check box goes too) leaves the filter.
            ds.TagManager.Tags.Remove(lobby);
            Assert.Empty(filter);
            Assert.Equal(new[] { true, true, false }, items.Select(filter.Filter));
            // One change from Add and one from the tag's removal gives 2.
            Assert.Equal(2, changes);
        }
    }
}
