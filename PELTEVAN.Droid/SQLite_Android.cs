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
			var sqliteFilename = DatabasePath;
			var path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			var fullPath = System.IO.Path.Combine(path, sqliteFilename);
			// The second argument, true, makes SQLite-net store DateTime values as ticks.
			var conn = new SQLite.SQLiteConnection(fullPath, true);
			return conn;
		}

		/// <summary>
		/// This is rebuilt on each access, so both members name the same file in the app's personal
		/// folder.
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
