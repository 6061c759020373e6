// Stand-in for Syncfusion's Xamarin controls (headless): border, buttons, combo box, text input layout,
// accordion, list view with its data source (real filtering and grouping) and the PDF viewer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.XForms.Border
{
    public class SfBorder : ContentView
    {
    }
}

namespace Syncfusion.XForms.Graphics
{
    public class SfGradientView : View
    {
    }
}

namespace Syncfusion.XForms.Core
{
    public class OnPlatformOrientationThickness
    {
        public Thickness PhonePortrait { get; set; }

        // The device is a phone held upright.
        public static implicit operator Thickness(OnPlatformOrientationThickness value)
        {
            return value.PhonePortrait;
        }
    }
}

namespace Syncfusion.XForms.Buttons
{
    public class SfButton : View
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SfButton));

        public event EventHandler Clicked;

        public string Text { get; set; }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
            Command?.Execute(null);
        }
    }

    public class SfSegmentedControl : View
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfSegmentedControl), -1, BindingMode.TwoWay);

        public IEnumerable ItemsSource { get; set; }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }
    }
}

namespace Syncfusion.XForms.ComboBox
{
    public class SfComboBox : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SfComboBox), defaultBindingMode: BindingMode.TwoWay);

        public IEnumerable ComboBoxSource { get; set; }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }
}

namespace Syncfusion.XForms.TextInputLayout
{
    [ContentProperty("InputView")]
    public class SfTextInputLayout : View
    {
        View inputView;

        public View InputView
        {
            get => inputView;
            set => inputView = SetChild(inputView, value);
        }
    }
}

namespace Syncfusion.XForms.Accordion
{
    public class SfAccordion : View
    {
        public SfAccordion()
        {
            Items = new ChildCollection<AccordionItem>(this);
        }

        public IList<AccordionItem> Items { get; }
    }

    public class AccordionItem : View
    {
        View header;
        View content;

        public View Header
        {
            get => header;
            set => header = SetChild(header, value);
        }

        public View Content
        {
            get => content;
            set => content = SetChild(content, value);
        }
    }
}

namespace Syncfusion.DataSource
{
    public class GroupDescriptor
    {
        public string PropertyName { get; set; }
        public Func<object, object> KeySelector { get; set; }
    }

    public class GroupResult
    {
        public object Key { get; internal set; }
        public IList<object> Items { get; internal set; }
    }

    public class DataSource
    {
        Predicate<object> appliedFilter;

        internal IEnumerable Source { get; set; }

        public Predicate<object> Filter { get; set; }
        public ObservableCollection<GroupDescriptor> GroupDescriptors { get; } = new ObservableCollection<GroupDescriptor>();

        public void RefreshFilter()
        {
            appliedFilter = Filter;
        }

        IEnumerable<object> Filtered => (Source ?? new object[0]).Cast<object>().Where(item => appliedFilter == null || appliedFilter(item));

        // Grouped by the first descriptor, groups in the order their first item comes.
        public IList<GroupResult> Groups
        {
            get
            {
                var descriptor = GroupDescriptors.FirstOrDefault();
                if (descriptor == null)
                {
                    return new List<GroupResult>();
                }
                var key = descriptor.KeySelector ?? (item => item.GetType().GetProperty(descriptor.PropertyName).GetValue(item));
                return Filtered.GroupBy(key).Select(g => new GroupResult { Key = g.Key, Items = g.ToList() }).ToList();
            }
        }

        public IList<object> DisplayItems => GroupDescriptors.Count > 0 ? Groups.SelectMany(g => g.Items).ToList() : Filtered.ToList();
    }
}

namespace Syncfusion.ListView.XForms
{
    public class ItemTappedEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }
    }

    public class SwipeStartedEventArgs : EventArgs
    {
        public int ItemIndex { get; internal set; }
        public object ItemData { get; internal set; }
    }

    public class SwipeEndedEventArgs : EventArgs
    {
        public int ItemIndex { get; internal set; }
        public object ItemData { get; internal set; }
    }

    public class SfListView : View
    {
        View swipeView;

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<SwipeStartedEventArgs> SwipeStarted;
        public event EventHandler<SwipeEndedEventArgs> SwipeEnded;

        public Syncfusion.DataSource.DataSource DataSource { get; } = new Syncfusion.DataSource.DataSource();

        public object ItemsSource
        {
            get => DataSource.Source;
            set => DataSource.Source = (IEnumerable)value;
        }

        public DataTemplate ItemTemplate { get; set; }
        public DataTemplate GroupHeaderTemplate { get; set; }
        public DataTemplate RightSwipeTemplate { get; set; }
        public object SelectedItem { get; set; }
        internal int SwipedIndex { get; private set; } = -1;

        /// <summary>
        /// Only the swiped index is forgotten. The shared swipe view stays a child of the list,
        /// with the last swiped item as its binding context. Syncfusion's ResetSwipe closes the
        /// open swipe view.
        /// </summary>
        public void ResetSwipe()
        {
            SwipedIndex = -1;
        }

        // Item sizes and redraws only matter on a screen.
        public void ForceUpdateItemSize(int index)
        {
        }

        public void RefreshListViewItem(int startIndex, int endIndex, bool canReload)
        {
        }

        internal void Tap(object item)
        {
            // ItemTapped is raised and nothing more, so SelectedItem stays as it was. Syncfusion's
            // list view, in its default single selection mode, also selects the tapped item.
            ItemTapped?.Invoke(this, new ItemTappedEventArgs { ItemData = item });
        }

        // The swipe view is built once from RightSwipeTemplate and shown again for each swiped item.
        internal View Swipe(int index)
        {
            var item = DataSource.DisplayItems[index];
            SwipeStarted?.Invoke(this, new SwipeStartedEventArgs { ItemIndex = index, ItemData = item });
            if (swipeView == null)
            {
                swipeView = (View)RightSwipeTemplate.CreateContent();
                AddLogicalChild(swipeView);
            }
            swipeView.BindingContext = item;
            SwipedIndex = index;
            SwipeEnded?.Invoke(this, new SwipeEndedEventArgs { ItemIndex = index, ItemData = item });
            return swipeView;
        }
    }
}

namespace Syncfusion.SfPdfViewer.XForms
{
    // No PDF renderer here: the viewer keeps the document it is given.
    public class SfPdfViewer : View
    {
        public Stream InputFileStream { get; private set; }

        public void LoadDocument(Stream stream)
        {
            InputFileStream = stream;
        }
    }
}
