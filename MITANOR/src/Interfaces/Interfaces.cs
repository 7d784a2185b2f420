using System.Collections.Generic;
using System.Threading.Tasks;
using MITANOR.Entities;
using Privoto.Xamarin.Mvvm;
using SQLite;

namespace MITANOR.Interfaces
{
	/// <summary>The platform's connection to the app's database file.</summary>
	public interface ISQLite
	{
		SQLiteConnection GetConnection();
	}

	/// <summary>The platform's store of image files; LoadImage gives null for a name never saved.</summary>
	public interface ISaveAndLoad
	{
		void SaveImage(string name, byte[] data);

		byte[] LoadImage(string name);

		/// <summary>Deletes the stored images and the database file.</summary>
		void DeleteAllData();
	}

	public interface IImageResizer
	{
		byte[] ResizeImageToScreen(byte[] imageData);
	}

	public interface INetworkConnection
	{
		bool IsConnected { get; }

		void CheckNetworkConnection();
	}

	public interface ILatestViewModel : IBaseViewModel
	{
	}

	public interface ISearchViewModel : IBaseViewModel
	{
		/// <summary>The stored cases whose title or one of whose tags holds the text, ignoring case.</summary>
		List<CaseItem> Search(string text);

		Task OpenCase(int idCase);
	}
}
