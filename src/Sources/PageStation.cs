/*
 * Base for the page station models: it holds the buttons plus the revert and message-length
 * settings, each raising change notification. ToXml writes one Station element, and FromXml reads
 * it back. Extra attributes for PageStation1600 are handled by a type check. The static
 * StationsToXml and StationsFromXml walk every station in DesignSettings.Current.PageStations. On
 * load, every station is reset first and then matched to XML by Guid, so stations absent from the
 * XML stay reset.
 */
using TALDEZA.TaldeTro;
using TALDEZA.TaldeTro.Commands;
using TALDEZA.TaldeTro.Configuration;
using TALDEZA.TaldeTro.EditHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;


namespace TALDEZA.TaldeTro.Sources
{
    /*
    * 
    * Common code for all the page station variants
    * 
    */

    public class PageStation : Hardware
    {
        List < PageStationButton > _Buttons = new List<PageStationButton >();
        /// <summary>
        /// The defaults for a new station are revert to button A, no revert on execute, no revert
        /// timeout and the MessageLength120Seconds length. The fields are nullable so a multi-edit
        /// Value can hold null for mixed values.
        /// </summary>
        Nullable<RevertOptions> _RevertOption = RevertOptions.ButtonA;
        Nullable<bool> _RevertOnExecute = false;
        Nullable<TimeOut> _RevertATimeOut = TimeOut.None;
        Nullable<MaxMessageLength> _MaxMessageLength = TALDEZA.TaldeTro.MaxMessageLength.MessageLength120Seconds;

        public PageStation()
        {
        }

        /// <summary>
        /// Buttons are named by letter: a buttonCount of 8 gives "Button A" through "Button H". The
        /// parameterless constructor creates no buttons and attaches no change tracking.
        /// </summary>
        public PageStation(int buttonCount) 
        {
            for (var n = 0; n < buttonCount; ++n )
            {
                _Buttons.Add(new PageStationButton() { Name = string.Format("Button {0}", (char)('A' + n)) });
            }

            // Track changes to the buttons
            foreach (var button in _Buttons )
            {
                // Any change to a button marks the design dirty, unless BlockUpdates is set.
                button.PropertyChanged += (s, e) =>
                {
                    if (!BlockUpdates)
                    {
                        DesignSettings.Current.IsDirty = true;
                    }
                };
            }
        }

        protected virtual string Model
        {
            get { return "PS"; }
        }


        public List < PageStationButton > Buttons
        {
            get { return _Buttons; }
        }

        public override void Reset()
        {
            foreach (var b in _Buttons )
            {
                // Reset clears commands back to Command.Empty but keeps the legends.
                b.Command = Command.Empty;
            }

            base.Reset();
        }

        // For editing
        public virtual bool IsLogonAvailable
        {
            get { return false; }
        }

        public virtual bool IsButtonLegendAvailable
        {
            get { return false; }
        }


        public Nullable<RevertOptions> RevertOption
        {
            get { return _RevertOption; }
            set
            {
                if (_RevertOption != value)
                {
                    _RevertOption = value;
                    OnPropertyChanged("RevertOption");
                }
            }
        }

        public Nullable<bool> RevertOnExecute
        {
            get { return _RevertOnExecute; }
            set
            {
                if (_RevertOnExecute != value)
                {
                    _RevertOnExecute = value;
                    OnPropertyChanged("RevertOnExecute");
                }
            }
        }

        public Nullable<TimeOut> RevertATimeOut
        {
            get { return _RevertATimeOut; }
            set
            {
                if (_RevertATimeOut != value)
                {
                    _RevertATimeOut = value;
                    OnPropertyChanged("RevertATimeOut");
                }
            }
        }

        public Nullable<MaxMessageLength> MaxMessageLength
        {
            get { return _MaxMessageLength; }
            set
            {
                if (_MaxMessageLength != value)
                {
                    _MaxMessageLength = value;
                    OnPropertyChanged("MaxMessageLength");
                }
            }
        }

        public virtual void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Station");
            // Model is overridden by each subclass, so the Type attribute carries that model's
            // CodeModel.
            writer.WriteAttributeString("Type", Model);
            writer.WriteAttributeString("Name", Name);
            writer.WriteAttributeString("Guid", Guid);

            if (Priority != null)
            {
                // The priority is written by Guid, and only when one is set.
                writer.WriteAttributeString("Priority", Priority.Guid);
            }

            writer.SetAttribute("IsPriorityOverridden", IsPriorityOverridden);

