/*
 * Platform hooks for opening a file picker and supplying a SQLite connection.
 */
using SQLite;
using Xamarin.Forms;

namespace PELTEVAN
{
    public interface IGetFile
    {
        void openFilePicker(string tipo);
    }

    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }

}
