using System;
using Xamarin.Forms;
using System.IO;
using SQLite;

[assembly: Dependency(typeof(PELTEVAN.Droid.SQLite_Android))]

namespace PELTEVAN.Droid
{
	public class SQLite_Android : ISQLite
	{


		public SQLite_Android()
		{


		}


		public SQLite.SQLiteConnection GetConnection()
		{
			// The second argument, true, makes SQLite-net store DateTime values as ticks.
			return new SQLite.SQLiteConnection(DatabasePath, true);
		}

		/// <summary>
		/// PELTEVAN.db3 in the app's personal folder, worked out anew on each access.
		/// </summary>
		public string DatabasePath {
			get { 
				var sqliteFilename = "PELTEVAN.db3";
				var path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
				var fullPath = System.IO.Path.Combine(path, sqliteFilename); 
				return fullPath;
			}
		}

	}

}
