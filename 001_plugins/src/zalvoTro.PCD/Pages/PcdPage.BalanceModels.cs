/*
 * Holds balance-sheet and income figures as decimal properties and copies them between objects by
 * reflection. pcdModelD, pcdModelF, pcdModelB, pcdModelP and pcdModelA all declare the same
 * sixteen properties, so any of them can be passed to pcdModelCalc.CopyFrom. CopyFrom matches
 * properties by name and type. That lets one calculation object take its starting values from
 * whichever of the five classes is in use.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Plugin.Shared;
using System.Reflection;
using static zalvoTro.PCD.Pages.PcdPage;

namespace zalvoTro.PCD.Pages;

public partial class PcdPage : ComponentBase, IDisposable
{
    #region CLASSER

    public partial class pcdModelCalc
    {
        /// <summary>
        /// OtherExpenses through Equity share names and the decimal type with the input classes
        /// below, so CopyFrom overwrites them from any of those classes.
        /// </summary>
        public decimal OtherExpenses { get; set; }
        public decimal Depreciation { get; set; }
        public decimal NetFinancial { get; set; }
        public decimal Other { get; set; }
        public decimal CurrentLiabilities { get; set; }
        public decimal LongtermLiabilities { get; set; }
        public decimal UntaxedReserves { get; set; }
        public decimal Equity { get; set; }
        /// <summary>
        /// TotalAssets through Profit have no namesake in pcdModelD, F, B, P or A, so copying from
        /// those classes leaves them unchanged; nothing in this file assigns them.
        /// </summary>
        public decimal TotalAssets { get; set; }
        public decimal LiabilitesAndEquity { get; set; }
        public decimal ResultsBeforeNetFinancial { get; set; }
        public decimal ResultsAfterNetFinancial { get; set; }
        public decimal Results { get; set; }
        public decimal ResultsForYear { get; set; }
        public decimal Profit { get; set; }

        /// <summary>
        /// Example: calc.CopyFrom(modelD) with modelD.Equity = 500 sets calc.Equity to 500. Revenue
        /// is skipped unless this object's runtime type also declares a public Revenue property. A
        /// null source makes GetValue throw for these instance properties.
        /// </summary>
        public void CopyFrom<T>(T source)
        {
            // The properties come from the compile-time type T, not from source.GetType(), so
            // calling with T as object or a base type copies only what that type declares.
            foreach (var prop in typeof(T).GetProperties())
            {
                // The lookup runs on the runtime type of this object and uses the exact,
                // case-sensitive name.
                var target = GetType().GetProperty(prop.Name);
                // Both types must match exactly, so decimal and decimal? do not pair up; missing
                // or mismatched targets are skipped without error.
                if (target != null && target.PropertyType == prop.PropertyType)
                    target.SetValue(this, prop.GetValue(source));
            }
        }
    }

    /// <summary>
    /// Sixteen settable decimals with no logic; pcdModelF, pcdModelB, pcdModelP and pcdModelA have
    /// exactly the same names and types.
    /// </summary>
    public class pcdModelD
    {
        /// <summary>
        /// CopyFrom matches by name, so renaming a property here changes which values it transfers
        /// unless the target is renamed too.
        /// </summary>
        public decimal LiquidFounds { get; set; }
        public decimal Receivables { get; set; }
        public decimal Stocks { get; set; }
        public decimal OngoingWork { get; set; }
        public decimal FixedAssets { get; set; }
        public decimal Revenue { get; set; }
        public decimal CostsOfGoods { get; set; }
        public decimal PersonnelCosts { get; set; }
        public decimal OtherExpenses { get; set; }
        public decimal Depreciation { get; set; }
        public decimal NetFinancial { get; set; }
        public decimal Other { get; set; }
        public decimal CurrentLiabilities { get; set; }
        public decimal LongtermLiabilities { get; set; }
        public decimal UntaxedReserves { get; set; }
        public decimal Equity { get; set; }
    }

    /// <summary>
    /// Same shape as pcdModelD, and it copies into pcdModelCalc the same way.
    /// </summary>
    public class pcdModelF
    {
        public decimal LiquidFounds { get; set; }
        public decimal Receivables { get; set; }
        public decimal Stocks { get; set; }
        public decimal OngoingWork { get; set; }
        public decimal FixedAssets { get; set; }
        public decimal Revenue { get; set; }
        public decimal CostsOfGoods { get; set; }
        public decimal PersonnelCosts { get; set; }
        public decimal OtherExpenses { get; set; }
        public decimal Depreciation { get; set; }
        public decimal NetFinancial { get; set; }
        public decimal Other { get; set; }
        public decimal CurrentLiabilities { get; set; }
        public decimal LongtermLiabilities { get; set; }
        public decimal UntaxedReserves { get; set; }
        public decimal Equity { get; set; }
    }

    /// <summary>
    /// Same shape as pcdModelD, and it copies into pcdModelCalc the same way.
    /// </summary>
    public class pcdModelB
    {
        public decimal LiquidFounds { get; set; }
        public decimal Receivables { get; set; }
        public decimal Stocks { get; set; }
        public decimal OngoingWork { get; set; }
        public decimal FixedAssets { get; set; }
        public decimal Revenue { get; set; }
        public decimal CostsOfGoods { get; set; }
        public decimal PersonnelCosts { get; set; }
        public decimal OtherExpenses { get; set; }
        public decimal Depreciation { get; set; }
        public decimal NetFinancial { get; set; }
        public decimal Other { get; set; }
        public decimal CurrentLiabilities { get; set; }
        public decimal LongtermLiabilities { get; set; }
        public decimal UntaxedReserves { get; set; }
        public decimal Equity { get; set; }
    }

    /// <summary>
    /// Same shape as pcdModelD, and it copies into pcdModelCalc the same way.
    /// </summary>
    public class pcdModelP
    {
        public decimal LiquidFounds { get; set; }
        public decimal Receivables { get; set; }
        public decimal Stocks { get; set; }
        public decimal OngoingWork { get; set; }
        public decimal FixedAssets { get; set; }
        public decimal Revenue { get; set; }
        public decimal CostsOfGoods { get; set; }
        public decimal PersonnelCosts { get; set; }
        public decimal OtherExpenses { get; set; }
        public decimal Depreciation { get; set; }
        public decimal NetFinancial { get; set; }
        public decimal Other { get; set; }
        public decimal CurrentLiabilities { get; set; }
        public decimal LongtermLiabilities { get; set; }
        public decimal UntaxedReserves { get; set; }
        public decimal Equity { get; set; }
    }

    /// <summary>
    /// Same shape as pcdModelD, and it copies into pcdModelCalc the same way.
    /// </summary>
    public class pcdModelA
    {
        public decimal LiquidFounds { get; set; }
        public decimal Receivables { get; set; }
        public decimal Stocks { get; set; }
        public decimal OngoingWork { get; set; }
        public decimal FixedAssets { get; set; }
        public decimal Revenue { get; set; }
        public decimal CostsOfGoods { get; set; }
        public decimal PersonnelCosts { get; set; }
        public decimal OtherExpenses { get; set; }
        public decimal Depreciation { get; set; }
        public decimal NetFinancial { get; set; }
        public decimal Other { get; set; }
        public decimal CurrentLiabilities { get; set; }
        public decimal LongtermLiabilities { get; set; }
        public decimal UntaxedReserves { get; set; }
        public decimal Equity { get; set; }
    }
    #endregion
}
