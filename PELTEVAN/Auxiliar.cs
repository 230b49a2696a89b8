/*
 * Two key-value row types for sqlite-net tables, identical in their columns.
 */
using System;


namespace PELTEVAN
{
    public class TEXTOSMOVIL
    {
        public TEXTOSMOVIL() { }
        /// <summary>
        /// As primary key, llave allows only one row per key string.
        /// </summary>
        [SQLite.PrimaryKey]
        public String llave { get; set; }
        public String valor { get; set; }
    }

    public class Memoria
    {
        public Memoria() { }
        [SQLite.PrimaryKey]
        public String llave { get; set; }
        public String valor { get; set; }
    }
}
