/*
 * Writes text into a status-bar window of the host application. It finds a child of the main
 * application window by a class name and title taken from the string pool, then calls the Win32
 * SetWindowText on it. If no such child is found, nothing changes and no error is reported.
 */
using Autodesk.Windows;
using Resources;
using System;
using System.Runtime.InteropServices;
using System.Windows.Automation;

namespace zalrator.ElectricalUtils.Extensions
{
    public static class RevitStatusBarUtils
    {
        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr FindWindowEx(IntPtr parentHandle, IntPtr childAfter, string className, string windowTitle);
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int SetWindowText(IntPtr hWnd, string text);

        static void SetText(IntPtr idStatusBar, string text)
        {
            IntPtr idStatusBarAllControl = FindWindowEx(idStatusBar, IntPtr.Zero, StringPool.GetString64(), StringPool.GetString11());
            if (idStatusBarAllControl != IntPtr.Zero)
            {
                SetWindowText(idStatusBarAllControl, text);
            }
        }
        public static void SetText(string text)
        {
            SetText(ComponentManager.ApplicationWindow, text);
        }
    }
}
