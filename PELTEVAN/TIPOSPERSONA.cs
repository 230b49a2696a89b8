/*
 * SQLite row type keyed by an Int64 TPE_ID, with a string TPE_NOM and a Boolean TPE_LENT.
 */
using System;
using SQLite;

namespace PELTEVAN
{
	public  class TIPOSPERSONA
    {
		public TIPOSPERSONA()
		{
			
		}
		///Datos de la tabla


		[PrimaryKey]
		public Int64 TPE_ID { get; set; }
		public string TPE_NOM { get; set; }
		public  Boolean TPE_LENT { get; set; }


	}
}
