// Stand-in for Android (the OS and device): Bundle, the main thread's looper, resource ids and the
// views an activity shows.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;

namespace Android.OS
{
    public class Bundle
    {
    }

    /// <summary>
    /// The main thread's message queue: what is posted to it runs on the thread that prepared it,
    /// when that thread pumps the queue.
    /// </summary>
    public sealed class Looper : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        Looper(Thread thread)
        {
            Thread = thread;
        }

        public static Looper MainLooper { get; private set; }

        public Thread Thread { get; private set; }

        /// <summary>
        /// Makes the calling thread the main thread, and awaits on it come back to it.
        /// </summary>
        public static void PrepareMainLooper()
        {
            MainLooper = new Looper(Thread.CurrentThread);
            SetSynchronizationContext(MainLooper);
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            queue.Add(() => d(state));
        }

        /// <summary>
        /// Runs what is posted until nothing more comes for the quiet time, or the limit passes.
        /// </summary>
        public void RunUntilIdle(TimeSpan quiet, TimeSpan limit)
        {
            var end = DateTime.UtcNow + limit;
            while (DateTime.UtcNow < end && queue.TryTake(out var action, quiet))
                action();
        }

        /// <summary>
        /// Runs what is posted until the condition holds; false if the limit passes first.
        /// </summary>
        public bool RunUntil(Func<bool> condition, TimeSpan limit)
        {
            var end = DateTime.UtcNow + limit;
            while (!condition())
            {
                if (DateTime.UtcNow >= end)
                    return false;
                if (queue.TryTake(out var action, TimeSpan.FromMilliseconds(20)))
                    action();
            }
            return true;
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// The ids in the app's Resource class are already final here, so there is nothing to update.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Views
{
    /// <summary>
    /// Something drawn on the screen; the screen here is text.
    /// </summary>
    public class View : IDisposable
    {
        public View(Content.Context context)
        {
            Context = context;
        }

        public Content.Context Context { get; private set; }

        public virtual void Draw(TextWriter screen)
        {
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

namespace Android.Widget
{
    public class FrameLayout : Views.View
    {
        public FrameLayout(Content.Context context) : base(context)
        {
        }
    }
}
