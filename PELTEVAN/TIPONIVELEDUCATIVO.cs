/*
 * SQLite row type keyed by an Int64 NEDU_ID, with one string and one Int64 column.
 */
using System;
using SQLite;
namespace PELTEVAN
{
    public class TIPONIVELEDUCATIVO
    {
		public TIPONIVELEDUCATIVO()
		{
			
		}

		[PrimaryKey]
        public Int64 NEDU_ID { get; set; }
		public string NEDU_NIVEL { get; set; }
		public Int64 NEDU_NROANNOS { get; set; }
    }
}
