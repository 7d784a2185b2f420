using MITANOR.Models;
using Xamarin.Forms;

namespace MITANOR.Controls
{
	/// <summary>
	/// A list cell that builds its view once (InitializeCell) and only fills it for each item
	/// (SetupCell), so a platform renderer can recycle it for another item.
	/// </summary>
	public abstract class FastCell : ViewCell
	{
		public bool IsInitialized { get; private set; }

		public void PrepareCell()
		{
			InitializeCell();
			if (BindingContext != null)
				SetupCell(false);
			IsInitialized = true;
		}

		protected abstract void InitializeCell();

		protected abstract void SetupCell(bool isRecycled);

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			if (IsInitialized)
				SetupCell(true);
		}
	}

	/// <summary>
	/// A row of the case list: the case's title and the date it was added.
	/// </summary>
	public class CaseCell : FastCell
	{
		private Label title;
		private Label addDate;

		protected override void InitializeCell()
		{
			title = new Label { FontSize = 18 };
			addDate = new Label { FontSize = 12 };
			View = new StackLayout { Padding = new Thickness(15, 8), Children = { title, addDate } };
		}

		protected override void SetupCell(bool isRecycled)
		{
			var data = BindingContext as CaseCellData;
			title.Text = data?.Title;
			addDate.Text = data?.AddDate;
		}
	}
}
