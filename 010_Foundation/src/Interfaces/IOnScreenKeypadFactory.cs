/*
 * Creates keypad windows either from text with an alphanumeric choice and custom units, or for an
 * svObject with an initial value, a unit string, and display and integer options.
 */
using System;
using System.Windows;

namespace Foundation.Interfaces
{
    public interface IOnScreenKeypadFactory
    {
        Window CreateOnScreenKeypad(String text, Boolean isAlphaNumericKeypad, params String[] customUnits);
        Window CreateOnScreenKeypad(Object svObject, String initValue, String unitString, Boolean displayUnits = true, Boolean isInteger = false);
    }

   
}
