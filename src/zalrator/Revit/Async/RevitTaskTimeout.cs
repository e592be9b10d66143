/*
 * Runs an action through RevitTask and gathers the DocumentChanged events that follow it, such as
 * those of a Revit command the action started, until no new event came for one timeout.
 */
using Autodesk.Revit.UI;
using System;
using System.Threading.Tasks;
using zalrator.Revit.Async.Timeout.Events;

namespace zalrator.Revit.Async.Timeout
{
    public static class RevitTaskTimeout
    {
        public static async Task<DocumentChangedTimeoutEvents> RunAsync(Action<UIApplication> action, int timeout = 1000)
        {
            var events = new DocumentChangedTimeoutEvents();
            await RevitTask.Run(uiapp => uiapp.Application.DocumentChanged += events.Add);
            try
            {
                await RevitTask.Run(action);
                int count;
                do
                {
                    count = events.Count;
                    await Task.Delay(timeout);
                }
                while (events.Count != count);
            }
            finally
            {
                await RevitTask.Run(uiapp => uiapp.Application.DocumentChanged -= events.Add);
            }
            return events;
        }
    }
}
