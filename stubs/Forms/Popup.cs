// Stand-in for Rg.Plugins.Popup (headless): popup pages and the popup stack.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : Xamarin.Forms.ContentPage
    {
    }
}

namespace Rg.Plugins.Popup.Services
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupStack();

        public static Task PushAsync(PopupPage page, bool animate = true)
        {
            return Instance.PushAsync(page, animate);
        }

        public static Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            return Instance.RemovePageAsync(page, animate);
        }

        /// <summary>
        /// Both calls complete at once and ignore animate. A repeated push or the removal of an
        /// absent page passes silently here, where Rg.Plugins.Popup throws
        /// InvalidOperationException.
        /// </summary>
        sealed class PopupStack : IPopupNavigation
        {
            readonly List<PopupPage> stack = new List<PopupPage>();

            IReadOnlyList<PopupPage> IPopupNavigation.PopupStack => stack;

            public Task PushAsync(PopupPage page, bool animate)
            {
                stack.Add(page);
                return Task.CompletedTask;
            }

            public Task RemovePageAsync(PopupPage page, bool animate)
            {
                stack.Remove(page);
                return Task.CompletedTask;
            }
        }
    }
}
