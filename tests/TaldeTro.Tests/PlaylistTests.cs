/*
 * Parses a playlist file and writes it back, comparing every line except the header. It also
 * checks that a ListTask group reports done once and keeps its first child's error even when the
 * next child sets progress.
 */
using System;
using System.Linq;
using TALDEZA.TaldeTro.AudioFiles;
using Xunit;

namespace TALDEZA.TaldeTro.Tests
{
    public class PlaylistTests
    {
        [Fact]
        public void PlaylistTextReadAndWrittenBack()
        {
            // The Core's playlist file; the header line names the writer, so it is left out of the comparison.
            string path = System.IO.Path.Combine(AppContext.BaseDirectory, "SampleData", "media", "Playlists", "621c3ba9-1205-4d61-8539-15e9fca77625");
            var playlist = new Playlist();
            playlist.FromString(System.IO.File.ReadAllText(path));

            Assert.Equal(("Evening", false), (playlist.Name, playlist.IsExpanded));
            Assert.Equal(new[] { ("closing.wav", "Messages/closing.wav"), ("welcome.wav", "Messages/welcome.wav") },
                playlist.Files.Select(f => (f.Name, f.Path)));
            Assert.Equal(System.IO.File.ReadAllLines(path).Skip(1),
                playlist.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries).Skip(1));
        }

        /// <summary>
        /// A minimal task that runs the given action on itself and then signals done, so the group
        /// test can set Error or Progress synchronously from inside a child.
        /// </summary>
        class Step : Task
        {
            readonly Action<Task> _Work;
            public Step(Action<Task> work) { _Work = work; }
            protected override void _Go()
            {
                _Work(this);
                OnTaskDone();
            }
        }

        [Fact]
        public void GroupKeepsAnEarlierChildsError()
        {
            // An upload reports progress; that must not wipe the error of the child before it.
            var group = new ListTask();
            group.Add(new Step(t => t.Error = "Not found"));
            group.Add(new Step(t => t.Progress = 1));
            int done = 0;
            group.TaskDone += t => done++;
            group.Go();

            // The group of two children raises TaskDone once, and the first child's error survives
            // the second child's progress update.
            Assert.Equal((1, "Not found"), (done, group.Error));
        }
    }
}
