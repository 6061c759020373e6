// Stand-in for Xamarin.Forms (headless): value types, image sources, commands and the dependency service.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Input;

namespace Xamarin.Forms
{
    [TypeConverter(typeof(ThicknessTypeConverter))]
    public struct Thickness
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize)
        {
        }

        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize)
        {
        }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }
    }

    public class ThicknessTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var sizes = ((string)value).Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            switch (sizes.Length)
            {
                case 1:
                    return new Thickness(sizes[0]);
                case 2:
                    return new Thickness(sizes[0], sizes[1]);
                case 4:
                    return new Thickness(sizes[0], sizes[1], sizes[2], sizes[3]);
            }
            throw new FormatException("Cannot convert \"" + value + "\" into Thickness");
        }
    }

    public enum LayoutAlignment
    {
        Start,
        Center,
        End,
        Fill
    }

    public struct LayoutOptions
    {
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);

        public LayoutOptions(LayoutAlignment alignment, bool expands)
        {
            Alignment = alignment;
            Expands = expands;
        }

        public LayoutAlignment Alignment { get; }
        public bool Expands { get; }
    }

    public struct Color
    {
        public static readonly Color DarkRed = FromHex("#8B0000");

        public Color(double r, double g, double b)
        {
            R = r;
            G = g;
            B = b;
        }

        public double R { get; }
        public double G { get; }
        public double B { get; }

        /// <summary>
        /// Only the six-digit #RRGGBB form is read correctly, and no alpha is kept: a three-digit
        /// value gives a wrong color and an eight-digit one loses its alpha. Xamarin.Forms' FromHex
        /// also accepts three-, four- and eight-digit forms with alpha.
        /// </summary>
        public static Color FromHex(string hex)
        {
            var rgb = int.Parse(hex.TrimStart('#'), NumberStyles.HexNumber);
            return new Color((rgb >> 16 & 255) / 255.0, (rgb >> 8 & 255) / 255.0, (rgb & 255) / 255.0);
        }
    }

    public class ImageSource
    {
        readonly string name;

        ImageSource(string name)
        {
            this.name = name;
        }

        public static ImageSource FromResource(string resource)
        {
            return new ImageSource(resource);
        }

        public static implicit operator ImageSource(string source)
        {
            return new ImageSource(source);
        }

        public override string ToString()
        {
            return name;
        }
    }

    public class Command : ICommand
    {
        readonly Action<object> execute;

        public Command(Action<object> execute)
        {
            this.execute = execute;
        }

        public Command(Action execute) : this(parameter => execute())
        {
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        /// <summary>
        /// No predicate is kept: CanExecute always gives true and CanExecuteChanged drops its
        /// handlers. Xamarin.Forms' Command can take a canExecute function and raises the event
        /// from ChangeCanExecute.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }

    public static class Device
    {
        /// <summary>
        /// This value is fixed, so code that branches on the platform always takes its Android
        /// path. In Xamarin.Forms this is the platform actually running.
        /// </summary>
        public static string RuntimePlatform => "Android";
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementor)
        {
            Implementor = implementor;
        }

        public Type Implementor { get; }
    }

    public static class DependencyService
    {
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        // Finds the [assembly: Dependency] type that implements T, one instance for the whole app.
        public static T Get<T>() where T : class
        {
            if (!instances.TryGetValue(typeof(T), out var instance))
            {
                var implementor = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a => a.GetCustomAttributes<DependencyAttribute>())
                    .Select(d => d.Implementor)
                    .FirstOrDefault(typeof(T).IsAssignableFrom);
                if (implementor == null)
                {
                    return null;
                }
                instance = instances[typeof(T)] = Activator.CreateInstance(implementor);
            }
            return (T)instance;
        }
    }
}
