/*
 * Tests of the Android side: the ZoomImage renderer and its ZoomableImageView, FastCellRenderer
 * and EImageRenderer. The constructor builds two image items with markers, creates the renderer,
 * lays it out at 720×1280 and takes the zoom view as its first child. Tap, Pinch and Drag send
 * MotionEvent sequences through the renderer on the main thread. Each marker's LastPositionX/Y
 * records where it was last placed on screen, which the tests use both to aim taps and to measure
 * scale and pan. Drawn renders the view into a frame so that pixels can be inspected with
 * SkiaSharp.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;
using MITANOR.Controls;
using MITANOR.Droid.Controls;
using MITANOR.Droid.Renderers;
using MITANOR.Entities;
using MITANOR.Models;
using prinoNix.Droid.Renderers;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using AView = Android.Views.View;

namespace Tests
{
    /// <summary>The Android views and renderers as the stand-in creates them.</summary>
    public class ViewTests
    {
        readonly Context context = new Context();
        readonly CaseImageItem[] items;
        readonly ZoomImage element;
        AView renderer;
        ZoomableImageView view;

        public ViewTests()
        {
            Phone.Init();
            Phone.PrepareLooper();
            // Item 0 is a landscape 800×600 image with two titled markers and one untitled one.
            // Item 1 is portrait, with a single long title that exercises label wrapping.
            items = new[]
            {
                Item(1, 800, 600, ("A", 0.3f, 0.4f), ("B", 0.7f, 0.6f), ("", 0.5f, 0.8f)),
                Item(2, 600, 800, ("A long title for a marker that has to wrap onto several rows of its box", 0.5f, 0.5f)),
            };
            element = new ZoomImage { ItemsSource = items, SelectedIndex = 0 };
            // Creating, laying out and changing the views happens on the main thread. Markers on
            // item 0 are switched on only after layout, so their positions are computed against
            // the final size.
            Phone.OnMainThread(() =>
            {
                renderer = Platform.CreateRendererWithContext(element, context).View;
                renderer.Layout(0, 0, 720, 1280);
                view = (ZoomableImageView)((ViewGroup)renderer).GetChildAt(0);
                view.Layout(0, 0, 720, 1280);
                items[0].DrawMarkers = true;
            });
        }

        /// <summary>
        /// Events go to the renderer rather than to the zoom view, so they pass through the
        /// renderer's own touch handling, including the drags that change the selected image.
        /// </summary>
        void Send(params MotionEvent[] events) => Phone.OnMainThread(() =>
        {
            foreach (var e in events)
                renderer.DispatchTouchEvent(e);
        });

        static byte[] Jpeg(int width, int height)
        {
            var stream = new MemoryStream();
            Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888).Compress(Bitmap.CompressFormat.Jpeg, 80, stream);
            return stream.ToArray();
        }

        /// <summary>
        /// The preview is half the full size in each dimension, for example 400×300 for the 800×600
        /// image.
        /// </summary>
        static CaseImageItem Item(int id, int width, int height, params (string Title, float X, float Y)[] markers) => new CaseImageItem(new ImageItem { IdImage = id })
        {
            ImageDataPreview = Jpeg(width / 2, height / 2),
            ImageData = Jpeg(width, height),
            MarkersSource = markers.Select(m => new ImageMarker { Title = m.Title, ProportionalX = m.X, ProportionalY = m.Y }).ToList(),
        };

        ImageMarker Marker(int item, int index) => items[item].MarkersSource[index];

        void Touch(float x, float y) => Send(
            new MotionEvent(MotionEventActions.Down, new PointF(x, y)),
            new MotionEvent(MotionEventActions.Up, new PointF(x, y)));

        void Tap(ImageMarker marker) => Touch(marker.LastPositionX, marker.LastPositionY);

        /// <summary>
        /// Two fingers start 100 px apart, centred at (360, 640), and end 100×factor apart. With a
        /// factor of 10 they end 1000 px apart, at ±500 from the centre.
        /// </summary>
        void Pinch(float factor)
        {
            PointF[] Fingers(float span) => new[] { new PointF(360 - span / 2, 640), new PointF(360 + span / 2, 640) };
            // Android keeps the pointer index in the action bits above bit 8, so this marks the
            // second finger, index 1, going down and up.
            var second = (MotionEventActions)(1 << 8);
            Send(new MotionEvent(MotionEventActions.Down, Fingers(100)[0]),
                new MotionEvent(MotionEventActions.PointerDown | second, Fingers(100)),
                new MotionEvent(MotionEventActions.Move, Fingers(100 * factor)),
                new MotionEvent(MotionEventActions.PointerUp | second, Fingers(100 * factor)),
                new MotionEvent(MotionEventActions.Up, Fingers(100 * factor)[0]));
        }

        /// <summary>
        /// A one-finger drag from the centre that moves by dx horizontally.
        /// </summary>
        void Drag(float dx) => Send(
            new MotionEvent(MotionEventActions.Down, new PointF(360, 640)),
            new MotionEvent(MotionEventActions.Move, new PointF(360 + dx, 640)),
            new MotionEvent(MotionEventActions.Up, new PointF(360 + dx, 640)));

        /// <summary>The view as drawn on a screen-sized frame.</summary>
        SKBitmap Drawn()
        {
            // The PNG step is lossless, so SkiaSharp reads back exactly the pixels the view drew.
            var frame = Bitmap.CreateBitmap(720, 1280, Bitmap.Config.Argb8888);
            view.Draw(new Canvas(frame));
            var png = new MemoryStream();
            frame.Compress(Bitmap.CompressFormat.Png, 100, png);
            return SKBitmap.Decode(png.ToArray());
        }

        /// <summary>
        /// The markers at x = 0.3 and x = 0.7 sit 0.4 of the displayed image width apart, so this
        /// spread scales with the zoom.
        /// </summary>
        float Spread => Marker(0, 1).LastPositionX - Marker(0, 0).LastPositionX;

        [Fact]
        public void TapOnAMarkerSelectsAndDeselectsIt()
        {
            Tap(Marker(0, 0));
            Assert.True(Marker(0, 0).Active);
            Tap(Marker(0, 0));
            Assert.False(Marker(0, 0).Active);
            // A touch at (5, 5), away from every marker, deselects all of them.
            Touch(5, 5);
            Assert.DoesNotContain(items[0].MarkersSource, m => m.Active);
            Tap(Marker(0, 2));
            Assert.True(Marker(0, 2).Active);

            Tap(Marker(0, 1));
            // Turning drawing off also clears the active marker.
            Phone.OnMainThread(() => items[0].DrawMarkers = false);
            Assert.False(Marker(0, 1).Active);
        }

        [Fact]
        public void PinchZoomsWithinOneAndTwentyTimesTheFit()
        {
            float fitted = Spread;
            // When fitted, the image is 710 px wide, so the spread is 0.4 × 710 = 284 px.
            Assert.Equal(0.4f * 710, fitted, 1);
            // Shrinking below the fitted size is not allowed, so the view ends unzoomed.
            Pinch(0.2f);
            Assert.False(view.IsZoomed);
            Pinch(10);
            Assert.True(view.IsZoomed);
            // Zoom is capped at 20 times the fitted scale.
            Assert.Equal(20, Spread / fitted, 2);

            // A full image set while its preview decodes keeps its size: zoomed a little, it
            // ends above the bottom of the view.
            Phone.OnMainThread(async () =>
            {
                // The full image's task is started but not awaited. The pause on the main thread
                // lets it begin before the preview is set.
                _ = view.SetImage(items[0].ImageData);
                System.Threading.Thread.Sleep(300);
                await view.SetImagePreview(items[0].ImageDataPreview);
            });
            Pinch(1.2f);
            // A transparent pixel at (360, 1100) means the image ends above the bottom of the
            // view.
            Assert.Equal(0, Drawn().GetPixel(360, 1100).Alpha);
        }

        [Fact]
        public void DragsStayInsideTheImage()
        {
            var centred = Marker(0, 0).LastPositionX;
            // An unzoomed image fits the view, so a drag does not move it.
            Drag(200);
            Assert.Equal(centred, Marker(0, 0).LastPositionX);

            Pinch(10);
            // The displayed width is recovered from the spread, for example 284 / 0.4 = 710 px
            // when fitted.
            float width = Spread / 0.4f;
            // An oversized drag stops at the left border, leaving the 0.3 marker at 0.3 × width
            // from the view's left edge.
            Drag(100000);
            Assert.Equal(0.3f * width, Marker(0, 0).LastPositionX, 0);
            Assert.True(view.IsTouchingLeftBorder && view.IsTouchingBorder && !view.IsTouchingRightBorder);
            Drag(-200000);
            // At the right border, the 0.7 marker sits 0.3 × width in from the right edge at 720.
            Assert.Equal(720 - 0.3f * width, Marker(0, 1).LastPositionX, 0);
            Assert.True(view.IsTouchingRightBorder && !view.IsTouchingLeftBorder);
        }

        [Fact]
        public void DragsTheImageCannotPanTurnItInsideTheImages()
        {
            Phone.OnMainThread(() => items[1].DrawMarkers = true);
            // An unzoomed drag to the left turns to the next image. At the last image, another
            // drag leaves the index at 1.
            Drag(-300);
            Assert.Equal(1, element.SelectedIndex);
            Drag(-300);
            Assert.Equal(1, element.SelectedIndex);

            // Zoomed, the image pans up to its border, where a drag turns it; the unzoomed image
            // it turned to turns either way again.
            Pinch(10);
            var zoomed = Marker(1, 0).LastPositionX;
            Drag(-300);
            Assert.Equal(1, element.SelectedIndex);
            Assert.Equal(zoomed - 300, Marker(1, 0).LastPositionX, 0);
            Drag(100000);
            Drag(300);
            Assert.Equal(0, element.SelectedIndex);
            Drag(-300);
            Assert.Equal(1, element.SelectedIndex);
        }

        [Fact]
        public void RendererFollowsTheIndexAndTheLongLabelWrapsInsideTheView()
        {
            Phone.OnMainThread(() =>
            {
                element.SelectedIndex = 1;
                items[1].DrawMarkers = true;
            });
            Tap(Marker(1, 0));
            Assert.True(Marker(1, 0).Active);

            var pixels = Drawn();
            // Every pure black pixel is taken to belong to the active marker's label box.
            var box = (from x in Enumerable.Range(0, 720) from y in Enumerable.Range(0, 1280)
                       where pixels.GetPixel(x, y) == SKColors.Black select (x, y)).ToList();
            // The box's rightmost pixel stays within the 710 px image width.
            Assert.InRange(box.Max(p => p.x), 0, 709);
            // A box more than 90 px tall shows that the long title wrapped onto several lines.
            Assert.True(box.Max(p => p.y) - box.Min(p => p.y) > 3 * 30);
        }

        [Fact]
        public void FastCellRendererRecyclesOnlyTheViewsItsCacheMade()
        {
            var list = new ViewGroup(context);
            var renderer = new FastCellRenderer();
            // With no view to convert, GetCell builds a new row.
            var row = renderer.GetCell(new CaseCell { BindingContext = new CaseCellData { Title = "Case 3" } }, null, list, context);
            var next = new CaseCell { BindingContext = new CaseCellData { Title = "Case 12" } };
            // Passing that row back reuses it and rebinds it to the new cell's data.
            Assert.Same(row, renderer.GetCell(next, row, list, context));
            var texts = ((StackLayout)((IVisualElementRenderer)row).Element).Children.OfType<Label>().Select(l => l.Text);
            Assert.Equal("Case 12", texts.First());
            var foreign = new ViewGroup(context);
            // A view the renderer did not create is not reused.
            Assert.NotSame(foreign, renderer.GetCell(next, foreign, list, context));
        }

        [Fact]
        public void ImageRendererReleasesItsBitmapOnDetach()
        {
            var jpeg = Jpeg(40, 30);
            var image = new EImage { Source = ImageSource.FromStream(() => new MemoryStream(jpeg)) };
            var renderer = (EImageRenderer)Platform.CreateRendererWithContext(image, context);
            // The bitmap is loaded when the renderer is created and released when the view
            // detaches.
            Assert.NotNull(renderer.Control.Drawable);
            renderer.View.DispatchDetachedFromWindow();
            Assert.Null(renderer.Control.Drawable);

            // A 100×80 bitmap already fits, giving a factor of 1. A 4000×3000 bitmap requested at
            // 500×500 gives 4, and a 4000×1000 bitmap requested at 1000×250 gives 2.
            Assert.Equal(1, EImageRenderer.CalculateInSampleSize(Bitmap.CreateBitmap(100, 80, Bitmap.Config.Argb8888), 500, 500));
            Assert.Equal(4, EImageRenderer.CalculateInSampleSize(Bitmap.CreateBitmap(4000, 3000, Bitmap.Config.Argb8888), 500, 500));
            Assert.Equal(2, EImageRenderer.CalculateInSampleSize(Bitmap.CreateBitmap(4000, 1000, Bitmap.Config.Argb8888), 1000, 250));
        }
    }
}
