using System;
using System.Dynamic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace AlriTec
{
	public partial class ReportGenerator : IDisposable
	{
		public delegate void CallbackEventhandler(ref string Message);

		public async Task<string> GetFormattingStringAsync(string _FormattingString, char _Format)
		{
			FormattingRequest request = new FormattingRequest();
			request.si0Fn1 = Convert.ToByte('F');
			request.si0Fn2 = Convert.ToByte('R');
			request.si0Fn3 = Convert.ToByte('T');
			request.si0Fn4 = 32;
			request.Function = Convert.ToByte('F');
			request.SetText(_FormattingString);
			request.Format = Convert.ToByte(_Format);
			request.Parameter = Convert.ToByte('P');
			request.SubFormat = Convert.ToByte(_Format);
			request.Terminator = 0;
			request.SetFormattingString(_FormattingString);
			request.SetCompany(Company);
			try
			{
				await Connection.TransactAsync(request, request).ConfigureAwait(true);
			}
			catch (Exception)
			{
			}
			return request.GetText();
		}

		private async Task<bool> TestGetFormattingString(string _FormattingString, char _Format, char _Company, string _Text)
		{
			bool success = true;
			FormattingTestRequest request = new FormattingTestRequest();
			request.si0Fn1 = Convert.ToByte('F');
			request.si0Fn2 = Convert.ToByte('R');
			request.si0Fn3 = Convert.ToByte('W');
			request.si0Fn4 = 32;
			request.Format = Convert.ToByte(_Format);
			request.SetText(_Text);
			request.Company = Convert.ToByte(_Company);
			request.Parameter = Convert.ToByte('P');
			request.SubCompany = Convert.ToByte(_Company);
			request.Terminator = 0;
			request.SetCompany(Company);
			request.SetFormattingString(_FormattingString);
			try
			{
				await Connection.TransactAsync(request, request).ConfigureAwait(true);
			}
			catch (Exception)
			{
				success = false;
			}
			return success;
		}
	}
}
