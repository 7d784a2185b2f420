// Stand-in for Mono.Android's Android.Views and Android.Widget: views with size, layout, drawing,
// touch (dispatched through view groups) and detach, and a scale gesture detector worked out from
// two pointers.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Util
{
    public interface IAttributeSet { }

    public class DisplayMetrics
    {
        public float Density { get; set; }
        public float ScaledDensity { get; set; }
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
    }
}

namespace Android.Views
{
    public class View
    {
        public Context Context { get; }
        public Resources Resources => Context?.Resources ?? Resources.System;
        public int Width { get; private set; }
        public int Height { get; private set; }

        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { }

        /// <summary>Places the view: a new size runs OnSizeChanged, then OnLayout runs.</summary>
        public void Layout(int left, int top, int right, int bottom)
        {
            int w = right - left, h = bottom - top;
            // Only a new width or height counts as changed. Android's layout also passes true to
            // onLayout when the view moves but keeps its size.
            bool changed = w != Width || h != Height;
            int oldw = Width, oldh = Height;
            Width = w; Height = h;
            if (changed) OnSizeChanged(w, h, oldw, oldh);
            OnLayout(changed, left, top, right, bottom);
        }

        /// <summary>
        /// Padding is dropped here, unlike Android, which keeps it.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom) { }
        bool drawPending;

        /// <summary>The screen draws the view again on the main thread's next turn.</summary>
        public void Invalidate()
        {
            if (drawPending || Android.OS.Looper.MainLooper == null) return;
            drawPending = true;
            Android.OS.Looper.MainLooper.Post(_ =>
            {
                drawPending = false;
                if (Width <= 0 || Height <= 0) return;
                // Each pass draws into a fresh bitmap that is disposed right after OnDraw, so none
                // of the drawing reaches a screen.
                using (var frame = Bitmap.CreateBitmap(Width, Height, Bitmap.Config.Argb8888))
                    Draw(new Canvas(frame));
            }, null);
        }

        public void PostInvalidate() => Invalidate();
        /// <summary>
        /// Only OnDraw runs. Android's draw also paints the background and, in a view group, the
        /// children.
        /// </summary>
        public void Draw(Canvas canvas) => OnDraw(canvas);
        public virtual bool DispatchTouchEvent(MotionEvent e) => OnTouchEvent(e);

        public virtual void DispatchDetachedFromWindow() => OnDetachedFromWindow();

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }
        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }
        protected virtual void OnDraw(Canvas canvas) { }
        public virtual bool OnTouchEvent(MotionEvent e) => false;
        protected virtual void OnDetachedFromWindow() { }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        public int ChildCount => children.Count;
        public View GetChildAt(int index) => children[index];
        public void AddView(View child) => children.Add(child);
        public void RemoveAllViews() => children.Clear();

        View touchTarget;

        /// <summary>
        /// As on Android: a down goes to the top child under the finger that takes it (each child
        /// of the stand-in sits at its parent's origin), and the rest of the gesture to that
        /// child, while OnInterceptTouchEvent sees each event; once it returns true the child gets
        /// Cancel and the rest of the gesture goes to OnTouchEvent, as do gestures no child took.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            var action = e.Action & MotionEventActions.Mask;
            if (action == MotionEventActions.Down)
            {
                touchTarget = null;
                if (!OnInterceptTouchEvent(e))
                    for (int i = children.Count - 1; i >= 0 && touchTarget == null; i--)
                        if (new Rect(0, 0, children[i].Width, children[i].Height).Contains((int)e.GetX(), (int)e.GetY()) && children[i].DispatchTouchEvent(e))
                            touchTarget = children[i];
                return touchTarget != null || OnTouchEvent(e);
            }
            var target = touchTarget;
            if (target == null)
                return OnTouchEvent(e);
            if (action == MotionEventActions.Up || action == MotionEventActions.Cancel)
                touchTarget = null;
            if (!OnInterceptTouchEvent(e))
                return target.DispatchTouchEvent(e);
            touchTarget = null;
            // This Cancel event carries only the first pointer. Android instead sends the child
            // the current event, with every pointer kept and its action turned to Cancel.
            return target.DispatchTouchEvent(new MotionEvent(MotionEventActions.Cancel, new PointF(e.GetX(), e.GetY())));
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent e) => false;

        public override void DispatchDetachedFromWindow()
        {
            foreach (var child in children) child.DispatchDetachedFromWindow();
            base.DispatchDetachedFromWindow();
        }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
    }

    [Flags]
    public enum MotionEventActions
    {
        Down = 0, Up = 1, Move = 2, Cancel = 3, PointerDown = 5, PointerUp = 6,
        Mask = 0xff, PointerIndexMask = 0xff00, PointerIndexShift = 8
    }

    /// <summary>A touch event with one or two pointers, ids 0 and 1.</summary>
    public class MotionEvent
    {
        readonly PointF[] pointers;
        public MotionEvent(MotionEventActions action, params PointF[] pointers) { Action = action; this.pointers = pointers; }
        public MotionEventActions Action { get; }
        public int PointerCount => pointers.Length;
        public float GetX() => pointers[0].X;
        public float GetY() => pointers[0].Y;
        public float GetX(int index) => pointers[index].X;
        public float GetY(int index) => pointers[index].Y;
        public int GetPointerId(int index) => index;
        public int FindPointerIndex(int id) => id < pointers.Length ? id : -1;
    }

    /// <summary>Works out the scale from the span between two pointers.</summary>
    public class ScaleGestureDetector
    {
        public interface IOnScaleGestureListener
        {
            bool OnScale(ScaleGestureDetector detector);
        }

        public class SimpleOnScaleGestureListener : IOnScaleGestureListener
        {
            public virtual bool OnScale(ScaleGestureDetector detector) => false;
        }

        readonly IOnScaleGestureListener listener;
        float span;

        public ScaleGestureDetector(Context context, IOnScaleGestureListener listener) { this.listener = listener; }

        public bool IsInProgress { get; private set; }
        public float ScaleFactor { get; private set; } = 1f;
        public float FocusX { get; private set; }
        public float FocusY { get; private set; }

        public bool OnTouchEvent(MotionEvent e)
        {
            var action = e.Action & MotionEventActions.Mask;
            if (e.PointerCount < 2 || action == MotionEventActions.PointerUp || action == MotionEventActions.Up || action == MotionEventActions.Cancel)
            {
                IsInProgress = false;
                return true;
            }
            FocusX = (e.GetX(0) + e.GetX(1)) / 2;
            FocusY = (e.GetY(0) + e.GetY(1)) / 2;
            float newSpan = (float)Math.Sqrt(Math.Pow(e.GetX(0) - e.GetX(1), 2) + Math.Pow(e.GetY(0) - e.GetY(1), 2));
            if (IsInProgress && action == MotionEventActions.Move && span > 0)
            {
                ScaleFactor = newSpan / span;
                // What OnScale returns is ignored, and the span is always replaced. On Android a
                // false result keeps the old span, so the factor builds up across moves.
                listener.OnScale(this);
            }
            IsInProgress = true;
            span = newSpan;
            return true;
        }
    }
}

namespace Android.Widget
{
    public class ImageView : Android.Views.View
    {
        public ImageView(Context context) : base(context) { }
        public Drawable Drawable { get; private set; }
        /// <summary>
        /// The drawable is only stored. Unlike Android's ImageView, this one never draws it.
        /// </summary>
        public void SetImageBitmap(Bitmap bitmap) => Drawable = bitmap == null ? null : new BitmapDrawable(Resources, bitmap);
    }
}
