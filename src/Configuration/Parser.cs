/*
 * Loads a saved PagingConfig XML document back into the shared DesignSettings.Current. Load calls
 * Parse, which reads the top-level attributes and the Export block. Each manager and static
 * collection then reads its own part in a fixed order, since later parts look up objects created
 * by earlier ones. The public helpers take the dictionaries built by those earlier steps, turn
 * Guid references in Tags, AvailableCommands and Allowed elements back into objects, and silently
 * drop any Guid that is not found. ParseGuid reads only the root Guid without changing any
 * settings.
 */
using System;
using System.Collections.Generic;
using TALDEZA.TaldeTro.Commands;
using TALDEZA.TaldeTro.Properties;
using TALDEZA.TaldeTro.Security;
using TALDEZA.TaldeTro.Sources;
using TALDEZA.TaldeTro.Tags;
using TALDEZA.TaldeTro.Zones;
using TALDEZA.QSys.Discovery;
using System.Xml;
using System.Linq;
using TALDEZA.TaldeTro.Priorities;

namespace TALDEZA.TaldeTro.Configuration
{
	/// <summary>
	/// Class for parsing system xml document
	/// </summary>
	class Parser
	{
		public static string ParseGuid(XmlDocument doc)
		{
			var pc = doc.SelectSingleNode("PagingConfig") as XmlElement;
			if (pc != null)
			{
				return pc.GetAttribute("Guid");
			}
			return "";
		}

		/// <summary>
		/// Requires a root PagingConfig element; without one pc is null and the first GetAttribute
		/// throws. The Version constructor throws on a malformed value such as a missing attribute.
		/// A missing Export element leaves the existing export settings unchanged.
		/// </summary>
		static void ParseConfig(XmlDocument doc)
		{
			var pc = doc.SelectSingleNode("PagingConfig") as XmlElement;
			DesignSettings.Current.Guid = pc.GetAttribute("Guid");

			//only parse the core model from package if it doesn't yet exist
			//design (user stable: 7.0 issue with core model on package extract versus attaching/connecting)
			if (string.IsNullOrEmpty(DesignSettings.Current.CoreModel))
			{
				DesignSettings.Current.CoreModel = pc.GetAttribute("CoreModel");
			}

			DesignSettings.Current.Version = new Version(pc.GetAttribute("Version"));
			DesignSettings.Current.DefaultPriorityMode = pc.GetAttributeEnum<DefaultPriorityMode>("DefaultPriorityMode");
			DesignSettings.Current.MessageTimeToLive = pc.GetAttributeEnum<TimeOut>("DefaultQueueTimeout");
			DesignSettings.Current.CancelMessagePause = pc.GetAttributeEnum<Pause>("DefaultCancelDelay");
			DesignSettings.Current.RetryCount = pc.GetAttributeEnum<RetryCount>("DefaultRetryCount");
			DesignSettings.Current.MaxMessageLength = (MaxMessageLength)pc.GetAttributeInt("MaxMessageLength");

			var exportElement = pc.SelectSingleNode("Export") as XmlElement;
			if (exportElement != null)
			{
				DesignSettings.Current.IsExportingEnabled = exportElement.GetAttributeBool("Enabled");
				DesignSettings.Current.ExportAddress = exportElement.GetAttribute("FTPServer");
				DesignSettings.Current.ExportDirectory = exportElement.GetAttribute("ExportDirectory");
				DesignSettings.Current.ExportUser = exportElement.GetAttribute("Username");
				DesignSettings.Current.ExportPassword = exportElement.GetAttribute("Password");
			}
		}

		/// <summary>
		/// Uses the element's Priority attribute as the key; if the dictionary is empty, the
		/// LastOrDefault fallback returns null.
		/// </summary>
		public static Priority GetPriority(XmlElement el, Dictionary<string, Priority> priorities)
		{
			Priority pri;

			if (priorities.TryGetValue(el.GetAttribute("Priority"), out pri))
			{
				return pri;
			}

			// if we cant find the proper priority, reset it to the lowest priority (Paging)
			return priorities.Values.LastOrDefault();
		}

