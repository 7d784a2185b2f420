// Stand-in for the phone's screen and finger: it reads what the shown pages hold, and acts on
// them as a finger would, through the stand-in's activity, pages and native views.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Android.Graphics;
using Android.Net;
using Android.Views;
using MITANOR.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;
using View = Xamarin.Forms.View;
using ZoomImage = MITANOR.Controls.ZoomImage;

namespace Device
{
    /// <summary>
    /// Plays the phone with shortcuts a real screen lacks. A tap names the text shown rather than a
    /// place on the screen, and it runs the control's own handler (a button's click, a gesture's
    /// tap, a row's tap or a toolbar item's activation) without any touch passing through native
    /// views. Touch, pinch, drag and swipe on the zoom image, by contrast, send MotionEvents to its
    /// renderer's view. Read rebuilds the lines and the tap targets from the shown pages' Forms
    /// elements before each show and tap.
    /// </summary>
    class Screen
    {
        class HomeButton : IMenuItem
        {
            public int ItemId => global::Android.Resource.Id.Home;
        }

        readonly List<string> lines = new List<string>();
        readonly List<(string Text, Action Tap)> targets = new List<(string, Action)>();
        int images;

        static FormsApplicationActivity Activity => global::Android.App.Activity.Current as FormsApplicationActivity
            ?? throw new InvalidOperationException("no app on screen");

        public void Run(string line)
        {
            var parts = line.Split(new[] { ' ' }, 2);
            string rest = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "show": Read(); lines.ForEach(Console.WriteLine); break;
                case "tap": Pace(); Read(); Find(rest).Tap(); break;
                // Sets the text directly on the first input view of the top page, whichever view
                // has focus, with no keystrokes. A phone's keyboard would type into the focused
                // field.
                case "type": Descendants(Activity.ShownPages.Last()).OfType<InputView>().First().Text = rest; break;
                case "back": Activity.OnBackPressed(); break;
                case "home": Activity.OnOptionsItemSelected(new HomeButton()); break;
                case "sleep": global::Android.App.Activity.SendToBackground(); break;
                case "resume": global::Android.App.Activity.BringToForeground(); break;
                case "network": ConnectivityManager.NetworkAvailable = rest != "off"; break;
                case "touch": Touch(rest); break;
                case "pinch": Pinch(float.Parse(rest)); break;
                case "drag": Drag(rest); break;
                case "swipe": Swipe(rest == "left" ? 1 : rest == "right" ? -1 : throw new ArgumentException("swipe left or right")); break;
                case "shot": Shot(rest); break;
                default: throw new ArgumentException("unknown command: " + parts[0]);
            }
        }

        DateTime lastTap;

        /// <summary>A finger taps at most about once a second, as a person does.</summary>
        void Pace()
        {
            var wait = lastTap.AddSeconds(1.1) - DateTime.Now;
            if (wait > TimeSpan.Zero)
                Thread.Sleep(wait);
            lastTap = DateTime.Now;
        }

        (string Text, Action Tap) Find(string text)
        {
            var found = targets.FirstOrDefault(t => string.Equals(t.Text, text, StringComparison.OrdinalIgnoreCase));
            if (found.Tap == null)
                found = targets.FirstOrDefault(t => t.Text != null && t.Text.StartsWith(text, StringComparison.OrdinalIgnoreCase));
            return found.Tap != null ? found : throw new ArgumentException("nothing to tap shows " + text);
        }

