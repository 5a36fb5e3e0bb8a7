using System;
using Reflection = System.Reflection;
using Windows = System.Windows;
using Font = System.Drawing.Font;
using Color = System.Drawing.Color;
using System.Windows.Media;
using System.Drawing.Design;
using Foundation.Interfaces;


namespace Components.ViewModels
{
    /// <summary>
    /// One selectable state: Value is written to the state variable, Display is what is shown for
    /// it.
    /// </summary>
    public class DiscreteItem : IBlockMouseCapture
    {
        [Components.Views.GridViewColumnInfo(Width = 100, ColumnTemplate = "ValueTemplate", Position = 0)]
        public virtual double Value { get; set; }


        [Components.Views.GridViewColumnInfo(Width = 100, ColumnTemplate = "StringTemplate", Position = 1)]
        public virtual Object Display { get; set; }

        // The constructor for this class assigns default values to two variables.
        // The Display variable is assigned a null value.
        // The Value variable is assigned 0. 
        public DiscreteItem()
        {
            Display = null;
            Value = 0;
        }

        public DiscreteItem(object display, double value)
        {
            Display = display;
            Value = value;
        }
    }

    /// <summary>
    /// Overrides the <c>DiscreteItem</c> to allow selection of a colour, a caption, and a label.
    /// </summary>
    [Components.Views.GridViewColumnInfo(PropertyName = "Display", Width = 100, ColumnTemplate = "ColorTemplate", Position = 3)]
    public class ButtonItem : DiscreteItem
    {
        [Components.Views.GridViewColumnInfo(Width = 100, ColumnTemplate = "LabelTemplate", Position = 0)]
        public string Label { get; set; }


        [Components.Views.GridViewColumnInfo(Width = 100, ColumnTemplate = "CaptionTemplate", Position = 1)]
        public string Caption { get; set; }

        public ButtonItem()
        {
            Caption = String.Empty;
            Label = String.Empty;
            // Transparent rather than null so a new row always has a usable colour.
            Display = Colors.Transparent;
        }

        public ButtonItem(object display, string caption, string label, double value)
        {
            Display = display;
            Caption = caption;
            Label = label;
            Value = value;
        }

    }


}
