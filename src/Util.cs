/*
 * Shared helpers: a P/Invoke to the shell's logical string compare, extension methods that walk up
 * the visual tree or read a typed DataContext from an event sender, and an audio file extension
 * check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using System.Runtime.InteropServices;

namespace TALDEZA.TaldeTro
{
    public static class Util
    {
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern int StrCmpLogicalW(String x, String y);

        /// <summary>
        /// Returns the sender itself if it is already a T; otherwise climbs visual parents, and
        /// yields null once no FrameworkElement is left to check.
        /// </summary>
        public static T GetParent<T>(this object sender) where T : class
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe == null) return null;
            if (fe is T) return fe as T;
            return GetParent<T>(VisualTreeHelper.GetParent(fe));
        }

        public static T GetDataContext<T>(this object sender) where T : class
        {
            if (sender is FrameworkElement) return (sender as FrameworkElement).DataContext as T;
            return null;
        }

        public static class AudioFiles
        {
            static HashSet<string> _ValidExts = new HashSet<string>() { ".wav", ".mp3", ".flac" };
            public static bool IsValid(string filename)
            {
                // The extension is lower-cased first, so "Song.MP3" matches ".mp3".
                return _ValidExts.Contains(Path.GetExtension(filename).ToLower());
            }
        }
    }
}
