/*
 * Plain data holder for an actor: one given name and two surnames as settable strings, with no
 * logic.
 */
namespace PELTEVAN
{
    public class ActorItem
    {
        public ActorItem()
        {

        }

        public string nombre
        {
            get;
            set;
        }

        public string apellido1
        {
            get;
            set;
        }

        public string apellido2
        {
            get;
            set;
        }
    }
}
