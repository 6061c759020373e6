// Stand-in for Xamarin.Forms (headless): bindable objects, bindable properties and bindings.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms
{
    /// <summary>
    /// This stub has only three modes; Xamarin.Forms also has OneWayToSource and OneTime.
    /// </summary>
    public enum BindingMode
    {
        Default,
        TwoWay,
        OneWay
    }

    public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public sealed class BindableProperty
    {
        internal BindingPropertyChangedDelegate Changed;

        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public object DefaultValue { get; private set; }
        public BindingMode DefaultBindingMode { get; private set; }

        /// <summary>
        /// Unlike Xamarin.Forms, this Create takes no validateValue, propertyChanging, coerceValue
        /// or defaultValueCreator, so propertyChanged comes straight after defaultBindingMode.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, BindingPropertyChangedDelegate propertyChanged = null)
        {
            return new BindableProperty
            {
                PropertyName = propertyName,
                ReturnType = returnType,
                DefaultValue = defaultValue ?? (returnType.IsValueType ? Activator.CreateInstance(returnType) : null),
                DefaultBindingMode = defaultBindingMode,
                Changed = propertyChanged
            };
        }
    }

    /// <summary>
    /// This stub's Binding has no StringFormat, FallbackValue or TargetNullValue, which the
    /// Xamarin.Forms Binding offers.
    /// </summary>
    public sealed class Binding
    {
        public Binding()
        {
        }

        public Binding(string path)
        {
            Path = path;
        }

        public string Path { get; set; }
        public object Source { get; set; }
        public BindingMode Mode { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
    }

    public class BindableObject : INotifyPropertyChanged
    {
        readonly Dictionary<BindableProperty, object> values = new Dictionary<BindableProperty, object>();
        readonly Dictionary<BindableProperty, BindingExpression> bindings = new Dictionary<BindableProperty, BindingExpression>();
        object bindingContext;
        bool contextIsLocal;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get => bindingContext;
            set
            {
                contextIsLocal = value != null;
                ChangeContext(value);
            }
        }

        internal void InheritContext(object context)
        {
            if (!contextIsLocal)
            {
                ChangeContext(context);
            }
        }

        void ChangeContext(object context)
        {
            if (ReferenceEquals(context, bindingContext))
            {
                return;
            }
            bindingContext = context;
            foreach (var binding in new List<BindingExpression>(bindings.Values))
            {
                binding.Apply();
            }
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged()
        {
            BindingContextChanged?.Invoke(this, EventArgs.Empty);
        }

        public object GetValue(BindableProperty property)
        {
            return values.TryGetValue(property, out var value) ? value : property.DefaultValue;
        }

        public void SetValue(BindableProperty property, object value)
        {
            var old = GetValue(property);
            if (Equals(old, value))
            {
                return;
            }
            values[property] = value;
            property.Changed?.Invoke(this, old, value);
            OnPropertyChanged(property.PropertyName);
            if (bindings.TryGetValue(property, out var binding))
            {
                binding.TargetChanged();
            }
        }

        public void SetBinding(BindableProperty targetProperty, Binding binding)
        {
            if (bindings.TryGetValue(targetProperty, out var old))
            {
                old.Detach();
            }
            var expression = new BindingExpression(this, targetProperty, binding);
            bindings[targetProperty] = expression;
            expression.Apply();
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    // One applied binding: source to target, and back for TwoWay; a path the source lacks leaves the target alone.
    sealed class BindingExpression
    {
        readonly BindableObject target;
        readonly BindableProperty property;
        readonly Binding binding;
        object source;
        PropertyInfo sourceProperty;
        bool updating;

        public BindingExpression(BindableObject target, BindableProperty property, Binding binding)
        {
            this.target = target;
            this.property = property;
            this.binding = binding;
        }

        BindingMode Mode => binding.Mode == BindingMode.Default ? property.DefaultBindingMode : binding.Mode;

        public void Apply()
        {
            Detach();
            var candidate = binding.Source ?? target.BindingContext;
            // The path is looked up as a single property name, so dotted paths and indexers that
            // Xamarin.Forms accepts find nothing here, and the target keeps its value.
            sourceProperty = candidate?.GetType().GetProperty(binding.Path);
            if (sourceProperty == null)
            {
                return;
            }
            source = candidate;
            if (source is INotifyPropertyChanged observed)
            {
                observed.PropertyChanged += SourceChanged;
            }
            UpdateTarget();
        }

        public void Detach()
        {
            if (source is INotifyPropertyChanged observed)
            {
                observed.PropertyChanged -= SourceChanged;
            }
            source = null;
        }

        void SourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == binding.Path)
            {
                UpdateTarget();
            }
        }

        void UpdateTarget()
        {
            var value = sourceProperty.GetValue(source);
            if (binding.Converter != null)
            {
                value = binding.Converter.Convert(value, property.ReturnType, binding.ConverterParameter, CultureInfo.CurrentUICulture);
            }
            updating = true;
            try
            {
                target.SetValue(property, ValueConverter.To(value, property.ReturnType));
            }
            finally
            {
                updating = false;
            }
        }

        public void TargetChanged()
        {
            if (updating || source == null || !sourceProperty.CanWrite || Mode != BindingMode.TwoWay)
            {
                return;
            }
            var value = target.GetValue(property);
            if (binding.Converter != null)
            {
                value = binding.Converter.ConvertBack(value, sourceProperty.PropertyType, binding.ConverterParameter, CultureInfo.CurrentUICulture);
            }
            sourceProperty.SetValue(source, ValueConverter.To(value, sourceProperty.PropertyType));
        }
    }
}
