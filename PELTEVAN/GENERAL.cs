/*
 * SQLite key/value row, unique by its string key.
 */
using SQLite;

namespace PELTEVAN
{
    public class GENERAL
    {
        public GENERAL()
        {
        }

        [PrimaryKey]
        public string key { get; set; }

        public string value { get; set; }

    }


 
}
