/*
 * Builds fixed-layout request packages and sends them through the shared _socket. Each method
 * fills a four-byte header, one-byte flags and text fields on a single request object, then passes
 * that same object to TransactAsync as both request and response, so any reply lands in it in
 * place. GetFormattingStringAsync ignores transport errors and returns whatever text the object
 * then holds; TestGetFormattingString reports a failed transaction as false.
 */
using System;
using System.Dynamic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace AlriTec
{
	public partial class ReportGenerator : IDisposable
	{
		public delegate void CallbackEventhandler(ref string Message);

		/// <summary>
		/// Gives readable names to the generic Flag fields and text setters inherited from
		/// QueryPackage, so the byte layout itself stays in the base class.
		/// </summary>
		private class FormattingRequest : QueryPackage
		{
			public byte Format { get => Flag1; set => Flag1 = value; }
			public byte Parameter { get => Flag2; set => Flag2 = value; }
			public byte SubFormat { get => Flag3; set => Flag3 = value; }
			public byte Terminator { get => Flag4; set => Flag4 = value; }
			public void SetText(string value) => SetName(value);
			public void SetFormattingString(string value) => SetFileName(value);
			public string GetText() => GetResponseText();
		}

		/// <summary>
		/// Same idea for HPK001: the named properties only forward to the base class's fields.
		/// </summary>
		private class FormattingTestRequest : HPK001
		{
			public byte Format { get => funktion; set => funktion = value; }
			public byte Company { get => compNetto; set => compNetto = value; }
			public byte Parameter { get => plFormat; set => plFormat = value; }
			public byte SubCompany { get => Flag1; set => Flag1 = value; }
			public byte Terminator { get => Flag2; set => Flag2 = value; }
			public void SetText(string value) => Settxt(value);
			public void SetFormattingString(string value) => SetTID(value);
		}

		public async Task<string> GetFormattingStringAsync(string _FormattingString, char _Format)
		{
			FormattingRequest request = new FormattingRequest();
			request.si0Fn1 = Convert.ToByte('F');
			request.si0Fn2 = Convert.ToByte('R');
			request.si0Fn3 = Convert.ToByte('T');
			request.si0Fn4 = 32;
			request.Function = Convert.ToByte('F');
			request.SetText(_FormattingString);
			// Convert.ToByte(char) throws OverflowException for a char above 255, and this runs
			// before the try, so that exception reaches the caller.
			request.Format = Convert.ToByte(_Format);
			request.Parameter = Convert.ToByte('P');
			request.SubFormat = Convert.ToByte(_Format);
			request.Terminator = 0;
			request.SetFormattingString(_FormattingString);
			request.SetCompany(_company);
			try
			{
				// Any exception is swallowed, so the return below may yield the text as it was
				// before the call.
				await _socket.TransactAsync(request, request).ConfigureAwait(true);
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
			request.SetCompany(_company);
			request.SetFormattingString(_FormattingString);
			try
			{
				await _socket.TransactAsync(request, request).ConfigureAwait(true);
			}
			catch (Exception)
			{
				// Every exception from the transaction becomes a false result instead of
				// propagating.
				success = false;
			}
			return success;
		}
	}
}
