using System.Windows;
using System.Windows.Controls;

namespace ComposableRibbon
{
    /// <summary>
    /// A ribbon text box with a caption; the ribbon's text box style shows Label beside the box.
    /// </summary>
    public class TextBoxWithLabel : TextBox
    {
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(TextBoxWithLabel));

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }
    }
}
