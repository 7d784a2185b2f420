// Stand-in for Xamarin.Forms' Android platform: Forms.Init, the application activity that shows
// the app's pages, the renderer bases and the lookup of drawables by name. Pages get Appearing
// and Disappearing as they are shown and hidden, and each shown page gets a renderer tree
// (registered renderers where an element's type has one).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new PhoneInfo();
            // The idiom is always Phone in this stub, whereas Xamarin.Forms picks Phone or Tablet
            // from the device's smallest screen width.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            Registrar.Registered.Register(typeof(ListView), typeof(ListViewRenderer));
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>The stand-in's one phone screen, upright.</summary>
        class PhoneInfo : DeviceInfo
        {
            static global::Android.Util.DisplayMetrics Metrics => global::Android.Content.Res.Resources.System.DisplayMetrics;
            public override Size PixelScreenSize => new Size(Metrics.WidthPixels, Metrics.HeightPixels);
            /// <summary>
            /// The stub's fixed 720x1280 screen at density 2 gives 360x640 on every run, unlike a
            /// device, whose own display is read.
            /// </summary>
            public override Size ScaledScreenSize => new Size(Metrics.WidthPixels / Metrics.Density, Metrics.HeightPixels / Metrics.Density);
            public override double ScalingFactor => Metrics.Density;
        }

        /// <summary>
        /// With empty timer hooks the ticker never ticks, so animations never advance in this stub,
        /// whereas Xamarin.Forms drives them from an Android animator.
        /// </summary>
        class NoTicker : Ticker
        {
            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
        }

        class AndroidPlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => Looper.MainLooper?.IsCurrentThread == false;
            /// <summary>
            /// Always Light here, whereas Xamarin.Forms reads the device's night mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action)
            {
                // Without a prepared main looper the action runs inline on the caller, unlike
                // Xamarin.Forms, which always posts it to the main thread's handler.
                if (Looper.MainLooper == null) action();
                else Looper.MainLooper.Post(_ => action(), null);
            }

            public Ticker CreateTicker() => new NoTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            /// <summary>
            /// Every named size is 14 in this stub, where Xamarin.Forms gives each NamedSize its
            /// own value.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
            /// <summary>
            /// Throws here, where Xamarin.Forms returns the app's isolated storage.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            /// <summary>The phone hands the uri to its maps, dialler, mail or browser app.</summary>
            public void OpenUriAction(Uri uri) => Console.WriteLine("open " + uri.AbsoluteUri);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => BeginInvokeOnMainThread(() => { if (!callback()) timer.Dispose(); }), null, interval, interval);
            }

            public void QuitApplication() { }
            /// <summary>
            /// Always an empty size request here, where Xamarin.Forms measures the native view.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Hosts a Forms application: start, sleep on stop, resume on the next start, back and the
    /// action bar's home button, and the pages shown.
    /// </summary>
    public class FormsApplicationActivity : Activity
    {
        Application application;
        bool stopped;
        readonly List<Page> shown = new List<Page>();

        protected void LoadApplication(Application app)
        {
            application = app;
            Application.Current = app;
            app.SendStart();
            if (Looper.MainLooper != null)
                Looper.MainLooper.Idle += Refresh;
            Refresh();
        }

        protected internal override void OnStart()
        {
            base.OnStart();
            if (stopped)
            {
                stopped = false;
                application?.SendResume();
            }
        }

        protected internal override void OnStop()
        {
            base.OnStop();
            stopped = true;
            application?.SendSleep();
        }

        public override void OnBackPressed()
        {
            if (application?.MainPage?.SendBackButtonPressed() != true)
                base.OnBackPressed();
        }

        /// <summary>Home pops the innermost navigation stack, else opens or closes the flyout.</summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId != global::Android.Resource.Id.Home)
                return base.OnOptionsItemSelected(item);
            var navigation = shown.OfType<NavigationPage>().LastOrDefault();
            if (navigation != null && navigation.StackDepth > 1)
                navigation.PopAsync(false);
            else if (shown.OfType<FlyoutPage>().LastOrDefault() is FlyoutPage flyout)
                flyout.IsPresented = !flyout.IsPresented;
            return true;
        }

        /// <summary>
        /// The pages on screen: the main page and, down its containers, the current page of each
        /// navigation and tabbed page and the detail (and, when presented, the flyout) of a
        /// flyout page. Pages that left get Disappearing and their renderers detached; pages
        /// that came get renderers and Appearing.
        /// </summary>
        public void Refresh()
        {
            var now = new List<Page>();
            for (var page = application?.MainPage; page != null;)
            {
                now.Add(page);
                if (page is FlyoutPage flyout)
                {
                    if (flyout.IsPresented) now.Add(flyout.Flyout);
                    page = flyout.Detail;
                }
                else page = (page as IPageContainer<Page>)?.CurrentPage;
            }
            var gone = shown.Except(now).Reverse().ToList();
            var added = now.Except(shown).ToList();
            shown.Clear();
            shown.AddRange(now);
            foreach (var page in gone)
            {
                page.SendDisappearing();
                var renderer = Platform.GetRenderer(page);
                renderer?.View.DispatchDetachedFromWindow();
                Platform.Release(renderer?.View);
            }
            var metrics = Resources.DisplayMetrics;
            foreach (var page in added)
            {
                Platform.LayOut(Platform.CreateRendererWithContext(page, this).View, metrics.WidthPixels, metrics.HeightPixels);
                page.SendAppearing();
            }
        }

        public IReadOnlyList<Page> ShownPages => shown;
    }

    public static class Platform
    {
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        public static IVisualElementRenderer GetRenderer(VisualElement element)
            => element != null && renderers.TryGetValue(element, out var renderer) ? renderer : null;

        internal static void SetRenderer(VisualElement element, IVisualElementRenderer renderer) => renderers.AddOrUpdate(element, renderer);

        /// <summary>The registered renderer of the element's type, or a plain one, set to the element.</summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            var type = Registrar.Registered.GetHandlerType(element.GetType());
            var renderer = type != null && typeof(IVisualElementRenderer).IsAssignableFrom(type)
                ? (IVisualElementRenderer)Activator.CreateInstance(type, context)
                : new DefaultRenderer(context);
            renderer.SetElement(element);
            return renderer;
        }

        /// <summary>The elements a renderer lays out inside itself; pages in containers are shown on their own.</summary>
        internal static IEnumerable<VisualElement> Children(VisualElement element)
        {
            if (element is ContentPage page)
                return page.Content == null ? Enumerable.Empty<VisualElement>() : new[] { page.Content };
            if (element is Page || element is ListView)
                return Enumerable.Empty<VisualElement>();
            return ((IElementController)element).LogicalChildren.OfType<VisualElement>();
        }

        /// <summary>Every view of a shown page fills the screen.</summary>
        internal static void LayOut(AView view, int width, int height)
        {
            view.Layout(0, 0, width, height);
            if (view is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                    LayOut(group.GetChildAt(i), width, height);
        }

        /// <summary>The renderers of a page that went let go of their elements.</summary>
        internal static void Release(AView view)
        {
            if (view is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                    Release(group.GetChildAt(i));
            (view as IVisualElementRenderer)?.SetElement(null);
        }

        class DefaultRenderer : VisualElementRenderer<VisualElement>
        {
            public DefaultRenderer(Context context) : base(context) { }
        }
    }

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }
        AView View { get; }
        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class VisualElementRenderer<TElement> : ViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        public VisualElementRenderer(Context context) : base(context) { }

        public TElement Element { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;
        public AView View => this;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= OnElementPropertyChanged;
            Element = (TElement)element;
            if (Element != null)
            {
                Element.PropertyChanged += OnElementPropertyChanged;
                Platform.SetRenderer(Element, this);
            }
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
            if (Element != null)
                foreach (var child in Platform.Children(Element))
                    AddView(Platform.CreateRendererWithContext(child, Context).View);
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    public class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        public ViewRenderer(Context context) : base(context) { }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }
    }

    public class PageRenderer : VisualElementRenderer<Page>
    {
        public PageRenderer(Context context) : base(context) { }
    }

    public class NavigationRenderer : VisualElementRenderer<NavigationPage>
    {
        public NavigationRenderer(Context context) : base(context) { }
    }

    public static class ResourceManager
    {
        /// <summary>The id of the app's drawable that an image file's name names; 0 for none.</summary>
        public static int GetDrawableByName(string name)
            => (int?)global::Android.Content.Res.Resources.Drawables.FirstOrDefault(f => f.Name == Path.GetFileNameWithoutExtension(name))?.GetRawConstantValue() ?? 0;
    }

    /// <summary>Shows the image's stream source as a bitmap in an ImageView.</summary>
    public class ImageRenderer : ViewRenderer<Image, ImageView>
    {
        public ImageRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null) return;
            if (Control == null) SetNativeControl(new ImageView(Context));
            UpdateBitmap();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Image.SourceProperty.PropertyName) UpdateBitmap();
        }

        void UpdateBitmap()
        {
            // Only stream sources are drawn, and they are decoded synchronously, so file and uri
            // sources leave the ImageView empty, unlike Xamarin.Forms' renderer, which loads those
            // too.
            if (!(Element.Source is StreamImageSource source)) return;
            using (var stream = source.Stream(CancellationToken.None).Result)
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                Control.SetImageBitmap(BitmapFactory.DecodeByteArray(memory.ToArray(), 0, (int)memory.Length));
            }
        }
    }

    /// <summary>Makes the native view of a list row; GetCellCore renders the cell's view.</summary>
    public class ViewCellRenderer
    {
        public AView GetCell(Cell item, AView convertView, ViewGroup parent, Context context) => GetCellCore(item, convertView, parent, context);

        protected virtual AView GetCellCore(Cell item, AView convertView, ViewGroup parent, Context context)
            => Platform.CreateRendererWithContext(((ViewCell)item).View, context).View;
    }

    /// <summary>
    /// Makes a native row for each cell of the list through the cell type's registered renderer,
    /// handing it the row made before at that index as the view to reuse.
    /// </summary>
    public class ListViewRenderer : ViewRenderer<ListView, ViewGroup>
    {
        public ListViewRenderer(Context context) : base(context) { }

        public List<(Cell Cell, AView View)> Rows { get; } = new List<(Cell Cell, AView View)>();

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
                e.OldElement.TemplatedItems.CollectionChanged -= OnItemsChanged;
            if (e.NewElement == null)
                return;
            if (Control == null)
                SetNativeControl(new ViewGroup(Context));
            e.NewElement.TemplatedItems.CollectionChanged += OnItemsChanged;
            UpdateRows();
        }

        void OnItemsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) => UpdateRows();

        void UpdateRows()
        {
            if (Looper.MainLooper?.IsCurrentThread == false)
            {
                Device.BeginInvokeOnMainThread(UpdateRows);
                return;
            }
            if (Element == null)
                return;
            var old = Rows.ToList();
            Rows.Clear();
            Control.RemoveAllViews();
            var cells = Element.TemplatedItems.ToList();
            // Rows are built for every cell at once, whereas Xamarin.Forms' list makes rows only
            // for items scrolled into view.
            for (int i = 0; i < cells.Count; i++)
            {
                var type = Registrar.Registered.GetHandlerType(cells[i].GetType());
                var renderer = type != null ? (ViewCellRenderer)Activator.CreateInstance(type) : cells[i] is ViewCell ? new ViewCellRenderer() : null;
                var view = renderer?.GetCell(cells[i], i < old.Count ? old[i].View : null, Control, Context) ?? new ViewGroup(Context);
                Control.AddView(view);
                Rows.Add((cells[i], view));
            }
        }
    }
}
