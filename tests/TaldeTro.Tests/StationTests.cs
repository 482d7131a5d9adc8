/*
 * Checks page stations. Their settings are written into a paging config and read back onto freshly
 * made stations with the same Guids. Multi-edit must refuse a logon station with limited users and
 * no allowed user, and must apply only the values the stations share or the editor sets.
 * SaveStations writes the stations with StationsToXml and returns the root element of what was
 * written.
 */
using System;
using System.Xml;
using TALDEZA.TaldeTro.Commands;
using TALDEZA.TaldeTro.Security;
using TALDEZA.TaldeTro.Sources;
using TALDEZA.TaldeTro.Tags;
using Xunit;

namespace TALDEZA.TaldeTro.Tests
{
    public class StationTests
    {
        static XmlElement SaveStations()
        {
            return TestFiles.ReadRoot(TestFiles.WritePagingConfig(PageStation.StationsToXml));
        }

        [Fact]
        public void StationsRoundTripThroughPagingConfig()
        {
            var ds = DesignSettings.Current;
            ds.Reset();
            var cmd = new Command { Name = "Page" };
            ds.Commands.Add(cmd);
            var tag = new Tag("Lobby");
            ds.TagManager.Tags.Add(tag);
            var ann = new User { Name = "Ann" };
            ds.UserManager.Users.Add(ann);
            // The first priority is kept to check below that the station gets back the same
            // object.
            var fire = ds.PriorityManager.Priorities[0];

            var desk = new PageStation400
            {
                Guid = "s1", Priority = fire, IsPriorityOverridden = true, RevertOption = RevertOptions.ButtonC,
                RevertOnExecute = true, RevertATimeOut = TimeOut.Seconds30, MaxMessageLength = MaxMessageLength.MessageLength60Seconds,
            };
            // Only buttons 1 and 2 are set, so the read-back can show unset buttons returning as
            // Command.Empty with null legends.
            desk.Buttons[1].Command = cmd;
            desk.Buttons[2].Legend = "Fire";
            var keypad = new PageStation1600
            {
                Guid = "s2", IsLogonRequired = true, LimitAvailableUsers = true, LimitAvailableCommands = true, LogoffTimeOut = TimeOut.Minutes5,
            };
            keypad.AllowedUsers.Add(ann);
            keypad.AllowedTags.Add(tag);
            keypad.AvailableCommands.Add(cmd);
            ds.PageStations.Add(desk);
            ds.PageStations.Add(keypad);
            var root = SaveStations();

            // A load makes the stations anew from the design's resources, then reads their settings.
            ds.PageStations.Clear();
            // The new stations carry only their Guid and are in ds.PageStations before
            // StationsFromXml runs. The asserts below show every saved setting coming back onto
            // these objects.
            desk = new PageStation400 { Guid = "s1" };
            keypad = new PageStation1600 { Guid = "s2" };
            ds.PageStations.Add(desk);
            ds.PageStations.Add(keypad);
            PageStation.StationsFromXml(root);

            Assert.Same(fire, desk.Priority);
            Assert.True(desk.IsPriorityOverridden);
            Assert.Equal(RevertOptions.ButtonC, desk.RevertOption);
            Assert.True(desk.RevertOnExecute);
            Assert.Equal(TimeOut.Seconds30, desk.RevertATimeOut);
            Assert.Equal(MaxMessageLength.MessageLength60Seconds, desk.MaxMessageLength);
            // ConvertAll maps the buttons in order: only button 1 had a command, and the rest read
            // back as Command.Empty.
            Assert.Equal(new[] { Command.Empty, cmd, Command.Empty, Command.Empty }, desk.Buttons.ConvertAll(b => b.Command));
            Assert.Equal(new[] { null, null, "Fire", null }, desk.Buttons.ConvertAll(b => b.Legend));

            Assert.True(keypad.IsLogonRequired);
            Assert.True(keypad.LimitAvailableUsers);
            Assert.True(keypad.LimitAvailableCommands);
            Assert.Equal(TimeOut.Minutes5, keypad.LogoffTimeOut);
            Assert.Same(ann, Assert.Single(keypad.AllowedUsers));
            Assert.Same(tag, Assert.Single(keypad.AllowedTags));
            Assert.Same(cmd, Assert.Single(keypad.AvailableCommands));
        }

        [Fact]
        public void ValidateRefusesLogonStationWithNoAllowedUser()
        {
            var ds = DesignSettings.Current;
            ds.Reset();
            var ann = new User { Name = "Ann" };
            ds.UserManager.Users.Add(ann);
            var keypad = new PageStation1600 { IsLogonRequired = true, LimitAvailableUsers = true };

            var edit = (MultiEditPageStation16)MultiEditHardware.Get(new[] { keypad });
            // A station that requires logon with limited users but no allowed user makes Validate
            // throw a plain Exception.
            Assert.Throws<Exception>(() => edit.Validate());

            // Mixed logon settings leave each station's own to decide.
            edit = (MultiEditPageStation16)MultiEditHardware.Get(new[] { keypad, new PageStation1600() });
            Assert.Null(edit.Value.IsLogonRequired);
            // Validate still throws, because the keypad that requires logon has no allowed user.
            Assert.Throws<Exception>(() => edit.Validate());

            // UserSpecs holds one entry, for Ann, the only user. Selecting it and applying adds
            // her to the keypad's AllowedUsers.
            var annSpec = Assert.IsType<UserSpec>(Assert.Single(edit.UserSpecs));
            annSpec.IsSelected = true;
            edit.Validate();
            edit.Apply();
            Assert.Same(ann, Assert.Single(keypad.AllowedUsers));
        }

        [Fact]
        public void MultiEditAppliesSharedValueAndKeepsMixedOnes()
        {
            var ds = DesignSettings.Current;
            ds.Reset();
            var cmd = new Command { Name = "Page" };
            ds.Commands.Add(cmd);
            var a = new PageStation400 { Priority = ds.PriorityManager.Priorities[0] };
            var b = new PageStation400 { Priority = ds.PriorityManager.Priorities[1] };
            a.Buttons[0].Command = cmd;
            b.Buttons[0].Command = cmd;
            a.Buttons[1].Command = cmd;

            var edit = (MultiEditPageStation<PageStation400>)MultiEditHardware.Get(new PageStation[] { a, b });
            // The priorities differ between a and b, so the shared value is null. Button 0 has the
            // same command on both, so it shows, while button 1 is set only on a, so it is null.
            Assert.Null(edit.Value.Priority);
            Assert.Same(cmd, edit.Value.Buttons[0].Command);
            Assert.Null(edit.Value.Buttons[1].Command);

            edit.Value.MaxMessageLength = MaxMessageLength.MessageLength60Seconds;
            edit.Value.Buttons[2].Command = cmd;
            // Apply writes the two values set on Value to both stations and leaves the mixed,
            // untouched priority and button 1 as each station had them.
            edit.Apply();

            Assert.All(new[] { a, b }, s => Assert.Equal(MaxMessageLength.MessageLength60Seconds, s.MaxMessageLength));
            Assert.All(new[] { a, b }, s => Assert.Same(cmd, s.Buttons[2].Command));
            Assert.Same(ds.PriorityManager.Priorities[0], a.Priority);
            Assert.Same(ds.PriorityManager.Priorities[1], b.Priority);
            Assert.Same(cmd, a.Buttons[1].Command);
            // Button 1 on b was never set and stays Command.Empty, so a mixed null in the editor
            // is not written back as a command.
            Assert.Same(Command.Empty, b.Buttons[1].Command);
        }
    }
}