        /// <summary>Reads the screen: the page, its action bar, tabs, and the flyout or the page's content.</summary>
        void Read()
        {
            lines.Clear();
            targets.Clear();
            images = 0;
            var pages = Activity.ShownPages;
            var page = pages.Last();
            lines.Add($"page: {page.GetType().Name} \"{page.Title}\"");
            if (Activity.ActionBar.Icon != 0)
                lines.Add("action bar icon: " + Activity.Resources.GetResourceEntryName(Activity.ActionBar.Icon));

            var items = pages.SelectMany(p => p.ToolbarItems).ToList();
            if (items.Count > 0)
                lines.Add("toolbar: " + string.Join(" | ", items.Select(i => i.Text + (i.IconImageSource is FileImageSource icon ? $" ({icon.File})" : ""))));
            foreach (var item in items)
                targets.Add((item.Text, () => ((IMenuItemController)item).Activate()));

            if (pages.OfType<TabbedPage>().LastOrDefault() is TabbedPage tabbed)
            {
                lines.Add("tabs: " + string.Join(" | ", tabbed.Children.Select(c => c == tabbed.CurrentPage ? $"[{c.Title}]" : c.Title)));
                foreach (var child in tabbed.Children)
                    targets.Add((child.Title, () => tabbed.CurrentPage = child));
            }

            var flyout = pages.OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented);
            if (flyout != null)
                lines.Add("menu open:");
            Walk(flyout?.Flyout ?? page);
        }

        void Walk(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            switch (element)
            {
                case Label label:
                    Add("label: ", Plain(label.Text), label);
                    return;
                case Button button:
                    lines.Add("button: " + button.Text);
                    targets.Add((button.Text, () => ((IButtonController)button).SendClicked()));
                    return;
                case SearchBar searchBar:
                    lines.Add($"search bar: \"{searchBar.Text}\" ({searchBar.Placeholder})");
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning) lines.Add("busy");
                    return;
                case ProgressBar progress:
                    lines.Add($"progress: {progress.Progress:P0}");
                    return;
                case WebView web:
                    lines.Add("web: " + (web.Source is HtmlWebViewSource html ? Plain(html.Html) : (web.Source as UrlWebViewSource)?.Url ?? "empty"));
                    return;
                case Image image:
                    Add($"image {++images}: ", Describe(image.Source), image);
                    return;
                case ListView list:
                    Rows(list);
                    return;
                case CarouselView carousel:
                    Carousel(carousel);
                    return;
                case ZoomImage zoom:
                    Zoom(zoom);
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Walk(child);
        }

        /// <summary>A line, and a target when a tap gesture is on the view.</summary>
        void Add(string kind, string text, View view)
        {
            var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            lines.Add(kind + text + (tap != null ? "  (tap)" : ""));
            if (tap != null)
                targets.Add((kind.StartsWith("image") ? kind.Trim(' ', ':') : text, () => tap.SendTapped(view)));
        }

        /// <summary>The rows as the list's native row views hold them.</summary>
        void Rows(ListView list)
        {
            if (!(Platform.GetRenderer(list) is ListViewRenderer renderer))
                return;
            for (int i = 0; i < renderer.Rows.Count; i++)
            {
                var (cell, view) = renderer.Rows[i];
                var parts = cell is TextCell textCell ? new List<string> { textCell.Text } : Texts(view).ToList();
                var text = parts.Count > 0 && parts.All(p => p.StartsWith("[")) ? $"image {++images}: " + string.Join(" ", parts).Trim('[', ']') : string.Join(" · ", parts);
                int index = i;
                lines.Add("row: " + text);
                targets.Add((text, () => list.NotifyRowTapped(index, cell)));
            }
        }

        static IEnumerable<string> Texts(AView view)
        {
            var element = (view as IVisualElementRenderer)?.Element;
            if (element is Label label && label.IsVisible && !string.IsNullOrEmpty(label.Text))
                yield return Plain(label.Text);
            if (element is Image image && image.IsVisible)
                yield return "[" + Describe(image.Source) + "]";
            if (view is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                    foreach (var text in Texts(group.GetChildAt(i)))
                        yield return text;
        }

        void Carousel(CarouselView carousel)
        {
            var items = (carousel.ItemsSource ?? new object[0]).Cast<object>().ToList();
            var current = carousel.CurrentItem;
            var tap = carousel.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            lines.Add($"carousel: {items.IndexOf(current) + 1} of {items.Count}" + (tap != null ? "  (tap carousel)" : ""));
            if (tap != null)
                targets.Add(("carousel", () => tap.SendTapped(carousel)));
            if (current != null && carousel.ItemTemplate?.CreateContent() is View content)
            {
                content.BindingContext = current;
                Walk(content);
            }
        }

        void Zoom(ZoomImage zoom)
        {
            int count = zoom.ItemsSource?.Count ?? 0;
            var item = zoom.SelectedIndex >= 0 && zoom.SelectedIndex < count ? zoom.ItemsSource[zoom.SelectedIndex] : null;
            var markers = Property(item, "MarkersSource") as IEnumerable<ImageMarker> ?? new ImageMarker[0];
            var active = markers.FirstOrDefault(m => m.Active);
            var view = NativeView(zoom);
            lines.Add($"zoom image: {zoom.SelectedIndex + 1} of {count}, {(Property(item, "ImageData") != null ? "full image" : "preview")}"
                + $", markers {(true.Equals(Property(item, "DrawMarkers")) ? "shown" : "hidden")}"
                + (true.Equals(Property(view, "IsZoomed")) ? ", zoomed" : "")
                + (active != null ? $", marker: {active.Title}" : ""));
            if (true.Equals(Property(item, "DrawMarkers")))
                lines.Add("markers at: " + string.Join(", ", markers.Select(m => $"{m.LastPositionX:0} {m.LastPositionY:0}")));
        }

        static object Property(object target, string name) => target?.GetType().GetProperty(name).GetValue(target);

        static string Describe(ImageSource source)
        {
            if (source is FileImageSource file)
                return file.File;
            if (!(source is StreamImageSource stream))
                return "none";
            using (var data = stream.Stream(CancellationToken.None).Result)
            using (var memory = new MemoryStream())
            {
                data.CopyTo(memory);
                var bitmap = BitmapFactory.DecodeByteArray(memory.ToArray(), 0, (int)memory.Length);
                return bitmap == null ? "no picture" : $"picture {bitmap.Width}x{bitmap.Height}";
            }
        }

        static string Plain(string html)
        {
            if (html == null)
                return "";
            var text = Regex.Replace(html, "<style.*?</style>", "", RegexOptions.Singleline);
            text = Regex.Replace(text, "<[^>]+>", " ");
            return Regex.Replace(System.Net.WebUtility.HtmlDecode(text), @"\s+", " ").Trim();
        }

        static IEnumerable<Element> Descendants(Element element)
            => new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Descendants));

        // The finger on the zoomable image of the zoom page.

        static ZoomImage ZoomElement() => Descendants(Activity.ShownPages.Last()).OfType<ZoomImage>().FirstOrDefault()
            ?? throw new InvalidOperationException("no zoomable image on screen");

        /// <summary>The native view the zoom image's renderer hosts; null before it has one.</summary>
        static AView NativeView(ZoomImage zoom)
            => Platform.GetRenderer(zoom)?.View is ViewGroup group && group.ChildCount > 0 ? group.GetChildAt(0) : null;

        static AView ZoomView() => NativeView(ZoomElement()) ?? throw new InvalidOperationException("the zoomable image has no view");

        /// <summary>The top view under the finger: the zoom image's renderer, which hands touches on.</summary>
        static AView ZoomTarget() => Platform.GetRenderer(ZoomElement())?.View ?? throw new InvalidOperationException("the zoomable image has no view");

        static void Send(AView view, MotionEventActions action, params PointF[] fingers) => view.DispatchTouchEvent(new MotionEvent(action, fingers));

        static void Touch(string at)
        {
            var xy = at.Split(' ').Select(float.Parse).ToArray();
            var view = ZoomTarget();
            Send(view, MotionEventActions.Down, new PointF(xy[0], xy[1]));
            Send(view, MotionEventActions.Up, new PointF(xy[0], xy[1]));
        }

        /// <summary>Two fingers 100 px apart about the centre spread (or close) to F times that.</summary>
        static void Pinch(float factor)
        {
            var view = ZoomTarget();
            float cx = view.Width / 2f, cy = view.Height / 2f, span = 100;
            PointF[] Fingers(float s) => new[] { new PointF(cx - s / 2, cy), new PointF(cx + s / 2, cy) };
            var second = (MotionEventActions)(1 << (int)MotionEventActions.PointerIndexShift);
            Send(view, MotionEventActions.Down, Fingers(span)[0]);
            Send(view, MotionEventActions.PointerDown | second, Fingers(span));
            for (int step = 1; step <= 10; step++)
                Send(view, MotionEventActions.Move, Fingers(span * (1 + (factor - 1) * step / 10)));
            Send(view, MotionEventActions.PointerUp | second, Fingers(span * factor));
            Send(view, MotionEventActions.Up, Fingers(span * factor)[0]);
        }

        static void Drag(string by)
        {
            var d = by.Split(' ').Select(float.Parse).ToArray();
            var view = ZoomTarget();
            Stroke(view, view.Width / 2f, view.Height / 2f, d[0], d[1]);
        }

        /// <summary>One finger down at X Y, moved by DX DY in ten steps, and up.</summary>
        static void Stroke(AView view, float x, float y, float dx, float dy)
        {
            Send(view, MotionEventActions.Down, new PointF(x, y));
            for (int step = 1; step <= 10; step++)
                Send(view, MotionEventActions.Move, new PointF(x + dx * step / 10, y + dy * step / 10));
            Send(view, MotionEventActions.Up, new PointF(x + dx, y + dy));
        }

        /// <summary>
        /// A swipe turns the carousel of the page; on the zoom page it is a one-finger drag across
        /// most of the zoomable image's width, right to left for a swipe left.
        /// </summary>
        static void Swipe(int by)
        {
            var page = Activity.ShownPages.Last();
            var carousel = Descendants(page).OfType<CarouselView>().FirstOrDefault(c => c.IsVisible);
            if (carousel != null)
            {
                var items = (carousel.ItemsSource ?? new object[0]).Cast<object>().ToList();
                // The position jumps by one step, clamped to the items, without scrolling and
                // without any touch on the carousel's view.
                carousel.Position = Math.Max(0, Math.Min(items.Count - 1, carousel.Position + by));
                // As Forms' Android renderer does when a finger scrolls it: the item shown follows.
                carousel.CurrentItem = items.ElementAtOrDefault(carousel.Position);
                return;
            }
            var view = ZoomTarget();
            Stroke(view, view.Width * (by > 0 ? 0.9f : 0.1f), view.Height / 2f, -by * view.Width * 0.8f, 0);
        }

        static void Shot(string file)
        {
            var view = ZoomView();
            var bitmap = Bitmap.CreateBitmap(view.Width, view.Height, Bitmap.Config.Argb8888);
            // Only the zoom view's own OnDraw paints this bitmap, so the picture shows that view
            // alone, not what the whole window holds.
            view.Draw(new Canvas(bitmap));
            using (var stream = File.Create(file))
                bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
            Console.WriteLine("saved " + file);
        }
    }
}
