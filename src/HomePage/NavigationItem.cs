/*
 * Builds a menu row in code: an image and a label, each bound to this view's own bindable
 * properties, plus a tap recognizer that runs the bound command. Pages set or bind Text, Icon,
 * Command and CommandParameter, and the row shows and acts on them.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace iReports360.Views.HomePage
{
    // A menu row: its icon and text; a tap runs Command with CommandParameter.
    public class NavigationItem : ContentView
    {
        /// <summary>
        /// The four properties are declared as BindableProperty so pages can bind menu entries to
        /// them; each starts as null.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(NavigationItem));
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(NavigationItem));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(NavigationItem));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(NavigationItem));

        public NavigationItem()
        {
            var icon = new Image();
            // Source = this makes the binding read this view rather than its BindingContext, so
            // the row's own Icon feeds the image even when a page sets a context.
            icon.SetBinding(Image.SourceProperty, new Binding(nameof(Icon)) { Source = this });
            var text = new Label();
            text.SetBinding(Label.TextProperty, new Binding(nameof(Text)) { Source = this });
            // StackLayout stacks vertically by default, so the icon sits above the text.
            Content = new StackLayout { Children = { icon, text } };

            var tap = new TapGestureRecognizer();
            // With no Command set, a tap does nothing. CommandParameter is read at the moment of
            // the tap, so a later change to it is the value used.
            tap.Tapped += (sender, e) => Command?.Execute(CommandParameter);
            GestureRecognizers.Add(tap);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }
    }
}
