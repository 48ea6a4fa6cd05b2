// Stand-in for Xamarin.Forms, with its run-time XAML loader: only the members that CheckPoint's code and XAML use.
// What the device would show a person (the page shown, an alert) is written to standard output, one line each.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Xml.Linq;
using Xamarin.Essentials;

namespace Xamarin.Forms
{
    #region Elements

    /// <summary>
    /// Base of every Forms object: its bindings, its children and, for a loaded root, the x:Name scope
    /// </summary>
    public class Element : INotifyPropertyChanged
    {
        private object bindingContext;
        internal readonly List<KeyValuePair<PropertyInfo, string>> Bindings = new List<KeyValuePair<PropertyInfo, string>>();
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        public object BindingContext
        {
            get => bindingContext;
            set
            {
                bindingContext = value;
                foreach (var binding in Bindings)
                {
                    Bind(binding.Key, binding.Value);
                }
                // Every logical child gets the new context, even one given its own; Xamarin.Forms
                // only passes an inherited context to children whose BindingContext was not set.
                foreach (var child in LogicalChildren)
                {
                    child.BindingContext = value;
                }
            }
        }

        public virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

        public object FindByName(string name) => Names.TryGetValue(name, out var found) ? found : null;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /* source to target; target to source for the properties that raise PropertyChanged (Entry.Text, CheckBox.IsChecked) */
        private void Bind(PropertyInfo target, string path)
        {
            var context = bindingContext;
            var source = context?.GetType().GetProperty(path);

            /* as Xamarin.Forms, a path that the context lacks is skipped */
            if (source == null)
                return;

            Action update = () => target.SetValue(this, Xaml.XamlLoader.Convert(source.GetValue(context), target.PropertyType));
            update();

            if (context is INotifyPropertyChanged notifier)
                notifier.PropertyChanged += (s, e) => { if (e.PropertyName == path) update(); };

            PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == target.Name && source.CanWrite)
                    source.SetValue(context, target.GetValue(this));
            };
        }
    }

    public class VisualElement : Element
    {
        private Style style;

        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;

        public Style Style
        {
            get => style;
            set
            {
                style = value;
                // A null Style throws here, as its Setters are read; Xamarin.Forms accepts null.
                foreach (var setter in value.Setters)
                {
                    Xaml.XamlLoader.SetProperty(this, setter.Property, setter.Value);
                }
            }
        }
    }

    public class View : VisualElement
    {
        public Thickness Margin { get; set; }
        public LayoutOptions HorizontalOptions { get; set; }
        public LayoutOptions VerticalOptions { get; set; }
        public IList<GestureRecognizer> GestureRecognizers { get; } = new List<GestureRecognizer>();

        public override IEnumerable<Element> LogicalChildren => GestureRecognizers;
    }

    [ContentProperty("Children")]
    public class Layout : View
    {
        public IList<View> Children { get; } = new List<View>();

        public override IEnumerable<Element> LogicalChildren => Children.Concat(base.LogicalChildren);
    }

    public class Grid : Layout { }

    public class StackLayout : Layout { }

    public class Label : View
    {
        public string Text { get; set; }
    }

    public class Entry : View
    {
        private string text;

        public string Text
        {
            get => text;
            set
            {
                if (text == value)
                    return;
                text = value;
                OnPropertyChanged();
            }
        }

        public string Placeholder { get; set; }
        public bool IsPassword { get; set; }
    }

    public class CheckBox : View
    {
        private bool isChecked;

        public bool IsChecked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                OnPropertyChanged();
            }
        }
    }

    public class Button : View
    {
        public string Text { get; set; }
        public ICommand Command { get; set; }
    }

    public class Image : View
    {
        public string Source { get; set; }
    }

    public class ImageButton : Image
    {
        public ICommand Command { get; set; }
    }

    public class ActivityIndicator : View
    {
        public bool IsRunning { get; set; }
    }

    public class GestureRecognizer : Element { }

    public class TapGestureRecognizer : GestureRecognizer
    {
        public ICommand Command { get; set; }
    }

    #endregion

    #region Pages and application

    public class Page : VisualElement
    {
        internal NavigationPage Owner;

        public INavigation Navigation => Owner ?? this as INavigation;

        public Task DisplayAlert(string title, string message, string cancel)
        {
            // The alert is only written out and the task is already complete; Xamarin.Forms shows
            // a dialog and completes the task when it is dismissed.
            Console.WriteLine("[alert] " + title + ": " + message);
            return Task.CompletedTask;
        }

        /* the page comes in front: shown, then laid out on the device's display */
        public virtual void SendAppearing()
        {
            Console.WriteLine("[page] " + GetType().Name);
            OnAppearing();

            // Xamarin.Forms sizes a page in its layout pass; here each appearance allocates the
            // display size in device-independent units, so 1080 by 2160 pixels at density 3 gives
            // 360 by 720.
            var display = DeviceDisplay.MainDisplayInfo;
            OnSizeAllocated(display.Width / display.Density, display.Height / display.Density);
        }

        public bool SendBackButtonPressed() => OnBackButtonPressed();

        protected virtual void OnAppearing() { }

        protected virtual bool OnBackButtonPressed() => false;

        protected virtual void OnSizeAllocated(double width, double height) { }
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public View Content { get; set; }

        /// <summary>
        /// With no Content the only child is null, so setting BindingContext on such a page throws
        /// here, unlike Xamarin.Forms.
        /// </summary>
        public override IEnumerable<Element> LogicalChildren => new Element[] { Content };
    }

    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        void InsertPageBefore(Page page, Page before);
        void RemovePage(Page page);
        Task PushAsync(Page page);
        Task<Page> PopAsync();
    }

    public class NavigationPage : Page, INavigation
    {
        private readonly List<Page> stack = new List<Page>();

        public NavigationPage(Page root)
        {
            Insert(0, root);
        }

        public Page CurrentPage => stack[stack.Count - 1];

        public IReadOnlyList<Page> NavigationStack => stack;

        public void InsertPageBefore(Page page, Page before) => Insert(stack.IndexOf(before), page);

        public void RemovePage(Page page) => stack.Remove(page);

        public Task PushAsync(Page page)
        {
            Insert(stack.Count, page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync()
        {
            var page = CurrentPage;
            stack.Remove(page);
            CurrentPage.SendAppearing();
            return Task.FromResult(page);
        }

        public override void SendAppearing() => CurrentPage.SendAppearing();

        protected override bool OnBackButtonPressed() => CurrentPage.SendBackButtonPressed();

        private void Insert(int index, Page page)
        {
            page.Owner = this;
            stack.Insert(index, page);
        }
    }

    public class Application : Element
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public Page MainPage { get; set; }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();
    }

    public class ResourceDictionary : Dictionary<string, object> { }

    [ContentProperty("Setters")]
    public class Style
    {
        public string TargetType { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
    }

    public class Setter
    {
        public string Property { get; set; }
        public object Value { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    #endregion

    #region Values

    public class Command : ICommand
    {
        private readonly Action execute;

        public Command(Action execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => execute();
    }

    /// <summary>
    /// A colour keeps the name or hex text it was given
    /// </summary>
    public struct Color
    {
        private readonly string value;

        private Color(string value)
        {
            this.value = value;
        }

        public static readonly Color White = new Color("White");
        public static readonly Color Green = new Color("Green");
        public static readonly Color Red = new Color("Red");
        public static readonly Color Orange = new Color("Orange");

        public static Color FromHex(string hex) => new Color(hex);

        public static Color Parse(string text) => new Color(text);

        /// <summary>
        /// Gives back the text it was made from, such as "White" or the hex string, where
        /// Xamarin.Forms writes out the colour's components.
        /// </summary>
        public override string ToString() => value;
    }

    public struct Font
    {
        public double FontSize { get; private set; }

        public static Font SystemFontOfSize(double size) => new Font { FontSize = size };
    }

    public struct Thickness
    {
        public Thickness(double horizontal, double vertical) : this(horizontal, vertical, horizontal, vertical) { }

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

        /* "uniform", "horizontal,vertical" or "left,top,right,bottom" */
        public static Thickness Parse(string text)
        {
            var v = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            // Three values keep the first and the last, so "10,20,30" gives 10 across and 30 down;
            // Xamarin.Forms' thickness converter rejects three values.
            return v.Length == 4 ? new Thickness(v[0], v[1], v[2], v[3]) : new Thickness(v[0], v[v.Length - 1]);
        }
    }

    public enum LayoutOptions { Start, Center, End, Fill, StartAndExpand, CenterAndExpand, EndAndExpand, FillAndExpand }

    public enum TargetIdiom { Phone, Tablet }

    public static class Device
    {
        /// <summary>
        /// Settable here, unlike Xamarin.Forms, where the platform sets the idiom from the device.
        /// </summary>
        public static TargetIdiom Idiom { get; set; } = TargetIdiom.Phone;

        public static string RuntimePlatform => "Android";

        /* the device's main thread, taken by Forms.Init */
        public static SynchronizationContext MainThread { get; set; }

        public static void BeginInvokeOnMainThread(Action action) => MainThread.Post(_ => action(), null);

        /* calls back on the main thread after each interval while the callback answers true */
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Task.Delay(interval).ContinueWith(_ => BeginInvokeOnMainThread(() =>
            {
                if (callback())
                    StartTimer(interval, callback);
            }));
        }
    }

    #endregion
}

namespace Xamarin.Forms.Xaml
{
    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        /// <summary>
        /// The option is not kept; every page's XAML is loaded at run time whatever it says.
        /// </summary>
        public XamlCompilationAttribute(XamlCompilationOptions options) { }
    }

    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, string xaml)
        {
            var root = XElement.Parse(xaml);
            XamlLoader.Fill(view, root, (Element)(object)view);
            return view;
        }
    }

    /// <summary>
    /// Builds the objects of a XAML document onto its root, as XamlC would have compiled them
    /// </summary>
    internal static class XamlLoader
    {
        private const string X = "http://schemas.microsoft.com/winfx/2009/xaml";

        public static object Fill(object target, XElement element, Element root)
        {
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                if (attribute.Name == XName.Get("Name", X))
                    root.Names[attribute.Value] = target;
                else if (attribute.Name.Namespace == XNamespace.None)
                    SetProperty(target, attribute.Name.LocalName, Evaluate(attribute.Value, element));
            }

            foreach (var child in element.Elements())
            {
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot > 0)
                {
                    foreach (var item in child.Elements())
                    {
                        Add(target, child.Name.LocalName.Substring(dot + 1), item, root);
                    }
                }
                else
                {
                    Add(target, target.GetType().GetCustomAttribute<ContentPropertyAttribute>().Name, child, root);
                }
            }

            return target;
        }

        /* a property that the stand-in lacks is pure layout, and is left */
        public static void SetProperty(object target, string name, object value)
        {
            var property = target.GetType().GetProperty(name);
            if (property == null)
                return;

            if (value is Binding binding)
                ((Element)target).Bindings.Add(new KeyValuePair<PropertyInfo, string>(property, binding.Path));
            else
                property.SetValue(target, Convert(value, property.PropertyType));
        }

        public static object Convert(object value, Type type)
        {
            if (!(value is string text) || type == typeof(string) || type == typeof(object))
                return value;
            if (type.IsEnum)
                return Enum.Parse(type, text);
            if (type.IsPrimitive)
                return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            return type.GetMethod("Parse", new[] { typeof(string) }).Invoke(null, new object[] { text });
        }

        private static void Add(object target, string property, XElement element, Element root)
        {
            var value = Create(element, root);
            var current = target.GetType().GetProperty(property)?.GetValue(target);

            if (current is IDictionary dictionary)
                dictionary.Add(element.Attribute(XName.Get("Key", X)).Value, value);
            else if (current is IList list)
                list.Add(value);
            else
                SetProperty(target, property, value);
        }

        private static object Create(XElement element, Element root)
        {
            // Only an attribute named for Android or the idiom is read, as raw text; On children
            // and x:TypeArguments, which Xamarin.Forms uses, are ignored.
            if (element.Name.LocalName == "OnPlatform" || element.Name.LocalName == "OnIdiom")
                return Pick(element.Name.LocalName, key => (string)element.Attribute(key));

            var type = TypeOf(element.Name);
            if (!element.HasElements && !string.IsNullOrWhiteSpace(element.Value))
                return Convert(element.Value.Trim(), type);

            return Fill(Activator.CreateInstance(type), element, root);
        }

        private static Type TypeOf(XName name)
        {
            var ns = name.NamespaceName.StartsWith("clr-namespace:") ? name.NamespaceName.Substring(14).Split(';')[0] : "Xamarin.Forms";
            var fullName = ns + "." + name.LocalName;

            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null)
                ?? throw new TypeLoadException("XAML type not found: " + fullName);
        }

        /* OnPlatform takes the Android value, OnIdiom the current idiom's */
        private static string Pick(string kind, Func<string, string> value) =>
            value(kind == "OnPlatform" ? "Android" : Device.Idiom.ToString());

        /* markup extensions: {x:Static}, {StaticResource}, {Binding}, {OnPlatform}, {OnIdiom} */
        private static object Evaluate(string text, XElement scope)
        {
            if (!text.StartsWith("{"))
                return text;

            var body = text.Substring(1, text.Length - 2).Trim();
            var space = body.IndexOf(' ');
            var kind = space < 0 ? body : body.Substring(0, space);
            var named = new Dictionary<string, string>();
            string positional = null;

            foreach (var argument in Split(space < 0 ? "" : body.Substring(space + 1)))
            {
                var equals = argument.IndexOf('=');
                var brace = argument.IndexOf('{');
                if (equals > 0 && (brace < 0 || equals < brace))
                    named[argument.Substring(0, equals).Trim()] = argument.Substring(equals + 1).Trim().Trim('\'');
                else
                    positional = argument.Trim();
            }

            switch (kind)
            {
                case "x:Static":
                    var dot = positional.LastIndexOf('.');
                    var prefix = positional.Substring(0, dot).Split(':');
                    var type = TypeOf(XName.Get(prefix[1], scope.GetNamespaceOfPrefix(prefix[0]).NamespaceName));
                    var member = positional.Substring(dot + 1);
                    // Only static properties are looked up; Xamarin.Forms' x:Static also reads
                    // static fields and constants.
                    return (type.GetProperty(member, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                        ?? throw new MissingMemberException(type.FullName, member)).GetValue(null);
                case "StaticResource":
                    // Only the application's resources are searched, not the Resources of the page
                    // or its elements as in Xamarin.Forms.
                    return Application.Current.Resources.TryGetValue(positional, out var resource)
                        ? resource
                        : throw new KeyNotFoundException("StaticResource not found for key " + positional);
                case "Binding":
                    // Named arguments such as Mode, Converter or StringFormat are dropped, and the
                    // Path= form leaves the path null.
                    return new Binding { Path = positional };
                default:
                    // A missing key gives null; the Default argument of Xamarin.Forms' OnPlatform
                    // and OnIdiom extensions is not read.
                    var picked = Pick(kind, key => named.TryGetValue(key, out var value) ? value : null);
                    return picked == null ? null : Evaluate(picked, scope);
            }
        }

        /* the arguments of a markup extension, split at the commas outside quotes and braces */
        private static IEnumerable<string> Split(string arguments)
        {
            var depth = 0;
            var quoted = false;
            var start = 0;
            for (var i = 0; i < arguments.Length; i++)
            {
                var c = arguments[i];
                if (c == '\'')
                    quoted = !quoted;
                else if (!quoted && (c == '{' || c == '}'))
                    depth += c == '{' ? 1 : -1;
                else if (!quoted && depth == 0 && c == ',')
                {
                    yield return arguments.Substring(start, i - start);
                    start = i + 1;
                }
            }
            if (start < arguments.Length)
                yield return arguments.Substring(start);
        }

        private class Binding
        {
            public string Path;
        }
    }
}
