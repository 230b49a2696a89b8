/*
 * Downloads a JSON object from a service URL and mirrors it into the local SQLite database. Each
 * top-level property names a table, whose rows are deleted first. Each element of that property's
 * value then becomes one INSERT OR REPLACE, with columns and literal values taken from the
 * element's properties. Statements run through PeltevanDatabase.executeQuery, and the outcome
 * comes back as a status string rather than as an exception.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using System.Runtime.Serialization.Json;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;


namespace PELTEVAN
{
    public class Sync
    {
        PeltevanDatabase database;

        public Sync(PeltevanDatabase database)
        {
            this.database = database;
        }

        /// <summary>
        /// Returns "OK" unless something fails. A failed row insert sets the message but work
        /// continues, so only the last failing table is named.
        /// </summary>
        public async Task<string> SyncService(string service)
        {
            string msg = "OK";

            try
            {
				
				HttpClient httpClient = HttpClientHelper.getHttpClient();

				HttpResponseMessage response = await httpClient.GetAsync(service);
				
                // IsSuccessStatusCode also accepts other 2xx codes, so requiring 200 sends a
                // response such as 204 to the server-error branch.
                if (response.IsSuccessStatusCode && response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    string responsedata = await response.Content.ReadAsStringAsync();
                        
					dynamic dynObj = JsonConvert.DeserializeObject(responsedata);
                    // The body must be a JSON object. A top-level array fails this conversion and
                    // ends in the outer catch.
                    JObject o = dynObj;
                    StringBuilder _sb = null;
                    StringBuilder _sbv = null;


                    foreach (var t in o.Children())
                    {
                        JProperty it = (t as JProperty);
                        var tableName = it.Name;

                        // Rows missing from the response are removed locally. For example,
                        // {"SECTOR":[{"SEC_ID":1,"SEC_NOM":"A"}]} deletes from "SECTOR", then
                        // inserts one row with SEC_ID 1 and SEC_NOM 'A'.
                        database.executeQuery("delete from " + QuoteIdentifier(tableName));

                        // A value that is not a container leaves itVal null, and the loop below
                        // throws into the outer catch.
                        JContainer itVal = (it.Value as JContainer);

                        foreach (var registro in itVal.Children())
                        {
                            _sb = new StringBuilder();
                            _sbv = new StringBuilder();

                            _sb.Append("INSERT OR REPLACE INTO " + QuoteIdentifier(tableName) + " (");



                            // Column names and values are appended in the same order, so each
                            // value stays aligned with its column.
                            foreach (var campo in registro.Children())
                            {
                                it = (campo as JProperty);

                                var fieldName = it.Name;
                                _sb.Append(QuoteIdentifier(fieldName) + ", ");
                                
                                var fieldValue = it.Value;
                                // Numbers keep their JSON text, booleans become 1 or 0 and null
                                // becomes NULL. Strings and other types are single-quoted with
                                // inner quotes doubled, so it's becomes 'it''s'.
                                switch (fieldValue.Type)
                                {
                                    case JTokenType.Float:
                                        _sbv.Append(fieldValue + ", ");
                                        break;
                                    case JTokenType.String:
                                        _sbv.Append("'" + fieldValue.ToString().Replace("'", "''") + "', ");
                                        break;
                                    case JTokenType.Boolean:
                                        var v = (bool)fieldValue;
                                        if(v)
                                            _sbv.Append(1 + ", ");
                                        else
                                            _sbv.Append(0 + ", ");
                                        break;
                                    case JTokenType.Integer:
                                        _sbv.Append(fieldValue + ", ");
                                        break;
                                    case JTokenType.Null:
                                        _sbv.Append("NULL, ");
                                        break;
                                    default:
                                        _sbv.Append("'" + fieldValue.ToString().Replace("'", "''") + "', ");
                                        break;
                                }


                            }

                            StringBuilder sb=new StringBuilder();
                            // Both lists drop their trailing ", ". An element with no properties
                            // leaves the value list empty, so Substring gets a negative length and
                            // the outer catch ends the whole sync.
                            var keys = _sb.ToString().Substring(0, _sb.ToString().Length - 2) ;
                            sb.Append(keys );
                            sb.Append(") VALUES (");
                            var values = _sbv.ToString().Substring(0, _sbv.ToString().Length - 2);
                            sb.Append(values);
                            sb.Append(")");
                          
                            // A failed row only changes the message, and later rows and tables
                            // still load.
                            try
                            {
                                database.executeQuery(sb.ToString());
                            }
                            catch (Exception ex)
                            {
                                msg = "No se pudo actualizar " + tableName;
                            }
                        }
                    }
                }
                else
                {
                    // A non-200 response leaves the local tables untouched.
                    msg = "Error del servidor";
                }

            }
            catch (Exception ex)
            {
                // Network, parse and conversion errors end the sync here and report the exception
                // text.
                msg= "Error:" + ex.Message;
            }

            return msg;
        }

        private static string QuoteIdentifier(string name)
        {
            // Wraps the name in double quotes and doubles any inner ones, so SQLite reads it as
            // one identifier. For example, a"b becomes "a""b".
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

    }
}
