/*
 * SQLite row with a nullable integer primary key, a second integer and a name.
 */
using SQLite;

namespace PELTEVAN
{
    public class ELEMENTO
    {
        public ELEMENTO()
        {
        }

        [PrimaryKey]
        public int? ELE_ID
        { get; set; }

        public int? ELE_PRO
        { get; set; }

        public string ELE_NOM
        { get; set; }

    }
}
