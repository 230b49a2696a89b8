/*
 * Keeps one login session for the app, created lazily by GetInstance. Autenticar checks
 * credentials with HttpClientHelper.validarUsuario and, on success, saves the returned Persona in
 * PeltevanDatabase. cerrarSesion clears the in-memory Persona and the stored Persona rows.
 */
using System;
using System.Threading.Tasks;

namespace PELTEVAN
{ 
	 public class Sesion
    {

        public Persona persona;

        static Sesion instancia = null;

        /// <summary>
        /// Private by default, so instances come only from GetInstance.
        /// </summary>
        Sesion()
        {
            Autenticado = false;

        }

        public bool Autenticado
        {
        get; set;
        }

        /// <summary>
        /// Returns true only when the server returns a Persona with a nonzero PER_ID. persona then
        /// holds whatever the server returned.
        /// </summary>
        public async Task<bool> Autenticar(string usuario, string clave)
        {
            persona = getPerson(usuario);
            if (persona == null)
            {
                Autenticado = false;
            }
            else
            {
                persona = await HttpClientHelper.validarUsuario(usuario, clave);
                if (persona != null && null != persona.PER_ID && persona.PER_ID!= 0)
                {
                    Autenticado = true;
                    PeltevanDatabase database = PeltevanDatabase.getInstance();
                    database.insertTable<Persona>(persona);
                }
                else
                {
                    Autenticado = false;

                }
            }
            return Autenticado;
        }

        public static Sesion GetInstance()
        {
            if(instancia == null){
                instancia = new Sesion();
               
            }
            return instancia;
        }

        private Persona getPerson(string user)
        {
            // Fills both login and clave with the user name.
            Persona persona = new Persona ();
            persona.login = user;
            persona.clave = user;
            return persona;
        }
        public void cerrarSesion()
        {
            persona = null;
            this.Autenticado = false;
            PeltevanDatabase database = PeltevanDatabase.getInstance();
            // Removes every stored Persona row, not only the one for this session.
            database.deleteAllTable<Persona>();
        }
	}
}
