/*
 * Watches a window and its subtree for newly opened windows through UI Automation. A derived class
 * calls Initialize with the window handle and an action; the action then receives each window
 * opened until the interceptor is disposed. Dispose removes the handler once and may be called
 * again, including from inside the action.
 */
using System;
using System.Threading;
using System.Windows.Automation;

namespace zalrator.Automation
{
    public class WindowAutomationInterceptor : IDisposable
    {
        private AutomationElement root;
        private AutomationEventHandler handler;
        private Action<AutomationElement> action;

        /// <summary>
        /// Starts listening for WindowOpenedEvent on the window and everything below it.
        /// </summary>
        protected void Initialize(IntPtr windowHandle, Action<AutomationElement> action)
        {
            this.action = action;
            root = AutomationElement.FromHandle(windowHandle);
            handler = OnWindowOpened;
            System.Windows.Automation.Automation.AddAutomationEventHandler(WindowPattern.WindowOpenedEvent, root, TreeScope.Subtree, handler);
        }

        /// <summary>
        /// Events that arrive after disposal are ignored.
        /// </summary>
        private void OnWindowOpened(object sender, AutomationEventArgs e)
        {
            if (handler == null) return;
            action?.Invoke(sender as AutomationElement);
        }

        /// <summary>
        /// Only the first call removes the handler; later calls do nothing.
        /// </summary>
        public void Dispose()
        {
            var current = Interlocked.Exchange(ref handler, null);
            if (current == null) return;
            System.Windows.Automation.Automation.RemoveAutomationEventHandler(WindowPattern.WindowOpenedEvent, root, current);
        }
    }
}
