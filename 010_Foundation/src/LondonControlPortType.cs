namespace Foundation
{
    /// <summary>
    /// Each attribute gives the port kind, then the setting and its value where there is one;
    /// NOT_SET has no attribute.
    /// </summary>
    public enum LondonControlPortType
    {
        //normal button
        [LondonControlPort("Button", "ButtonType", "DirectAction")]
        DirectButton,
        //inverted button
        [LondonControlPort("Button", "ButtonType", "InverseAction")]
        InvertedButton,
        //toggle button (only range is 0,1)
        [LondonControlPort("Button", "ButtonType", "Toggle")]
        ToggleButton,
        //normal LED
        [LondonControlPort("LED", "LEDType", "DirectAction")]
        NormalLED,
        //inverted LED
        [LondonControlPort("LED", "LEDType", "InverseAction")]
        InvertedLED,
        //BUMP UP
        [LondonControlPort("Bump", "BumpOffset", "1")]
        Up,
        //BUMP DOWN
        [LondonControlPort("Bump", "BumpOffset", "-1")]
        Down,
        //MultiModeState
        [LondonControlPort("MultiState")]
        Multistate,
        //analog input to gpio (or analog output from gpio)
        [LondonControlPort("Continuous")]
        Analog,
        //very rare -- not a defined port type
        NOT_SET
    }
}
