using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Android.Views;
using MITANOR.Controls;

namespace MITANOR.Droid.Renderers
{
	/// <summary>
	/// For each list, the native row views that FastCellRenderer made and the cells that own them.
	/// </summary>
	public class FastCellCache
	{
		public static FastCellCache Instance { get; } = new FastCellCache();

		private readonly ConditionalWeakTable<ViewGroup, CachedData> lists = new ConditionalWeakTable<ViewGroup, CachedData>();

		public CachedData GetCellCache(ViewGroup parent)
		{
			return lists.GetValue(parent, list => new CachedData());
		}

		public class CachedData
		{
			private readonly Dictionary<View, FastCell> cells = new Dictionary<View, FastCell>();

			public void CacheCell(FastCell cell, View view)
			{
				cells[view] = cell;
			}

			public bool IsCached(View view)
			{
				return cells.ContainsKey(view);
			}

			/// <summary>
			/// The cell that owns the view takes the new item's binding context, so it is set up
			/// again as recycled.
			/// </summary>
			public void RecycleCell(View view, FastCell newCell)
			{
				cells[view].BindingContext = newCell.BindingContext;
			}
		}
	}
}
