using System.Text.Json;
using Plugin.Shared;

namespace AlriTec;

public partial class ReportGenerator : IDisposable
{
	public async Task<string> GenerateReportAsync(string mode, int outputIndex, int bufferSize, string selection, string outputType)
	{
		string result = string.Empty;
		try
		{
			string fileName = StringStore.Default.Get();
			char modeChar = ' ';
			if (!string.IsNullOrEmpty(mode))
			{
				modeChar = mode[0];
			}
			byte[] dataBuffer = new byte[11500];
			byte[] selectionBuffer = new byte[11500];
			byte[] formatBuffer = new byte[11500];
			_reportDefinitions = await GetReportPageFormatAsync(_currentReport.Id).ConfigureAwait(continueOnCapturedContext: true);
			if (outputIndex == -1)
			{
				if (bufferSize == -1)
				{
					_reportDefinitions = await GetReportDefinitionsAsync(_currentReport.Id, StringStore.Default.Get()).ConfigureAwait(continueOnCapturedContext: true);
				}
				else
				{
					_reportDefinitions = await GetReportDefinitionsBufferedAsync(_currentReport.Id, bufferSize, StringStore.Default.Get()).ConfigureAwait(continueOnCapturedContext: true);
				}
			}
			dataBuffer = await readTheReportDefinitionAsync('D', _currentReport.Id, fileName, dataBuffer, modeChar).ConfigureAwait(continueOnCapturedContext: true);
			selectionBuffer = await readTheReportDefinitionAsync('S', _currentReport.Id, fileName, selectionBuffer, modeChar).ConfigureAwait(continueOnCapturedContext: true);
			formatBuffer = await readTheReportDefinitionAsync('F', _currentReport.Id, fileName, formatBuffer, modeChar).ConfigureAwait(continueOnCapturedContext: true);
			char definitionType = 'D';
			if (dataBuffer.Length > 244)
			{
				dataBuffer[56] = System.Convert.ToByte('T');
			}
			if (definitionType.Equals('D') && dataBuffer.Length > 244)
			{
				dataBuffer[56] = System.Convert.ToByte('D');
			}
			fileName = await tempfileTheReportExecutionAsync(_currentReport.Id, modeChar).ConfigureAwait(continueOnCapturedContext: true);
			await memorizeTheReportDefinitionAsync('D', fileName, dataBuffer, modeChar).ConfigureAwait(continueOnCapturedContext: true);
			byte[] extendedBuffer = new byte[selectionBuffer.Length + 1];
			selectionBuffer.CopyTo(extendedBuffer, 0);
			extendedBuffer[extendedBuffer.Length - 1] = 0;
			selectionBuffer = extendedBuffer;
			if (selectionBuffer.Length > 928)
			{
				selectionBuffer[740] = System.Convert.ToByte('T');
			}
			if (definitionType.Equals('D') && selectionBuffer.Length > 928)
			{
				selectionBuffer[740] = System.Convert.ToByte('D');
			}
			string rangeFrom = StringStore.Default.Get();
			string rangeTo = StringStore.Default.Get();
			if (!string.IsNullOrEmpty(_currentReport.RangeFrom))
			{
				rangeFrom = _currentReport.RangeFrom;
			}
			if (!string.IsNullOrEmpty(_currentReport.RangeTo))
			{
				rangeTo = _currentReport.RangeTo;
			}
			rangeFrom = rangeFrom.PadRight(20, ' ');
			rangeTo = rangeTo.PadRight(20, 'Ö');
			for (int i = 0; i < 20; i++)
			{
				selectionBuffer[805 + i] = System.Convert.ToByte(rangeFrom[i]);
				selectionBuffer[825 + i] = System.Convert.ToByte(rangeTo[i]);
			}
			if (!string.IsNullOrEmpty(selection))
			{
				for (int i = 0; i < 40; i++)
				{
					selectionBuffer[805 + i] = System.Convert.ToByte(selection[i]);
				}
			}
			if (!string.IsNullOrEmpty(_currentReport.Date))
			{
				for (int i = 0; i < _currentReport.Date.Length; i++)
				{
					selectionBuffer[620 + i] = System.Convert.ToByte(_currentReport.Date[i]);
				}
			}
			await memorizeTheReportDefinitionAsync('S', fileName, selectionBuffer, modeChar).ConfigureAwait(continueOnCapturedContext: true);
			await writeTheReportDefinitionAsync('F', _currentReport.Id, fileName, modeChar).ConfigureAwait(continueOnCapturedContext: true);
			result = await runTheReportDefinitionRawAsync('F', fileName, outputType[0], outputIndex, modeChar).ConfigureAwait(continueOnCapturedContext: true);
			await deleteTheReportDefinitionAsync(' ', StringStore.Default.Get(), fileName).ConfigureAwait(continueOnCapturedContext: true);
			if (_statusCallback != null)
			{
				_statusMessage = StringStore.Default.GetMessagePrefix() + outputType;
				_statusCallback(ref _statusMessage);
			}
		}
		catch (Exception ex)
		{
			Console.WriteLine(ex.Message);
		}
		return result;
	}
}
