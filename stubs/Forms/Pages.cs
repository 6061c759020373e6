// Stand-in for Xamarin.Forms (headless): the application, pages and navigation stacks.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Application : Element
    {
        Page mainPage;

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; set; }

        public Page MainPage
        {
            get => mainPage;
            set => mainPage = SetChild(mainPage, value);
        }
    }

    public interface INavigation
    {
        Task PushAsync(Page page);
    }

    public class Page : VisualElement
    {
        public string Title { get; set; }
        public INavigation Navigation { get; internal set; }

        public bool SendBackButtonPressed()
        {
            return OnBackButtonPressed();
        }

        protected virtual bool OnBackButtonPressed()
        {
            return false;
        }
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        View content;

        public View Content
        {
            get => content;
            set => content = SetChild(content, value);
        }
    }

    public class NavigationPage : Page, INavigation
    {
        public static readonly BindableProperty TitleViewProperty = BindableProperty.Create("TitleView", typeof(View), typeof(NavigationPage));

        readonly List<Page> stack = new List<Page>();

        public NavigationPage(Page root)
        {
            PushAsync(root);
        }

        public Page CurrentPage => stack[stack.Count - 1];

        public static void SetTitleView(BindableObject bindable, View value)
        {
            bindable.SetValue(TitleViewProperty, value);
            (bindable as Element)?.AddLogicalChild(value);
        }

        public Task PushAsync(Page page)
        {
            stack.Add(page);
            page.Navigation = this;
            AddLogicalChild(page);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Only the current page is asked, and if it returns false nothing is popped. In that case
        /// Xamarin.Forms pops the current page whenever the stack holds more than its root.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return CurrentPage.SendBackButtonPressed();
        }
    }

    public class MasterDetailPage : Page
    {
        Page master;
        Page detail;

        public Page Master
        {
            get => master;
            set => master = SetChild(master, value);
        }

        public Page Detail
        {
            get => detail;
            set => detail = SetChild(detail, value);
        }

        public bool IsPresented { get; set; }

        protected override bool OnBackButtonPressed()
        {
            return Detail.SendBackButtonPressed();
        }
    }
}
