// Stand-in for Xamarin.Forms, which NuGet doesn't serve here: only the members that SimpleSave calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Xamarin.Forms
{
    public class Element
    {
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();
    }

    public class VisualElement : Element
    {
        public bool IsVisible { get; set; } = true;
    }

    public class View : VisualElement
    {
    }

    public class Label : View
    {
        public string Text { get; set; }
    }

    public class Entry : View
    {
        public string Text { get; set; }
    }

    public class Button : View
    {
        public string Text { get; set; }

        public event EventHandler Clicked;

        // A tap on the button.
        public void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ProgressBar : View
    {
        public double Progress { get; set; }
    }

    public class StackLayout : View
    {
        public IList<View> Children { get; } = new List<View>();
    }

    public class Page : VisualElement
    {
        // How the device shows an alert: its title, message and button.
        public static event Action<string, string, string> AlertShown;

        public string Title { get; set; }

        // Returns as if the alert's button were tapped.
        public Task DisplayAlert(string title, string message, string cancel)
        {
            AlertShown?.Invoke(title, message, cancel);
            return Task.CompletedTask;
        }
    }

    public class ContentPage : Page
    {
        public View Content { get; set; }
    }

    public class TabbedPage : Page
    {
        public IList<Page> Children { get; } = new List<Page>();
    }

    public class Application
    {
        public static Application Current { get; internal set; }

        public Page MainPage { get; set; }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnSleep()
        {
        }

        protected virtual void OnResume()
        {
        }
    }

    public static class Forms
    {
        public static Android.Content.Context Context { get; private set; }

        public static void Init(Android.Content.Context activity, Android.OS.Bundle bundle)
        {
            // Only keeps the activity as Forms.Context, whereas Xamarin.Forms' Init also sets up
            // its platform services.
            Context = activity;
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            return element.Names.TryGetValue(name, out object found) ? (T)found : default(T);
        }
    }
}

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        // Builds the page's embedded .xaml onto the page.
        public static void LoadFromXaml(this Element view, Type callingType)
        {
            Build(view, view, XElement.Load(callingType.Assembly.GetManifestResourceStream(callingType.Name + ".xaml")), callingType);
        }

        private static void Build(Element root, object target, XElement element, Type callingType)
        {
            foreach (var attribute in element.Attributes())
            {
                var property = target.GetType().GetProperty(attribute.Name.LocalName);
                var handler = target.GetType().GetEvent(attribute.Name.LocalName);
                if (attribute.Name.LocalName == "Name")
                {
                    root.Names[attribute.Value] = target;
                }
                else if (handler != null)
                {
                    handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, root, attribute.Value));
                }
                else if (property != null)
                {
                    // Values pass only through Convert.ChangeType, so unlike Xamarin.Forms no type
                    // converters or markup extensions apply, and an attribute that names neither a
                    // property nor an event is skipped here instead of failing the load.
                    property.SetValue(target, Convert.ChangeType(attribute.Value, property.PropertyType, CultureInfo.InvariantCulture));
                }
            }
            foreach (var child in element.Elements())
            {
                string ns = child.Name.NamespaceName;
                var type = ns.StartsWith("clr-namespace:")
                    ? callingType.Assembly.GetType(ns.Substring(14).Split(';')[0] + "." + child.Name.LocalName)
                    : typeof(Element).Assembly.GetType("Xamarin.Forms." + child.Name.LocalName);
                object made = Activator.CreateInstance(type);
                Build(root, made, child, callingType);
                if (target.GetType().GetProperty("Children")?.GetValue(target) is IList children)
                {
                    children.Add(made);
                }
                else
                {
                    target.GetType().GetProperty("Content").SetValue(target, made);
                }
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsApplicationActivity : global::Android.App.Activity
    {
        protected void LoadApplication(Application application)
        {
            // Only makes the application current, whereas the real activity also puts its MainPage
            // on screen and runs the lifecycle callbacks such as OnStart, which nothing here ever
            // calls.
            Application.Current = application;
        }
    }
}
