using System;
using System.Linq;
using TALDEZA.TaldeTro.Commands;
using TALDEZA.TaldeTro.ExternalControls;
using TALDEZA.TaldeTro.Tags;
using TALDEZA.TaldeTro.Zones;
using Xunit;

namespace TALDEZA.TaldeTro.Tests
{
    public class CommandTests
    {
        static string Save()
        {
            return TestFiles.WritePagingConfig(Command.CommandsToXml);
        }

        [Fact]
        public void EachKindRoundTripsThroughPagingConfig()
        {
            var ds = DesignSettings.Current;
            ds.Reset();
            ds.ZoneCount = 2;
            var tag = new Tag("Lobby");
            ds.TagManager.Tags.Add(tag);
            ds.ExternalControls.Controls.Clear();
            ds.ExternalControls.Controls.Add(new ExternalControl { Name = "Gain", Type = ExternalControlType.Value });
            ds.ExternalControls.Snapshots.Clear();
            ds.ExternalControls.Snapshots.Add(new Snapshot { Name = "Stage", Count = 2 });
            var fire = ds.PriorityManager.Priorities[0];

            var request = new PagingRequest { Name = "Page", IsPriorityOverridden = true, Priority = fire, QueueingMode = QueueingMode.Live, Preamble = "chime.wav", PreambleGain = -3 };
            request.Zones.Zones.Add(ds.Zones[1]);
            request.Tags.Add(tag);
            var message = new PagingMessage { Message = "fire.wav", MessagePriority = fire, Gain = -6, MessageMode = MessageMode.Looped };
            message.OutputTags.Add(tag);
            var bgm = new PagingBgmRoute { BgmInput = 3 };
            bgm.Zones.Zones.Add(ds.Zones[0]);
            var aux = new PagingAuxRoute { AuxInput = 2, BgmEffect = BgmEffect.Duck };
            aux.Zones.Zones.Add(ds.Zones[1]);
            var control = new ControlCommand { Value = 5, RampTime = 2, StringValue = "x", BoolValue = BoolValues.On };
            var snapshot = new SnapshotCommand { Value = 2, RampTime = 1.5 };
            Command[] commands = { request, message, bgm, aux, control, snapshot };
            foreach (var cmd in commands)
            {
                cmd.IsAdHoc = false;
                ds.Commands.Add(cmd);
            }

            var saved = Save();
            ds.Commands.Clear();
            Command.CommandsFromXml(TestFiles.ReadRoot(saved));
            // A second load of the same file adds no duplicates.
            Command.CommandsFromXml(TestFiles.ReadRoot(saved));

            Assert.Equal(commands.Select(c => c.GetType()), ds.Commands.Select(c => c.GetType()));
            Assert.Equal(saved, Save());
        }

        [Fact]
        public void RouteEditsAreWrittenAndReadBack()
        {
            var ds = DesignSettings.Current;
            ds.Reset();
            ds.ZoneCount = 2;
            ds.BgmCount = 2;
            var bgmA = new PagingBgmRoute { BgmInput = 1, IsAdHoc = false };
            var bgmB = new PagingBgmRoute { BgmInput = 0, IsAdHoc = false };
            var aux = new PagingAuxRoute { IsAdHoc = false };
            foreach (var cmd in new Command[] { bgmA, bgmB, aux })
            {
                ds.Commands.Add(cmd);
            }

            // As CommandEditDialog edits two routes at once: differing inputs are mixed (null).
            var bgmEdit = Assert.IsType<MultiEditPagingBgmRoute>(MultiEditCommand.GetEditCommand(new Command[] { bgmA, bgmB }));
            Assert.Null(bgmEdit.Value.BgmInput);
            Assert.Equal(new[] { ("Off", 0), ("BGM 1", 1), ("BGM 2", 2) }, bgmEdit.BgmChoices.Select(c => (c.Label, c.Index)));
            bgmEdit.Value.BgmInput = bgmEdit.BgmChoices.Last().Index;
            bgmEdit.OutputSpecs.OfType<ZoneSpec>().First().IsSelected = true;
            bgmEdit.Apply();
            var auxEdit = Assert.IsType<MultiEditPagingAuxRoute>(MultiEditCommand.GetEditCommand(aux));
            auxEdit.Value.AuxInput = 3;
            auxEdit.Value.BgmEffect = BgmEffect.Duck;
            auxEdit.OutputSpecs.OfType<ZoneSpec>().Last().IsSelected = true;
            auxEdit.Apply();

            var saved = Save();
            ds.Commands.Clear();
            Command.CommandsFromXml(TestFiles.ReadRoot(saved));

            Assert.Equal(new[] { (2, "Zone 1"), (2, "Zone 1") },
                ds.Commands.OfType<PagingBgmRoute>().Select(r => (r.BgmInput.Value, r.Zones.Zones.Single().Name)));
            var route = ds.Commands.OfType<PagingAuxRoute>().Single();
            Assert.Equal((3, BgmEffect.Duck, "Zone 2"), (route.AuxInput.Value, route.BgmEffect.Value, route.Zones.Zones.Single().Name));
        }

        [Fact]
        public void EditOfRequestsSharingNothingKeepsEachOwnValues()
        {
            var ds = DesignSettings.Current;
            ds.Reset();
            ds.ZoneCount = 2;
            var a = new PagingRequest { PreambleGain = -3 };
            a.Zones.Zones.Add(ds.Zones[0]);
            var b = new PagingRequest { PreambleGain = -6 };
            b.Zones.Zones.Add(ds.Zones[1]);

            // As CommandEditDialog's Ok does: differing outputs and gains are mixed.
            var edit = Assert.IsType<MultiEditPagingRequest>(MultiEditCommand.GetEditCommand(new Command[] { a, b }));
            edit.Validate();
            edit.Apply();

            Assert.Equal(new[] { (-3.0, "Zone 1"), (-6.0, "Zone 2") }, new[] { a, b }.Select(r => (r.PreambleGain, r.Zones.Zones.Single().Name)));
        }

        [Fact]
        public void CloneGetsNewGuid()
        {
            DesignSettings.Current.Reset();
            var cmd = new PagingMessage { Name = "Closing" };
            DesignSettings.Current.Commands.Add(cmd);

            var clone = cmd.Clone();

            Assert.IsType<PagingMessage>(clone);
            Assert.Equal((cmd.Name, cmd.Code), (clone.Name, clone.Code));
            Assert.NotEqual(cmd.Guid, clone.Guid);
        }

        [Fact]
        public void NewCodeTakesLowestFreeNumberFrom100()
        {
            DesignSettings.Current.Reset();
            foreach (var code in new[] { "100", "101", "103" })
            {
                DesignSettings.Current.Commands.Add(new Command { Code = code });
            }

            Assert.Equal("102", new PagingRequest().Code);
        }
    }
}
