/*
 * Declares the data shapes the PcdPage component works with: text fields for account categories,
 * sets of decimal amounts, label texts for amount kinds, and DTOs that System.Text.Json fills from
 * API payloads. The form and label classes start with texts read from StringTable, so each new
 * instance already holds those values before any binding overwrites them. The two list DTOs wrap a
 * Data collection of account or dimension rows. Each row maps Swedish JSON keys onto English
 * property names through JsonPropertyName. None of the classes validate or convert values; each
 * property is a plain field-backed get and set.
 */
using System;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Channels;
using Resources;

namespace zalvoTro.PCD.Pages;

public partial class PcdPage : ComponentBase, IDisposable
{
    /// <summary>
    /// Holds one text value per balance-sheet and income-statement category, plus a License value,
    /// and every field is seeded from its own StringTable call.
    /// </summary>
    public class pcdModelAccountsOLD
    {
        /// <summary>
        /// Field initializers run once per instance, before any constructor body, so each object
        /// keeps the StringTable texts it got at creation and later changes to StringTable never
        /// reach it.
        /// </summary>
        private string _liquidFounds = StringTable.첐챣();
        private string _receivables = StringTable.첐찲();
        private string _stocks = StringTable.첐챝();
        private string _ongoingWork = StringTable.첐챜();
        private string _fixedAssets = StringTable.첐챿();
        private string _revenue = StringTable.첐첂();
        private string _costsOfGoods = StringTable.첐챎();
        private string _personnelCosts = StringTable.첐찹();
        private string _otherExpenses = StringTable.첐첍();
        private string _depreciation = StringTable.첐챁();
        private string _netFinancial = StringTable.첐찳();
        private string _other = StringTable.첐챪();
        private string _currentLiabilities = StringTable.첐창();
        private string _longtermLiabilities = StringTable.첐챌();
        private string _untaxedReserves = StringTable.첐첉();
        private string _equity = StringTable.첐찷();
        /// <summary>
        /// _license uses the same StringTable entry (챳) as AmountTypes._amountDisplayed, so both
        /// start with identical text.
        /// </summary>
        private string _license = StringTable.챳();
        public string LiquidFounds
        {
            get => _liquidFounds;
            set => _liquidFounds = value;
        }
        public string Receivables
        {
            get => _receivables;
            set => _receivables = value;
        }
        public string Stocks
        {
            get => _stocks;
            set => _stocks = value;
        }
        public string OngoingWork
        {
            get => _ongoingWork;
            set => _ongoingWork = value;
        }
        public string FixedAssets
        {
            get => _fixedAssets;
            set => _fixedAssets = value;
        }
        public string Revenue
        {
            get => _revenue;
            set => _revenue = value;
        }
        public string CostsOfGoods
        {
            get => _costsOfGoods;
            set => _costsOfGoods = value;
        }
        public string PersonnelCosts
        {
            get => _personnelCosts;
            set => _personnelCosts = value;
        }
        public string OtherExpenses
        {
            get => _otherExpenses;
            set => _otherExpenses = value;
        }
        public string Depreciation
        {
            get => _depreciation;
            set => _depreciation = value;
        }
        public string NetFinancial
        {
            get => _netFinancial;
            set => _netFinancial = value;
        }
        public string Other
        {
            get => _other;
            set => _other = value;
        }
        public string CurrentLiabilities
        {
            get => _currentLiabilities;
            set => _currentLiabilities = value;
        }
        public string LongtermLiabilities
        {
            get => _longtermLiabilities;
            set => _longtermLiabilities = value;
        }
        public string UntaxedReserves
        {
            get => _untaxedReserves;
            set => _untaxedReserves = value;
        }
        public string Equity
        {
            get => _equity;
            set => _equity = value;
        }
        public string License
        {
            get => _license;
            set => _license = value;
        }
    }

    /// <summary>
    /// Groups five decimal figures for one item. With no initializers each starts at 0, so an unset
    /// figure reads as zero rather than missing, and a caller cannot tell an absent budget from a
    /// budget of 0.
    /// </summary>
    public class Amounts
    {
        private decimal _amountThisYear;
        private decimal _amountPreviousYear;
        private decimal _amountBudget;
        private decimal _amountPrognos;
        private decimal _amountPeriod;
        public decimal AmountThisYear
        {
            get => _amountThisYear;
            set => _amountThisYear = value;
        }
        public decimal AmountPreviousYear
        {
            get => _amountPreviousYear;
            set => _amountPreviousYear = value;
        }
        public decimal AmountBudget
        {
            get => _amountBudget;
            set => _amountBudget = value;
        }
        public decimal AmountPrognos
        {
            get => _amountPrognos;
            set => _amountPrognos = value;
        }
        public decimal AmountPeriod
        {
            get => _amountPeriod;
            set => _amountPeriod = value;
        }
    }
    /// <summary>
    /// Carries the display texts for the kinds of amount, each seeded from StringTable at
    /// construction. The setters let a caller replace a label on one instance without affecting the
    /// others.
    /// </summary>
    public class AmountTypes
    {
        private string _yearResults = StringTable.챊();
        private string _previousYear = StringTable.찪();
        private string _budget = StringTable.찜();
        private string _forecast = StringTable.첀();
        private string _accrual = StringTable.첄();
        private string _amountDisplayed = StringTable.챳();
        public string YearResults
        {
            get => _yearResults;
            set => _yearResults = value;
        }
        public string PreviousYear
        {
            get => _previousYear;
            set => _previousYear = value;
        }
        public string Budget
        {
            get => _budget;
            set => _budget = value;
        }
        public string Forecast
        {
            get => _forecast;
            set => _forecast = value;
        }
        public string Accrual
        {
            get => _accrual;
            set => _accrual = value;
        }
        public string AmountDisplayed
        {
            get => _amountDisplayed;
            set => _amountDisplayed = value;
        }
    }
    /// <summary>
    /// Envelope for an account response whose rows sit under the JSON key Data. _data has no
    /// initializer, so if the payload lacks Data or sends null, Data stays null and callers must
    /// check it before iterating.
    /// </summary>
    public class AccountListDto
    {
        private ICollection<AccountDto> _data;
        [JsonPropertyName("Data")]
        public ICollection<AccountDto> Data
        {
            get => _data;
            set => _data = value;
        }
    }

