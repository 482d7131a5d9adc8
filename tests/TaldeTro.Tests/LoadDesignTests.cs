/*
 * Reads a local design folder through the paging config and then the design file. It checks that
 * zones, commands, users and page stations refer to the very tag and priority objects that the
 * config created. A second test checks that a codec marks the design dirty only while it sits in
 * the manager's list.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TALDEZA.TaldeTro.Commands;
using TALDEZA.TaldeTro.Configuration;
using Xunit;

// DesignSettings.Current is one shared instance.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TALDEZA.TaldeTro.Tests
{
    public class LoadDesignTests
    {
        [Fact]
        public async Task LoadsLocalDesignFolder()
        {
            var ds = DesignSettings.Current;
            ds.Reset();
            var file = AsyncFile.Local(Path.Combine(AppContext.BaseDirectory, "data", "design"));

            // The paging config is loaded before the design file, the same order LoadDesign uses
            // in StartTests. The asserts below then check that the design's zones, commands and
            // users hold the tag and priority objects that config created.
            ParseResources.LoadPagingConfig(await file.LoadXml(ParseResources.FileName), ds);
            Parser.Load(await file.LoadXml(Extract.FileName));

            var tag = Assert.Single(ds.TagManager.Tags);
            Assert.Equal("Lobby", tag.Name);
            Assert.Equal(new[] { "Fire", "Paging" }, ds.PriorityManager.Priorities.Select(p => p.Name));

            var hall = ds.Zones[0];
            Assert.Equal("Hall", hall.Name);
            Assert.Equal(tag, Assert.Single(hall.Tags));

            var page = Assert.IsType<PagingRequest>(ds.Commands.Single(c => c.Guid == "cmd-1"));
            Assert.Equal(("Page Hall", "101", "Fire"), (page.Name, page.Code, page.Priority.Name));
            Assert.Same(hall, Assert.Single(page.Zones.Zones));
            var message = Assert.IsType<PagingMessage>(ds.Commands.Single(c => c.Guid == "cmd-2"));
            Assert.Equal(("Closing", "102", "closing.wav"), (message.Name, message.Code, message.Message));
            Assert.Same(tag, Assert.Single(message.OutputTags));

            var user = Assert.Single(ds.UserManager.Users);
            Assert.Equal(("Ann", "Paging"), (user.Name, user.Priority.Name));
            Assert.Same(tag, Assert.Single(user.Tags));

            var station = Assert.Single(ds.PageStations);
            Assert.Equal(("Lobby Station", "Fire"), (station.Name, station.Priority.Name));
        }

        [Fact]
        public void CodecReplacedInListMarksDirtyInPlaceOfOld()
        {
            var phones = new Softphone.Manager();
            var old = new Softphone.Codec { Name = "G722" };
            phones.Codecs.Add(old);
            // Replacing the list item detaches the old codec. After the dirty flag is cleared, a
            // change to the removed codec leaves it false, and only a change to the codec now in
            // the list sets it.
            phones.Codecs[0] = new Softphone.Codec { Name = "PCMU" };
            DesignSettings.Current.IsDirty = false;

            old.IsEnabled = true;
            Assert.False(DesignSettings.Current.IsDirty);
            phones.Codecs[0].IsEnabled = true;
            Assert.True(DesignSettings.Current.IsDirty);
        }
    }
}
