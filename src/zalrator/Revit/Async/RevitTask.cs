/*
 * Runs work in Revit's API context from anywhere: each Run queues its delegate, raises one
 * ExternalEvent, and returns a task that the event's handler completes with the delegate's result
 * or exception. Initialize must run once in the API context, at startup, to create the event.
 */
using Autodesk.Revit.UI;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace zalrator.Revit.Async
{
    public static class RevitTask
    {
        private static readonly ConcurrentQueue<Action<UIApplication>> queue = new ConcurrentQueue<Action<UIApplication>>();
        private static ExternalEvent externalEvent;

        public static void Initialize()
        {
            externalEvent = ExternalEvent.Create(new RevitTaskHandler());
        }

        public static Task Run(Action<UIApplication> action)
        {
            return Run<object>(uiapp =>
            {
                action(uiapp);
                return null;
            });
        }

        public static Task<T> Run<T>(Func<T> func)
        {
            return Run(uiapp => func());
        }

        public static Task<T> Run<T>(Func<UIApplication, T> func)
        {
            var taskCompletionSource = new TaskCompletionSource<T>();
            queue.Enqueue(uiapp =>
            {
                try
                {
                    taskCompletionSource.SetResult(func(uiapp));
                }
                catch (Exception ex)
                {
                    taskCompletionSource.SetException(ex);
                }
            });
            externalEvent.Raise();
            return taskCompletionSource.Task;
        }

        private class RevitTaskHandler : IExternalEventHandler
        {
            public void Execute(UIApplication app)
            {
                while (queue.TryDequeue(out Action<UIApplication> action))
                {
                    action(app);
                }
            }

            public string GetName() => nameof(RevitTask);
        }
    }
}
