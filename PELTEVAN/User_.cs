/*
 * SQLite row for a user, keyed by a long userId, with uuid, screen name and password fields.
 */
using SQLite;

namespace PELTEVAN
{
    public class User_
    {
        public User_()
        {
        }

        [PrimaryKey]
        public long userId { get; set; }

        public string uuid_ { get; set; }

        public string screenName { get; set; }

        public string password_ { get; set; }
    
    }
}
