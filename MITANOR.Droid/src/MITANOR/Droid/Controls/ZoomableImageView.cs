/*
 * Displays a decoded bitmap scaled to fit the view, with an optional lower-resolution preview, and
 * supports pinch-zoom, panning and tappable markers that show a word-wrapped title label. SetImage
 * and SetImagePreview decode bytes and record the geometry in intrinsicWidth/intrinsicHeight.
 * SetScaleFactor and SetPreviewScaleFactor then compute a fit scale, the zoom limits and a
 * centered offset; OnLayout repeats both calls. OnTouchEvent passes every event to a
 * ScaleGestureDetector, whose ScaleListener changes _scaleFactor, and pans posX/posY, clamping
 * them through Cutting. OnDraw shows the preview while unzoomed and the full image once zoomed,
 * then draws the markers. Drawing stores each marker's screen position, and the next Down event
 * hit-tests against it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

using MITANOR.Controls;
using Privoto.Xamarin.Android.Extensions;

namespace MITANOR.Droid.Controls
{
	class ZoomableImageView : View
	{
		#region Constants
		/// <summary>
		/// Multiplied by ScaledDensity in ImageMargin, which is used both as the renderer's
		/// horizontal padding and as the width taken off while unzoomed.
		/// </summary>
		const int IMAGE_MARGIN = 5;
		const int MARGIN_IN_PIXELS = 4;
		#endregion
		#region Non-serializable fields
		/// <summary>
		/// Twice the scaled density truncated to an int, fixed at construction: density 2.75 gives
		/// 2 * 2 = 4.
		/// </summary>
		private readonly int textMargin;
		const int FONT_SIZE = 13;
		/// <summary>
		/// Marks that no pointer is tracked; the Move handler replaces it with pointer id 0.
		/// </summary>
		static readonly int InvalidPointerId = -1;
		#endregion
		#region Private fields
		/// <summary>
		/// Geometry used for fit scale, centering, pan clamping and marker placement; taken from
		/// the full image, or from the preview while no new full image has arrived.
		/// </summary>
		int intrinsicWidth;
		int intrinsicHeight;
		Drawable _image = null;
		Drawable _imagePreview = null;
		Drawable _marker;
		Drawable _activeMarker;
		ScaleGestureDetector _scaleDetector;
		/// <summary>
		/// _scaleFactor is the current zoom; _lastScaleFactor is its value before the latest
		/// OnScale step and anchors zooming around the focus point. _originalScaleFactor is the fit
		/// scale that IsZoomed compares against.
		/// </summary>
		float _scaleFactor = 1f;
		float _lastScaleFactor = 1f;
		float _previewScaleFactor = 1f;
		float _originalScaleFactor = 1f;
		/// <summary>
		/// Zoom limits: the minimum is the fit scale and the maximum is 20 times it.
		/// </summary>
		float _minScaleFactor = 1f;
		float _maxScaleFactor = 1f;
		/// <summary>
		/// Pointer position from the previous event, used to turn each Move into a pan delta.
		/// </summary>
		float _lastTouchX;
		float _lastTouchY;
		/// <summary>
		/// Gesture focus captured when a second finger goes down; it stays fixed for the whole
		/// pinch.
		/// </summary>
		float lastGestureX;
		float lastGestureY;
		/// <summary>
		/// View-pixel offset of the scaled image's top-left corner; it becomes negative as the
		/// image is panned left or up.
		/// </summary>
		float posX;
		float posY;
		int _activePointerId = InvalidPointerId;
		/// <summary>
		/// Top-left offset that centers the fit image, not its center point; unzoomed drawing and
		/// ResetImage return to it.
		/// </summary>
		PointF imageCenter = new PointF();
		/// <summary>
		/// Each marker's LastPositionX/Y is written by DrawMarkers and read by the Down hit test.
		/// </summary>
		List<ImageMarker> markersSource;
		ImageMarker activeMarker = null;
		/// <summary>
		/// Total height of the label rows, built up by MakeToDraw and reset each time an annotation
		/// is drawn.
		/// </summary>
		int sumOfPartHeight = 0;
		bool drawMarkers = false;
		Paint text;
		Paint box;
		/// <summary>
		/// External view whose horizontal padding is switched by OnDraw; it is set only by the
		/// two-argument constructor.
		/// </summary>
		View renderer;
		#endregion
		#region Public properties
		/// <summary>
		/// Whether the image is scaled differently from its original scale.
		/// </summary>
		public bool IsZoomed => _scaleFactor != _originalScaleFactor;

		/// <summary>
		/// Occurs when the image has been touched in one of its borders.
		/// </summary>
		public event EventHandler BorderTouched;

		public bool IsTouchingBorder { get; set; } = true;
		public bool IsTouchingLeftBorder { get; set; } = true;
		public bool IsTouchingRightBorder { get; set; } = true;
		/// <summary>
		/// Height of one label row: the font size in scaled pixels, truncated, plus textMargin.
		/// With density 2 this is 26 + 4 = 30.
		/// </summary>
		private int textSizeWithMargin => ((int)(FONT_SIZE * Resources.DisplayMetrics.ScaledDensity) + textMargin);
		public int ImageMargin => (int)(IMAGE_MARGIN * Resources.DisplayMetrics.ScaledDensity);
		/// <summary>
		/// While unzoomed, one ImageMargin is taken off: width 1080 at density 3 gives 1080 - 15 =
		/// 1065.
		/// </summary>
		public int ActualWidth => Width - (IsZoomed? 0 : ImageMargin);
		public TouchMode TouchMode { get; private set; }
		#endregion

		/// <summary>
		/// Constructor.
		/// </summary>
		public ZoomableImageView(Context context) : base(context, null)
		{
			this.textMargin = 2 * (int)Resources.DisplayMetrics.ScaledDensity;

			this.text = new Paint
			{
				Color = Color.Rgb(255, 255, 255),
				AntiAlias = true,
				TextAlign = Paint.Align.Left,
				TextSize = FONT_SIZE * Resources.DisplayMetrics.ScaledDensity

			};
			this.box = new Paint
			{
				Color = Color.Rgb(0, 0, 0)
			};
			_marker = ContextCompat.GetDrawable(Context, Resource.Drawable.marker);
			_marker.SetBounds(0, 0, _marker.IntrinsicWidth, _marker.IntrinsicHeight);

			_activeMarker = ContextCompat.GetDrawable(Context, Resource.Drawable.active_marker);
			// The active marker is bounded by the normal marker's size, so both draw at the same
			// size and match the hit rectangle, which is built from _marker.
			_activeMarker.SetBounds(0, 0, _marker.IntrinsicWidth, _marker.IntrinsicHeight);

			// The listener keeps this view so it can change the private scale fields.
			_scaleDetector = new ScaleGestureDetector(context, new ScaleListener(this));
		}

		public ZoomableImageView(Context context, View renderer) : this(context)
		{
			this.renderer = renderer;
			// The view starts unzoomed, and OnDraw pads the renderer in that state, so padding is
			// applied at once.
			SetPadding();
		}

		private void SetPadding()
		{
			this.renderer.SetPadding(ImageMargin, 0, ImageMargin, 0);
		}

		private void ResetPadding()
		{
			this.renderer.SetPadding(0, 0, 0, 0);
		}

		public void OnBorderTouched()
		{
			BorderTouched?.Invoke(this, EventArgs.Empty);
		}

        /// <summary>
        /// Hiding markers also clears the selection, so the label does not come back when markers
        /// are shown again.
        /// </summary>
        public void SetDrawMarkers(bool pDrawMarkers)
        {
            drawMarkers = pDrawMarkers;
			if (!pDrawMarkers && this.activeMarker != null)
			{
				activeMarker.Active = false;
				activeMarker = null;
			}
            this.Invalidate();
        }

		public void SetMarkersSource(List<ImageMarker> pMarkersSource)
        {
            // A null list is ignored and the previous markers remain.
            if (pMarkersSource != null)
            {
                markersSource = pMarkersSource;
				this.Invalidate();
            }
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
		{
			base.OnLayout(changed, left, top, right, bottom);
			// The preview is computed first; when a full image exists, SetScaleFactor then
			// overwrites the shared scale and position fields, and only _previewScaleFactor keeps
			// the preview's value.
			SetPreviewScaleFactor(ActualWidth, Height);
			SetScaleFactor(ActualWidth, Height);
		}

		#region Image setters
        
		/// <summary>
        /// Sets the image from binary code..
        /// </summary>
		public async Task SetImage(byte[] source)
		{
			if (source != null)
			{
                var bitmap = await BitmapFactoryHelper.DecodeByteArrayAsyncSafe(source, 0, source.Length);
				this._image = new BitmapDrawable(this.Resources, bitmap);
				// The full image's size is the geometry used for panning, clamping and marker
				// placement; a preview still decoding when it is set does not replace it.
				intrinsicWidth = _image.IntrinsicWidth;
				intrinsicHeight = _image.IntrinsicHeight;
				_image.SetBounds(0, 0, intrinsicWidth, intrinsicHeight);
				// The fit scale and centering are recomputed from the new image's size.
				SetScaleFactor(ActualWidth, Height);
			}
			else if (this._image != null)
			{
				// A null source releases only the full image; the preview is kept.
				_image.Dispose();
				_image = null;
			}
		}

        /// <summary>
        /// Sets the image from binary code..
        /// </summary>
        public async Task SetImagePreview(byte[] sourcePreview)
        {
            if (sourcePreview != null)
            {
                // A full image set while the preview decodes keeps its own size and scale.
                var image = this._image;
                var bitmap = await BitmapFactoryHelper.DecodeByteArrayAsyncSafe(sourcePreview, 0, sourcePreview.Length);
                this._imagePreview = new BitmapDrawable(this.Resources, bitmap);
                // The preview's size becomes the geometry only if no full image arrived during the
                // decode.
                if (this._image == image)
                {
                    intrinsicWidth = _imagePreview.IntrinsicWidth;
                    intrinsicHeight = _imagePreview.IntrinsicHeight;
                }
                _imagePreview.SetBounds(0, 0, _imagePreview.IntrinsicWidth, _imagePreview.IntrinsicHeight);

				SetPreviewScaleFactor(ActualWidth, Height);
				// SetPreviewScaleFactor has just overwritten the shared scale fields with preview
				// values, so a full image that arrived meanwhile gets its own scale back.
				if (this._image != image)
				{
					SetScaleFactor(ActualWidth, Height);
				}
            }
            else if (this._imagePreview != null)
            {
                _imagePreview.Dispose();
                _imagePreview = null;
            }
        }
		#endregion

		/// <summary>
		/// Recalculates the scale factor and centers the image at the given dimensions.
		/// </summary>
		public void SetPreviewScaleFactor(int width, int height)
		{
			if (_imagePreview == null) return;

			var metrics = Resources.DisplayMetrics;
			// The fit axis is chosen by comparing the image to the display size, not the view
			// size. A 800x600 preview on a 1080x1920 display gives iX 0.74 > iY 0.31, so it fits
			// width: 1065 / 800 = 1.33, and posY centers the 798-pixel-high result.
			float iX = (float)_imagePreview.IntrinsicWidth / metrics.WidthPixels;
			float iY = (float)_imagePreview.IntrinsicHeight / metrics.HeightPixels;

			if (iX > iY)
				_originalScaleFactor = _lastScaleFactor = _scaleFactor = _previewScaleFactor = (float)width / _imagePreview.IntrinsicWidth;
			else
				_originalScaleFactor = _lastScaleFactor = _scaleFactor = _previewScaleFactor = (float)height / _imagePreview.IntrinsicHeight;

			_minScaleFactor = _scaleFactor;
			_maxScaleFactor = (_scaleFactor * 20);

			posX = (width - _imagePreview.IntrinsicWidth * _previewScaleFactor) * 0.5f;
			posY = (height - _imagePreview.IntrinsicHeight * _previewScaleFactor) * 0.5f;

			imageCenter = new PointF(posX, posY);

			Invalidate();
		}

		/// <summary>
		/// Recalculates the scale factor and centers the image at the given dimensions.
		/// </summary>
		public void SetScaleFactor(int width, int height)
		{
			if (_image == null) return;

			var metrics = Resources.DisplayMetrics;
			// Same rule as the preview, but using intrinsicWidth/intrinsicHeight, and
			// _previewScaleFactor is left untouched.
			float iX = (float)intrinsicWidth / metrics.WidthPixels;
			float iY = (float)intrinsicHeight / metrics.HeightPixels;

			if (iX > iY)
				_originalScaleFactor = _lastScaleFactor = _scaleFactor = (float)width / intrinsicWidth;
			else
				_originalScaleFactor = _lastScaleFactor = _scaleFactor = (float)height / intrinsicHeight;

			_minScaleFactor = _scaleFactor;
			_maxScaleFactor = (_scaleFactor * 20);

			posX = (width - intrinsicWidth * _scaleFactor) * 0.5f;
			posY = (height - intrinsicHeight * _scaleFactor) * 0.5f;

			imageCenter = new PointF(posX, posY);

			Invalidate();
		}

		protected override void OnDetachedFromWindow()
		{
			// Both drawables are disposed when the view is detached, so a re-attached view shows
			// nothing until the images are set again.
			base.OnDetachedFromWindow();
			if (_image != null)
			{
				_image.Dispose();
				_image = null;
			}
			if (_imagePreview != null)
			{
				_imagePreview.Dispose();
				_imagePreview = null;
			}
		}

		#region Touch events performer
		public override bool OnTouchEvent(MotionEvent ev)
		{
			// Let the ScaleGestureDetector inspect all events.
			_scaleDetector.OnTouchEvent(ev);
			// The mask removes the pointer-index bits so that secondary-pointer actions match
			// PointerDown and PointerUp.
			var action = (ev.Action) & MotionEventActions.Mask;
            
			switch (action)
			{
				case MotionEventActions.Down:
                    // A new pan start is recorded only when no pinch is running.
                    if (!_scaleDetector.IsInProgress)
                    {
                        _lastTouchX = ev.GetX();
                        _lastTouchY = ev.GetY();
                        _activePointerId = ev.GetPointerId(0);
                    }
                    //check is marker pressed
                    if (this.markersSource != null && drawMarkers)
					{
						// The hit test uses the positions from the last draw, within a
						// marker-sized rectangle centered on each one. Tapping the active marker
						// deselects it, tapping another marker moves the selection, and only the
						// first match counts.
						foreach (ImageMarker marker in this.markersSource)
                        {
							var markerRect = new Rect((int)(marker.LastPositionX - (_marker.IntrinsicWidth / 2)),
							                          (int)(marker.LastPositionY - (_marker.IntrinsicHeight / 2)),
													  (int)(marker.LastPositionX + (_marker.IntrinsicWidth / 2)),
													  (int)(marker.LastPositionY + (_marker.IntrinsicHeight / 2)));
							if (markerRect.Contains((int)_lastTouchX, (int)_lastTouchY))
							{
								if (marker == activeMarker)
								{
									activeMarker.Active = false;
									activeMarker = null;
								}
								else
								{
									if (activeMarker != null)
									{
										activeMarker.Active = false;
									}
									marker.Active = true;
									activeMarker = marker;
								}
								Invalidate();
								break;
							}
						}
					}

					break;

				case MotionEventActions.PointerDown:
					// The focus at the moment the second finger lands becomes the anchor for zoom
					// translation.
					lastGestureX = _scaleDetector.FocusX;
					lastGestureY = _scaleDetector.FocusY;
					break;

				case MotionEventActions.Move:
                    // While unzoomed the image snaps back to its centered position and panning is
                    // ignored.
                    if (!IsZoomed)
                    {
                        posX = imageCenter.X;
                        posY = imageCenter.Y;
                        return true;
                    }

					// Only move if the ScaleGestureDetector isn't processing a gesture
					_activePointerId = _activePointerId == InvalidPointerId ? 0 : _activePointerId;
					var pointerIndex = ev.FindPointerIndex(_activePointerId);
					if (pointerIndex == -1)
						return true;

					if (!_scaleDetector.IsInProgress)
					{
						this.TouchMode = TouchMode.Moving;
						var x = ev.GetX(pointerIndex);
						var y = ev.GetY(pointerIndex);
						var moving = false;

						// Panning happens only along an axis where the scaled image is at least as
						// large as the view; a smaller axis stays centered.
						if (IsWidthFullScreen())
						{
							var dx = x - _lastTouchX;
							posX += dx;
							moving = true;
						}
						if (IsHeightFullScreen())
						{
							var dy = y - _lastTouchY;
							posY += dy;
							moving = true;
						}

						if (moving)
						{
							Cutting();
							Invalidate();
						}

						_lastTouchX = x;
						_lastTouchY = y;
					}
					else
					{
						this.TouchMode = TouchMode.Zooming;
						// This keeps the image point under the gesture focus fixed. With posX 0,
						// last scale 1, new scale 2 and focus 100, posX becomes -100, and image
						// point 100 still lands at -100 + 100 * 2 = 100.
						posX -= (_scaleFactor - _lastScaleFactor) * ((-posX + lastGestureX) / _lastScaleFactor);
						posY -= (_scaleFactor - _lastScaleFactor) * ((-posY + lastGestureY) / _lastScaleFactor);
						Invalidate();
					}

					break;

				// Up falls through to Cancel; both end tracking and reset TouchMode.
				case MotionEventActions.Up:
                    
				case MotionEventActions.Cancel:
					_activePointerId = InvalidPointerId;
					this.TouchMode = TouchMode.None;
					break;

				case MotionEventActions.PointerUp:
					// The index of the lifted pointer is taken from the action bits. If that
					// pointer was tracked, tracking moves to the other of the first two pointers,
					// and its position is recorded so the next pan does not jump.
					var pointerIndex2 = (int)(ev.Action & MotionEventActions.PointerIndexMask) >> (int)MotionEventActions.PointerIndexShift;
					var pointerId = ev.GetPointerId(pointerIndex2);
					if (pointerId == _activePointerId)
					{
						var newPointerIndex = pointerIndex2 == 0 ? 1 : 0;
						_lastTouchX = ev.GetX(newPointerIndex);
						_lastTouchY = ev.GetY(newPointerIndex);
						_activePointerId = ev.GetPointerId(newPointerIndex);
					}

					// After a finger lifts, axes smaller than the view are recentered and the
					// offset is clamped again.
					Center();
					Cutting();
					Invalidate();
					break;
			}

			return true;
		}

		/// <summary>
		/// Centers the image in the axis which has reduced its size.
		/// </summary>
		void Center()
		{
			// Unzoomed drawing uses imageCenter, so only a zoomed image needs recentering here.
			if (!IsZoomed) return;

			if (!IsWidthFullScreen())
				posX = (ActualWidth - intrinsicWidth * _scaleFactor) * 0.5f;
			if (!IsHeightFullScreen())
				posY = (Height - intrinsicHeight * _scaleFactor) * 0.5f;
		}

		/// <summary>
		/// Returns true if the width of the image is bigger or equal than the canvas.
		/// </summary>
		bool IsWidthFullScreen()
		{
			// Compares against ActualWidth, so the margin rule of the unzoomed state is applied
			// here as well.
			return ActualWidth <= intrinsicWidth * _scaleFactor;
		}

		/// <summary>
		/// Returns true if the height of the image is bigger or equal than the canvas.
		/// </summary>
		bool IsHeightFullScreen()
		{
			return Height <= intrinsicHeight * _scaleFactor;
		}

		/// <summary>
		/// Recalculates the movement so the image doesn`t leave the canvas.
		/// </summary>
		void Cutting()
		{
			// While zoomed the border flags are cleared and then set again only by a clamp: posX
			// above 0 is the left border, and posX below max is the right one. An image 1000 wide
			// at scale 2 in a 1080-wide view gives max = -2000 + 1080 = -920.
			if (IsZoomed)
            { 
                IsTouchingLeftBorder = IsTouchingRightBorder = IsTouchingBorder = false;
            }
			if (IsWidthFullScreen())
			{
				if (posX > 0)
				{	
					posX = 0;
                    IsTouchingLeftBorder = true;
                    IsTouchingBorder = true;
				}
				var max = -intrinsicWidth * _scaleFactor + ActualWidth;
				if (posX < max)
				{
					posX = max;
                    IsTouchingRightBorder = true;
                    IsTouchingBorder = true;
				}
			}
			else
            {
                // An image narrower than the view counts as touching both borders.
                IsTouchingLeftBorder = IsTouchingRightBorder = IsTouchingBorder = true;
            }

			// The vertical clamp leaves the border flags unchanged.
			if (IsHeightFullScreen())
			{
				if (posY > 0)
					posY = 0;
				var max = -intrinsicHeight * _scaleFactor + Height;
				if (posY < max)
					posY = max;
			}
            if (IsZoomed == false)
            {
                // An unzoomed image always reports all borders as touched.
                IsTouchingLeftBorder = IsTouchingRightBorder = IsTouchingBorder = true;
            }
		}

        private void CheckIfTouchingBorder(float canvasWidthHalf, float imageWidthHalf)
        {
            if (IsZoomed == false)
			{
				IsTouchingLeftBorder = IsTouchingRightBorder = IsTouchingBorder = true;
                return;
			}

            if (canvasWidthHalf + posX - imageWidthHalf == 0)
            {
                IsTouchingLeftBorder = true;
                IsTouchingBorder = true;
                return;
            }

            if (canvasWidthHalf - imageWidthHalf == posX)
            {
                IsTouchingRightBorder = true;
                IsTouchingBorder = true;
                return;
            }

            if (_image != null)
            {
                IsTouchingBorder = false;
                IsTouchingLeftBorder = false;
                IsTouchingRightBorder = false;
            }
        }

		/// <summary>
		/// Undoes any movement and returns the image to its original state.
		/// </summary>
		public void ResetImage()
		{
			
			if (_image != null)
			{
				posX = imageCenter.X;
				posY = imageCenter.Y;
				_scaleFactor = _originalScaleFactor;
				// PostInvalidate queues the redraw, so this can be called from a thread other than
				// the UI thread.
				PostInvalidate();
			}
		}

		/// <summary>
		/// Scale listener.
		/// </summary>
		class ScaleListener : ScaleGestureDetector.SimpleOnScaleGestureListener
		{
			private readonly ZoomableImageView _view;

			public ScaleListener(ZoomableImageView view)
			{
				_view = view;
			}

			public override bool OnScale(ScaleGestureDetector detector)
			{
				_view._lastScaleFactor = _view._scaleFactor;
				// The detector's factor is squared, so zoom changes faster than the fingers
				// spread: a 1.1 spread becomes 1.21. _lastScaleFactor is saved first for the Move
				// translation, and the result is clamped into [_minScaleFactor, _maxScaleFactor].
				_view._scaleFactor *= detector.ScaleFactor * detector.ScaleFactor;
				if (_view._scaleFactor > _view._maxScaleFactor)
					_view._scaleFactor = _view._maxScaleFactor;
				if (_view._scaleFactor < _view._minScaleFactor)
					_view._scaleFactor = _view._minScaleFactor;
				_view.Invalidate();
				return true;
			}
		}

		#endregion
		#region Drawing methods

		protected override void OnDraw(Canvas canvas)
		{
			base.OnDraw(canvas);

			if (_image != null || _imagePreview != null)
			{
				// Save/Restore limit the image transform, so markers and the label are drawn in
				// view coordinates.
				canvas.Save();
				if (!IsZoomed)
				{
					// The unzoomed state pads the renderer and draws the preview at its own scale
					// from imageCenter.
					SetPadding();
					canvas.Translate(imageCenter.X, imageCenter.Y);
					canvas.Scale(_previewScaleFactor, _previewScaleFactor);
					_imagePreview?.Draw(canvas);
				}
				else
				{
					// Zoomed drawing removes the padding and uses posX/posY and _scaleFactor,
					// falling back to the preview when no full image exists.
					ResetPadding();
					canvas.Translate(posX, posY);
					canvas.Scale(_scaleFactor, _scaleFactor);
					if (_image != null)
					{
						_image.Draw(canvas);
					}
					else
					{
						_imagePreview.Draw(canvas);
					}
				}
				canvas.Restore();

				if (drawMarkers)
                {
					DrawMarkers(canvas);
					DrawMarkerAnnotation(canvas);
				}
			}
		}

		private void DrawMarkers(Canvas canvas)
		{
			if (this.markersSource != null)
			{
				float finalImageWidth = this.intrinsicWidth * this._scaleFactor;
				float finalImageHeight = this.intrinsicHeight * this._scaleFactor;
				// Integer division gives whole-pixel half sizes, used to center the drawable on
				// the marker point.
				float halfMarkerWidth = this._marker.IntrinsicWidth / 2;
				float halfMarkerHeight = this._marker.IntrinsicHeight / 2;

				foreach (ImageMarker mark in this.markersSource)
				{
					// Screen position is offset plus the scaled size times the proportional
					// coordinate: posX -100, width 1000, scale 2 and ProportionalX 0.25 give -100
					// + 500 = 400.
					float imgMarkerPosX = this.posX + (finalImageWidth * mark.ProportionalX);
					float imgMarkerPosY = this.posY + (finalImageHeight * mark.ProportionalY);

                    canvas.Save();
					// Stored so the next Down event can hit-test against what is on screen.
					mark.LastPositionX = imgMarkerPosX;
					mark.LastPositionY = imgMarkerPosY;
					canvas.Translate(imgMarkerPosX - halfMarkerWidth, imgMarkerPosY - halfMarkerHeight); 
					if(activeMarker == mark)
					{
						this._activeMarker.Draw(canvas);
					}
                    else
					{
						this._marker.Draw(canvas);
					}
                    canvas.Restore();
				}
			}
		}

		private void DrawMarkerAnnotation(Canvas canvas)
		{
			// The label sits 7 scaled pixels right of and below the active marker, and is skipped
			// if that anchor falls outside the view.
			int margin = (int)(7 * Resources.DisplayMetrics.ScaledDensity);
			List<Tuple<string, Rect, int>> rowsToDraw = new List<Tuple<string, Rect, int>>();
			if(activeMarker != null)
			{
				float imgMarkerPosX = this.posX + (this.intrinsicWidth * _scaleFactor) * activeMarker.ProportionalX + margin;
				float imgMarkerPosY = this.posY + (this.intrinsicHeight * _scaleFactor) * activeMarker.ProportionalY + margin;
				if (imgMarkerPosX < 0 || imgMarkerPosX > this.ActualWidth || imgMarkerPosY < 0 || imgMarkerPosY > this.Height)
                {
                    return;
                }

				this.sumOfPartHeight = 0;

				string[] words = this.activeMarker.Title.Split(' ');
				Rect measuredText = new Rect();
				string buffer = "";
				// Greedy wrap: words are added to the row while it fits within ActualWidth. A row
				// that would overflow is emitted and restarted with the word, and a single word
				// that is too wide gets its own row.
				foreach(string word in words)
				{
					string predicted_Str = buffer != "" ? buffer + " " + word : word;
					this.text.GetTextBounds(predicted_Str, 0, predicted_Str.Length, measuredText);

                    if (imgMarkerPosX + measuredText.Width() + margin < this.ActualWidth)
					{
						buffer += buffer != "" ? " " + word : word;
					}
					else if (buffer != "")
					{
						rowsToDraw.Add(this.MakeToDraw(buffer));
						buffer = word;
					}
                    else
					{
						rowsToDraw.Add(this.MakeToDraw(word));
					}
				}

                if (buffer != "")
				{
					rowsToDraw.Add(this.MakeToDraw(buffer));
				}
				// A title without words has no label to draw.
				if (rowsToDraw.Count == 0)
				{
					return;
				}

                //single line max width
                int max_w = rowsToDraw.Max(q => q.Item2.Right);
                //imgMarkerPosX should contains all scaled content of marker
				if (imgMarkerPosX + max_w > this.ActualWidth)
				{
					imgMarkerPosX -= max_w;
					imgMarkerPosX -= margin*2;
				}
                if(imgMarkerPosY + sumOfPartHeight + margin > this.Height)
                {
                    imgMarkerPosY -= sumOfPartHeight;
                    imgMarkerPosY -= margin*2;
                }

				canvas.Save();
				canvas.Translate(imgMarkerPosX, imgMarkerPosY);
				// The background spans from the first row's left bound to the widest row, plus a
				// margin on every side.
				canvas.DrawRect(
					rowsToDraw[0].Item2.Left - margin,
					-margin,
					max_w + margin,
					sumOfPartHeight + margin,
                    box);

				foreach (var str in rowsToDraw)
				{
					// Every row is drawn at the same local offset, and the canvas then moves down
					// one row height.
					canvas.DrawText(str.Item1, 0, margin + textMargin*2, this.text);
					canvas.Translate(0, this.textSizeWithMargin);
				}
				canvas.Restore();
			}
		}

		/// <summary>
		/// Measures one row and adds its height to sumOfPartHeight. Top and Bottom are both set to
		/// the row height, so only Left and Right of the returned Rect carry measured values; Item3
		/// is the row height.
		/// </summary>
		private Tuple<string, Rect, int> MakeToDraw(string str)
		{
			var retRect = new Rect();
			this.text.GetTextBounds(str, 0, str.Length, retRect);

			this.sumOfPartHeight += textSizeWithMargin;

			retRect.Top = this.textSizeWithMargin;
			retRect.Bottom = this.textSizeWithMargin;

			return new Tuple<string, Rect, int>(item1: str, item2: retRect, item3: this.textSizeWithMargin);
		}

		private int GetWordWidth(string word)
        {
			var measuredRect = new Rect();
			this.text.GetTextBounds(word, 0, word.Length, measuredRect);
			return measuredRect.Width()+10;
		}

        #endregion
    }

	/// <summary>
	/// Set to Moving while panning, Zooming during pinch moves, and None on Up or Cancel.
	/// </summary>
	internal enum TouchMode
	{
		None,
		Moving,
		Zooming
	}
}