            writer.SetAttributeEnum("RevertOption", RevertOption);
            writer.SetAttribute("RevertOnExecute", RevertOnExecute);
            // RevertATimeOut and MaxMessageLength must hold values here, because casting a null
            // Nullable throws InvalidOperationException.
            writer.SetAttribute("RevertATimeout", (int) RevertATimeOut);
            writer.SetAttribute("MaxMessageLength", (int) MaxMessageLength);

            if (this is PageStation1600)
            {
                var ps = this as PageStation1600;
                writer.SetAttribute("LogoffTimeout", (int) ps.LogoffTimeOut);              
                writer.SetAttribute("RequireLogon", ps.IsLogonRequired );
                writer.SetAttribute("LimitAvailableCommands", ps.LimitAvailableCommands);
                writer.SetAttribute("LimitAvailableUsers", ps.LimitAvailableUsers);
            }

            writer.WriteStartElement("Buttons");
            for (var n = 0; n < Buttons.Count; ++n)
            {
                var b = Buttons[n];

                writer.WriteStartElement("Button");
                // The Index is 1-based, and ParseButtons subtracts 1 to map it back.
                writer.SetAttribute("Index", n + 1);
                if (b.Legend != null)
                {
                    writer.WriteAttributeString("Legend", b.Legend);
                }

                // Command.Empty writes no Command element at all. A null command writes a Command
                // element without a Guid.
                if (b.Command != Command.Empty)
                {
                   writer.WriteStartElement("Command");
                   if (b.Command != null)
                   {
                       writer.WriteAttributeString("Guid", b.Command.Guid);
                   }
                   writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            if (this is PageStation1600)
            {
                var ps = this as PageStation1600;

                // Available commands and users are written after the Buttons element, still inside
                // Station.
                Extract.ExtractAvailableCommands(writer, ps);
                Extract.ExtractAvailableUsers(writer, ps.AllowedUsers, ps.AllowedTags);
            }

            writer.WriteEndElement();
        }

        public void ParseButtons(XmlElement psEl)
        {
            // ToDictionary throws ArgumentException if two commands share a Guid.
            var commandLkup = DesignSettings.Current.Commands.ToDictionary(c => c.Guid);

            foreach (XmlElement buttonEl in psEl.SelectNodes("Buttons/Button"))
            {
                var index = buttonEl.GetAttributeInt("Index");
                // Out-of-range indexes are skipped: Index 0, or Index 9 on an eight-button
                // station, is ignored.
                if (index > 0 && index <= Buttons.Count)
                {
                    if (buttonEl.HasAttribute("Legend"))
                    {
                        Buttons[index - 1].Legend = buttonEl.GetAttribute("Legend");
                    }

                    var commandElement = buttonEl.SelectSingleNode("Command") as XmlElement;
                    Command c;
                    // A Guid that matches no known command leaves the button's current command in
                    // place.
                    if (commandElement != null && commandLkup.TryGetValue(commandElement.GetAttribute("Guid"), out c))
                    {
                        Buttons[index - 1].Command = c;
                    }
                }
            }
        }

        public virtual void FromXml(XmlElement psEl)
        {
            ParseButtons(psEl);

            // When RevertOption is absent, RevertOnExecute is not read and keeps its current
            // value.
            if (!psEl.HasAttribute("RevertOption"))
            {
                RevertOption = RevertOptions.ButtonA;
            }
            else
            {
                RevertOnExecute = psEl.GetAttributeBool("RevertOnExecute");
                RevertOption = psEl.GetAttributeEnum < RevertOptions>("RevertOption");
            }

            RevertATimeOut = (TimeOut)psEl.GetAttributeInt("RevertATimeout");
            MaxMessageLength = (MaxMessageLength)psEl.GetAttributeInt("MaxMessageLength");

            IsPriorityOverridden = psEl.GetAttributeBool("IsPriorityOverridden");
            // The priority is resolved against the PriorityManager's dictionary.
            Priority = Parser.GetPriority(psEl, DesignSettings.Current.PriorityManager.PriorityDict);
        }

        public static void StationsToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Sources");
            foreach (var s in DesignSettings.Current.PageStations)
            {
                s.ToXml(writer);
            }
            writer.WriteEndElement();
        }


        public static void StationsFromXml(XmlElement root)
        {
            // Every station is reset first, so one with no Station element ends up with default
            // buttons.
            foreach (var s in DesignSettings.Current.PageStations)
            {
                s.Reset();
            }

            var stationLkup = DesignSettings.Current.PageStations.ToDictionary(p => p.Guid);

            foreach (XmlElement psEl in root.SelectNodes("Sources/Station"))
            {
                PageStation ps;
                // A Station element whose Guid matches no existing station is skipped.
                if (stationLkup.TryGetValue(psEl.GetAttribute("Guid"), out ps))
                {
                    ps.FromXml(psEl);
                }
            }
        }
    }
}
