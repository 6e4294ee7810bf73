/*
 * Switches the PcdPage form between a setup mode and an amounts mode. In setup mode, Model holds
 * translated label text and saved settings. In amounts mode, Model holds formatted figures from a
 * chosen balance model. Data moves by reflection, matching properties by name: ModelSetting to
 * Model in Init, EditModel to Model in FillForm, and Model back to ModelSetting in SaveMemoAsync
 * before the settings are written as JSON. Switching to amounts mode blanks every Model property,
 * so FillForm must run after ResetToAmountsModeAsync.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Plugin.Shared;
using Resources;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace zalvoTro.PCD.Pages
{
    public partial class PcdPage : ComponentBase, IDisposable
    {
        /// <summary>
        /// Labels are assigned first and the saved settings are copied over them afterwards. A
        /// non-null setting with the same property name therefore replaces the translated label,
        /// while a null setting leaves the label in place.
        /// </summary>
        private async Task Init()
        {
            showAdvanced = true;
            showPrimaryAction = false;
            IsDense = false;
            IsOutlined = true;
            IsDisabled = true;
            UseLargeTypo = false;

            Placeholder = StringTable.InitialHelperText();
            ProfitHelperText = StringTable.InitialHelperText();

            // Each label is built from translated parts joined by the separator string, and the
            // separator itself is not translated.
            Model.TotalAssets = Translate(StringTable.TotalAssetsPart1()) + StringTable.Separator() + Translate(StringTable.TotalAssetsPart2()) + StringTable.Separator() + Translate(StringTable.TotalAssetsPart3()) + StringTable.Separator() + Translate(StringTable.TotalAssetsPart4()) + StringTable.Separator() + Translate(StringTable.TotalAssetsPart5());
            Model.ResultsBeforeNetFinancial = Translate(StringTable.NetFinancialPart1()) + StringTable.Separator() + Translate(StringTable.NetFinancialPart2()) + StringTable.Separator() + Translate(StringTable.NetFinancialPart3()) + StringTable.Separator() + Translate(StringTable.NetFinancialPart4()) + StringTable.Separator() + Translate(StringTable.NetFinancialPart5());
            Model.ResultsAfterNetFinancial = Translate(StringTable.ResultsAfterNetFinancialPart1()) + StringTable.Separator() + Translate(StringTable.ResultsAfterNetFinancialPart2());
            Model.Results = Translate(StringTable.ResultsPart1()) + StringTable.Separator() + Translate(StringTable.ResultsPart2());
            Model.ResultsForYear = Translate(StringTable.YearResultPart());
            // The last part reuses YearResultPart, the same text that ResultsForYear holds on its
            // own.
            Model.LiabilitesAndEquity = Translate(StringTable.LiabilitiesPart1()) + StringTable.Separator() + Translate(StringTable.LiabilitiesPart2()) + StringTable.Separator() + Translate(StringTable.LiabilitiesPart3()) + StringTable.Separator() + Translate(StringTable.LiabilitiesPart4()) + StringTable.Separator() + Translate(StringTable.YearResultPart());
            Model.Profit = Translate(StringTable.ProfitPart());

            var settingsType = ModelSetting.GetType();
            var modelType = Model.GetType();

            // Only properties present by name on both types are copied, and each value is stored
            // in its string form, so every matching Model property must accept a string.
            foreach (var item in settingsType.GetProperties())
            {
                var value = item.GetValue(ModelSetting)?.ToString();
                var name = item.Name;
                var modelProperty = modelType.GetProperty(name);
                if (modelProperty != null && value != null)
                {
                    modelProperty.SetValue(Model, value);
                }
                StateHasChanged();
            }

            // The JS call runs only after the form has been filled, and its string result is
            // passed to PcdResult.
            string pcdResult = await JSRuntime.InvokeAsync<string>(StringTable.ScriptFunction(), StringTable.ScriptArgument());
            PcdResult(pcdResult);
        }

        #region OnBalanceTypeChanged
        /// <summary>
        /// An unmatched option leaves EditModel as a freshly constructed pcdModelCalc, so the form
        /// is still cleared and then filled from that object's initial values.
        /// </summary>
        private async Task OnBalanceTypeChanged(string balanceType)
        {
            SelectedOption = balanceType;
            EditModel = new pcdModelCalc();

            if (SelectedOption == StringTable.ModelDOption())
            {
                EditModel.CopyFrom(ModelYearProp);
            }
            else if (SelectedOption == StringTable.ModelFOption())
            {
                EditModel.CopyFrom(ModelPreviousyearProp);
            }
            else if (SelectedOption == StringTable.ModelBOption())
            {
                EditModel.CopyFrom(ModelBudgetProp);
            }
            else if (SelectedOption == StringTable.ModelPOption())
            {
                EditModel.CopyFrom(ModelProgProp);
            }
            else if (SelectedOption == StringTable.ModelAOption())
            {
                EditModel.CopyFrom(ModelPeriodProp);
            }

            // Order matters here: the reset blanks every Model property, and FillForm then
            // overwrites those whose names exist on EditModel. If the two calls were reversed, the
            // amounts would be wiped.
            await ResetToAmountsModeAsync();
            await FillForm();
        }
        #endregion

        #region FillForm
        private async Task FillForm()
        {
            var editType = EditModel.GetType();
            var modelType = Model.GetType();

            foreach (var item in editType.GetProperties())
            {
                // The cast requires every public property of EditModel to hold a decimal, and a
                // null value or any other type makes it throw.
                decimal amount = (decimal)item.GetValue(EditModel);
                string name = item.Name;
                var modelProperty = modelType.GetProperty(name);
                if (modelProperty != null)
                {
                    // Only names found on Model are written, formatted with AmountFormat. Model
                    // properties with no counterpart keep the empty value set by the reset.
                    modelProperty.SetValue(Model, amount.ToString(StringTable.AmountFormat()));
                }
            }
            StateHasChanged();
        }
        #endregion

        #region ResetToAmountsModeAsync
        /// <summary>
        /// Switches the flags to the amounts layout and renders once. It then sets every public
        /// property of Model to EmptyFieldValue, requesting a render after each property.
        /// </summary>
        public async Task ResetToAmountsModeAsync()
        {
            showAdvanced = false;
            showPrimaryAction = true;
            IsDense = true;
            IsOutlined = false;
            IsDisabled = false;
            UseLargeTypo = true;
            ProfitHelperText = StringTable.ResetHelperText();
            Placeholder = StringTable.ResetHelperText();

            await InvokeAsync(StateHasChanged);

            Type temp = Model.GetType();
            foreach (var item in temp.GetProperties())
            {
                string name = item.Name;
                var temp3 = temp.GetProperty(name);
                if (temp3 != null)
                {
                    temp3.SetValue(Model, StringTable.EmptyFieldValue());
                }
                await InvokeAsync(StateHasChanged);
            }
        }
        #endregion

        #region LeaveSetupModeAsync
        /// <summary>
        /// Performs the same layout switch and clearing as ResetToAmountsModeAsync, but runs
        /// RefreshAll before the clearing and a second license check after it.
        /// </summary>
        public async Task LeaveSetupModeAsync()
        {
            showAdvanced = false;
            showPrimaryAction = true;
            IsDense = true;
            IsOutlined = false;
            IsDisabled = false;
            UseLargeTypo = true;
            ProfitHelperText = StringTable.ResetHelperText();
            Placeholder = StringTable.ResetHelperText();

            await InvokeAsync(StateHasChanged);
            await RefreshAll();

            Type temp = Model.GetType();
            foreach (var item in temp.GetProperties())
            {
                string name = item.Name;
                var temp3 = temp.GetProperty(name);
                if (temp3 != null)
                {
                    temp3.SetValue(Model, StringTable.EmptyFieldValue());
                }
                await InvokeAsync(StateHasChanged);
            }

            // RefreshAll has already checked the license without this test, so here CheckLicense
            // runs again only when ModelSetting.License is non-empty.
            if (!string.IsNullOrEmpty(ModelSetting.License))
            {
                CheckLicense(ModelSetting.License);
            }
        }
        #endregion

        #region RefreshAll
        /// <summary>
        /// Applies only the dense and non-outlined flags, renders, and then checks
        /// ModelSetting.License even when it is null or empty.
        /// </summary>
        private async Task RefreshAll()
        {
            IsDense = true;
            IsOutlined = false;

            await InvokeAsync(StateHasChanged);

            CheckLicense(ModelSetting.License);
        }
        #endregion

        #region SaveMemoAsync
        public async Task SaveMemoAsync()
        {
            var modelType = Model.GetType();
            var settingsType = ModelSetting.GetType();

            // Unlike Init, this copies null values too, so a null Model property becomes null in
            // the saved settings.
            foreach (var item in modelType.GetProperties())
            {
                var value = item.GetValue(Model)?.ToString();
                var name = item.Name;
                var settingProperty = settingsType.GetProperty(name);
                if (settingProperty != null)
                {
                    settingProperty.SetValue(ModelSetting, value);
                }
            }

            string json = JsonSerializer.Serialize(ModelSetting, new JsonSerializerOptions { WriteIndented = true });
            // The saved name is FileName with the settings file type appended.
            await _plugin.SaveFile(plugin, json, FileName + StringTable.SettingsFileType());
        }
        #endregion
    }
}
