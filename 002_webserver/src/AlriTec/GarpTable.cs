using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace AlriTec
{
    /// <summary>
    /// Summary description for GarpTable.
    /// </summary>
    public class GarpTable
    {
        /// <param name="socket">a GarpSocket obtained from the controller interface for the Garp application</param> 
        /// <param name="ds">the name of the datasource containing the dbfield</param>
        /// <param name="fields">a List object containing the names of the fields</param>
        /// <returns>an initialized GarpDataSet instance</returns> 
        private static async Task<GarpDataSet?> CreateTableAsync(GarpSocket socket, string ds, List<string> fields)
        {
            GarpDataSet? table = null;

            try
            {
                table = new GarpDataSet(socket, socket.company, false, 10);
                table.SetCompany(socket.company);
                await table.SetDataSourceAsync(ds, fields);
                table.Range(a.ho.잿(), a.ho.잿());

                string[] fieldNames = table.GetFieldNameList();
                
                for (int i = 0; i < fieldNames.Length; i++)
                {
                    table.AddField(fieldNames[i].Trim()); 
                }

                return table;
            }
            catch (Exception ex)
            {
                // Failures are only logged to the shared ErrorMessage list. The caller gets the
                // partly built table, or null if the constructor threw.
                GarpSocket.ErrorMessage.Add(string.Format(a.ho.잴쟬(), System.Reflection.MethodBase.GetCurrentMethod()!.ReflectedType!.Name, System.Reflection.MethodBase.GetCurrentMethod()!.Name, ex.Message));
            }

            return table;
        }
        
        /// <param name="socket">a GarpSocket obtained from the controller interface for the Garp application</param> 
        /// <param name="ds">the name of the datasource containing the dbfield</param>
        /// <param name="fields">a List object containing the names of the fields</param>
        /// <returns>an initialized GarpDataSet instance</returns> 
        public static async Task<GarpDataSet?> InitTableAsync(GarpSocket socket, string ds, List<string> fields)
        {
            return await CreateTableAsync(socket, ds, fields);
        }

        /// <param name="socket">a GarpSocket obtained from the controller interface for the Garp application</param> 
        /// <param name="ds">the name of the datasource containing the dbfield</param>
        /// <param name="filter">the filter object containing the filter parameter</param>
        /// <param name="fields">a List object containing the names of the fields</param>
        /// <returns>an initialized GarpDataSet instance</returns>
        public static async Task<GarpDataSet?> InitTableAsync(GarpSocket socket, string ds, string filter, List<string> fields)
        {
            GarpDataSet? table = await CreateTableAsync(socket, ds, fields);

            // A null or empty filter leaves the table unfiltered.
            if (!string.IsNullOrEmpty(filter))
            {
                try
                {
                    using GarpFilter flt = new GarpFilter(socket);

                    flt.table = table;

                    char delm = '&';
                    // Conditions are split on both '&' and '/', so "A=1&B=2" yields two
                    // conditions. Which separator stood where is not kept.
                    string[] conds = filter.Split(new char[] { '&', '/' });

                    string[] compsyms = a.ho.잴쟃().Split(',');

                    for (int i = 0; i < conds.Length; i++)
                    {
                        // The first symbol in the list that splits the condition wins. When one
                        // symbol contains another, the order of the list decides which operator is
                        // used.
                        foreach (string sym in compsyms)
                        {
                            // Only parts[0] and parts[1] are used. Text after a second occurrence
                            // of the symbol is dropped.
                            string[] parts = conds[i].Split(sym.Trim());

                            if (parts.Length > 1)
                            {
                                // For these two symbols the constant goes on the left and the
                                // field on the right. For every other symbol it is field first,
                                // then constant.
                                if (sym.Equals(a.ho.쟍잮()) || sym.Equals(a.ho.쟍쟩()))
                                {
                                    // Each AddConst/AddField call appends a slot and returns its
                                    // name, so the order of these calls fixes the slot numbers the
                                    // condition refers to.
                                    flt.condition += flt.AddConst(parts[0], false);
                                    flt.condition += sym.Trim();
                                    flt.condition += flt.AddField(parts[1], false);
                                }
                                else
                                {
                                    flt.condition += flt.AddField(parts[0], false);
                                    flt.condition += sym.Trim();
                                    flt.condition += flt.AddConst(parts[1], false);
                                }

                                // The delimiter is decided from the whole filter string, not from
                                // the separator after this condition, so every joint in the
                                // rebuilt condition gets the same delimiter.
                                delm = '&';

                                if (filter.Contains(a.ho.쟙잖()) == true) 
                                {
                                    delm = '/';
                                }
                                
                                // dont add adsitional '&',  don't remove!! 
                                if (i < conds.Length - 1)
                                    flt.condition += delm;
                                
                                // Only the first matching symbol is used. A condition that matches
                                // no symbol adds nothing, not even a delimiter.
                                break;
                            }                          
                        }
                    }

                    // The filter is created on the server before the table is switched to use it.
                    await flt.SaveAsync();
                    table.SetUseFilter(true);
                }
                catch (Exception ex)
                {
                    GarpSocket.ErrorMessage.Add(string.Format(a.ho.잴쟬(), System.Reflection.MethodBase.GetCurrentMethod()!.ReflectedType!.Name, System.Reflection.MethodBase.GetCurrentMethod()!.Name, ex.Message));
                    // Unlike CreateTableAsync, filter errors are logged and then rethrown.
                    throw;
                }
            }  
            return table;
        }
        
    } 

    /// <summary>
    /// Summary description for GarpFilter.
    /// </summary>
    public class GarpFilter : IDisposable
    {
        public GarpSocket socket; 
        public GarpDataSet? table; 
        public string condition = a.ho.잿(); // a filter condition is an expression (e.g. (44 = "17500" AND 68 < ?)
        public FilterPacket packet = new FilterPacket();

        private List<Field> fields = new List<Field>();

        /// <summary>
        /// Constructor for GarpFilter
        /// </summary>
        /// <param name="socket">a valid GarpSocket instance</param>
        public GarpFilter(GarpSocket socket)
        {
            this.socket = socket;
        }

        /// <summary>
        /// Dispose releases nothing. It only suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clears all filter specifications
        /// </summary>
        public void Clear()
        {
            // Only the slot list is emptied. condition and packet keep their contents.
            fields.Clear();
        }

        /// <summary>
        /// Slots 10 to 12 get names from a.ho. Every other slot number is named by its decimal
        /// text, e.g. 3 gives "3".
        /// </summary>
        public static string GetFilterName(int c)
        {
            string filterName = a.ho.잿();

            if (c == 10)
            {
                filterName = a.ho.쟄쟉();
            }
            else if (c == 11)
            {
                filterName = a.ho.쟄쟥();
            }
            else if (c == 12)
            {
                filterName = a.ho.쟄잲();
            }
            else
            {
                filterName = c.ToString() ?? a.ho.잿();
            }


            return filterName;
        }
        // add a constant value to the filter

        public string AddConst(string value, bool uCase, byte type)
        {
            var field = new Field();
            fields.Add(field);

            field.value = value;
            field.type = type;
            // The flag is stored as the character byte '1' or '0', not as 1 or 0.
            field.uCase = (byte)(uCase ? '1' : '0');
            field.ftype = FT_CONST;

            // Field has no Equals override shown, so IndexOf finds the entry just appended at the
            // end. The name is therefore the new Count, e.g. the third added field gives "3".
            return GetFilterName(fields.IndexOf(field) + 1);
        }

        public string AddConst(string value, bool uCase)
        {
            var field = new Field();
            fields.Add(field);

            field.value = value;
            field.type = (byte)'C';
            field.uCase = (byte)(uCase ? '1' : '0');
            field.ftype = FT_CONST;

            return GetFilterName(fields.IndexOf(field) + 1);
        }

        /// <summary>
        /// Add a field comparator to the filter
        /// </summary>
        public string AddField(string value, bool uCase)
        {
            var field = new Field();
            fields.Add(field);

            // table must be assigned before AddField is called. The slot takes the field number
            // and type from the table's definition.
            field.id = table!.GetFieldByName(value).nr;
            field.type = table.GetFieldByName(value).type;
            field.uCase = (byte)(uCase ? '1' : '0');
            field.ftype = FT_FIELD;

            return GetFilterName(fields.IndexOf(field) + 1);
        }

        /// <summary>
        /// Adds a filter condition (e.g. "44 = ? AND (68 < ? OR 67 > ?)")
        /// </summary>
        public void AddCondition(string condition)
        {
            // This replaces the whole condition, whereas InitTableAsync builds it up with +=.
            this.condition = condition;
        }

        /// <summary>
        /// Creates the filter in the server
        /// </summary>
        public async Task SaveAsync()
        {
            packet.si0Lgd = 1430; // package informations - 'Garp' datasource number 
            packet.si0Fn1 = (byte)'D'; // package informations - 1st character of the requested routine
            packet.si0Fn2 = (byte)'M'; // package informations - 2nd  character of the requested  routine
            packet.SetCompany(table!.GetCompany());
            packet.sinDdn = table!.ds.FDatnr; // data source no

            // copy and init filter condition buffer
            GarpUtilities.Fill(packet.sinVlk, 0, packet.sinVlk.Length, (byte)' '); // initialize sortkey as empty filter

            // copy and set the new filter
            byte[] data = Utils.Cp850Encoding.GetBytes(condition);
            Array.Copy(data, 0, packet.sinVlk, 0, data.Length);

            // Exactly 20 slots are always written. Fields past the twentieth are not sent, and
            // unused slots get sinFno 0.
            for (int i = 0; i < 20; i++)                              // initialize all filter fields 
            {
                if (i < fields.Count)
                {
                    Field field = fields[i];

                    if (field.ftype == FT_FIELD)
                    {
                        packet.sinFtb[i].sinFno = field.id;             // the filter field 
                        packet.sinFtb[i].sinTyp = field.type;           // field type of the filter field
                        packet.sinFtb[i].sinUpc = field.uCase;          // if !=0 the the filter ignores upper/lowercase  
                    }
                    else if (field.ftype == FT_CONST)
                    {
                        // A constant is sent as its negated length in sinFno, so "17500" gives -5.
                        // An empty value would give 0, so it is sent instead as one blank with
                        // sinFno 1.
                        packet.sinFtb[i].sinFno = (short)(0 - field.value.Length);

                        // copy and init the filter value buffer
                        GarpUtilities.Fill(packet.sinFtb[i].sinVal, 0, packet.sinFtb[i].sinVal.Length, (byte)0); // initialize filter value field as empty

                        // copy and set a new value
                        data = Utils.Cp850Encoding.GetBytes(field.value);
                        Array.Copy(data, 0, packet.sinFtb[i].sinVal, 0, data.Length);
                        if (packet.sinFtb[i].sinFno == 0)
                        {
                            packet.sinFtb[i].sinFno = 1;
                            packet.sinFtb[i].sinVal[0] = (byte)' ';
                        }
                        packet.sinFtb[i].sinTyp = field.type;
                        packet.sinFtb[i].sinUpc = field.uCase;
                    }
                    else
                    {
                        packet.sinFtb[i].sinFno = 0;
                    }
                }
                else
                {
                    packet.sinFtb[i].sinFno = 0;
                }
            }

            try
            {
                // The same packet is passed as request and reply, so its fields hold the server's
                // answer afterwards.
                await socket.TransactAsync(packet, packet).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                GarpSocket.ErrorMessage.Add(string.Format(a.ho.잴쟬(), System.Reflection.MethodBase.GetCurrentMethod()!.ReflectedType!.Name, System.Reflection.MethodBase.GetCurrentMethod()!.Name, ex.Message));
                throw;
            }
        }
        public class Field
        {
            public short id;
            public string value;
            public int ftype;
            public byte type;
            public byte uCase;

            override public string ToString()
            {
                return a.ho.잴읹() + id + a.ho.잴잱() + ftype + a.ho.잴잦() + type + a.ho.잴쟈() + uCase + a.ho.잴쟂() + value + a.ho.잴쟰();
            }
        }

        /// <summary>
        /// FT_CONST equals the default int, so a new Field counts as a constant until ftype is set.
        /// </summary>
        private static int FT_CONST = 0,
            FT_FIELD = 1;
    }

    /// <summary>
    /// Summary description for DataChangeListener.
    /// </summary>
    public abstract class DataChangeListener
    {
        public abstract void DataChangeEvent();
    }

    public class GarpField
    {
        private List<DataChangeListener> _listeners = new List<DataChangeListener>();

        public string name;
        public byte type;
        public short width;
        public short nr;
        public string dec;
        public byte[] ini;
        public bool hasChanged;


        public void AddDataChangeListener(DataChangeListener dcl)
        {
            _listeners.Add(dcl);
        }

        public void RemoveDataChangeListener(DataChangeListener dcl)
        {
            _listeners.Remove(dcl);
        }

        private void TriggerChanged()
        {
            hasChanged = true;
            // Count is re-read on each pass, so a listener added during a callback is also called
            // in the same pass.
            for (int i = 0; i < _listeners.Count; i++)
            {
                _listeners[i].DataChangeEvent();
            }
        }
        private string TrimValue(string value)
        {
            return value.TrimEnd();
        }


        private string value = a.ho.잿();
        private string oldValue = a.ho.잿();

        public GarpField(string name, byte type, short width, short nr, short dec, byte[] ini)
        {
            this.name = name;
            this.type = type;
            this.width = width;
            this.nr = nr;
            // dec keeps the short as a single character, e.g. 50 becomes "2".
            this.dec = ((char)dec).ToString();
            this.ini = ini;
        }

        /// <summary>
        /// Fires listeners on every call, even when the text is unchanged. The previous value
        /// becomes the old value.
        /// </summary>
        public void Value(string text)
        {
            // Only trailing whitespace is removed. Leading blanks are kept.
            text = TrimValue(text);

            oldValue = value;
            value = text;

            TriggerChanged();
        }

        /// <summary>
        /// With triggerChange false, value and oldValue both take the text, hasChanged is cleared
        /// and no listener runs.
        /// </summary>
        public void Value(string text, bool triggerChange)
        {
            text = TrimValue(text);

            if (triggerChange)
            {
                Value(text);
                return;
            }
            value = text;
            oldValue = text;

            hasChanged = false;
        }

        public string Value()
        {
            string value = this.value;

            value = this.value == null ? string.Empty : this.value.ToString();

            // A value that trims to the a.ho.쟄잯() token is reported as empty. GetOldValue does not
            // apply this check.
            if (value.Trim() == a.ho.쟄잯() && value.Trim().Length > 0)
            {
                value = string.Empty;
            }

            return value;
        }

        public string GetOldValue()
        {
            return this.oldValue;
        }

        public override string ToString()
        {
            return a.ho.쟊쟉() + name + a.ho.쟄쟋() + (char)type + a.ho.쟄쟋() + width + a.ho.쟄쟋() + nr + a.ho.쟄쟋() + value + a.ho.쟄쟋() + hasChanged + a.ho.쟊임();
        }
    }

    public class DataSource
    {
        public string[] fields;
        public tabPropertiesOfFieldsInDataSourcePackage[] field_definitions = new tabPropertiesOfFieldsInDataSourcePackage[999];
        public byte[,] startKey = new byte[5, 2];
        public byte[,] stopKey = new byte[5, 2];
        public short FDatnr;
    }

}
