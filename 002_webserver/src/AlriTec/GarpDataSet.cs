using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlriTec.Packages;

namespace AlriTec
{
    /// <summary>
    /// Record access to one Garp data source: its fields, a key range, positioning (First/Next/Find)
    /// and buffered reads of several records at once into bufferTable.
    /// Requests: 'D','I','X' describes the data source; 'D','R' reads one record and 'D','B' a batch,
    /// with requestOption = the data-source number, requestMode 0 = exact key, 1 = key >= key1, 2 = key > key1,
    /// key2 = the range's upper bound and readFlag2 'F' = only records that pass the filter ('D','M').
    /// </summary>
    public class GarpDataSet
    {
        /// <summary>
        /// si0Ret 112 means no record. ModeFrom includes key1 and ModeAfter excludes it.
        /// </summary>
        private const short ModeExact = 0, ModeFrom = 1, ModeAfter = 2, NotFound = 112;
        /// <summary>
        /// This is the number of elements packed into one array field.
        /// </summary>
        private const int ArrayElements = 12;

        private readonly GarpSocket? socket;
        private string company = string.Empty;
        private readonly List<GarpField> fields = new List<GarpField>();
        private readonly List<GarpField> readFields = new List<GarpField>();
        private string rangeFrom = string.Empty;
        private string rangeTo = string.Empty;
        /// <summary>
        /// This is the key of the last record read. Next continues after it, and every read sends
        /// it as key3.
        /// </summary>
        private string currentKey = string.Empty;
        private bool useFilter;

        public DataSource ds = new DataSource();
        public bool Eof = true;
        public bool bufferRead;
        public int bufferReadCounter;
        public List<Dictionary<string, string>> bufferTable = new List<Dictionary<string, string>>();

        public GarpDataSet()
        {
        }

        public GarpDataSet(GarpSocket socket, string company, bool bufferRead, int bufferReadCounter)
        {
            this.socket = socket;
            this.company = company;
            this.bufferRead = bufferRead;
            this.bufferReadCounter = bufferReadCounter;
        }

        public void SetCompany(string company) => this.company = company;

        public string GetCompany() => company;

        /// <summary>Asks the server for the data source's number and the properties of the given fields.</summary>
        public async Task SetDataSourceAsync(string dataSource, List<string> fieldNames)
        {
            var info = new DataSourceInfoPackage();
            info.SetCompany(company);
            info.SetBol(company);
            info.FillBlankRight(dataSource, info.dsc);
            info.SetFields(fieldNames);
            // A set built with the parameterless constructor has no socket, so this throws
            // NullReferenceException.
            await socket!.TransactAsync(info, info).ConfigureAwait(false);
            // Any nonzero return code stops here, before ds or fields is changed.
            if (info.si0Ret != 0)
                throw new InvalidOperationException(dataSource + ": " + info.si0Ret);

            ds.FDatnr = info.GetInfoValue1();
            ds.fields = fieldNames.Select(f => f.Trim()).ToArray();
            ds.startKey = info.GetKeyTable1();
            ds.stopKey = info.GetKeyTable2();
            fields.Clear();
            // Properties are matched to fieldNames by position. propertyCount must not exceed the
            // names given or the slots in ds.field_definitions.
            for (int i = 0; i < info.propertyCount; i++)
            {
                var p = info.fieldProperties[i];
                ds.field_definitions[i] = p;
                fields.Add(new GarpField(ds.fields[i], p.sunTyp, p.sunLgd, p.sunFnr, p.sunDec, p.sunIni));
            }
        }

        public string[] GetFieldNameList() => fields.Select(f => f.name).ToArray();

        /// <summary>Adds a field to the ones that each read returns.</summary>
        public void AddField(string name)
        {
            var field = GetFieldByName(name);
            // Duplicates are skipped by reference, so the same described field is read only once.
            if (field != null && !readFields.Contains(field))
                readFields.Add(field);
        }

        /// <summary>The field of this name; a field that the data source did not describe reads as empty.</summary>
        public GarpField GetFieldByName(string name) =>
            fields.FirstOrDefault(f => f.name == name.Trim()) ?? new GarpField(name, (byte)'C', 0, 0, 0, new byte[5]);

        public void SetUseFilter(bool useFilter) => this.useFilter = useFilter;

        /// <summary>Limits First/Next to the keys from..to (an empty bound is open).</summary>
        public void Range(string from, string to)
        {
            rangeFrom = from;
            rangeTo = to;
        }

        public void SetRange(string from, string to) => Range(from, to);

        public async Task First() => await ReadAsync(ModeFrom, rangeFrom, rangeTo).ConfigureAwait(false);

        public async Task Next() => await ReadAsync(ModeAfter, currentKey, rangeTo).ConfigureAwait(false);

