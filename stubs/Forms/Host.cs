// The phone's part (headless host): the main loop, the documents folder, what is shown, and a user's input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Headless
{
    // A single-thread main loop that counts pending operations (async void methods, WebClient downloads)
    // and runs until none is left. An exception that escapes an async void method stops it like a crash.
    public sealed class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        int operations;

        public override void Post(SendOrPostCallback d, object state)
        {
            queue.Add(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            d(state);
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref operations);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref operations);
            queue.Add(() => { });
        }

        public void Run(Action action)
        {
            var previous = Current;
            SetSynchronizationContext(this);
            try
            {
                action();
                while (queue.Count > 0 || Volatile.Read(ref operations) > 0)
                {
                    if (!queue.TryTake(out var next, TimeSpan.FromSeconds(30)))
                    {
                        throw new TimeoutException("The main loop waited 30 s for pending work");
                    }
                    next();
                }
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }
    }

    public static class Phone
    {
        public static MainLoop Loop { get; } = new MainLoop();

        public static IReadOnlyList<string> Toasts => Acr.UserDialogs.UserDialogs.Toasts;
        public static IReadOnlyList<string> OpenedFiles => Launcher.Opened;

        public static bool NetworkUp
        {
            get => Connectivity.Access == NetworkAccess.Internet;
            set => Connectivity.Access = value ? NetworkAccess.Internet : NetworkAccess.None;
        }

        public static Location Location
        {
            get => Geolocation.Current;
            set => Geolocation.Current = value;
        }

        // A fresh phone: its documents folder exists, the network is up, no popup, toast or opened file is left.
        public static string Prepare()
        {
            var documents = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Documents");
            Directory.CreateDirectory(documents);
            NetworkUp = true;
            Location = null;
            Acr.UserDialogs.UserDialogs.Toasts.Clear();
            Launcher.Opened.Clear();
            foreach (var popup in PopupNavigation.Instance.PopupStack.ToList())
            {
                PopupNavigation.Instance.RemovePageAsync(popup);
            }
            return documents;
        }

        public static void Run(Action action)
        {
            Loop.Run(action);
        }

        // The page on screen: the top popup, else the current page of the main page's navigation.
        public static Page Shown
        {
            get
            {
                var popups = PopupNavigation.Instance.PopupStack;
                if (popups.Count > 0)
                {
                    return popups[popups.Count - 1];
                }
                var page = Application.Current?.MainPage;
                page = (page as MasterDetailPage)?.Detail ?? page;
                return (page as NavigationPage)?.CurrentPage ?? page;
            }
        }

        public static IEnumerable<T> FindAll<T>(Element root)
        {
            if (root is T match)
            {
                yield return match;
            }
            foreach (var child in root.LogicalChildren)
            {
                foreach (var found in FindAll<T>(child))
                {
                    yield return found;
                }
            }
        }

        public static T Find<T>(Element root, Func<T, bool> predicate = null)
        {
            return FindAll<T>(root).First(predicate ?? (_ => true));
        }

        public static void Tap(View view)
        {
            Run(() =>
            {
                foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                {
                    tap.SendTapped(view);
                }
            });
        }

        public static void TapItem(SfListView list, object item)
        {
            Run(() => list.Tap(item));
        }

        public static View SwipeItem(SfListView list, int index)
        {
            View swipeView = null;
            Run(() => swipeView = list.Swipe(index));
            return swipeView;
        }

        // The view the list shows for an item: its ItemTemplate built with the item as binding context.
        public static Element ItemView(SfListView list, object item)
        {
            var view = (Element)list.ItemTemplate.CreateContent();
            view.BindingContext = item;
            return view;
        }
    }
}
