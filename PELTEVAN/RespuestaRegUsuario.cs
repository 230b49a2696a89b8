/*
 * Holds a code, a pending flag and a text, with no behaviour of its own.
 */
namespace PELTEVAN
{
    public class RespuestaRegUsuario
    {
        public RespuestaRegUsuario()
        {
        }

        public string codigo { get; set; }

        public bool pendiente { get; set; }

        public string texto { get; set; }
    }
}
