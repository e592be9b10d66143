/*
 * Reads the current modifier-key state through WPF's Keyboard class, treating left and right
 * Shift, and left and right Ctrl, as the same key.
 */
using System.Windows.Input;

namespace zalrator.ElectricalUtils.Revit.Extensions
{
    public static class KeyboardUtils
    {
        public static bool IsKeyDown(Key key)
        {
            return Keyboard.IsKeyDown(key);
        }

        public static bool IsShiftOrCtrlDown()
        {
            // Short-circuits, so Ctrl is not checked when Shift is already down.
            return IsShiftDown() || IsCtrlDown();
        }

        public static bool IsShiftDown()
        {
            return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
        }

        public static bool IsCtrlDown()
        {
            return Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
        }
    }
}