        /// <summary>Reads the record with exactly this key.</summary>
        public async Task<bool> Find(string key) => await ReadAsync(ModeExact, key, string.Empty).ConfigureAwait(false);

        /// <summary>Reads the first record whose key starts with this key.</summary>
        public async Task<bool> FindKey(string key)
        {
            // Trailing blanks in key are ignored, so "10  " matches "1040".
            return await ReadAsync(ModeFrom, key, string.Empty).ConfigureAwait(false) && currentKey.StartsWith(key.TrimEnd());
        }

        /// <summary>Positions on the first record with a key at or after this key; Next goes on from there.</summary>
        public async Task<bool> FindNext(string key) => await ReadAsync(ModeFrom, key, rangeTo).ConfigureAwait(false);

        private async Task<bool> ReadAsync(short mode, string key1, string key2)
        {
            // All reads except exact lookups go through the batch request when bufferRead is set.
            if (bufferRead && mode != ModeExact)
                return await ReadBufferAsync(mode, key1, key2).ConfigureAwait(false);

            var request = new DataSourceReadPackage();
            request.SetCompany(company);
            request.requestMode = mode;
            request.requestOption = ds.FDatnr;
            request.keyNumber = 1;
            request.readFlag1 = (byte)'0';
            request.readFlag2 = (byte)(useFilter ? 'F' : ' ');
            request.FillBlankRight(key1, request.key1);
            request.FillBlankRight(key2, request.key2);
            request.FillBlankRight(currentKey, request.key3);
            request.fieldCount = (short)readFields.Count;
            for (int i = 0; i < readFields.Count; i++)
                request.fieldNumbers[i] = readFields[i].nr;
            await socket!.TransactAsync(request, request).ConfigureAwait(false);

            // A reply that is only the 48-byte header also counts as end of data.
            Eof = request.si0Ret == NotFound || request.si0Lgd <= 48;
            if (Eof)
                return false;
            // currentKey changes only on success, so after Eof, Next repeats from the last record
            // read.
            currentKey = request.ToText(request.resultKey).TrimEnd();
            SetValues(request.resultFields);
            return true;
        }

        private async Task<bool> ReadBufferAsync(short mode, string key1, string key2)
        {
            var request = new BufferedReadPackage();
            request.SetCompany(company);
            request.requestMode = mode;
            request.requestOption = ds.FDatnr;
            // At least one record is always requested, even when the counter is 0 or negative.
            request.recordNumber = Math.Max(1, bufferReadCounter);
            request.keyNumber = 1;
            request.readFlag2 = (byte)(useFilter ? 'F' : ' ');
            request.SetKey1(key1);
            request.SetKey2(key2);
            request.SetKey3(currentKey);
            // Fields beyond the package's capacity are not requested and keep their old values.
            request.fieldCount = (short)Math.Min(readFields.Count, request.fieldNumbers.Length);
            for (int i = 0; i < request.fieldCount; i++)
                request.fieldNumbers[i] = readFields[i].nr;
            await socket!.TransactAsync(request, request).ConfigureAwait(false);

            // bufferTable is reset before the Eof check, so a failed batch leaves it empty.
            bufferTable = new List<Dictionary<string, string>>();
            Eof = request.si0Ret != 0 || request.recordCount <= 0;
            if (Eof)
                return false;
            // The batch reply's key is where the next Next continues.
            currentKey = Utils.Cp850Encoding.GetString(request.resultKey).TrimEnd(' ', '\0');
            foreach (var record in request.records)
            {
                SetValues(record.sunTab);
                // SetValues overwrites the shared field objects, so each record's values are
                // copied into their own dictionary at once.
                bufferTable.Add(readFields.ToDictionary(f => f.name, f => f.Value()));
            }
            return true;
        }

        private void SetValues(tabReadDataSourceFieldPackage[] values)
        {
            foreach (var value in values)
            {
                var text = Utils.Cp850Encoding.GetString(value.sunFlt, 0, value.sunLgd).TrimEnd('\0');
                // Several fields can share one number, one per array element, and each takes its
                // own slice.
                foreach (var field in fields.Where(f => f.nr == value.sunFnr))
                    field.Value(Element(field, text), false);
            }
        }

        /// <summary>
        /// A field id names 4 characters; a longer name is an element of an array field ("10401" … "104012" = elements
        /// 1 … 12 of 1040), which comes as its field: its twelve elements side by side, in equal parts of the field's width.
        /// </summary>
        private string Element(GarpField field, string text)
        {
            if (field.name.Length <= 4 || !int.TryParse(field.name.Substring(4), out int index))
                return text;
            // For a width of 120, each element is 10 characters wide, and "10403" (index 3) is
            // characters 20–29. Index 0 or above 12 makes Substring throw.
            int width = field.width / ArrayElements;
            return text.PadRight(field.width).Substring((index - 1) * width, width);
        }
    }
}
