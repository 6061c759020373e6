// Stand-in for Xamarin.Forms (headless): the element tree, views, layouts and cells. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class Element : BindableObject
    {
        readonly List<Element> children = new List<Element>();

        public Element Parent { get; private set; }

        public IReadOnlyList<Element> LogicalChildren => children;

        internal void AddLogicalChild(Element child)
        {
            if (child != null)
            {
                children.Add(child);
                child.Parent = this;
                child.InheritContext(BindingContext);
            }
        }

        internal void RemoveLogicalChild(Element child)
        {
            if (child != null && children.Remove(child))
            {
                child.Parent = null;
            }
        }

        internal T SetChild<T>(T old, T value) where T : Element
        {
            RemoveLogicalChild(old);
            AddLogicalChild(value);
            return value;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var child in children.ToArray())
            {
                child.InheritContext(BindingContext);
            }
        }
    }

    sealed class ChildCollection<T> : Collection<T> where T : Element
    {
        readonly Element owner;

        public ChildCollection(Element owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            owner.AddLogicalChild(item);
        }

        protected override void RemoveItem(int index)
        {
            owner.RemoveLogicalChild(this[index]);
            base.RemoveItem(index);
        }
    }

    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused)
        {
            VisualElement = visualElement;
            IsFocused = isFocused;
        }

        public VisualElement VisualElement { get; }
        public bool IsFocused { get; }
    }

    public class VisualElement : Element
    {
        public VisualElement()
        {
            Behaviors = new BehaviorCollection(this);
        }

        public event EventHandler<FocusEventArgs> Focused;

        public bool IsVisible { get; set; } = true;
        public double HeightRequest { get; set; } = -1;
        public ResourceDictionary Resources { get; set; }
        public IList<Behavior> Behaviors { get; }

        /// <summary>
        /// Raises Focused at once and returns true, even though nothing can take focus. In
        /// Xamarin.Forms, Focus only sends a request to the platform and returns false when no
        /// renderer handles it, and Focused follows only when the control really gets focus.
        /// </summary>
        public bool Focus()
        {
            Focused?.Invoke(this, new FocusEventArgs(this, true));
            return true;
        }

        /// <summary>
        /// Only insertion is hooked, so removing a behavior from this list does not detach it.
        /// Xamarin.Forms calls OnDetachingFrom when a behavior is removed.
        /// </summary>
        sealed class BehaviorCollection : Collection<Behavior>
        {
            readonly VisualElement owner;

            public BehaviorCollection(VisualElement owner)
            {
                this.owner = owner;
            }

            protected override void InsertItem(int index, Behavior item)
            {
                base.InsertItem(index, item);
                item.AttachTo(owner);
            }
        }
    }

    public abstract class Behavior : BindableObject
    {
        internal abstract void AttachTo(BindableObject bindable);
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        internal override void AttachTo(BindableObject bindable)
        {
            OnAttachedTo((T)bindable);
        }

        protected virtual void OnAttachedTo(T bindable)
        {
        }
    }

    public class View : VisualElement
    {
        public Thickness Margin { get; set; }
        public LayoutOptions VerticalOptions { get; set; } = LayoutOptions.Fill;
        public IList<IGestureRecognizer> GestureRecognizers { get; } = new List<IGestureRecognizer>();
    }

    [ContentProperty("Children")]
    public class Layout<T> : View where T : View
    {
        public Layout()
        {
            Children = new ChildCollection<T>(this);
        }

        public IList<T> Children { get; }
    }

    public class StackLayout : Layout<View>
    {
    }

    public class Grid : Layout<View>
    {
    }

    public class AbsoluteLayout : Layout<View>
    {
    }

    [ContentProperty("Content")]
    public class ContentView : View
    {
        View content;

        public View Content
        {
            get => content;
            set => content = SetChild(content, value);
        }
    }

    public class Frame : ContentView
    {
    }

    [ContentProperty("Content")]
    public class ScrollView : View
    {
        View content;

        public View Content
        {
            get => content;
            set => content = SetChild(content, value);
        }
    }

    public class BoxView : View
    {
    }

    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Label));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(Image));

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }
    }

    public class ImageButton : View
    {
        public event EventHandler Clicked;

        public void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue)
        {
            OldTextValue = oldTextValue;
            NewTextValue = newTextValue;
        }

        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    public class InputView : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(InputView),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((InputView)bindable).TextChanged?.Invoke(bindable, new TextChangedEventArgs((string)oldValue, (string)newValue)));

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }

    public class Entry : InputView
    {
    }

    public class SearchBar : InputView
    {
    }

    public class Cell : Element
    {
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        View view;

        public View View
        {
            get => view;
            set => view = SetChild(view, value);
        }
    }

    public class DataTemplate
    {
        readonly Func<object> loadTemplate;

        public DataTemplate(Func<object> loadTemplate)
        {
            this.loadTemplate = loadTemplate;
        }

        public object CreateContent()
        {
            return loadTemplate();
        }
    }

    public class ResourceDictionary
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public ICollection<ResourceDictionary> MergedDictionaries { get; } = new List<ResourceDictionary>();

        public void Add(string key, object value)
        {
            values.Add(key, value);
        }

        public bool TryGetValue(string key, out object value)
        {
            if (values.TryGetValue(key, out value))
            {
                return true;
            }
            foreach (var merged in MergedDictionaries)
            {
                if (merged.TryGetValue(key, out value))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// This stub is empty: it holds no TargetType and no Setters, so a style applies nothing here.
    /// A Xamarin.Forms Style sets its setters' values on each element it is applied to.
    /// </summary>
    public sealed class Style
    {
    }

    public class OnIdiom<T>
    {
        public T Phone { get; set; }

        // The device is a phone.
        public static implicit operator T(OnIdiom<T> onIdiom)
        {
            return onIdiom.Phone;
        }
    }

    public interface IGestureRecognizer
    {
    }

    public class TapGestureRecognizer : IGestureRecognizer
    {
        public event EventHandler Tapped;

        public System.Windows.Input.ICommand Command { get; set; }
        public object CommandParameter { get; set; }

        public void SendTapped(View sender)
        {
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
            // Tapped gets EventArgs.Empty here. Xamarin.Forms passes a TappedEventArgs whose
            // Parameter carries CommandParameter.
            Tapped?.Invoke(sender, EventArgs.Empty);
        }
    }
}
