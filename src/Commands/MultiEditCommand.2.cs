/*
 * Lets several paging commands be edited as one. On first read, OutputSpecs builds one entry per
 * tag, sorted by name, and one per non-dummy zone. Each entry is set from the edited commands to
 * true, false or null when they disagree. Apply runs the base edit and then has each entry apply
 * its state to every edited command. Any change to an entry raises AtLeastOneSelected, which
 * Validate checks. A nested list disables zone entries that a selected tag already reaches.
 */
using TALDEZA.TaldeTro.EditHelper;
using TALDEZA.TaldeTro.Tags;
using TALDEZA.TaldeTro.Zones;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TALDEZA.TaldeTro.Commands
{
	public class MultiEditCommand<T> : MultiEdit<T>, INotifyPropertyChanged, IMultiEditCommand, IMultiCommands
		where T : PagingCommand, new()
	{
		private OutputSpecManager _Specs;

		public MultiEditCommand(IEnumerable<T> items)
			: base(items)
		{
		}

		public override void Apply()
		{
			// The base edit runs first, then the output entries. If OutputSpecs was never read,
			// _Specs stays null and only the base edit is applied.
			base.Apply();
			foreach (var cmd in EditedItems)
			{
				if (this._Specs != null)
				{
					foreach (var spec in this._Specs)
					{
						spec.Apply(cmd);
					}
				}
			}
		}

		public IEnumerable<OutputSpec> OutputSpecs
		{
			get
			{
				// Built once and cached, so the entries reflect the tags, zones and edited
				// commands as they were at first read.
				if (this._Specs == null)
				{
					var settings = DesignSettings.Current;
					Dictionary<Tag, TagSpec> tagDestinations = new Dictionary<Tag, TagSpec>();
					foreach (var tag in from t in settings.TagManager.Tags orderby t.Name select t)
					{
						tagDestinations[tag] = new TagSpec { Tag = tag };
					}
					List<ZoneSpec> zoneSpecs = new List<ZoneSpec>();
					foreach (var zone in settings.Zones)
					{
						if (! (zone is DummyZone))
						{
							zoneSpecs.Add(new ZoneSpec { Zone = zone });
							foreach (var tag in zone.Tags)
							{
								// Every tag carried by a non-dummy zone must be in the tag
								// manager, because this indexer throws on a missing key.
								tagDestinations[tag].Zones.Add(zone);
							}
						}
					}
					// The first command seeds each entry; any later command that differs turns it
					// to null. For example, a tag held by A and B but not C goes true, true, then
					// null.
					bool first = true;
					foreach (var cmd in this.EditedItems)
					{
						if (first)
						{
							first = false;
							//set initial value
							foreach (var spec in tagDestinations.Values)
							{
								spec.IsSelected = cmd.OutputTags.Contains(spec.Tag);
							}
							foreach (var spec in zoneSpecs)
							{
								spec.IsSelected = cmd.Zones.Zones.Contains(spec.Zone);
							}
						}
						else
						{
							//if any items don't match, set to indeterminate
							foreach (var spec in tagDestinations.Values)
							{
								if (spec.IsSelected != cmd.OutputTags.Contains(spec.Tag))
								{
									spec.IsSelected = null;
								}
							}
							foreach (var spec in zoneSpecs)
							{
								if (spec.IsSelected != cmd.Zones.Zones.Contains(spec.Zone))
								{
									spec.IsSelected = null;
								}
							}
						}
					}
					// Tag entries come before zone entries in the combined list.
					this._Specs = new OutputSpecManager(tagDestinations.Values.OfType<OutputSpec>().Concat(zoneSpecs.OfType<OutputSpec>()));

					foreach (var spec in this._Specs)
					{
						if (spec != null)
						{
							spec.PropertyChanged += (s, e) =>
							{
								//Output of all these items changed -- notify whatever needs to know!
								if (this.PropertyChanged != null)
								{
									PropertyChanged(this, new PropertyChangedEventArgs("AtLeastOneSelected"));
								}
							};
						}
					}
					// Raised once after building, so bindings see the initial selection state.
					if (this.PropertyChanged != null)
					{
						PropertyChanged(this, new PropertyChangedEventArgs("AtLeastOneSelected"));
					}
				}
				return this._Specs;
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public bool AtLeastOneSelected
		{
			get
			{
				// A tag counts only if it is definitely selected and at least one real zone
				// carries it. A null (mixed) spec counts for each command that keeps it, so
				// commands that keep their own outputs pass.
				if (OutputSpecs.OfType<TagSpec>().Any(t => t.IsSelected == true && t.Zones.Count > 0))
				{
					return true;
				}
				else if (OutputSpecs.OfType<ZoneSpec>().Any(z => z.IsSelected == true))
				{
					return true;
				}
				else if (EditedItems.All(cmd => OutputSpecs.OfType<TagSpec>().Any(t => t.IsSelected == null && t.Zones.Count > 0 && cmd.OutputTags.Contains(t.Tag))
					|| OutputSpecs.OfType<ZoneSpec>().Any(z => z.IsSelected == null && cmd.Zones.Zones.Contains(z.Zone))))
				{
					// Example: command A outputs zone Z1 and B outputs Z2, both entries null; each
					// command keeps a mixed zone it already has, so this passes.
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		private class OutputSpecManager : List<OutputSpec>
		{
			/// <summary>
			/// Only tag entries are watched. The handler then runs once so that zone entries start
			/// with the correct IsEnabled.
			/// </summary>
			public OutputSpecManager(IEnumerable<OutputSpec> specs)
				: base(specs)
			{
				foreach (var tagSpec in this.OfType<TagSpec>())
				{
					tagSpec.PropertyChanged += new PropertyChangedEventHandler(spec_PropertyChanged);
				}
				this.spec_PropertyChanged(null, new PropertyChangedEventArgs("IsSelected"));

			}

			private void spec_PropertyChanged(object sender, PropertyChangedEventArgs e)
			{
				if (e.PropertyName == "IsSelected")
				{
					// A zone is collected only under a tag entry that is definitely true; null
					// tags disable nothing. A selected tag with Z1 and Z2 disables those two zone
					// entries and enables the rest.
					HashSet<Zone> zonesToBypass = new HashSet<Zone>();
					foreach (var tagSpec in this.OfType<TagSpec>())
					{
						if (tagSpec.IsSelected == true)
						{
							foreach (var zone in tagSpec.Zones)
							{
								zonesToBypass.Add(zone);
							}
						}
					}
					foreach (var zoneSpec in this.OfType<ZoneSpec>())
					{
						zoneSpec.IsEnabled = !zonesToBypass.Contains(zoneSpec.Zone);
					}
				}
			}
		}



		public IEnumerable<Command> Commands
		{
			get
			{
				// Uses Items, not EditedItems; the cast holds because every paging command derives
				// from Command.
				return Items.Cast<Command>();
			}
		}


		public void Validate()
		{
			// Checks the merged selection; mixed outputs are checked for each command on its own.
			if (!this.AtLeastOneSelected)
			{
				// Thrown whenever AtLeastOneSelected is false.
				throw new Exception("At least one output zone must be selected for each paging command");
			}
		}
	}
}