		/// <summary>
		/// Returns an empty sequence for a null element. Tags with an empty Name are skipped, and a
		/// repeated Guid keeps the first entry: two Tag elements with Guid g and names A then B
		/// yield only A.
		/// </summary>
		public static IEnumerable<Tag> GetTags(XmlElement el)
		{
			var localTags = new Dictionary<string, Tag>();
			if (el != null)
			{
				foreach (var tagElement in el.SelectNodes("Tags/Tag").OfType<XmlElement>())
				{
					var name = tagElement.GetAttribute("Name");
					if (!string.IsNullOrEmpty(name))
					{
						var guid = tagElement.GetAttribute("Guid");
						if (!localTags.ContainsKey(guid))
						{
							localTags.Add(guid, new Tag(name) { Guid = guid });
						}
					}
				}
			}

			return localTags.Values;
		}

		/// <summary>
		/// Adds only tags whose Guid is already in the tags dictionary, and adds that shared
		/// instance rather than the freshly parsed copy.
		/// </summary>
		public static void GetTags(XmlElement el, ITagable tagable, Dictionary<string, Tag> tags)
		{
			foreach (var tag in GetTags(el))
			{
				Tag found;
				if (tags.TryGetValue(tag.Guid, out found))
				{
					tagable.Tags.Add(found);
				}
			}
		}

		/// <summary>
		/// Both lists are cleared first, so afterwards they hold exactly the references in the
		/// element that could be resolved.
		/// </summary>
		public static void ParseAvailableCommands(XmlElement el, PriorityCommandSource cmdSrc, Dictionary<string, Command> commands, Dictionary<string, Tag> tags)
		{
			cmdSrc.AvailableCommands.Clear();
			foreach (XmlElement cElement in el.SelectNodes("AvailableCommands/Command").OfType<XmlElement>())
			{
				Command cmd;
				if (commands.TryGetValue(cElement.GetAttribute("Guid"), out cmd))
				{
					cmdSrc.AvailableCommands.Add(cmd);
				}
			}
			cmdSrc.AvailableTags.Clear();
			foreach (XmlElement tElement in el.SelectNodes("AvailableCommands/Tag").OfType<XmlElement>())
			{
				var guid = tElement.GetAttribute("Guid");
				Tag tag;
				if (tags.TryGetValue(guid, out tag))
				{
					cmdSrc.AvailableTags.Add(tag);
				}
			}
		}

		public static void ParseAllowedUsers(XmlElement uEl, System.Collections.ObjectModel.Collection<User> users, System.Collections.ObjectModel.Collection<Tag> tags, Dictionary<string, Tag> srctags)
		{
			tags.Clear();

			// The user lookup reads DesignSettings.Current rather than a parameter, so users must
			// already be loaded there; ToDictionary throws if two users share a Guid.
			var userByGuid = DesignSettings.Current.UserManager.Users.ToDictionary(u => u.Guid);
			foreach (var uElement in uEl.SelectNodes("Allowed/User").OfType<XmlElement>())
			{
				User user;
				if (userByGuid.TryGetValue(uElement.GetAttribute("Guid"), out user))
				{
					users.Add(user);
				}
			}

			foreach (var element in uEl.SelectNodes("Allowed/Tag").OfType<XmlElement>())
			{
				var tagGuid = element.GetAttribute("Guid");
				Tag tag;
				if (srctags.TryGetValue(tagGuid, out tag))
				{
					tags.Add(tag);
				}
			}
		}

		/// <summary>
		/// A null document loads nothing but still clears IsDirty.
		/// </summary>
		private static void Parse(XmlDocument doc, DesignSettings ps)
		{
			if (doc != null)
			{
				var pc = doc.SelectSingleNode("PagingConfig") as XmlElement;
				ParseConfig(doc);
				ps.TagManager.FromXml(pc);
				ps.PriorityManager.FromXml(pc);
				// zones need to be loaded before commands, so commands can look up their zones when loaded.
				Zones.Zone.FromXml(pc);
				// commands need to be loaded before user, as the user needs to assign commands to itself
				Commands.Command.CommandsFromXml(pc);
				ps.UserManager.FromXml(pc);
				PageStation.StationsFromXml(pc);
				ps.UciManager.FromXml(pc);
			}
			ps.IsDirty = false;
		}

		public static void Load(XmlDocument doc)
		{
			Parse(doc, DesignSettings.Current);
		}
	}
}
