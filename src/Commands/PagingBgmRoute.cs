/*
 * A paging command that routes one BGM input to the destinations kept by the base class. Its
 * single nullable input raises a change notice only on a real change, and the base override then
 * refreshes the descriptions. The description combines the input with the base output text. ToXml
 * writes a BgmRoute element with Input and the destinations. FromXml reads Input, then the
 * destinations, then the base fields.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Xml;
using TALDEZA.TaldeTro.Configuration;
using TALDEZA.TaldeTro.Priorities;
using TALDEZA.TaldeTro.Tags;
using System.Collections.Generic;
using System.Xml.Serialization;
using TALDEZA.TaldeTro.Zones;

namespace TALDEZA.TaldeTro.Commands
{
	public class PagingBgmRoute : PagingCommand
	{
        public static string XmlName = "BgmRoute";

		/// <summary>
		/// New routes start on input 1.
		/// </summary>
		private int? _BgmInput = 1;
        public int? BgmInput
        {
            get { return _BgmInput; }
            set
            {
                // An equal value, including null over null, leaves the value unchanged and raises
                // nothing.
                var originalValue = _BgmInput;
                if (originalValue != value)
                {
                    this._BgmInput = value;
                    this.OnPropertyChanged("BgmInput");
                }
            }
        }

		public PagingBgmRoute()
		{
			this._Name = String.Format("New Page Bgm Route");
		}

		public override string Grouping
		{
			get { return "PA BGM Route"; }
		}

		public override string Description
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("Route BGM input {0}", BgmInput);
				// OutputString returns "nowhere" when no zones or tags are set.
				sb.AppendFormat(" to {0}", OutputString);
				return sb.ToString();
			}
		}

		public override void ToXml(System.Xml.XmlWriter writer)
		{
			writer.WriteStartElement(PagingBgmRoute.XmlName);
			writer.SetAttribute("Input", BgmInput);
			this.WriteDestinations(writer);
			writer.WriteEndElement();
		}

		public override void FromXml(System.Xml.XmlElement cmdEl, Dictionary<string, Tag> tags)
		{
			this.BgmInput = cmdEl.GetAttributeInt("Input");
			this.ParseDestinations(cmdEl, tags);
			// The base fields are read last.
			base.FromXml(cmdEl, tags);
		}
	}
}
