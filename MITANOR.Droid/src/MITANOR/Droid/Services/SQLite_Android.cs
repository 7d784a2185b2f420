/*
 * Opens a new SQLite connection on each call, always to the same database file in the app's
 * personal folder; DeleteAllData in SaveAndLoad_Android deletes that same file.
 */
using System;
using System.IO;
using MITANOR.Interfaces;
using SQLite;

[assembly: Xamarin.Forms.Dependency(typeof(MITANOR.Droid.Services.SQLite_Android))]
namespace MITANOR.Droid.Services
{
	/// <summary>
	/// The app's database file in its personal folder.
	/// </summary>
	public class SQLite_Android : ISQLite
	{
		public const string FileName = "MITANOR.db3";

		public static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), FileName);

		public SQLiteConnection GetConnection()
		{
			return new SQLiteConnection(FilePath);
		}
	}
}
