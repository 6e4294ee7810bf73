/*
 * Reads accounting data for this page component from two kinds of table, each through a GarpSocket
 * built from the plugin's HTTP client, the session id and the company id. GetDataSetValueAsync
 * finds one lookup row by a prefixed key and returns a single character taken from its value
 * field. LoadData uses the name of a ModelSetting property to get pipe-separated account ranges
 * and builds the page title from them and the optional filters. It then walks the balance rows of
 * each range for the selected year, keeps the rows that pass the type, period and optional cost
 * center, project and extra filters, and adds each account's name from a second table. The page
 * re-renders twice: once with an empty list before reading, and once after the rows are filled and
 * isLoading is cleared.
 */
namespace zalvoTro.PCD.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using AlriTec;

    using global::Resources;

    public partial class PcdPage : Microsoft.AspNetCore.Components.ComponentBase, IDisposable
    {
        /// <summary>
        /// Opens its own connection for a single lookup and disposes it on return; returns an empty
        /// string when no row matches the key.
        /// </summary>
        private async Task<string> GetDataSetValueAsync(string key)
        {
            string result = string.Empty;

            // With no session, the connection is built with a null session id.
            var sessionId = this.session?.SessionId;
            var httpClient = this.plugin.ApiHttpClient;
            using var connection = new GarpSocket(httpClient, sessionId, this.plugin.CompanyId);

            // Only the key, name and value fields are requested, and the value field is the only
            // one read.
            GarpDataSet table = await GarpTable.InitTableAsync(
                connection,
                StringTable.LookupTable(),
                new System.Collections.Generic.List<string>
            {
                    StringTable.LookupKeyField(),
                    StringTable.NameField(),
                    StringTable.LookupValueField(),
            }).ConfigureAwait(true);

            if (await table.Find($"{StringTable.LookupPrefix()}{key}").ConfigureAwait(true))
            {
                // Takes exactly one character at offset 29 and trims it, so a blank character
                // gives an empty string; a value shorter than 30 characters makes Substring throw.
                result = table.GetFieldByName(StringTable.LookupValueField()).Value().Substring(29, 1).Trim();
            }

            return result;
        }

        /// <summary>
        /// The account argument is compared against property names of ModelSetting, not against
        /// account numbers, and it also picks the sign applied to amounts.
        /// </summary>
        private async Task LoadData(string account)
        {
            AccountDto item;
            var dtoList = new List<AccountDto>();
            string accountRanges = string.Empty;
            var multiplier = 1;

            var companyId = this.plugin.CompanyId;
            var sessionId = this.session?.SessionId;
            var httpClient = this.plugin.ApiHttpClient;
            // Clearing the shown list and re-rendering before any query makes rows from a previous
            // load disappear while this one runs.
            this.IsByRange = true;
            this.accounts = dtoList;
            await this.InvokeAsync(this.StateHasChanged);

            // Reflection scan with an exact, case-sensitive name match; a property whose value is
            // null leaves accountRanges null, which the IsNullOrEmpty check below handles.
            foreach (var prop in this.ModelSetting.GetType().GetProperties())
            {
                if (prop.Name.Equals(account))
                {
                    var value = prop.GetValue(this.ModelSetting)?.ToString();
                    accountRanges = value;
                }
            }

            this.titleText = $"{this.Translate(StringTable.AccountLabelKey())}{StringTable.KeyValueSeparator()}{accountRanges}";

            // Each optional filter adds its own title segment only when it is set, in the order
            // cost center, project, extra.
            if (!string.IsNullOrEmpty(this.Costcenter))
            {
                this.titleText += $"{StringTable.SegmentSeparator()}{this.Translate(StringTable.CostCenterLabelKey())}{StringTable.KeyValueSeparator()}{this.Costcenter}{StringTable.SegmentSuffix()}";
            }

            if (!string.IsNullOrEmpty(this.Project))
            {
                this.titleText += $"{StringTable.SegmentSeparator()}{this.Translate(StringTable.ProjectLabelKey())}{StringTable.KeyValueSeparator()}{this.Project}{StringTable.SegmentSuffix()}";
            }

            if (!string.IsNullOrEmpty(this.Extra))
            {
                this.titleText += $"{StringTable.SegmentSeparator()}{this.Translate(StringTable.ExtraLabelKey())}{StringTable.KeyValueSeparator()}{this.Extra}{StringTable.SegmentSuffix()}";
            }

            // With no ranges, no table is queried and the page ends up with an empty list.
            if (!string.IsNullOrEmpty(accountRanges))
            {
                // For example, "3000-3999|4000 - 4999" gives two sections, each read as a from-to
                // pair.
                var sectionsArray = accountRanges.Split('|');

                var fromAccount = StringTable.DefaultMonth();
                var toAccount = StringTable.DefaultMonth();
                // Period must be an integer string or int.Parse throws; a period of 0 becomes 24,
                // so every month up to 24 passes the month check.
                var lastPeriod = int.Parse(this.Period);
                if (lastPeriod.Equals(0))
                {
                    lastPeriod = 24;
                }

                // Keys in the positive group give +1 and keys in the negative group give -1; any
                // other key keeps the initial value of 1.
                switch (account)
                {
                    case var _ when account == StringTable.PositiveAccountKey1():
                        multiplier = 1;
                        break;
                    case var _ when account == StringTable.PositiveAccountKey2():
                        multiplier = 1;
                        break;
                    case var _ when account == StringTable.PositiveAccountKey3():
                        multiplier = 1;
                        break;
                    case var _ when account == StringTable.PositiveAccountKey4():
                        multiplier = 1;
                        break;
                    case var _ when account == StringTable.PositiveAccountKey5():
                        multiplier = 1;
                        break;
                    case var _ when account == StringTable.PositiveAccountKey6():
                        multiplier = 1;
                        break;
                    case var _ when account == StringTable.PositiveAccountKey7():
                        multiplier = 1;
                        break;
                    case var _ when account == StringTable.PositiveAccountKey8():
                        multiplier = 1;
                        break;
                    case var _ when account == StringTable.PositiveAccountKey9():
                        multiplier = 1;
                        break;
                    case var _ when account == StringTable.NegativeAccountKey1():
                        multiplier = -1;
                        break;
                    case var _ when account == StringTable.NegativeAccountKey2():
                        multiplier = -1;
                        break;
                    case var _ when account == StringTable.NegativeAccountKey3():
                        multiplier = -1;
                        break;
                    case var _ when account == StringTable.NegativeAccountKey4():
                        multiplier = -1;
                        break;
                    case var _ when account == StringTable.NegativeAccountKey5():
                        multiplier = -1;
                        break;
                    case var _ when account == StringTable.NegativeAccountKey6():
                        multiplier = -1;
                        break;
                    case var _ when account == StringTable.NegativeAccountKey7():
                        multiplier = -1;
                        break;
                }

                // One connection serves both tables for the whole loop and is disposed when this
                // block ends.
                using var connection = new GarpSocket(httpClient, sessionId, companyId);

                GarpDataSet tableAcctmph = await GarpTable.InitTableAsync(
                    connection,
                    StringTable.AccountBalanceTable(),
                    new System.Collections.Generic.List<string>
                {
                        StringTable.PrefixField(),
                        StringTable.BalanceKeyField(),
                        StringTable.AccountNumberField(),
                        StringTable.PeriodField(),
                        StringTable.TypeField(),
                        StringTable.CostCenterField(),
                        StringTable.ProjectField(),
                        StringTable.ExtraField(),
                        StringTable.DateField(),
                        StringTable.AmountField(),
                });

                GarpDataSet tableAcctCav = await GarpTable.InitTableAsync(
                    connection,
                    StringTable.AccountTable(),
                    new System.Collections.Generic.List<string>
                {
                        StringTable.PrefixField(),
                        StringTable.TypeField(),
                        StringTable.AccountKeyField(),
                        StringTable.NameField(),
                });

                foreach (var section in sectionsArray)
                {
                    // Splits at the first '-'; a section with no '-' gets IndexOf -1, and
                    // Substring(0, -1) throws. For "3000-3999", from is "3000" and to is "3999".
                    fromAccount = section.Substring(0, section.IndexOf('-')).Trim();
                    toAccount = section.Substring(section.IndexOf('-') + 1).Trim();

                    // Range bounds are the company id, then Year, then the account number padded
                    // right to 6 characters, so "3000" becomes "3000" followed by two spaces.
                    tableAcctmph.Range($"{companyId}{this.Year}{fromAccount.PadRight(6, ' ')}", $"{companyId}{this.Year}{toAccount.PadRight(6, ' ')}");
                    await tableAcctmph.First().ConfigureAwait(false);
                    // The loop always reaches Next at its end, whether or not the row was kept, so
                    // the cursor moves on for every row.
                    while (!tableAcctmph.Eof)
                    {
                        bool showRow = true;

                        var month = int.Parse(tableAcctmph.GetFieldByName(StringTable.PeriodField()).Value());
                        // The type match sets the starting value; each later check can only turn a
                        // row off, never back on.
                        showRow = tableAcctmph.GetFieldByName(StringTable.TypeField()).Value().Equals(this.SelectedOption);
                        // With Period "3", rows for months 4 and up are dropped.
                        if (month > lastPeriod)
                        {
                            showRow = false;
                        }

                        // Cost center, project and extra are compared only when the filter is set,
                        // and they must match exactly.
                        if (!string.IsNullOrEmpty(this.Costcenter) && !tableAcctmph.GetFieldByName(StringTable.CostCenterField()).Value().Equals(this.Costcenter))
                        {
                            showRow = false;
                        }

                        if (!string.IsNullOrEmpty(this.Project) && !tableAcctmph.GetFieldByName(StringTable.ProjectField()).Value().Equals(this.Project))
                        {
                            showRow = false;
                        }

                        if (!string.IsNullOrEmpty(this.Extra) && !tableAcctmph.GetFieldByName(StringTable.ExtraField()).Value().Equals(this.Extra))
                        {
                            showRow = false;
                        }

                        if (showRow)
                        {
                            // The name lookup key is the company id, a fixed prefix, the account
                            // number padded to 9 characters and a fixed suffix; when no account
                            // row matches, Name stays empty.
                            var found = await tableAcctCav.Find($"{companyId}{StringTable.AccountFindPrefix()}{tableAcctmph.GetFieldByName(StringTable.AccountNumberField()).Value().PadRight(9, ' ')}{StringTable.AccountFindSuffix()}");
                            // Amount is parsed with invariant culture and NumberStyles.Any, then
                            // multiplied by the sign. For example, "125.50" with multiplier -1
                            // gives -125.50 before formatting and the text replacement.
                            item = new AccountDto()
                            {
                                AccountNumber = tableAcctmph.GetFieldByName(StringTable.AccountNumberField()).Value(),
                                Name = found ? tableAcctCav.GetFieldByName(StringTable.NameField()).Value() : string.Empty,
                                Period2 = tableAcctmph.GetFieldByName(StringTable.PeriodField()).Value(),
                                CostCenter = tableAcctmph.GetFieldByName(StringTable.CostCenterField()).Value(),
                                Project2 = tableAcctmph.GetFieldByName(StringTable.ProjectField()).Value(),
                                Extra2 = tableAcctmph.GetFieldByName(StringTable.ExtraField()).Value(),
                                Date = tableAcctmph.GetFieldByName(StringTable.DateField()).Value(),
                                Amount = (decimal.Parse(tableAcctmph.GetFieldByName(StringTable.AmountField()).Value(), System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo) * multiplier).ToString(StringTable.AmountFormat()).Replace(StringTable.AmountSearchText(), StringTable.AmountReplaceText()),
                                Type = tableAcctmph.GetFieldByName(StringTable.TypeField()).Value(),
                            };
                            // dtoList is the same list object that accounts was given at the
                            // start, so kept rows go into the list the page already holds, but
                            // they only show at the final re-render.
                            dtoList.Add(item);
                        }

                        await tableAcctmph.Next().ConfigureAwait(false);
                    }
                }
            }

            // accountList wraps the same list instance as accounts.
            this.accountList = new AccountListDto
            {
                Data = dtoList,
            };

            // isLoading is cleared only on this path, so an exception thrown earlier leaves it
            // unchanged.
            this.isLoading = false;
            this.accounts = dtoList;
            await this.InvokeAsync(this.StateHasChanged);
        }
    }
}
