using System;
using System.Collections;
using System.IO;
using Xamarin.Forms;

namespace MITANOR.Controls
{
	/// <summary>
	/// An image whose Android renderer releases its bitmap when the page goes.
	/// </summary>
	public class EImage : Image
	{
	}

	/// <summary>
	/// A marker on an image, placed at a proportion of its width and height; LastPositionX/Y is
	/// where it was last drawn on screen.
	/// </summary>
	public class ImageMarker
	{
		public string Title { get; set; }

		public float ProportionalX { get; set; }

		public float ProportionalY { get; set; }

		public bool Active { get; set; }

		public float LastPositionX { get; set; }

		public float LastPositionY { get; set; }
	}

	public class EventArgs<T> : EventArgs
	{
		public EventArgs(T value)
		{
			Value = value;
		}

		public T Value { get; }
	}

	/// <summary>
	/// Tiles of images, three a row, from an ItemsSource of Tuple&lt;int, byte[]&gt; (an id and
	/// its image); ItemSelected gives the tapped item.
	/// </summary>
	public class GridView : ContentView
	{
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
			nameof(ItemsSource), typeof(IEnumerable), typeof(GridView),
			propertyChanged: (bindable, oldValue, newValue) => ((GridView)bindable).BuildTiles());

		public IEnumerable ItemsSource
		{
			get { return (IEnumerable)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public event EventHandler<EventArgs<object>> ItemSelected;

		private void BuildTiles()
		{
			var grid = new Grid { ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition(), new ColumnDefinition() } };
			int index = 0;
			foreach (var item in ItemsSource ?? new object[0])
			{
				var data = (item as Tuple<int, byte[]>)?.Item2;
				var tile = new EImage { Aspect = Aspect.AspectFill, HeightRequest = 110 };
				if (data != null)
					tile.Source = ImageSource.FromStream(() => new MemoryStream(data));
				var tap = new TapGestureRecognizer();
				tap.Tapped += (sender, e) => ItemSelected?.Invoke(this, new EventArgs<object>(item));
				tile.GestureRecognizers.Add(tap);
				grid.Children.Add(tile, index % 3, index / 3);
				index++;
			}
			Content = grid;
		}
	}

	/// <summary>
	/// The zoomable image pager of the zoom page: the images of ItemsSource (CaseImageItem), the
	/// one at SelectedIndex shown; SelectedIndexChanged gives the new index.
	/// </summary>
	public class ZoomImage : View
	{
		public static readonly BindableProperty ItemsSourceProperty =
			BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(ZoomImage));

		public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(
			nameof(SelectedIndex), typeof(int), typeof(ZoomImage), -1, BindingMode.TwoWay,
			propertyChanged: (bindable, oldValue, newValue) => ((ZoomImage)bindable).SelectedIndexChanged?.Invoke(bindable, newValue));

		public IList ItemsSource
		{
			get { return (IList)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public int SelectedIndex
		{
			get { return (int)GetValue(SelectedIndexProperty); }
			set { SetValue(SelectedIndexProperty, value); }
		}

		public event EventHandler<object> SelectedIndexChanged;
	}
}
