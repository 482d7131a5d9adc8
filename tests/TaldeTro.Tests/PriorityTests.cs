/*
 * Covers PriorityManager. It reads priorities from a PagingConfig element in document order,
 * creates new ones at a position, picks the default, and reports name errors through the
 * priority's indexer. Index counts from 1, and Level runs from 1.0 for the first priority to 0.0
 * for the last.
 */
using System.Linq;
using System.Xml;
using TALDEZA.TaldeTro.Priorities;
using Xunit;

namespace TALDEZA.TaldeTro.Tests
{
    public class PriorityTests
    {
        [Fact]
        public void FromXmlReadsPrioritiesInRankOrder()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<PagingConfig><Priorities>" +
                "<Priority Name='Fire' Guid='p1' Retry='false' Archive='true' Split='false'/>" +
                "<Priority Name='Page' Guid='p2'/>" +
                "<Priority Name='Music' Guid='p3'/>" +
                "</Priorities></PagingConfig>");
            var manager = new PriorityManager();

            manager.FromXml(doc.DocumentElement);

            var p = manager.Priorities;
            Assert.Equal(new[] { "Fire", "Page", "Music" }, p.Select(x => x.Name));
            Assert.Equal(new[] { "p1", "p2", "p3" }, p.Select(x => x.Guid));
            Assert.Equal((false, true, false), (p[0].Retry, p[0].Archive, p[0].Split));
            // Priority p2 gives no Retry, Archive or Split attributes, so all three default to
            // true.
            Assert.Equal((true, true, true), (p[1].Retry, p[1].Archive, p[1].Split));
            Assert.Equal(new[] { 1, 2, 3 }, p.Select(x => x.Index));
            // With three priorities the middle level is 1 - 1/3, about 0.667, not the halfway
            // value 0.5, while the ends are 1.0 and 0.0.
            Assert.Equal(new[] { 1.0, 1.0 - 1.0 / 3, 0.0 }, p.Select(x => x.Level));
        }

        [Fact]
        public void CreateNewNamesUniquelyAndRenumbers()
        {
            var manager = new PriorityManager();

            // A new manager already holds five priorities, the first named Emergency Pages.
            // CreateNew(-1) adds one at the end and CreateNew(0) one at the front, giving seven.
            // The front one is named New Priority 1 because New Priority is taken, and indexes
            // renumber from 1 to 7.
            manager.CreateNew(-1);
            manager.CreateNew(0);

            var p = manager.Priorities;
            Assert.Equal(7, p.Count);
            Assert.Equal(("New Priority 1", 1, 1.0), (p[0].Name, p[0].Index, p[0].Level));
            Assert.Equal(("New Priority", 7, 0.0), (p[6].Name, p[6].Index, p[6].Level));
            Assert.Equal(("Emergency Pages", 2), (p[1].Name, p[1].Index));
        }

        [Theory]
        [InlineData(0, -1)]
        [InlineData(1, 0)]
        [InlineData(4, 2)]
        [InlineData(5, 2)]
        public void DefaultPriorityIsTheMiddleOne(int count, int expected)
        {
            var manager = new PriorityManager();
            manager.Priorities.Clear();
            for (var i = 0; i < count; i++)
            {
                manager.Priorities.Add(new Priority { Name = "P" + i });
            }

            // The default is the item at index count/2: none for an empty list, index 0 of 1, and
            // index 2 of both 4 and 5.
            Assert.Same(expected < 0 ? null : manager.Priorities[expected], manager.DefaultPriority);
        }

        [Fact]
        public void NameMustBeGivenAndUnique()
        {
            DesignSettings.Current.Reset();
            var priority = DesignSettings.Current.PriorityManager.Priorities[1];

            priority.Name = "";
            // After Reset the name background is already held by another priority in the design,
            // so it fails the uniqueness check.
            Assert.Equal("Priority names required", priority["Name"]);
            priority.Name = "background";
            Assert.Equal("Priority names must be unique", priority["Name"]);
            priority.Name = "Other";
            Assert.Null(priority["Name"]);
        }
    }
}
