/*
 * Serializes the design settings into one indented XML document rooted at PagingConfig and saves
 * it through an AsyncFile. Save writes the top-level settings and an Export block itself. It then
 * hands the same writer to each manager and static collection in turn, so their elements nest
 * inside the root. The public helpers emit the Tags, AvailableCommands and Allowed blocks that
 * Parser reads back by the same element and attribute names.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using TALDEZA.TaldeTro.Security;
using TALDEZA.TaldeTro.Sources;
using TALDEZA.TaldeTro.Tags;
using TALDEZA.TaldeTro.Zones;
using TALDEZA.QSys.Discovery;
using System;
using System.Xml;

namespace TALDEZA.TaldeTro.Configuration
{
	public class Extract
	{
		public static string FileName { get { return "/settings/paging_config"; } }

		/// <summary>
		/// Writes both Name and Guid because Parser.GetTags skips tags with an empty Name and keys
		/// them by Guid.
		/// </summary>
		public static void ExtractTag(XmlWriter writer, Tag tag)
		{
			writer.WriteStartElement("Tag");
			writer.WriteAttributeString("Name", tag.Name);
			writer.WriteAttributeString("Guid", tag.Guid.ToString());
			writer.WriteEndElement();
		}

		public static void DumpTags(XmlWriter writer, ITagable tagable)
		{
			writer.WriteStartElement("Tags");
			foreach (var tag in tagable.Tags)
			{
				ExtractTag(writer, tag);
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Commands and tags are written by Guid only; on load, Parser.ParseAvailableCommands
		/// resolves each Guid against already loaded dictionaries.
		/// </summary>
		public static void ExtractAvailableCommands(XmlWriter writer, PriorityCommandSource ps)
		{
			writer.WriteStartElement("AvailableCommands");
			foreach (var cmd in ps.AvailableCommands)
			{
				writer.WriteStartElement("Command");
				writer.WriteAttributeString("Guid", cmd.Guid);
				writer.WriteEndElement();
			}

			foreach (var tag in ps.AvailableTags)
			{
				writer.WriteStartElement("Tag");
				writer.WriteAttributeString("Guid", tag.Guid);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Produces the Allowed/User and Allowed/Tag elements that Parser.ParseAllowedUsers matches
		/// by Guid.
		/// </summary>
		public static void ExtractAvailableUsers(XmlWriter writer, IEnumerable<User> users, IEnumerable<Tag> tags)
		{
			writer.WriteStartElement("Allowed");
			foreach (var user in users)
			{
				writer.WriteStartElement("User");
				writer.WriteAttributeString("Guid", user.Guid);
				writer.WriteEndElement();
			}
			foreach (var tag in tags)
			{
				writer.WriteStartElement("Tag");
				writer.WriteAttributeString("Guid", tag.Guid);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Each call assigns ps a fresh Guid before writing, so two saves of the same settings
		/// never share a Guid.
		/// </summary>
		public static async Task Save(AsyncFile asyncFile, DesignSettings ps)
		{
			using(var ms = new MemoryStream())
			{
				// The writer is disposed before asyncFile.Save so its buffered output is flushed
				// into ms; XmlWriter.Create leaves the stream open by default, so ms is still
				// usable afterwards.
				using(var writer = XmlWriter.Create(ms, new XmlWriterSettings {Indent = true}))
				{
					// the guid used by the paging configuration to prevent uploading 2 configs to 1 system.
					ps.Guid = Guid.NewGuid().ToString();
					writer.WriteStartElement("PagingConfig");
					writer.WriteAttributeString("Guid", ps.Guid);
					writer.WriteAttributeString("CoreModel", ps.CoreModel);
					// ToString(3) yields three components, for example 7.0.1, and throws if
					// CurrentVersion has fewer than three.
					writer.WriteAttributeString("Version", DesignSettings.CurrentVersion.ToString(3));
					writer.SetAttributeEnum("DefaultPriorityMode", ps.DefaultPriorityMode);
					writer.SetAttributeEnum("DefaultQueueTimeout", (int)ps.MessageTimeToLive);
					writer.SetAttributeEnum("DefaultCancelDelay", (int)ps.CancelMessagePause);
					writer.SetAttributeEnum("DefaultRetryCount", (int)ps.RetryCount);
					writer.SetAttribute("MaxMessageLength", (int)ps.MaxMessageLength);

					writer.WriteStartElement("Export");
					{
						writer.SetAttribute("Enabled", ps.IsExportingEnabled);
						writer.SetAttribute("FTPServer", ps.ExportAddress);
						writer.SetAttribute("ExportDirectory", ps.ExportDirectory);
						writer.SetAttribute("Username", ps.ExportUser);
						writer.SetAttribute("Password", ps.ExportPassword);
					}
					writer.WriteEndElement();

					ps.TagManager.ToXml(writer);
					ps.PriorityManager.ToXml(writer);
					Zones.Zone.ToXml(writer);
					Commands.Command.CommandsToXml(writer);
					Sources.PageStation.StationsToXml(writer);
					ps.UserManager.ToXml(writer);
					ps.UciManager.ToXml(writer);
					writer.WriteEndElement();
				}

				await asyncFile.Save(ms, FileName, ".xml");
			}
		}
	}
}
