/*
 * Wraps one SQLite connection from the platform ISQLite service behind a lazily created shared
 * instance. The first getInstance call opens the connection and creates the tables, and later
 * calls reuse it. Callers read rows through raw or table-and-field queries mapped onto row types.
 * They write through generic insert, replace, update and delete helpers, keep a single
 * JSON-serialized value in Memoria through PutMemoria, and read strings from TEXTOSMOVIL by key.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;



namespace PELTEVAN
{
	public class PeltevanDatabase{

		SQLiteConnection databaseCon;

		static PeltevanDatabase instance;

		private PeltevanDatabase()
		{

			databaseCon = DependencyService.Get<ISQLite> ().GetConnection ();
		
        }

		public static PeltevanDatabase getInstance()
		{
			if(instance==null){
				instance=new PeltevanDatabase();
				// Tables are created only after the constructor has set databaseCon, which
				// CreateTables uses.
				instance.CreateTables();

			}
			return instance;
		}

		/**
		 * Create initial tables
		 */
		 void CreateTables()
		{
			// Each CreateTable creates its table if it does not exist yet. An exception stops the
			// tables after it and is swallowed, so getInstance still returns the instance.
			try{
				databaseCon.CreateTable<GENERAL> ();
				databaseCon.CreateTable<CALIDADREPRESENTANTE> ();
               
				databaseCon.CreateTable<CLASEREGISTRO> ();
				databaseCon.CreateTable<CLASIFICACION> ();
				databaseCon.CreateTable<LUGAR> ();
				databaseCon.CreateTable<PAISES> ();
				databaseCon.CreateTable<PERFIL> ();
                
				databaseCon.CreateTable<PROPIEDAD> ();
				databaseCon.CreateTable<SECTOR> ();
				databaseCon.CreateTable<TIPONIVELEDUCATIVO> ();
				databaseCon.CreateTable<TIPOSDOCUMENTO> ();
				databaseCon.CreateTable<TIPOSPERSONA> ();

				databaseCon.CreateTable<ELEMENTO> ();
				databaseCon.CreateTable<Persona> ();

                databaseCon.CreateTable<TEXTOSMOVIL>();

				databaseCon.CreateTable<Memoria> ();

			}
			catch(Exception exp){
				var m= exp.Message;

			}

		}

		public void executeQuery(String query)
		{
			try
			{
				databaseCon.Execute(query);
			}
			catch(Exception exp){
				var m= exp.Message;
				// The exception is rethrown with its original stack, so Sync's per-row handler can
				// catch it and keep going.
				throw;
			}
		}

      

        public IEnumerable<T> GetItems<T>(string query) where T:new()
        {
            // Runs unparameterized SQL, and result columns map onto T's properties by name.
            return databaseCon.Query<T>(query);
        }

        public List<T> GetElementosPorPropiedad<T>(string propiedad) where T : new()
        {
            // The ? binds propiedad as a LIKE pattern, so % and _ act as wildcards. If several
            // names match, SQLite compares ELE_PRO with the first PRO_ID returned. If none match,
            // the list is empty.
            string query = "select * from ELEMENTO where ELE_PRO = (select PRO_ID from PROPIEDAD where PRO_NOM like ?) order by ELE_NOM";
            return databaseCon.Query<T>(query, propiedad);
        }

        public List<T> GetTabla<T>(string tabla,string orderBy) where T : new()
        {
            string query = "select * from " + tabla;

            // query always holds text here, so only orderBy decides. For example,
            // GetTabla<SECTOR>("SECTOR", "SEC_NOM") runs select * from SECTOR order by SEC_NOM,
            // while a null orderBy leaves the order unspecified.
            if (query != null && query.Length>0 && orderBy != null)
            {
                query = query + " order by " + orderBy;
            }

            return databaseCon.Query<T>(query);
        }

        ///Memoria

        public void DeleteMemoria()
        {
            databaseCon.DeleteAll<Memoria>();
        }

        public void PutMemoria(string llave, object valor)
        {
            try
            {

                // Clearing every Memoria row first means only the latest key survives, and
                // GetMemoria then returns null for any earlier key. Any error here is swallowed.
                DeleteMemoria();

                // valor is stored as JSON text, so callers must deserialize what GetMemoria
                // returns.
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(valor);

                var m = new Memoria();
                m.llave = llave;
                m.valor = json;
                databaseCon.InsertOrReplace(m);
            }
            catch (Exception exc){
                
            }
        }         

        public string GetMemoria(string llave)
        {
            var result = databaseCon.Query<Memoria>("select * from Memoria where llave = ?", llave);

            // Returns the first matching row's JSON text, or null when the key is absent.
            if (result.Count > 0)
               return result[0].valor;
            else
                return null;
        }


        //TEXTOSMOVIL

        public string GetTexto(string llave)
        {


            var result = databaseCon.Query<TEXTOSMOVIL>("select * from TEXTOSMOVIL where llave = ?", llave);


            // The SQL already filters on llave, so this returns the first row's valor. It falls
            // back to an empty string, not null, when no row matches.
            foreach (var texto in result)
            {
                if (texto.llave == llave)
                    return texto.valor;
            }


            return string.Empty;
        }
// Metodos Genericos 

        public void insertTable<T>(T objectRef) where T : new()
        {
            // Insert fails on a primary key clash, whereas InsertOrReplace below overwrites the
            // row that has the same key.
            databaseCon.Insert(objectRef);

        }
        public void InsertOrReplace<T>(T objectRef) where T: new()
        {
            databaseCon.InsertOrReplace (objectRef);

        }


		public void updateTable<T>( T objectRef ) where T : new()
		{
			// Update finds the row to change by the type's primary key.
			databaseCon.Update(objectRef);

		} 

		public void deleteAllTable<T>() where T: new()
		{

			// Removes every row of T's table but keeps the table itself.
			databaseCon.DeleteAll<T>();


		}








		public List<T> GetTablaWhere<T>(string tabla, string field, object value) where T : new()
		{
            // Only value is bound as a parameter, while tabla and field are pasted in and must be
            // valid identifiers. For example, GetTablaWhere<LUGAR>("LUGAR", "LUG_PAI", 3) runs
            // select * from LUGAR where LUG_PAI = ? with 3 bound.
            string query = "select * from " + tabla +" where "+field+ " = ?";

            return databaseCon.Query<T>(query,value);
		}

	}
}
