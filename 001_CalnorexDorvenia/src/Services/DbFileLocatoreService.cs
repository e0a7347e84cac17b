/*
 * Derives the database file name and full path once at construction and stores the name in
 * preferences under a fixed key.
 */
using PageUpX.DataAccess.FileLocator;

namespace Calnorex.Dorvenia.Services
{
    public class DbFileLocatoreService : IDbFileLocator
    {
        public DbFileLocatoreService()
        {
            // Package "a.b" with build "7" gives "a.b_7.db", so each build string gets its own
            // file.
            DbFileName = Xamarin.Essentials.AppInfo.PackageName + "_"+ Xamarin.Essentials.AppInfo.BuildString + ".db";
            DirectoryPath = Xamarin.Essentials.FileSystem.AppDataDirectory;
            FullPath = System.IO.Path.Combine(this.DirectoryPath, this.DbFileName);
            Xamarin.Essentials.Preferences.Set(Commons.PreferencesKey.DatabaseName, DbFileName);
        }
        public string DbFileName { get; }
        public string DirectoryPath { get; }
        public string FullPath { get; }
    }
}
