// Stand-in for Android (the OS and device): the application's context, activities and their attribute.
using System;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    /// <summary>
    /// The running application; its Context answers for this app's package.
    /// </summary>
    public class Application : Context
    {
        static readonly Application context = new Application();

        public static Context Context
        {
            get { return context; }
        }
    }

    /// <summary>
    /// A screen of the app. The OS creates it and calls PerformCreate and PerformDestroy, which
    /// hand on to OnCreate and OnDestroy.
    /// </summary>
    public class Activity : Context
    {
        public View ContentView { get; private set; }

        public void SetContentView(View view)
        {
            ContentView = view;
        }

        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        public void PerformDestroy()
        {
            OnDestroy();
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnDestroy()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
    }
}
