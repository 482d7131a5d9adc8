using System;
using System.Linq;
using System.Text;
using System.Xml;
using TALDEZA.TaldeTro.Commands;
using TALDEZA.TaldeTro.ExternalControls;
using TALDEZA.TaldeTro.Tags;
using Xunit;

namespace TALDEZA.TaldeTro.Tests
{
    public class CommandTests
    {
        static string Save()
        {
            var sb = new StringBuilder();
            using (var writer = XmlWriter.Create(sb))
            {
                writer.WriteStartElement("PagingConfig");
                Command.CommandsToXml(writer);
                writer.WriteEndElement();
            }
            return sb.ToString();
        }

        static XmlElement Load(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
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
            Command.CommandsFromXml(Load(saved));
            // A second load of the same file adds no duplicates.
            Command.CommandsFromXml(Load(saved));

            Assert.Equal(commands.Select(c => c.GetType()), ds.Commands.Select(c => c.GetType()));
            Assert.Equal(saved, Save());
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
