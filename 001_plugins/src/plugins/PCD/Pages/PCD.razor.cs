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

            Model.TotalAssets = FormatValue(StringTable.TotalAssetsPart1()) + StringTable.Separator() + FormatValue(StringTable.TotalAssetsPart2()) + StringTable.Separator() + FormatValue(StringTable.TotalAssetsPart3()) + StringTable.Separator() + FormatValue(StringTable.TotalAssetsPart4()) + StringTable.Separator() + FormatValue(StringTable.TotalAssetsPart5());
            Model.ResultsBeforeNetFinancial = FormatValue(StringTable.NetFinancialPart1()) + StringTable.Separator() + FormatValue(StringTable.NetFinancialPart2()) + StringTable.Separator() + FormatValue(StringTable.NetFinancialPart3()) + StringTable.Separator() + FormatValue(StringTable.NetFinancialPart4()) + StringTable.Separator() + FormatValue(StringTable.NetFinancialPart5());
            Model.ResultsAfterNetFinancial = FormatValue(StringTable.ResultsAfterNetFinancialPart1()) + StringTable.Separator() + FormatValue(StringTable.ResultsAfterNetFinancialPart2());
            Model.Results = FormatValue(StringTable.ResultsPart1()) + StringTable.Separator() + FormatValue(StringTable.ResultsPart2());
            Model.ResultsForYear = FormatValue(StringTable.YearResultPart());
            Model.LiabilitesAndEquity = FormatValue(StringTable.LiabilitiesPart1()) + StringTable.Separator() + FormatValue(StringTable.LiabilitiesPart2()) + StringTable.Separator() + FormatValue(StringTable.LiabilitiesPart3()) + StringTable.Separator() + FormatValue(StringTable.LiabilitiesPart4()) + StringTable.Separator() + FormatValue(StringTable.YearResultPart());
            Model.Profit = FormatValue(StringTable.ProfitPart());

            var s = ModelSetting.GetType();
            var p = Model.GetType();

            foreach (var item in s.GetProperties())
            {
                var value = item.GetValue(ModelSetting)?.ToString();
                var name = item.Name;
                var temp = p.GetProperty(name);
                if (temp != null)
                {
                    temp.SetValue(Model, value);
                }
                StateHasChanged();
            }

            string pcdResult = await JSRuntime.InvokeAsync<string>(StringTable.ScriptFunction(), StringTable.ScriptArgument());
            PcdResult(pcdResult);
        }

        #region ListenerInput
        private async Task ListenerInput(string s)
        {
            SelectedOption = s;
            PCD_Model_Model_Calc = new pcdModelCalc();

            if (SelectedOption == StringTable.ModelDOption())
            {
                PCD_Model_Model_Calc.CopyFrom(PCD_Model_Mikroprzedsiebiorca_D);
            }
            else if (SelectedOption == StringTable.ModelFOption())
            {
                PCD_Model_Model_Calc.CopyFrom(PCD_Model_Jednoosobowa_Dzialalnosc_Gospodarcza_FP);
            }
            else if (SelectedOption == StringTable.ModelBOption())
            {
                PCD_Model_Model_Calc.CopyFrom(PCD_Model_Fundacja_B);
            }
            else if (SelectedOption == StringTable.ModelPOption())
            {
                PCD_Model_Model_Calc.CopyFrom(PCD_Model_Spolka_Cywilna_P);
            }
            else if (SelectedOption == StringTable.ModelAOption())
            {
                PCD_Model_Model_Calc.CopyFrom(PCD_Model_Spolka_Akcyjna_A);
            }

            FillForm();
            await DisableZeroValueAsync();
        }
        #endregion

        #region FillForm
        private async Task FillForm()
        {
            var temp = PCD_Model_Model_Calc.GetType();
            var p = Model.GetType();

            foreach (var item in temp.GetProperties())
            {
                decimal temp2 = (decimal)item.GetValue(PCD_Model_Model_Calc);
                string name = item.Name;
                var temp3 = p.GetProperty(name);
                if (temp3 != null)
                {
                    temp3.SetValue(Model, temp2.ToString(StringTable.AmountFormat()));
                }
            }
            StateHasChanged();
        }
        #endregion

        #region DisableZeroValueAsync
        public async Task DisableZeroValueAsync()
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

        #region ChangeCompress
        public async Task ChangeCompress()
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
            await LockButtonAsync();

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

            if (!string.IsNullOrEmpty(ModelSetting.License))
            {
                LicenseBoolMethod(ModelSetting.License);
            }
        }
        #endregion

        #region RefreshAll
        private async Task RefreshAll()
        {
            IsDense = true;
            IsOutlined = false;

            await InvokeAsync(StateHasChanged);

            await CheckLicenseAsync();
        }
        #endregion

        #region SaveMemoAsync
        public async Task SaveMemoAsync()
        {
            var s = Model.GetType();
            var p = ModelSetting.GetType();

            foreach (var item in s.GetProperties())
            {
                var value = item.GetValue(Model)?.ToString();
                var name = item.Name;
                var temp4 = p.GetProperty(name);
                if (temp4 != null)
                {
                    temp4.SetValue(ModelSetting, value);
                }
            }

            string json = JsonSerializer.Serialize(ModelSetting, new JsonSerializerOptions { WriteIndented = true });
            await FileService.SaveFile(FileName, json, StringTable.SettingsFileType());
        }
        #endregion
    }
}
