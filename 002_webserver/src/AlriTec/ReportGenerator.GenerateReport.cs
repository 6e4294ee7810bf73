/*
 * Generates a report by reading the current report model's data, selection and format definitions,
 * then patching the data and selection buffers with a type marker, key range, selection text and
 * date. It stores them under a temporary execution file and runs the format definition against
 * that file. Calls run in a fixed order: read, create the temp file, memorize D and S, write F,
 * run, delete. Any exception is printed to the console and the empty result is returned.
 */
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
			string fileName = string.Empty;
			char modeChar = ' ';
			if (!string.IsNullOrEmpty(mode))
			{
				modeChar = mode[0];
			}
			byte[] dataBuffer = new byte[11500];
			byte[] selectionBuffer = new byte[11500];
			byte[] formatBuffer = new byte[11500];
			// The page format result is replaced by the full or buffered definitions only when
			// outputIndex is -1.
			_reportDefinitions = await GetReportPageFormatAsync(_reportModel.Id).ConfigureAwait(continueOnCapturedContext: true);
			if (outputIndex == -1)
			{
				if (bufferSize == -1)
				{
					_reportDefinitions = await GetReportDefinitionsAsync(_reportModel.Id, string.Empty).ConfigureAwait(continueOnCapturedContext: true);
				}
				else
				{
					_reportDefinitions = await GetReportDefinitionsBufferedAsync(_reportModel.Id, bufferSize, string.Empty).ConfigureAwait(continueOnCapturedContext: true);
				}
			}
			dataBuffer = await readTheReportDefinitionAsync('D', _reportModel.Id, fileName, dataBuffer, modeChar).ConfigureAwait(continueOnCapturedContext: true);
			selectionBuffer = await readTheReportDefinitionAsync('S', _reportModel.Id, fileName, selectionBuffer, modeChar).ConfigureAwait(continueOnCapturedContext: true);
			formatBuffer = await readTheReportDefinitionAsync('F', _reportModel.Id, fileName, formatBuffer, modeChar).ConfigureAwait(continueOnCapturedContext: true);
			char definitionType = 'D';
			// When the buffer is longer than 244 bytes, byte 56 ends up as 'D', because
			// definitionType is 'D'.
			if (dataBuffer.Length > 244)
			{
				dataBuffer[56] = System.Convert.ToByte('T');
			}
			if (definitionType.Equals('D') && dataBuffer.Length > 244)
			{
				dataBuffer[56] = System.Convert.ToByte('D');
			}
			fileName = await tempfileTheReportExecutionAsync().ConfigureAwait(continueOnCapturedContext: true);
			await memorizeTheReportDefinitionAsync('D', fileName, dataBuffer, modeChar).ConfigureAwait(continueOnCapturedContext: true);
			// Copies the selection into a buffer one byte longer, whose last byte is zero.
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
			string rangeFrom = string.Empty;
			string rangeTo = string.Empty;
			if (!string.IsNullOrEmpty(_reportModel.RangeFrom))
			{
				rangeFrom = _reportModel.RangeFrom;
			}
			if (!string.IsNullOrEmpty(_reportModel.RangeTo))
			{
				rangeTo = _reportModel.RangeTo;
			}
			// The from bound is padded with spaces and the to bound with 'Ö' to 20 characters,
			// filling bytes 805–824 and 825–844; longer values are cut at 20.
			rangeFrom = rangeFrom.PadRight(20, ' ');
			rangeTo = rangeTo.PadRight(20, 'Ö');
			for (int i = 0; i < 20; i++)
			{
				selectionBuffer[805 + i] = System.Convert.ToByte(rangeFrom[i]);
				selectionBuffer[825 + i] = System.Convert.ToByte(rangeTo[i]);
			}
			// A selection overwrites both ranges with 40 characters, e.g. "AB" gives 'A', 'B' and
			// 38 spaces.
			if (!string.IsNullOrEmpty(selection))
			{
				for (int i = 0; i < 40; i++)
				{
					selectionBuffer[805 + i] = System.Convert.ToByte(selection.PadRight(40)[i]);
				}
			}
			if (!string.IsNullOrEmpty(_reportModel.Date))
			{
				for (int i = 0; i < _reportModel.Date.Length; i++)
				{
					selectionBuffer[620 + i] = System.Convert.ToByte(_reportModel.Date[i]);
				}
			}
			await memorizeTheReportDefinitionAsync('S', fileName, selectionBuffer, modeChar).ConfigureAwait(continueOnCapturedContext: true);
			await writeTheReportDefinitionAsync('F', _reportModel.Id, fileName, modeChar).ConfigureAwait(continueOnCapturedContext: true);
			// Passes dialog answers keyed by question, all data keys, the key of the first break
			// entry (0 if none), and the first character of outputType.
			result = await runTheReportDefinitionRawAsync('F', _reportModel.Id, fileName, _reportModel.Dialog?.ToDictionary(d => d.Question, d => d.Answer) ?? new Dictionary<string, string>(), _reportModel.Data?.Select(c => c.KEY).ToArray() ?? new int[0], _reportModel.Data?.FirstOrDefault(c => c.Break)?.KEY ?? 0, outputType[0]).ConfigureAwait(continueOnCapturedContext: true);
			await deleteTheReportDefinitionAsync(' ', string.Empty, fileName).ConfigureAwait(continueOnCapturedContext: true);
			if (Callback != null)
			{
				// The message goes by reference, so the callback can change _message.
				_message = "Report ready " + outputType;
				Callback(ref _message);
			}
		}
		catch (Exception ex)
		{
			Console.WriteLine(ex.Message);
		}
		return result;
	}
}
