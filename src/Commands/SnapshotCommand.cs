/*
 * A command that loads an external-controls snapshot with a value and a ramp time, and produces
 * its description and its XML form. Every property change also raises Description and
 * SimpleDescription, so displayed text follows edits. The snapshot is stored in XML by name and
 * looked up again among the current design's snapshots when the XML is read back.
 */
using TALDEZA.TaldeTro.ExternalControls;
using TALDEZA.TaldeTro.Tags;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace TALDEZA.TaldeTro.Commands
{
    public class SnapshotCommand : Command
    {
        /// <summary>
        /// Each new command starts on the first snapshot in the current design, or null if there
        /// are none; DesignSettings.Current must exist when the command is created.
        /// </summary>
        private Snapshot _Snapshot = DesignSettings.Current.ExternalControls.Snapshots.FirstOrDefault();
        /// <summary>
        /// New commands default to a value of 1 and a ramp time of 0.
        /// </summary>
        private int? _Value = 1;
        private double? _RampTime = 0;
        #region Constructors
        public SnapshotCommand()
        {
            _Name = string.Format("New Snapshot Command");
        }
        #endregion
        #region Properties
        public override string Grouping
        {
            get
            {
                return "Snapshot Load";
            }
        }
        /// <summary>
        /// Overridden so that every property change, including changes raised by the base class,
        /// also refreshes the two description texts.
        /// </summary>
        protected override void OnPropertyChanged(string propName)
        {
            base.OnPropertyChanged(propName);
            _OnPropertyChanged("Description");
            _OnPropertyChanged("SimpleDescription");
        }
        public Snapshot Snapshot
        {
            get
            {
                return _Snapshot;
            }
            set
            {
                if (_Snapshot != value)
                {
                    _Snapshot = value;
                    OnPropertyChanged("Snapshot");
                }
            }
        }
        public int? Value
        {
            get
            {
                return _Value;
            }
            set
            {
                if (_Value != value)
                {
                    _Value = value;
                    OnPropertyChanged("Value");
                }
            }
        }
        public double? RampTime
        {
            get
            {
                return _RampTime;
            }
            set
            {
                if (_RampTime != value)
                {
                    _RampTime = value;
                    OnPropertyChanged("RampTime");
                }
            }
        }
        public override string Description
        {
            get
            {
                // For example, snapshot "Stage" with value 1 and ramp 2.5 reads "Load Snapshot
                // 'Stage':1 over 2.5 seconds".
                if (this.Snapshot != null)
                    return string.Format("Load Snapshot '{0}':{1} over {2} seconds", Snapshot.Name, Value, RampTime);
                return "No snapshot selected";
            }
        }
        #endregion
        #region Serialization
        public static string XmlName = "SnapshotCommand";
        public override void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlName);
            writer.SetAttribute("RampTime", RampTime);
            writer.SetAttribute("Value", Value);
            // The snapshot is written by name only, and the attribute is left out when no snapshot
            // is set or it has no name.
            if (Snapshot != null && Snapshot.Name != null)
            {
                writer.SetAttribute("Snapshot", Snapshot.Name);
            }
            writer.WriteEndElement();
        }

        public override void FromXml(XmlElement cmdEl, Dictionary<string, Tag> tags)
        {
            this.RampTime = cmdEl.GetAttributeDouble("RampTime");
            this.Value = cmdEl.GetAttributeInt("Value");
            var name = cmdEl.GetAttribute("Snapshot");
            // The name is resolved against the snapshots present now; with no match Snapshot
            // becomes null, and Description shows "No snapshot selected".
            this.Snapshot = DesignSettings.Current.ExternalControls.Snapshots.FirstOrDefault(ex => ex.Name == name);
            base.FromXml(cmdEl, tags);
        }
        #endregion
    }
}