    /// <summary>
    /// One account row. Every field, including Belopp and Datum, is kept as a string, so a JSON
    /// number sent for one of these keys fails deserialization instead of binding, since
    /// System.Text.Json does not read numbers into string properties by default.
    /// </summary>
    public class AccountDto
    {
        private string _accountNumber;
        private string _name;
        private string _period2;
        private string _costCenter;
        private string _project2;
        private string _extra2;
        private string _date;
        private string _amount;
        private string _type;
        /// <summary>
        /// The attribute replaces the C# name in the JSON contract, so the payload must use
        /// Kontonr, not AccountNumber, for this value to bind.
        /// </summary>
        [JsonPropertyName("Kontonr")]
        public string AccountNumber
        {
            get => _accountNumber;
            set => _accountNumber = value;
        }
        [JsonPropertyName("Namn")]
        public string Name
        {
            get => _name;
            set => _name = value;
        }
        /// <summary>
        /// Period2, Project2 and Extra2 bind to Period, Projekt and Extra. Renaming these
        /// properties leaves the JSON contract unchanged, while editing the attribute text changes
        /// which key is read.
        /// </summary>
        [JsonPropertyName("Period")]
        public string Period2
        {
            get => _period2;
            set => _period2 = value;
        }
        [JsonPropertyName("Kst")]
        public string CostCenter
        {
            get => _costCenter;
            set => _costCenter = value;
        }
        [JsonPropertyName("Projekt")]
        public string Project2
        {
            get => _project2;
            set => _project2 = value;
        }
        [JsonPropertyName("Extra")]
        public string Extra2
        {
            get => _extra2;
            set => _extra2 = value;
        }
        [JsonPropertyName("Datum")]
        public string Date
        {
            get => _date;
            set => _date = value;
        }
        /// <summary>
        /// Belopp arrives as text, so any arithmetic needs a parse step elsewhere. For example,
        /// Amounts.AmountThisYear cannot be filled from this value without converting it first.
        /// </summary>
        [JsonPropertyName("Belopp")]
        public string Amount
        {
            get => _amount;
            set => _amount = value;
        }
        [JsonPropertyName("Typ")]
        public string Type
        {
            get => _type;
            set => _type = value;
        }
    }
    
    /// <summary>
    /// Same envelope shape as AccountListDto, but for dimension rows. Data likewise stays null when
    /// the key is missing.
    /// </summary>
    public class DimensionListDto
    {
        private ICollection<DimensionDto> _data;
        [JsonPropertyName("Data")]
        public ICollection<DimensionDto> Data
        {
            get => _data;
            set => _data = value;
        }
    }

    /// <summary>
    /// One dimension row. Sign, Spärr and Typ are all read as text, so the code that uses them
    /// decides how to interpret flag-like values.
    /// </summary>
    public class DimensionDto
    {
        private string _number;
        private string _name;
        private string _note;
        private string _sign;
        private string _lock;
        private string _type;
        [JsonPropertyName("Nr")]
        public string Number
        {
            get => _number;
            set => _number = value;
        }
        [JsonPropertyName("Namn")]
        public string Name
        {
            get => _name;
            set => _name = value;
        }
        /// <summary>
        /// Anmärkning and Spärr contain non-ASCII letters. The attribute strings must match the
        /// payload keys exactly, including these characters, for Note and Lock to bind.
        /// </summary>
        [JsonPropertyName("Anmärkning")]
        public string Note
        {
            get => _note;
            set => _note = value;
        }
        [JsonPropertyName("Sign")]
        public string Sign
        {
            get => _sign;
            set => _sign = value;
        }
        [JsonPropertyName("Spärr")]
        public string Lock
        {
            get => _lock;
            set => _lock = value;
        }
        [JsonPropertyName("Typ")]
        public string Type
        {
            get => _type;
            set => _type = value;
        }
    }
}
