/*
 * SQLite row type keyed by an Int32 PRO_ID. PeltevanDatabase finds PRO_ID by matching PRO_NOM.
 */
using System;
using SQLite;

namespace PELTEVAN
{
	public  class PROPIEDAD
	{
		public PROPIEDAD()
		{
			
		}

		[PrimaryKey]
		public Int32  PRO_ID{ get; set; }		
		public string PRO_NOM { get; set; }
		public short PRO_TIP { get; set; }

        public string PRO_DES { get; set; }


	}
}
