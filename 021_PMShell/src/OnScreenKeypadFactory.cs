/*
 * Creates on-screen keypad windows, either from plain text with optional custom unit strings or
 * from a state variable.
 */
using System.Windows;
using PMComponents.Controls;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;


namespace PMShell
{
    public class OnScreenKeypadFactory : IOnScreenKeypadFactory
    {
        public Window CreateOnScreenKeypad(string text, bool isAlphaNumericKeypad, params string[] customUnits)
        {
            return new OnScreenKeypad(text, isAlphaNumericKeypad, customUnits);
        }

        public Window CreateOnScreenKeypad(object svObject, string initValue, string unitString, bool displayUnits = true, bool isInteger = false)
        {
            StateVariable svVar = svObject as StateVariable;
            if (svVar != null)
            {
                var keypad = new OnScreenKeypad(svVar, initValue, unitString, displayUnits, isInteger);
                return keypad;
            }

            // An argument that is not a StateVariable is logged as a failure and answered with an
            // empty Window. Callers still get a non-null window, though it is not a keypad.
            TelnetLog.Fail("svObject is not of StateVariable type. Keypad cannot be created");
            return new Window();
        }
    }
}
