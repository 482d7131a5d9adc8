// Stand-in for the outside TaskDialog library: a modal window with a title, a main instruction,
// content text and one button per command; the result is the index of the button pressed, or
// null when the window is closed without a choice. In a command's text "&" marks the access key
// and the part after a new line is shown below the command as its note.
using System.Windows;
using System.Windows.Controls;

namespace TaskDialogInterop
{
    public class TaskDialogOptions
    {
        public Window Owner { get; set; }
        public string Title { get; set; }
        public string MainInstruction { get; set; }
        public string Content { get; set; }
        public string[] CommandButtons { get; set; }
    }

    public class TaskDialogResult
    {
        public int? CommandButtonResult { get; set; }
    }

    public static class TaskDialog
    {
        public static TaskDialogResult Show(TaskDialogOptions options)
        {
            var result = new TaskDialogResult();
            var panel = new StackPanel { Margin = new Thickness(12) };
            var window = new Window
            {
                Owner = options.Owner,
                Title = options.Title,
                Content = panel,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = options.Owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
            };
            panel.Children.Add(new TextBlock { Text = options.MainInstruction, FontSize = 16, Margin = new Thickness(0, 0, 0, 8) });
            panel.Children.Add(new TextBlock { Text = options.Content, TextWrapping = TextWrapping.Wrap, MaxWidth = 420, Margin = new Thickness(0, 0, 0, 8) });
            var commands = options.CommandButtons ?? new string[0];
            for (int i = 0; i < commands.Length; i++)
            {
                int index = i;
                string[] parts = commands[i].Split(new[] { '\n' }, 2);
                var text = new StackPanel();
                text.Children.Add(new AccessText { Text = parts[0].Replace("&", "_"), FontWeight = FontWeights.Bold });
                if (parts.Length > 1)
                    text.Children.Add(new TextBlock { Text = parts[1], TextWrapping = TextWrapping.Wrap, MaxWidth = 400 });
                var button = new Button { Content = text, HorizontalContentAlignment = HorizontalAlignment.Left, Margin = new Thickness(0, 2, 0, 2), Padding = new Thickness(6) };
                button.Click += (s, e) =>
                {
                    result.CommandButtonResult = index;
                    window.Close();
                };
                panel.Children.Add(button);
            }
            window.ShowDialog();
            return result;
        }
    }
}
