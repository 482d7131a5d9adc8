/*
 * The base for paging commands, holding the destinations: an explicit zone list and a list of
 * output tags. The constructor watches both lists and each configured zone's tags so that
 * descriptions and warnings refresh. OutputString turns the destinations into readable text.
 * WarningString flags commands that reach no zone. WriteDestinations and ParseDestinations store
 * the destinations as a Destinations element of Zone and Tag children, which the subclasses embed
 * in their own XML.
 */
using System;
using System.ComponentModel;
using System.Xml;
using TALDEZA.TaldeTro.Configuration;
using TALDEZA.TaldeTro.Priorities;
using TALDEZA.TaldeTro.Tags;
using System.Collections.Generic;
using System.Xml.Serialization;
using TALDEZA.TaldeTro.Zones;
using System.Linq;
using System.Collections.ObjectModel;

namespace TALDEZA.TaldeTro.Commands
{
	public class PagingCommand : Command
	{
		ZoneList _Zones = new ZoneList();

		public PagingCommand()
			: base()
		{
			this._Zones.PropertyChanged += new PropertyChangedEventHandler(_Zones_PropertyChanged);
			this._OutputTags.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(_OutputTags_CollectionChanged);
			// Only the non-dummy zones in the settings at construction time are watched. Any
			// change to their tags can alter the warning.
			foreach (Zone z in DesignSettings.Current.Zones)
			{
				if (!(z is DummyZone))
				{
					z.Tags.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(Tags_CollectionChanged);
				}
			}
		}

		void Tags_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			OnPropertyChanged("WarningString");
		}

		/// <summary>
		/// Every change notice is followed by Description and SimpleDescription notices, since both
		/// texts depend on the command's settings.
		/// </summary>
		protected override void OnPropertyChanged(string propName)
		{
			base.OnPropertyChanged(propName);
			this._OnPropertyChanged("Description");
			this._OnPropertyChanged("SimpleDescription");
		}

		void _OutputTags_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			this.OnPropertyChanged("Description");
			OnPropertyChanged("WarningString");
			this._OnPropertyChanged("SimpleDescription");
		}

		void _Zones_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			this.OnPropertyChanged("Description");
			OnPropertyChanged("WarningString");
			this._OnPropertyChanged("SimpleDescription");
		}

		public ZoneList Zones
		{
			get
			{
				return _Zones;
			}
		}

		ObservableCollection<Tag> _OutputTags = new ObservableCollection<Tag>();

		public Collection<Tag> OutputTags
		{
			get
			{
				return _OutputTags;
			}
		}

		private string TagString
		{
			get
			{
				// Quotes each tag name, so tags A and B give 'A', 'B'.
				return string.Join(", ", (from og in this.OutputTags select String.Format("'{0}'", og.Name)).ToArray());
			}
		}
		public string OutputString
		{
			get
			{
				// Example: tags A and B plus one zone give "tags 'A', 'B' and zone " followed by
				// the zone text.
				if (this.OutputTags.Count == 0 && this.Zones.Zones.Count == 0)
				{
					return "nowhere";
				}
				string zoneText = this.Zones.Zones.Count() == 1 ? "zone" : "zones";
				string tagText = this.OutputTags.Count() == 1 ? "tag" : "tags";

				if (this.OutputTags.Count == 0)
				{
					return String.Format("{0} {1}", zoneText, this.Zones.ZoneString);
				}
				else if (this.Zones.Zones.Count == 0)
				{
					return String.Format("{0} {1}", tagText, this.TagString);
				}
				else
				{
					return String.Format("{0} {1} and {2} {3}", tagText, this.TagString, zoneText, this.Zones.ZoneString);
				}

			}
		}

		public override string WarningString
		{
			get
			{
				// Any explicit zone clears the warning. With only tags, at least one tag must be
				// carried by a non-dummy zone. A tag on no zone gives "No destination specified".
				if (this.OutputTags.Count == 0 && this.Zones.Zones.Count == 0)
				{
					return "No destination specified";
				}
				else if (this.Zones.Zones.Count == 0)
				{//only tags checked - make sure they include zones
					var validTags = new HashSet<Tag>();
					foreach (var zone in DesignSettings.Current.Zones)
					{
						if (!(zone is DummyZone))
						{
							foreach (var tag in zone.Tags)
							{
								validTags.Add(tag);
							}
						}
					}
					foreach (var outputTag in this.OutputTags)
					{
						if (validTags.Contains(outputTag))
						{
							return string.Empty;
						}
					}
					return "No destination specified";
				}
				return string.Empty;
			}
		}





		/// <summary>
		/// Zones are stored by index, name, IsLocal and group, so local and non-local zones can be
		/// found again on load. Tags are stored by Guid only.
		/// </summary>
		public void WriteDestinations(XmlWriter writer)
		{
			writer.WriteStartElement("Destinations");
			foreach (Zone z in this.Zones.Zones)
			{
				writer.WriteStartElement("Zone");
				writer.SetAttribute("Index", z.OutputIndex);
				writer.SetAttribute("Name", z.Name);
				writer.SetAttribute("IsLocal", z.IsLocal);
				writer.SetAttribute("Group", z.Group);
				writer.WriteEndElement();
			}
			foreach (Tag t in this.OutputTags)
			{
				writer.WriteStartElement("Tag");
				writer.WriteAttributeString("Guid", t.Guid);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		protected void ParseDestinations(XmlElement pagingCommandEl, Dictionary<string, Tag> tags)
		{
			// Found entries are appended to the current lists; nothing is cleared first.
			var zones = from zo in pagingCommandEl.SelectNodes("Destinations/Zone").OfType<XmlElement>() select zo;
			foreach (var zone in zones)
			{
				// IsLocal defaults to true when absent.
				if (zone.GetAttributeBool("IsLocal", true))
				{
					var index = zone.GetAttributeInt("Index");
					// Index is 1-based: Index 3 maps to Zones[2], and values outside 1 to
					// ZoneCount are dropped.
					if (index > 0 && index <= DesignSettings.Current.ZoneCount)
					{
						this.Zones.Zones.Add(DesignSettings.Current.Zones[index - 1]);
					}
				}
				else
				{
					string name = zone.GetAttribute("Name");
					string group = zone.GetAttribute("Group");
					// check if configuration has a top-level zone with a matching name (and it's a local group)
					Zone _zone = DesignSettings.Current.Zones.FirstOrDefault(z => z.Name == name && z.Group == group);
					if (_zone != null)
					{
						// only add output zone to command if it's in the configuration
						this.Zones.Zones.Add(_zone);
					}
				}
			}
			var tagEls = from tag in pagingCommandEl.SelectNodes("Destinations/Tag").OfType<XmlElement>() select tag;
			foreach (var tagEl in tagEls)
			{
				string guid = tagEl.GetAttribute("Guid");
				// A tag whose Guid is not in the given dictionary is dropped.
				if (tags.ContainsKey(guid))
				{
					this.OutputTags.Add(tags[guid]);
				}
			}
		}
	}
}
