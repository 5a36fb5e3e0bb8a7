using System.ComponentModel;
using Foundation;
using Foundation.Attributes;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Graphs;

namespace ControlPanels
{

    /// <summary>
    /// All of the drag-n-droppable controls in one place.
    /// </summary>
    public enum DropableControls
    {
        /// <summary>
        /// An interactable panel button.
        /// </summary>
        [Description("Button")]
        [ControlType(typeof(TeltaNexButton))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Button.png")]
        Button = 0,

        /// <summary>
        /// An interactable latching panel button.
        /// </summary>
        [Description("Button - Latching")]
        [ControlType(typeof(TeltaNexLatchingButton))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Button Latching.png")]
        ButtonLatching = 1,

        /// <summary>
        /// An interactable momentary panel button.
        /// </summary>
        [Description("Button - Momentary")]
        [ControlType(typeof(TeltaNexMomentaryButton))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Button Momentary.png")]
        ButtonMomentary = 2,

        /// <summary>
        /// An interactable panel button (like a rotary switch).
        /// </summary>
        [Description("Button - MultiState")]
        [ControlType(typeof(TeltaNexBtnList))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Button Multistate.png")]
        ButtonMultiState = 3,

        /// <summary>
        /// An interactable panel on/off button.
        /// </summary>
        [Description("Button - On/Off")]
        [ControlType(typeof(TeltaNexOnOffButton))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Button On Off.png")]
        ButtonOnOff = 4,

        /// <summary>
        /// An interactable panel radio button.
        /// </summary>
        [Description("Button - Radio")]
        [ControlType(typeof(TeltaNexRadBtns))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Button Radio.png")]
        ButtonRadio = 5,

        /// <summary>
        /// An interactable panel button for system functions.
        /// </summary>
        [Description("Button - System Functions")]
        [ControlType(typeof(TeltaNexOnOffSystemButton))]
        [Icon("AudioArchitect", "Resources/SmallIcons/System Button.png")]
        ButtonSystemOnOff = 6,

        /// <summary>
        /// An interactable horizontal panel slider.
        /// </summary>
        [Description("Fader - Horizontal")]
        [ControlType(typeof(TeltaNexSliderH))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Fader Horizontal.png")]
        FaderHorizontal = 7,

        /// <summary>
        /// An interactable panel multi-parameter slider
        /// </summary>
        [Description("Fader - MultiParameter")]
        [ControlType(typeof(TeltaNexMVSliderV))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Fader Multiparameter.png")]
        FaderMultiParameter = 8,

        /// <summary>
        /// A fader tick marker
        /// </summary>
        [Description("Tick Marker")]
        [ControlType(typeof(TeltaNexTickMarker))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Tick Marker.png")]
        FaderTickMarker = 9,

        /// <summary>
        /// An interactable vertical panel slider.
        /// </summary>
        [Description("Fader - Vertical")]
        [ControlType(typeof(TeltaNexSliderV))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Fader Vertical.png")]
        FaderVertical = 10,

        /// <summary>
        /// A panel LED. changes color when active.
        /// </summary>
        [Description("LED - Color")]
        [ControlType(typeof(TeltaNexLEDColor))]
        [Icon("AudioArchitect", "Resources/SmallIcons/LED Color.png")]
        LedColor = 11,

        /// <summary>
        /// A panel LED. changes image when active.
        /// </summary>
        [Description("LED - Image")]
        [ControlType(typeof(TeltaNexImgList))]
        [Icon("AudioArchitect", "Resources/SmallIcons/LED Image.png")]
        LedImage = 12,

        /// <summary>
        /// A panel LED Preset Trigger. used when creating Store/Recall panels.
        /// </summary>
        [Description("LED - Preset Trigger")]
        [ControlType(typeof(TeltaNexPresetTrigger))]
        [Icon("AudioArchitect", "Resources/SmallIcons/LED Preset Trigger.png")]
        LedPresetTrigger = 13,

        /// <summary>
        /// A panel system LED. not user controllable, only used to linked to a system function.
        /// </summary>
        [Description("LED - System Indicator")]
        [ControlType(typeof(TeltaNexSystemLed))]
        [Icon("AudioArchitect", "Resources/SmallIcons/System Indicator.png")]
        LedSystemIndicator = 14,

        /// <summary>
        /// A fast meter that displays audio signal level. non-interactive.
        /// </summary>
        [Description("Meter - Fast")]
        [ControlType(typeof(TeltaNexFastMeter))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Meter Fast.png")]
        MeterFast = 15,

        /// <summary>
        /// A gradient meter that displays audio signal level. non-interactive.
        /// </summary>
        [Description("Meter - Gradient")]
        [ControlType(typeof(TeltaNexGradMeter))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Meter Gradient.png")]
        MeterGradient = 16,

        /// <summary>
        /// A basic segmented meter that displays audio signal level. non-interactive.
        /// </summary>
        [Description("Meter - Segmented")]
        [ControlType(typeof(TeltaNexSegMeter))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Meter Segmented.png")]
        MeterSegmented = 17,

        /// <summary>
        /// An advanced segmented meter that displays audio signal level. non-interactive.
        /// </summary>
        [Description("Meter - Segmented Advanced")]
        [ControlType(typeof(TeltaNexSegMeter2))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Meter Segmented advanced.png")]
        MeterSegmentedAdvanced = 18,

        /// <summary>
        /// A segmented dial meter that displays audio signal level. non-interactive.
        /// </summary>
        [Description("Meter - Segmented Dial")]
        [ControlType(typeof(TeltaNexSegDial))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Meter Segmented dial.png")]
        MeterSegmentedDial = 19,

        /// <summary>
        /// A Panel Launcher control used to launch a panel from another panel.
        /// </summary>
        [Description("Panel Link")]
        [ControlType(typeof(TeltaNexPanelLink))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Panel Link.png")]
        PanelLink = 20,

        /// <summary>
        /// A preset bar. used in creating Store/Recall panels.
        /// </summary>
        [Description("Panel Preset Bar")]
        [ControlType(typeof(TeltaNexPresetSetupControl))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Panel Preset Bar.png")]
        PanelPresetBar = 21,

        /// <summary>
        /// A panel button that can be assigned multiple commands.
        /// </summary>
        [Description("Button - Region")]
        [ControlType(typeof(TeltaNexRegionButton))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Button Region.png")]
        RegionControl = 22,

        /// <summary>
        /// A panel led that can be assigned multiple commands.
        /// </summary>
        [Description("LED - Region")]
        [ControlType(typeof(TeltaNexLEDRegion))]
        [Icon("AudioArchitect", "Resources/SmallIcons/LED Region.png")]
        RegionLed = 23,

        /// <summary>
        /// Basic rotary knob. A knob allows both analog and discrete input; combining the capabilities of a rotary switch and a rotary potentiometer. 
        /// </summary>
        [Description("Rotary")]
        [ControlType(typeof(TeltaNexPot))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Rotary.png")]
        RotaryKnob = 24,

        /// <summary>
        /// An interactable rotary encoder similar to a rotary potentiometer.
        /// </summary>
        [Description("Rotary Encoder")]
        [ControlType(typeof(TeltaNexRotaryEncoder))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Rotary Encoder.png")]
        RotaryEncoder = 25,

        /// <summary>
        /// A freeform text note. typically used to annotate panel elements.
        /// </summary>
        [Description("Note")]
        [ControlType(typeof(TeltaNexNote))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Note.png")]
        TextNote = 26,

        /// <summary>
        /// A editable text box.
        /// </summary>
        [Description("Text Box")]
        [ControlType(typeof(TeltaNexTextBox))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Text Box.png")]
        Textbox = 27,

        /// <summary>
        /// A text display control.
        /// </summary>
        [Description("Text Display")]
        [ControlType(typeof(TeltaNexLabel))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Text Display.png")]
        TextDisplay = 28,

        /// <summary>
        /// A human-readable static text label. linked to a function that draws the correct label for each action.
        /// </summary>
        [Description("Text Label")]
        [ControlType(typeof(TeltaNexAnnotation))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Text label.png")]
        TextLabel = 29,

        /// <summary>
        /// A checkbox that brings true/false input to a control panel.
        /// </summary>
        [Description("Check Box")]
        [ControlType(typeof(TeltaNexCheckBox))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Check Box.png")]
        CheckBox = 30,

        /// <summary>
        /// A combo box that allows users to select from a collection of items. 
        /// </summary>
        [Description("Combo Box")]
        [ControlType(typeof(TeltaNexComboBox))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Combo Box.png")]
        ComboBox = 31,

        /// <summary>
        /// A list box that allows users to select from a collection of items. 
        /// </summary>
        [Description("List Box")]
        [ControlType(typeof(TeltaNexListBox))]
        [Icon("AudioArchitect", "Resources/SmallIcons/List Box.png")]
        ListBox = 32,

        /// <summary>
        /// A integer spinner.
        /// </summary>
        [Description("Spinner")]
        [ControlType(typeof(TeltaNexSpinner))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Spinner.png")]
        Spinner = 33,

        /// <summary>
        /// An control for drawing images. assigned to bitmaps. not to be confused with LEDs.
        /// </summary>
        [Description("Image")]
        [ControlType(typeof(TeltaNexBitmap))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Image-Image.png")]
        Image = 34,

        /// <summary>
        /// A straight line that can be sized/manipulated within the control panel.
        /// </summary>
        [Description("Straight Line")]
        [ControlType(typeof(StraightLine))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Straight Line.png")]
        StraightLine = 35,

        /// <summary>
        /// A curved line that can be manipulated within the control panel.
        /// </summary>
        [Description("Curved Line")]
        [ControlType(typeof(CurvedLine))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Curved Line.png")]
        CurvedLine = 36,

        /// <summary>
        /// A rectangle that can be sized/manipulated within the control panel.
        /// </summary>
        [Description("Rectangle")]
        [ControlType(typeof(RectangleGC))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Rectangle.png")]
        Rectangle = 37,

        /// <summary>
        /// An ellipse/circle that can be sized/manipulated within the control panel.
        /// </summary>
        [Description("Ellipse")]
        [ControlType(typeof(EllipseGC))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Ellipse.png")]
        Ellipse = 38,

        /// <summary>
        /// A panel control used to organize controls and label panel sections.
        /// </summary>
        [Description("Panel")]
        [ControlType(typeof(TeltaNexPanel))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Panel.png")]
        Panel = 39,

        /// <summary>
        /// A tabbed panel control. controls placed on each tab of a tab panel appear only when the tab is selected.
        /// </summary>
        [Description("Tab Panel")]
        [ControlType(typeof(TeltaNexTabControl2))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Tab Panel.png")]
        TabPanel = 40,

        /// <summary>
        /// A device frame placeholder for a device module control that can be placed within a control panel.
        /// </summary>
        [Description("Device Frame")]
        [ControlType(typeof(TeltaNexDeviceFrame))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Device Frame.png")]
        DeviceFrame = 41,

        /// <summary>
        /// A graph that displays frequency/gain.
        /// </summary>
        [Description("Graph - Frequency/Gain")]
        [ControlType(typeof(TeltaNexEQGraph))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Graph Freq Gain.png")]
        GraphFreqGain = 42,

        /// <summary>
        /// A graph that displays dynamics.
        /// </summary>
        [Description("Graph - Dynamics")]
        [ControlType(typeof(TeltaNexDynProcessorGraph))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Graph Dynamics.png")]
        GraphDynamicProcessor = 43,

        /// <summary>
        /// A selector panel. used by advanced users
        /// </summary>
        [Description("Selector Panel")]
        [ControlType(typeof(TeltaNexSelectorPanel))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Selector Panel.png")]
        SelectorPanel = 44,

        /// <summary>
        /// A widget panel.
        /// </summary>
        [Description("Widget Panel")]
        [ControlType(typeof(TeltaNexWidgetPanel))]
        [Icon("AudioArchitect", "Resources/SmallIcons/Widget Panel.png")]
        WidgetPanel = 45
    }
}
