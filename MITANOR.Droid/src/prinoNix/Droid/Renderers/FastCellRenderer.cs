/*
 * Renders FastCell list cells on Android and reuses their native views through a cache kept per
 * parent list. GetCellCore recycles a cached convertView for the new item when it can. Otherwise
 * it creates a fresh cell of the item's type, copies in BindingContext and Parent, renders it and
 * caches the result. NativeCell hosts the rendered Forms view and lays its Forms layout out again
 * when its pixel size changes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using MITANOR.Controls;
using MITANOR.Droid.Renderers;
using Android.Content;
using Android.Views;
using Android.Widget;
using View = Android.Views.View;

[assembly: ExportRenderer(typeof(FastCell), typeof(prinoNix.Droid.Renderers.FastCellRenderer))]
namespace prinoNix.Droid.Renderers
{
	sealed partial class NativeCell : ViewGroup
	{
		/// <summary>
		/// Starts as the default zero size, so the first size change always triggers a layout.
		/// </summary>
		Size _lastSize;
		public NativeCell (Context context, FastCell fastCell) : base (context) 
		{
			FastCell = fastCell;
			// Runs before the next line renders fastCell.View.
			FastCell.PrepareCell ();
			IVisualElementRenderer view = Platform.CreateRendererWithContext(fastCell.View, context);
			AddView(view.View);
		}

		public FastCell FastCell {
			get;set;
		}

		/// <summary>
		/// Left empty because the hosted Forms layout is sized in OnSizeChanged instead.
		/// </summary>
		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
		}

		protected override void OnSizeChanged (int w, int h, int oldw, int oldh)
		{
			base.OnSizeChanged (w, h, oldw, oldh);

			Size size = new Size (w, h);
			// A first change to 320x60 finds _lastSize zero, so it lays out and stores 320x60. A
			// later call with the same 320x60 is skipped.
			if (_lastSize.Equals (Size.Zero) || !_lastSize.Equals (size)) {
				Layout<Xamarin.Forms.View> layout = FastCell.View as Layout<Xamarin.Forms.View>;
				if (layout != null) {
					layout.Layout (new Rectangle (0, 0, w, h));
					layout.ForceLayout ();
					FixChildLayouts (layout);
				}

				_lastSize = size;
			}

		}
	}

	public class FastCellRenderer : ViewCellRenderer
	{
		protected override View GetCellCore (Cell item, View convertView, ViewGroup parent, Context context)
		{
			// Each parent list view has its own cache.
			FastCellCache.CachedData cache = FastCellCache.Instance.GetCellCache (parent);
			FastCell fastCell = item as FastCell;

			// Recycles only views this cache created; any other convertView falls through to
			// building a new cell.
			if (convertView != null && cache.IsCached (convertView))
				cache.RecycleCell (convertView, fastCell);
			else {
				// Needs a public parameterless constructor on the cell type.
				FastCell newCell = (FastCell) Activator.CreateInstance (item.GetType ());
				newCell.BindingContext = item.BindingContext;
				newCell.Parent = item.Parent;

				if (!newCell.IsInitialized)
					newCell.PrepareCell ();

				convertView = base.GetCellCore (newCell, convertView, parent, context);
				// Links the new cell to its native view so later calls can recycle it.
				cache.CacheCell (newCell, convertView);
			}

			return convertView;
		}
	}
}
