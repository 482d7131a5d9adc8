// Stand-in for TaldezaCommon's EditableTextBlock: shows Text; a double click edits it in place,
// Enter or leaving the box ends the edit, Escape cancels it, and EditDone tells whether it changed.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace TALDEZA.Common
{
    public class EditableTextBlock : ContentControl
    {
        public class EditDoneEventArgs : EventArgs
        {
            public bool ValueDidChange { get; set; }
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string),
            typeof(EditableTextBlock), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public event EventHandler<EditDoneEventArgs> EditDone;

        readonly TextBlock _Block = new TextBlock();
        readonly TextBox _Box = new TextBox();
        string _OldText;

        public EditableTextBlock()
        {
            _Block.SetBinding(TextBlock.TextProperty, new Binding("Text") { Source = this });
            _Box.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter) EndEdit(true);
                else if (e.Key == Key.Escape) EndEdit(false);
            };
            _Box.LostKeyboardFocus += (s, e) => EndEdit(true);
            Content = _Block;
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (Content == _Block)
            {
                _OldText = Text;
                _Box.Text = Text;
                Content = _Box;
                _Box.Loaded += FocusBox;
                e.Handled = true;
            }
        }

        void FocusBox(object sender, RoutedEventArgs e)
        {
            _Box.Loaded -= FocusBox;
            _Box.Focus();
            _Box.SelectAll();
        }

        void EndEdit(bool accept)
        {
            if (Content != _Box) return;
            Content = _Block;
            if (accept)
                Text = _Box.Text;
            EditDone?.Invoke(this, new EditDoneEventArgs { ValueDidChange = accept && _OldText != Text });
        }
    }
}
