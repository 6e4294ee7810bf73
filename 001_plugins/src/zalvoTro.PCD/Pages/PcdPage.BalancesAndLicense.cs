/*
 * Loads ledger balances for the page's report lines and checks the installed license.
 * RefreshProperties walks the properties of ModelSetting and reads each value as a list of account
 * ranges. For each one it calls GetAmounts, which calls GetAccountBalance once per range and sums
 * the returned period balances into five amounts. Those amounts are copied by property name into
 * five per-column models, and the column chosen by SelectedOption is also written, rounded, into
 * EditModel and Model. CheckLicense works on its own: it turns a dash-separated hex string into
 * bytes, decrypts them and sets hasStatus, and two special license numbers override the result.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using AlriTec;
using System.Security.Cryptography;
using Plugin.Shared;
using System.Runtime;
using System.Globalization;
using System.Reflection;
using System.Text.Json.Serialization;
using Resources;
using static AlriTec.Accounting;

namespace zalvoTro.PCD.Pages
{
    public partial class PcdPage : ComponentBase,IDisposable
    {
        /// <summary>
        /// The search text is cleared and the waiting placeholder is rendered before the loop, so
        /// the user sees it while every line awaits its server round trip. ShowPage runs only after
        /// all lines are filled.
        /// </summary>
        private async Task RefreshProperties()
        {
            var sessionId = session?.SessionId;

            IsDisabled = false;
            searchText = string.Empty;
            Placeholder = StringTable.MessageWaiting();

            await InvokeAsync(StateHasChanged);
            // Each model's runtime type is read once, so every per-line lookup by property name
            // uses the actual model class.
            var accountType = ModelSetting.GetType();
            var editType = EditModel.GetType();
            var modelType = Model.GetType();
            var yearType = ModelYearProp.GetType();
            var previousYearType = ModelPreviousyearProp.GetType();
            var budgetType = ModelBudgetProp.GetType();
            var prognosType = ModelProgProp.GetType();
            var periodType = ModelPeriodProp.GetType();

            // Each property of ModelSetting is one report line. Its value's text holds account
            // ranges such as "3000-3999|4010-4010", and its name keys the same line on every other
            // model.
            var properties = accountType.GetProperties();
            foreach (var prop in properties)
            {
            
                var id = prop.GetValue(ModelSetting)?.ToString();
                var propName = prop.Name;
                // Lines whose name is missing from ModelYearProp are skipped before any server
                // call, so only those lines cost a round trip.
                if (yearType.GetProperty(propName) is null) continue;

                // A null setting value reaches GetAmounts as null, which treats it as empty and
                // returns all five amounts as zero.
                var amount = await GetAmounts(sessionId, Year, Period, id, Costcenter, Project, Extra, propName);

                var property = yearType.GetProperty(propName);

                // SetValue goes through reflection, so each target property must accept a decimal,
                // or reflection throws ArgumentException.
                if (property is not null)
                {
                    property.SetValue(ModelYearProp, amount.AmountThisYear);
                }

                property = previousYearType.GetProperty(propName);

                if (property is not null)
                {
                    property.SetValue(ModelPreviousyearProp, amount.AmountPreviousYear);
                }

                property = budgetType.GetProperty(propName);

                if (property is not null)
                {
                    property.SetValue(ModelBudgetProp, amount.AmountBudget);
                }

                property = prognosType.GetProperty(propName);

                if (property is not null)
                {
                    property.SetValue(ModelProgProp, amount.AmountPrognos);
                }

                property = periodType.GetProperty(propName);

                if (property is not null)
                {
                    property.SetValue(ModelPeriodProp, amount.AmountPeriod);
                }

                property = editType.GetProperty(propName);

                if (property is not null)
                {
                    // Only the column matching SelectedOption is copied; if it equals none of the
                    // five labels, EditModel keeps its previous value. Math.Round on a decimal
                    // rounds halves to even: 1234.5 becomes 1234 and 1235.5 becomes 1236.
                    switch (SelectedOption)
                    {
                        case var option when option == StringTable.LabelThisyear():
                            property.SetValue(EditModel, Math.Round(amount.AmountThisYear, 0));
                            break;
                        case var option when option == StringTable.LabelPreviousyear():
                            property.SetValue(EditModel, Math.Round(amount.AmountPreviousYear, 0));
                            break;
                        case var option when option == StringTable.LabelBudget():
                            property.SetValue(EditModel, Math.Round(amount.AmountBudget, 0));
                            break;
                        case var option when option == StringTable.LabelPrognos():
                            property.SetValue(EditModel, Math.Round(amount.AmountPrognos, 0));
                            break;
                        case var option when option == StringTable.LabelPeriod():
                            property.SetValue(EditModel, Math.Round(amount.AmountPeriod, 0));
                            break;
                    }
                }
                property = modelType.GetProperty(propName);

                if (property is not null)
                {
                    // Model receives the same rounded value as text, formatted with the current
                    // culture by ToString.
                    switch (SelectedOption)
                    {
                        case var option when option == StringTable.LabelThisyear():
                            property.SetValue(Model, Math.Round(amount.AmountThisYear, 0).ToString());
                            break;
                        case var option when option == StringTable.LabelPreviousyear():
                            property.SetValue(Model, Math.Round(amount.AmountPreviousYear, 0).ToString());
                            break;
                        case var option when option == StringTable.LabelBudget():
                            property.SetValue(Model, Math.Round(amount.AmountBudget, 0).ToString());
                            break;
                        case var option when option == StringTable.LabelPrognos():
                            property.SetValue(Model, Math.Round(amount.AmountPrognos, 0).ToString());
                            break;
                        case var option when option == StringTable.LabelPeriod():
                            property.SetValue(Model, Math.Round(amount.AmountPeriod, 0).ToString());
                            break;
                    }
                    // Rendering again after each line lets the values appear one line at a time
                    // instead of all at the end.
                    await InvokeAsync(StateHasChanged);
                }

                // Totals are recomputed after every line, so they reflect only the lines filled so
                // far.
                UpdateTotals();
                propName = null;

            }

            properties = null;
            ShowPage();
        }

        /// <summary>
        /// Nothing changes when the session has no license number. Otherwise hasStatus comes from
        /// validating the decrypted license text, and the demo and free numbers then override it.
        /// </summary>
        private async void CheckLicense(string license)
        {
            if (!string.IsNullOrEmpty(_sessionService.Info.License.Number))
            {
                // The number is cut or padded to exactly four characters: "12" becomes "12  " and
                // "123456" becomes "1234".
                var licenseNumber = _sessionService.Info.License.Number.PadRight(4, ' ')[..4];

                if (!string.IsNullOrEmpty(license))
                {
                    var myCompanyId = plugin.CompanyId;
                    var sessionId = session?.SessionId;

                    using var mySocket = new GarpSocket(plugin.ApiHttpClient, sessionId, myCompanyId);

                    // Each dash-separated piece is read as one hex byte, and a piece that fails to
                    // parse becomes 0: "0A-FF-zz" gives {10, 255, 0}.
                    var bytes = license.Split('-').Select(x => byte.TryParse(x, NumberStyles.HexNumber, null, out var b) ? b : (byte)0).ToArray();
                    new AlriTec.McCrypto().decrypt(bytes);

                    var description = System.Text.Encoding.UTF8.GetString(bytes);
                    // The bytes passed to decrypt are decoded as UTF-8 and checked against this
                    // plugin's assembly name and the four-character number.
                    hasStatus = ValidateLicenseString(description, _plugin.packageInfo.AssemblyName, licenseNumber);
                }

                // The demo and free numbers force a good status and clear both flags, whatever the
                // validation returned and even when no license string was given.
                if (licenseNumber.Equals(StringTable.LicenseNumberDemo(), StringComparison.OrdinalIgnoreCase))
                {
                    hasStatus = true;
                    isError = false;
                    isWarning = false;
                    license = string.Empty;
                }

                if (licenseNumber.Equals(StringTable.LicenseNumberFree(), StringComparison.OrdinalIgnoreCase))
                {
                    hasStatus = true;
                    isError = false;
                    isWarning = false;
                    license = string.Empty;
                  
                }
            }
        }

        /// <summary>
        /// A new socket is opened per call and disposed when the balance request completes, so no
        /// connection is shared between ranges.
        /// </summary>
        private async Task<AccountBalancesResult> GetAccountBalance(string sessionId, string period, string fromAccount, string costcenter, string project, string extra, string toAccount)
        {
            AccountBalancesResult result = new();

            using (var socket = new GarpSocket(plugin.ApiHttpClient, sessionId, plugin.CompanyId))
            {
                result = await new Accounting(socket).GetAccountBalance(period, fromAccount, costcenter, project, extra, toAccount);
            }

            return result;
        }

        /// <summary>
        /// Sums the balances of every account range in lineId for each of the five balance types.
        /// The field name then decides whether the sums keep or flip their sign.
        /// </summary>
        private async Task<Amounts> GetAmounts(string sessionId, string year, string period, string lineId, string costcenter, string project, string extra, string fieldName)
        {
            Amounts amounts = new();
            AccountBalancesResult accountBalance = new();
            NumberStyles style;
            // Parentheses and a sign both mark negatives, and exponents are allowed: "(150.5)"
            // parses to -150.5 and "1.5E2" to 150. Thousands separators are not allowed, so
            // "1,234" throws.
            style = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite |
                        NumberStyles.AllowLeadingSign | NumberStyles.AllowParentheses |
                        NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent;

            // Ranges are separated by '|'; "3000-3999|4000-4099" gives two ranges and two server
            // calls.
            var accountRanges = (lineId ?? string.Empty).Split('|');
            var fromAccount = StringTable.LabelBalance();
            var toAccount = StringTable.LabelBalance();

            decimal AccBalThisyear = 0;
            decimal AccBalPreviousyear = 0;
            decimal AccBalBudget = 0;
            decimal AccBalPrognos = 0;
            decimal AccBalPeriod = 0;
            int sign = 1;
            // A period that is not numeric makes int.Parse throw. Period 0 is raised to 24, so up
            // to 25 entries per type are summed.
            int lastPeriod = int.Parse(period);
            if (lastPeriod.Equals(0))
            {
                lastPeriod = 24;
            }

            // Field names in the second group flip the sign of every sum. Names in the first
            // group, and any name in neither group, keep sign 1.
            switch (fieldName)
            {
                case var item
                when item == StringTable.AmountName() ||
                item == StringTable.AmountAndQuantityName() ||
                item == StringTable.AmountAndRateName() ||
                item == StringTable.AmountAndQuantityAndRateName() ||
                item == StringTable.SummName() ||
                item == StringTable.SummInFullPeriodName() ||
                item == StringTable.IncomeName() ||
                item == StringTable.CostPriceName() ||
                item == StringTable.ProfitName():
                    {
                        sign = 1;
                        break;
                    }
                case var item
                when item == StringTable.AmountAndCostpriceName() ||
                item == StringTable.AmountAndQuantityAndCostpriceName() ||
                item == StringTable.AmountAndRevenueName() ||
                item == StringTable.AmountAndQuantityAndRevenueName() ||
                item == StringTable.OutName() ||
                item == StringTable.InName() ||
                item == StringTable.ExpenseName():
                    {
                        sign = -1;
                        break;
                    }
            }
            foreach (var accountRange in accountRanges)
            {
                if (!accountRange.Contains('-')) continue; // a blank or malformed range holds no accounts
                // The text is split at the first dash and both ends are trimmed, so "3000 - 3999"
                // gives "3000" and "3999".
                fromAccount = accountRange.Substring(0, accountRange.IndexOf('-')).Trim();
                toAccount = accountRange.Substring(accountRange.IndexOf('-') + 1).Trim();

                // The year is passed in the period position, so each call returns a whole year's
                // entries per balance type.
                accountBalance = await GetAccountBalance(sessionId, year, fromAccount, costcenter, project, extra, toAccount);

                // Each returned type adds to the sum whose label it matches; a type matching no
                // label adds nothing. The counter restarts for every type.
                foreach (var type in accountBalance.TYP)
                {

                    int i = 0;

                    foreach (var item in type.PER)
                    {
                        // Entries with an empty balance add nothing but are still counted toward
                        // the period limit.
                        if (!string.IsNullOrEmpty(item.SLD))
                        {

                        if (type.TYP.Equals(StringTable.LabelThisyear()))
                         {
                            AccBalThisyear += decimal.Parse(item.SLD, style, NumberFormatInfo.InvariantInfo);
                         }

                        if (type.TYP.Equals(StringTable.LabelPreviousyear()))
                        {
                            AccBalPreviousyear += decimal.Parse(item.SLD, style, NumberFormatInfo.InvariantInfo);
                        }

                        if (type.TYP.Equals(StringTable.LabelBudget()))
                        {
                            AccBalBudget += decimal.Parse(item.SLD, style, NumberFormatInfo.InvariantInfo);
                        }

                        if (type.TYP.Equals(StringTable.LabelPrognos()))
                        {
                            AccBalPrognos += decimal.Parse(item.SLD, style, NumberFormatInfo.InvariantInfo);
                        }

                        if (type.TYP.Equals(StringTable.LabelPeriod()))
                        {
                            AccBalPeriod += decimal.Parse(item.SLD, style, NumberFormatInfo.InvariantInfo);
                       }
                    }
                         // The counter is checked after each entry: with period 3, entries 0
                         // through 3 are summed, then i reaches 4 and the loop stops.
                         i++;

                     if (i > lastPeriod) { break; }

                    }


                }
            }

            accountRanges = null;
            accountBalance = null;
            // The sign is applied once to the final sums: a field in the second group turns 500
            // into -500.
            amounts.AmountThisYear = AccBalThisyear * sign;
            amounts.AmountPreviousYear = AccBalPreviousyear * sign;
            amounts.AmountBudget = AccBalBudget * sign;
            amounts.AmountPrognos = AccBalPrognos * sign;
            amounts.AmountPeriod = AccBalPeriod * sign;

            return amounts;
        }
    }
}
