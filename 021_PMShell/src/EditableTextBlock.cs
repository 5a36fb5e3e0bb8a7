/*
 * Shows its text in a text block and swaps in a text box on double-click. EndEdit either writes
 * the box's text back to Text or drops it, then swaps the block back in.
 */
namespace PMShell
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Text that the user edits in place: a double-click turns it into a text box, Enter or
    /// leaving the box keeps the edit, Escape drops it.
    /// </summary>
    public class EditableTextBlock : UserControl
    {
        /// <summary>
        /// Shares TextBlock's Text property and binds two-way by default, so a kept edit flows back
        /// to the bound source.
        /// </summary>
        public static readonly DependencyProperty TextProperty = TextBlock.TextProperty.AddOwner(typeof(EditableTextBlock),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private readonly TextBlock _textBlock = new TextBlock();

        public EditableTextBlock()
        {
            TextBox = new TextBox();
            _textBlock.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("Text") { Source = this });
            Content = _textBlock;

            MouseDoubleClick += (s, e) => BeginEdit();
            TextBox.LostFocus += (s, e) => EndEdit(true);
            TextBox.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter) EndEdit(true);
                else if (e.Key == Key.Escape) EndEdit(false);
            };
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public TextBox TextBox { get; private set; }

        private void BeginEdit()
        {
            TextBox.Text = Text;
            Content = TextBox;
            TextBox.Focus();
            TextBox.SelectAll();
        }

        private void EndEdit(bool keep)
        {
            // Swapping the box out makes it lose focus, which calls EndEdit a second time. This
            // guard stops that second call, so an edit dropped with Escape is not written back.
            if (Content != TextBox) return;
            if (keep) Text = TextBox.Text;
            Content = _textBlock;
        }
    }
}
