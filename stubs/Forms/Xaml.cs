// Stand-in for Xamarin.Forms.Xaml (headless): builds a page's element tree from its embedded XAML at run time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Internals
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
    }
}

namespace Xamarin.Forms.Xaml
{
    public enum XamlCompilationOptions
    {
        Skip = 1,
        Compile = 2
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly | AttributeTargets.Module)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions)
        {
            XamlCompilationOptions = xamlCompilationOptions;
        }

        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var loader = new XamlLoader(view, callingType);
            loader.Fill(view, loader.Load(null).Root, false);
            return view;
        }
    }

    static class ValueConverter
    {
        // Converts a XAML string or a bound value to the type of the property it is given to.
        public static object To(object value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            var implicitOperator = Implicit(value.GetType(), value.GetType(), type) ?? Implicit(type, value.GetType(), type);
            if (implicitOperator != null)
            {
                return implicitOperator.Invoke(null, new[] { value });
            }
            if (value is string text)
            {
                var converter = TypeDescriptor.GetConverter(type);
                if (converter.CanConvertFrom(typeof(string)))
                {
                    return converter.ConvertFromInvariantString(text);
                }
                var field = type.GetField(text, BindingFlags.Public | BindingFlags.Static);
                if (field != null)
                {
                    return field.GetValue(null);
                }
            }
            if (type == typeof(string))
            {
                return value.ToString();
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        static MethodInfo Implicit(Type owner, Type from, Type to)
        {
            return owner.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == to && m.GetParameters()[0].ParameterType.IsAssignableFrom(from));
        }
    }

    sealed class XamlLoader
    {
        const string X = "http://schemas.microsoft.com/winfx/2009/xaml";
        const string Forms = "http://xamarin.com/schemas/2014/forms";

        static readonly Dictionary<Type, string> resourceNames = new Dictionary<Type, string>();
        readonly object page;
        readonly Type pageType;
        readonly List<ResourceDictionary> dictionaries = new List<ResourceDictionary>();
        readonly Assembly[] assemblies;

        public XamlLoader(object page, Type pageType)
        {
            this.page = page;
            this.pageType = pageType;
            assemblies = new[] { typeof(Element).Assembly, pageType.Assembly, typeof(object).Assembly };
        }

        // The page's own XAML (found by its x:Class), or a file beside it such as "Styles.xaml".
        public XDocument Load(string besidePage)
        {
            var assembly = pageType.Assembly;
            if (!resourceNames.TryGetValue(pageType, out var name))
            {
                name = assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml"))
                    .FirstOrDefault(n => (string)Read(assembly, n).Root.Attribute(XName.Get("Class", X)) == pageType.FullName)
                    ?? throw new InvalidOperationException("No XAML resource for " + pageType.FullName);
                resourceNames[pageType] = name;
            }
            if (besidePage != null)
            {
                name = name.Substring(0, name.LastIndexOf('.', name.Length - 6) + 1) + besidePage;
            }
            return Read(assembly, name);
        }

        static XDocument Read(Assembly assembly, string name)
        {
            using (var stream = assembly.GetManifestResourceStream(name) ?? throw new InvalidOperationException("No resource " + name))
            {
                return XDocument.Load(stream);
            }
        }

        object Create(XElement element, bool inTemplate)
        {
            var type = ResolveType(element, element.Name, (string)element.Attribute(XName.Get("TypeArguments", X)))
                ?? throw new InvalidOperationException("Type " + element.Name + " not found");
            if (type == typeof(string))
            {
                return element.Value;
            }
            if (type == typeof(DataTemplate))
            {
                var root = element.Elements().Single();
                var template = new DataTemplate(() => Create(root, true));
                AssignName(element, template, inTemplate);
                return template;
            }
            // Only parameterless constructors are used, and x:Arguments and x:FactoryMethod are
            // not read. The Xamarin.Forms XAML loader supports both.
            var created = Activator.CreateInstance(type);
            if (created is ResourceDictionary dictionary)
            {
                dictionaries.Add(dictionary);
            }
            Fill(created, element, inTemplate);
            return created;
        }

        void AssignName(XElement element, object value, bool inTemplate)
        {
            var name = (string)element.Attribute(XName.Get("Name", X));
            if (name != null && !inTemplate)
            {
                pageType.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.SetValue(page, value);
            }
        }

        // Names first, then resources, attributes, property elements and content, events, and bindings last.
        public void Fill(object target, XElement element, bool inTemplate)
        {
            AssignName(element, target, inTemplate);
            var type = target.GetType();
            var propertyElements = element.Elements().Where(e => e.Name.LocalName.Contains('.')).ToList();
            foreach (var resources in propertyElements.Where(e => e.Name.LocalName.EndsWith(".Resources")))
            {
                SetPropertyElement(target, resources, inTemplate);
            }
            if (target is ResourceDictionary merged && element.Attribute("Source") != null)
            {
                Fill(merged, Load((string)element.Attribute("Source")).Root, inTemplate);
            }
            var events = new List<XAttribute>();
            var bindings = new List<XAttribute>();
            // Attributes whose name has a dot, such as attached properties like Grid.Row, are
            // skipped entirely here. Xamarin.Forms sets them through the owner's attached
            // property.
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.Namespace == XNamespace.None && !a.Name.LocalName.Contains('.')))
            {
                var property = type.GetProperty(attribute.Name.LocalName);
                if (type.GetEvent(attribute.Name.LocalName) != null)
                {
                    events.Add(attribute);
                }
                else if (attribute.Value.StartsWith("{Binding"))
                {
                    bindings.Add(attribute);
                }
                else if (attribute.Value.StartsWith("{StaticResource"))
                {
                    var value = Lookup(attribute.Value);
                    if (property != null && property.CanWrite)
                    {
                        property.SetValue(target, ValueConverter.To(value, property.PropertyType));
                    }
                }
                else if (property != null && property.CanWrite)
                {
                    // Only {Binding} and {StaticResource} are treated as markup. Any other braced
                    // value, such as {x:Static} or {DynamicResource}, is converted as literal
                    // text, and an attribute naming no writable property is skipped. Xamarin.Forms
                    // evaluates that markup and throws a XamlParseException for an unknown
                    // property.
                    property.SetValue(target, ValueConverter.To(attribute.Value, property.PropertyType));
                }
            }
            foreach (var propertyElement in propertyElements.Where(e => !e.Name.LocalName.EndsWith(".Resources")))
            {
                SetPropertyElement(target, propertyElement, inTemplate);
            }
            SetContent(target, element.Elements().Where(e => !e.Name.LocalName.Contains('.')).ToList(), inTemplate);
            foreach (var handler in events)
            {
                var eventInfo = type.GetEvent(handler.Name.LocalName);
                var method = pageType.GetMethod(handler.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    ?? throw new InvalidOperationException("No handler " + handler.Value + " on " + pageType.FullName);
                eventInfo.AddEventHandler(target, Delegate.CreateDelegate(eventInfo.EventHandlerType, page, method));
            }
            foreach (var binding in bindings)
            {
                var field = type.GetField(binding.Name.LocalName + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                // A binding on a property that has no static <name>Property field is dropped
                // without error here. Xamarin.Forms reports such a binding as a XAML error.
                if (field != null)
                {
                    ((BindableObject)target).SetBinding((BindableProperty)field.GetValue(null), ParseBinding(binding.Value));
                }
            }
        }

        void SetContent(object target, List<XElement> children, bool inTemplate)
        {
            if (children.Count == 0)
            {
                return;
            }
            if (target is ResourceDictionary dictionary)
            {
                foreach (var child in children)
                {
                    dictionary.Add((string)child.Attribute(XName.Get("Key", X)), Create(child, inTemplate));
                }
            }
            else if (target is IList list)
            {
                foreach (var child in children)
                {
                    list.Add(Create(child, inTemplate));
                }
            }
            else
            {
                var content = target.GetType().GetCustomAttribute<ContentPropertyAttribute>(true)
                    ?? throw new InvalidOperationException(target.GetType() + " takes no content");
                Assign(target, target.GetType().GetProperty(content.Name), children, inTemplate);
            }
        }

        void SetPropertyElement(object target, XElement element, bool inTemplate)
        {
            var parts = element.Name.LocalName.Split('.');
            var owner = ResolveType(element, element.Name.Namespace + parts[0], null);
            if (owner == null)
            {
                return;
            }
            if (owner.IsInstanceOfType(target))
            {
                var property = target.GetType().GetProperty(parts[1]);
                if (property != null)
                {
                    Assign(target, property, element.Elements().ToList(), inTemplate);
                }
                return;
            }
            var setter = owner.GetMethod("Set" + parts[1], BindingFlags.Public | BindingFlags.Static);
            setter?.Invoke(null, new[] { target, Create(element.Elements().Single(), inTemplate) });
        }

        void Assign(object target, PropertyInfo property, List<XElement> children, bool inTemplate)
        {
            var values = children.Select(c => Create(c, inTemplate)).ToList();
            if (property.CanWrite && values.Count == 1)
            {
                property.SetValue(target, ValueConverter.To(values[0], property.PropertyType));
                return;
            }
            var list = (IList)property.GetValue(target);
            foreach (var value in values)
            {
                list.Add(value);
            }
        }

        object Lookup(string markup)
        {
            var key = markup.Trim('{', '}').Substring("StaticResource".Length).Trim();
            // Only the dictionaries this loader has built are searched, first built first.
            // Xamarin.Forms searches from the nearest element's resources outward up to
            // Application.Current.Resources, so a key defined only in the application's resources
            // throws here.
            foreach (var dictionary in dictionaries)
            {
                if (dictionary.TryGetValue(key, out var value))
                {
                    return value;
                }
            }
            throw new KeyNotFoundException("StaticResource not found for key " + key);
        }

        // {Binding Path, Converter={StaticResource Key}, ConverterParameter=0, Mode=TwoWay}
        Binding ParseBinding(string markup)
        {
            var body = markup.Substring(1, markup.Length - 2).Substring("Binding".Length);
            var binding = new Binding();
            var depth = 0;
            var start = 0;
            for (var i = 0; i <= body.Length; i++)
            {
                if (i < body.Length && body[i] != ',')
                {
                    depth += body[i] == '{' ? 1 : body[i] == '}' ? -1 : 0;
                    continue;
                }
                if (depth > 0)
                {
                    continue;
                }
                var part = body.Substring(start, i - start).Trim();
                start = i + 1;
                var equals = part.IndexOf('=');
                var value = part.Substring(equals + 1).Trim();
                // Keys other than these four, such as StringFormat or Source, fall through and are
                // ignored. The Xamarin.Forms Binding markup extension applies them.
                switch (equals < 0 ? "Path" : part.Substring(0, equals).Trim())
                {
                    case "Path":
                        binding.Path = value;
                        break;
                    case "Converter":
                        binding.Converter = (IValueConverter)Lookup(value);
                        break;
                    case "ConverterParameter":
                        binding.ConverterParameter = value;
                        break;
                    case "Mode":
                        binding.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), value);
                        break;
                }
            }
            return binding;
        }

        Type ResolveType(XElement scope, XName name, string typeArguments)
        {
            var ns = name.NamespaceName;
            if (ns == X)
            {
                return typeof(object).Assembly.GetType("System." + name.LocalName);
            }
            var clrNamespace = ns == Forms ? "Xamarin.Forms" : ns.StartsWith("clr-namespace:") ? ns.Substring(14).Split(';')[0] : null;
            var arguments = typeArguments?.Split(',').Select(a => a.Trim()).Select(a => a.Contains(':')
                ? ResolveType(scope, scope.GetNamespaceOfPrefix(a.Split(':')[0]) + a.Split(':')[1], null)
                : ResolveType(scope, scope.GetDefaultNamespace() + a, null)).ToArray();
            var fullName = clrNamespace + "." + name.LocalName + (arguments == null ? "" : "`" + arguments.Length);
            var type = assemblies.Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
            return type != null && arguments != null ? type.MakeGenericType(arguments) : type;
        }
    }
}
