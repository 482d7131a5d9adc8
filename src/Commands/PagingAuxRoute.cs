/*
 * A paging command that routes an aux input to the destinations kept by the base class and sets an
 * effect on BGM. Both settings are nullable and raise a change notice only when the value really
 * changes. Through the base override, each notice also refreshes the description texts. ToXml
 * writes an AuxRoute element with Input, BgmEffect and the shared destinations block. FromXml
 * reads the same attributes, then the destinations, then the base fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml;
using TALDEZA.TaldeTro.Configuration;
using TALDEZA.TaldeTro.Priorities;
using TALDEZA.TaldeTro.Tags;
using System.Xml.Serialization;
using TALDEZA.TaldeTro.Zones;

namespace TALDEZA.TaldeTro.Commands
{
    public class PagingAuxRoute : PagingCommand
    {
        public static string XmlName = "AuxRoute";

        /// <summary>
        /// New routes start on input 1 with BGM muted.
        /// </summary>
        private int? _AuxInput = 1;
        public int? AuxInput
        {
            get { return _AuxInput; }
            set
            {
                var originalValue = _AuxInput;
                // Nullable comparison: setting an equal value, including null over null, raises
                // nothing.
                if (originalValue != value)
                {
                    this._AuxInput = value;
                    this.OnPropertyChanged("AuxInput");
                }
            }
        }

        private BgmEffect? _BgmEffect = Commands.BgmEffect.Mute;
        public BgmEffect? BgmEffect
        {
            get { return _BgmEffect; }
            set
            {
                var originalValue = _BgmEffect;
                if (originalValue != value)
                {
                    this._BgmEffect = value;
                    this.OnPropertyChanged("BgmEffect");
                }
            }
        }
        public PagingAuxRoute()
        {
            this._Name = String.Format("New Page Aux Route");
        }

        public override string Grouping
        {
            get { return "Aux Routes"; }
        }

        public override string Description
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // A null input prints as empty text.
                sb.AppendFormat("Route Aux input {0}", AuxInput);
                sb.AppendFormat(" to {0}", OutputString);
                sb.AppendFormat(", {0}ing BGM", BgmEffect);
                return sb.ToString();
            }
        }

        public override void ToXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement(PagingAuxRoute.XmlName);
            writer.SetAttribute("Input", AuxInput);
            writer.SetAttributeEnum("BgmEffect", BgmEffect);
            this.WriteDestinations(writer);
            writer.WriteEndElement();
        }

        public override void FromXml(System.Xml.XmlElement cmdEl, Dictionary<string, Tag> tags)
        {
            this.AuxInput = cmdEl.GetAttributeInt("Input");
            this.BgmEffect = cmdEl.GetAttributeEnum<BgmEffect>("BgmEffect");
            this.ParseDestinations(cmdEl, tags);
            // The base fields are read last, after this command's own attributes and destinations.
            base.FromXml(cmdEl, tags);
        }
    }
}
