/*
 * SQLite row type with an Int32 primary key CRE_ID, two string columns, a short CRE_FRM and twelve
 * Boolean flags, which sqlite-net stores as integer columns.
 */
using System;

namespace PELTEVAN
{
	public  class CLASEREGISTRO
    {
		public CLASEREGISTRO()
		{ 
			
		}
        /// <summary>
        /// The primary key is what InsertOrReplace and Update in PeltevanDatabase match rows on.
        /// </summary>
        [SQLite.PrimaryKey]
		public Int32 CRE_ID{ get; set; }
		public string CRE_NOM{ get; set; }
		public string CRE_COD{ get; set; }
		public short CRE_FRM{ get; set; }
		public Boolean CRE_LACT { get; set; }
		public Boolean CRE_LFTE { get; set; }
		public Boolean CRE_LFPP { get; set; }
		public Boolean CRE_LNED { get; set; }
		public Boolean CRE_LTIR { get; set; }
		public Boolean CRE_LNPG { get; set; }
		public Boolean CRE_LPOR { get; set; }
		public Boolean CRE_LDOB { get; set; }
		public Boolean CRE_LDES { get; set; } 
		public Boolean CRE_LNRE { get; set; }
		public Boolean CRE_LFRE { get; set; }
		public Boolean CRE_LISBN { get; set; }
       

	}
}
