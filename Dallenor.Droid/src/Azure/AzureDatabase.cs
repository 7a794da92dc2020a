/*
 * Returns the path of the SQLite database file in the app's documents folder, first creating an
 * empty file there if none exists.
 */
using Dallenor.Azure;
using System.IO;
using Xamarin.Forms;

namespace Dallenor.Droid.Azure
{
	class AzureDatabase : IAzureDatabase
	{
		public string GetDatabaseFilePath()
		{
			string sqliteFilename = "vlp.db";
			string libraryPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
			var path = Path.Combine(libraryPath, sqliteFilename);

			if (!File.Exists(path))
				File.Create(path).Dispose();

			return path;
		}
	}
}
