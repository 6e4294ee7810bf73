/*
 * Loads two lists for this page: posting rows for configured account ranges, and cost center,
 * project or extra dimension entries. Each method sets isLoading, publishes an empty list,
 * re-renders, then opens a GarpSocket and reads one or more GarpTable instances. Rows are filtered
 * against the page fields Period, Year, SelectedOption, Costcenter, Project and Extra. The
 * filtered list is then stored in both the list DTO and the bound field before a final re-render.
 * The socket is disposed in a finally block, so an exception leaves the method without reaching
 * those final assignments.
 */
using zalvoTro.PCD;
using AlriTec;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Resources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using static MudBlazor.CategoryTypes;
using static MudBlazor.Colors;


namespace zalvoTro.PCD.Pages
{
    public partial class PcdPage
    {
        /// <summary>
        /// Builds posting rows for the account ranges held in the ModelSetting property whose name
        /// equals target. It fills titleText and, once done, accounts and accountList.
        /// </summary>
        private async Task GetAccounts(string target)
        {
            var account = new AccountDto();
            var result = new List<AccountDto>();
            var accountRanges = string.Empty;
            var include = true;
            var sign = 1;
            var companyId = plugin.CompanyId;
            var sessionId = session?.SessionId;
            var clientHttp = plugin.ApiHttpClient;

            //loading
            isLoading = true;
            // accounts now refers to the same list object that is filled below, so the view shows
            // an empty table while loading.
            accounts = result;
            await InvokeAsync(StateHasChanged);

            // The property name match is case-sensitive. If no property matches, or its value is
            // null, accountRanges stays empty or null and no tables are read.
            foreach (var property in ModelSetting.GetType().GetProperties())
            {
                if (property.Name.Equals(target))
                {
                    string? value = property.GetValue(ModelSetting)?.ToString();
                    accountRanges = value;
                }
            }

            // The title is the translated heading, a separator and the raw range text, plus one
            // bracketed detail for each non-empty filter. For example, with only Costcenter "10"
            // set, the title is heading, separator, ranges, then open, cost center label,
            // separator, "10", close.
            titleText = Translate(StringTable.AccountsTitle()) + StringTable.Separator() + accountRanges;
            if (!string.IsNullOrEmpty(Costcenter)) { titleText += $"{StringTable.DetailOpen()}{Translate(StringTable.CostcenterLabel())}{StringTable.Separator()}{Costcenter}{StringTable.DetailClose()}"; }
            if (!string.IsNullOrEmpty(Project)) { titleText += $"{StringTable.DetailOpen()}{Translate(StringTable.ProjectLabel())}{StringTable.Separator()}{Project}{StringTable.DetailClose()}"; }
            if (!string.IsNullOrEmpty(Extra)) { titleText += $"{StringTable.DetailOpen()}{Translate(StringTable.ExtraLabel())}{StringTable.Separator()}{Extra}{StringTable.DetailClose()}"; }

            if (!string.IsNullOrEmpty(accountRanges))
            {
                // Split into account ranges
                var ranges = accountRanges.Split('|');
                var fromAccount = StringTable.Empty();
                var toAccount = StringTable.Empty();
                // int.Parse throws on a non-numeric Period before any table is opened. A zero
                // period is widened to 24 so that the period filter below passes periods up to 24.
                var period = int.Parse(Period);
                if (period.Equals(0))
                {
                    period = 24;
                }

                // Targets in neither group keep the default sign of 1; the negative group flips
                // every amount read for this call.
                switch (target)
                {
                    case var p1 when p1 == StringTable.PositiveTarget1():
                    case var p2 when p2 == StringTable.PositiveTarget2():
                    case var p3 when p3 == StringTable.PositiveTarget3():
                    case var p4 when p4 == StringTable.PositiveTarget4():
                    case var p5 when p5 == StringTable.PositiveTarget5():
                    case var p6 when p6 == StringTable.PositiveTarget6():
                    case var p7 when p7 == StringTable.PositiveTarget7():
                    case var p8 when p8 == StringTable.PositiveTarget8():
                    case var p9 when p9 == StringTable.PositiveTarget9():
                        sign = 1; break;
                    case var n1 when n1 == StringTable.NegativeTarget1():
                    case var n2 when n2 == StringTable.NegativeTarget2():
                    case var n3 when n3 == StringTable.NegativeTarget3():
                    case var n4 when n4 == StringTable.NegativeTarget4():
                    case var n5 when n5 == StringTable.NegativeTarget5():
                    case var n6 when n6 == StringTable.NegativeTarget6():
                    case var n7 when n7 == StringTable.NegativeTarget7():
                        sign = -1; break;
                }

                // create a new garp socket to pull multiple info
                var garp = new GarpSocket(clientHttp, sessionId, companyId);
                // Both tables are opened once and then reused for every range by resetting their
                // Range bounds.
                try
                {
                    var postingTable = await GarpTable.InitTableAsync(garp, StringTable.TransactionTable(), new List<string>
                    {
                        StringTable.CompanyField(), StringTable.YearField(), StringTable.AccountField(), StringTable.PeriodField(),
                        StringTable.RecordTypeField(), StringTable.CostcenterField(), StringTable.ProjectField(), StringTable.ExtraField(), StringTable.DateField(), StringTable.AmountField()
                    });

                    var accountTable = await GarpTable.InitTableAsync(garp, StringTable.AccountTable(), new List<string>
                    {
                        StringTable.CompanyField(), StringTable.RecordTypeField(), StringTable.NumberField(), StringTable.TextField()
                    });

                    foreach (var range in ranges)
                    {
                        if (!range.Contains('-')) continue; // a blank or malformed range holds no accounts
                        // Text before the first '-' is the lower bound and everything after it is
                        // the upper bound. For example, " 3000 - 3999 " gives "3000" and "3999".
                        fromAccount = range.Substring(0, range.IndexOf('-')).Trim();
                        toAccount = range.Substring(range.IndexOf('-') + 1).Trim();

                        #region Account names
                        // The name index is rebuilt for each range and keyed on the trimmed
                        // account number.
                        var index = new Dictionary<string, string>();
                        // Bounds are the company id, key prefix, account number padded to 9
                        // characters and key suffix, so both keys have the same fixed width.
                        accountTable.Range(companyId + StringTable.AccountKeyPrefix() + fromAccount.PadRight(9, ' ') + StringTable.AccountKeySuffix(), companyId + StringTable.AccountKeyPrefix() + toAccount.PadRight(9, ' ') + StringTable.AccountKeySuffix());
                        accountTable.bufferRead = true;
                        // The first fetch uses a buffer counter of 1; each later pass sets the
                        // flags again with a counter of 5 before calling Next.
                        accountTable.bufferReadCounter = 1;
                        await accountTable.First().ConfigureAwait(false);

                        while (!accountTable.Eof)
                        {
                            accountTable.bufferRead = true;
                            accountTable.bufferReadCounter = 5;
                            foreach (var rw in accountTable.bufferTable)
                            {
                                // A later row with the same trimmed number overwrites the earlier
                                // name.
                                index[rw[StringTable.NumberField()].Trim()] = rw[StringTable.TextField()].Trim();
                            }
                            await accountTable.Next().ConfigureAwait(false);
                        }

                        #endregion

                        // Posting keys are the company id, then Year, then the account padded to 6
                        // characters, so only postings of the selected year within the account
                        // range are scanned.
                        postingTable.Range(companyId + Year + fromAccount.PadRight(6, ' '), companyId + Year + toAccount.PadRight(6, ' '));
                        postingTable.bufferRead = true;
                        postingTable.bufferReadCounter = 1;
                        await postingTable.First().ConfigureAwait(false);

                        while (!postingTable.Eof)
                        {
                            postingTable.bufferRead = true;
                            postingTable.bufferReadCounter = 5;
                            foreach (var row in postingTable.bufferTable)
                            {
                                // A non-numeric period field throws here and ends the whole load
                                // after the socket is disposed.
                                var current = int.Parse(row[StringTable.PeriodField()]);
                                // include is recomputed from the record type for every row, so a
                                // previous row's result never carries over. The checks that follow
                                // can only clear it.
                                include = row[StringTable.RecordTypeField()].Equals(SelectedOption);
                                // Example: with Period "0" the limit is 24, so a row in period 13
                                // passes and a row in period 25 is dropped.
                                if (current > period) { include = false; }
                                if (!string.IsNullOrEmpty(Costcenter) && !row[StringTable.CostcenterField()].Equals(Costcenter)) { include = false; }
                                if (!string.IsNullOrEmpty(Project) && !row[StringTable.ProjectField()].Equals(Project)) { include = false; }
                                if (!string.IsNullOrEmpty(Extra) && !row[StringTable.ExtraField()].Equals(Extra)) { include = false; }
                                if (include)
                                {
                                    account = new AccountDto
                                    {
                                        AccountNumber = row[StringTable.AccountField()],
                                        Name = index.GetValueOrDefault(row[StringTable.AccountField()].Trim(), string.Empty),
                                        Period2 = row[StringTable.PeriodField()],
                                        CostCenter = row[StringTable.CostcenterField()],
                                        Project2 = row[StringTable.ProjectField()],
                                        Extra2 = row[StringTable.ExtraField()],
                                        Date = row[StringTable.DateField()],
                                        Amount = (decimal.Parse(row[StringTable.AmountField()], NumberStyles.Any, NumberFormatInfo.InvariantInfo) * sign).ToString(StringTable.AmountFormat()).Replace(StringTable.AmountSearch(), StringTable.AmountReplacement()),
                                        Type = row[StringTable.RecordTypeField()]
                                    };
                                    result.Add(account);
                                }
                            }
                            await postingTable.Next().ConfigureAwait(false);
                        }

                    }
                }
                finally
                {
                    garp.Dispose();
                }

            }
            // accountList wraps the same list instance that accounts refers to.
            accountList = new AccountListDto { Data = result };
            isLoading = false;
            accounts = result;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Lists the entries of one dimension table chosen by target. Each entry is tagged with
        /// that dimension's record type, and read errors are turned into error rows.
        /// </summary>
        private async Task GetDimensions(string target)
        {
            var dimension = new DimensionDto();
            var result = new List<DimensionDto>();
            var include = true;
            var companyId = plugin.CompanyId;
            var sessionId = session?.SessionId;
            var clientHttp = plugin.ApiHttpClient;
            var tableName = string.Empty;
            var recordType = string.Empty;

            //loading
            isLoading = true;
            dimensions = result;
            await InvokeAsync(StateHasChanged);

            // Matching uses the lower-cased target, so a target only matches when the constant
            // equals that lower-cased text. An unmatched target leaves tableName and recordType
            // empty and subtitleText unchanged.
            switch (target.ToLower())
            {
                case var t when t == StringTable.CostcenterTarget():
                    subtitleText = Translate(StringTable.CostcenterSubtitle());
                    tableName = StringTable.CostcenterTable();
                    recordType = StringTable.CostcenterRecordType();
                    break;
                case var t when t == StringTable.ProjectTarget():
                    subtitleText = Translate(StringTable.ProjectSubtitle());
                    tableName = StringTable.ProjectTable();
                    recordType = StringTable.ProjectRecordType();
                    break;
                case var t when t == StringTable.ExtraTarget():
                    subtitleText = Translate(StringTable.ExtraSubtitle());
                    tableName = StringTable.ExtraTable();
                    recordType = StringTable.ExtraRecordType();
                    break;

            }
                // create a new garp socket to pull multiple info
                var garp = new GarpSocket(clientHttp, sessionId, companyId);
            try
            {
                    var table = await GarpTable.InitTableAsync(garp, tableName, new List<string>
                {
                    StringTable.CompanyField(), StringTable.RecordTypeField(), StringTable.NumberField(), StringTable.TextField(), StringTable.Text2Field(), StringTable.Group1Field(), StringTable.GroupField()
                });

                // The scan starts from FindNext with the company id. It ends at Eof or at the
                // first row whose company field differs.
                await table.FindNext(companyId).ConfigureAwait(false);
                while (!table.Eof)
                {
                    try
                    {
                        include = true;
                        
                        // The include value set just above is replaced at once: rows whose group,
                        // compared in lower case, equals the excluded group are skipped.
                        include = !table.GetFieldByName(StringTable.GroupField()).Value().ToLower().Equals(StringTable.ExcludedGroup());

                        // break ends the whole scan rather than skipping the row, which relies on
                        // the rows of one company being read consecutively.
                        if (!table.GetFieldByName(StringTable.CompanyField()).Value().Equals(companyId)) { break; }
                        // A record type mismatch only skips the row, and the scan continues.
                        if (!table.GetFieldByName(StringTable.RecordTypeField()).Value().Equals(recordType)) { include = false; }

                        if (include)
                        {
                            dimension = new DimensionDto
                            {
                                Number = table.GetFieldByName(StringTable.NumberField()).Value(),
                                Name = table.GetFieldByName(StringTable.TextField()).Value(),
                                Note = table.GetFieldByName(StringTable.Text2Field()).Value(),
                                Sign = table.GetFieldByName(StringTable.Group1Field()).Value(),
                                Type = recordType
                            };
                            result.Add(dimension);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure while reading a row adds an entry carrying the exception
                        // message and error text instead of stopping the load. If reading the
                        // number field fails again here, the exception leaves the method.
                        dimension = new DimensionDto
                        {
                            Number = table.GetFieldByName(StringTable.NumberField()).Value(),
                            Name = ex.Message,
                            Note = StringTable.ErrorText(),
                            Sign = StringTable.Empty(),
                            Type = recordType
                        };
                        result.Add(dimension);
                    }
                    // Next runs after both the normal and the error path, so a failing row still
                    // advances the scan. The break above skips it.
                    await table.Next().ConfigureAwait(false);
                }
            }
            finally
            {
                garp.Dispose();
            }
            // dimensionList wraps the same list that dimensions refers to, and the render that
            // follows shows the loaded entries.
            dimensionList = new DimensionListDto { Data = result };
            isLoading = false;
            dimensions = result;
            await InvokeAsync(StateHasChanged);
        }
    }
}
