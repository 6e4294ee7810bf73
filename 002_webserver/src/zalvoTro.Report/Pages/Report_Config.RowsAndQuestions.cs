/*
 * Keeps the report configuration's editable mapping rows, its report tree navigation and the lock
 * and fixed-date state of dialog questions. Row edits work in place on the shared Rows list, and
 * selectedCell is cleared or set alongside them. ToggleCell turns a report definition into a row,
 * or removes the row already mapped to that cell. ResetDialogState empties the question sets and
 * models, and ApplyLockedAnswers refills them from _lockedDialogAnswers and mappingDateQuestions.
 * FindPath and FindNode walk the ReportNode tree depth-first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using zalvoTro.Report.Models;
using static AlriTec.ReportGenerator;
using Microsoft.AspNetCore.Components;

namespace zalvoTro.Report.Pages
{
	public partial class Report_Config : ComponentBase, IDisposable
	{
		/// <summary>
		/// A non-empty label always wins. Otherwise each listed code is translated after a prefix
		/// is put before it, so "Q" becomes Translate(prefix + "Q"). Any other code, null included,
		/// gets one fixed string that is not translated.
		/// </summary>
		private string GetFormatLabel(string? label, string format) => !string.IsNullOrEmpty(label) ? label : format switch
		{

			"I" => Translate(a.ho.쟧() + format),
			"=" => Translate(a.ho.쟧() + format),
			"+" => Translate(a.ho.쟧() + format),
			"-" => Translate(a.ho.쟧() + format),
			"*" => Translate(a.ho.쟧() + format),
			"/" => Translate(a.ho.쟧() + format),
			"%" => Translate(a.ho.쟧() + format),
			"Q" => Translate(a.ho.쟧() + format),
			"D" => Translate(a.ho.쟧() + format),
			"F" => Translate(a.ho.쟧() + format),
			"C" => Translate(a.ho.쟧() + format),
			"N" => Translate(a.ho.쟧() + format),
			"V" => Translate(a.ho.쟧() + format),
			"G" => Translate(a.ho.쟧() + format),
			"X" => Translate(a.ho.쟧() + format),
			"0" => Translate(a.ho.쟧() + format),
			_ => a.ho.쟌()
		};

		private string FormatDate(string value)
		{
			// The value is trimmed before the exact-pattern parse. If parsing fails, the original
			// value comes back unchanged, so unparseable text shows as it was entered.
			if (!DateTime.TryParseExact(value?.Trim(), a.ho.쟷(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
			{
				return value;
			}
			return date.ToString(a.ho.잪());
		}

		private string GetRowClass(MappingRow row, int rowIndex)
		{
			// Selection is checked before validation, so a selected row that has an error still
			// gets the selection string.
			if (selectedCell == row.Cell)
			{
				return a.ho.잏();
			}
			if (mappingValidation?.Errors?.Any((MappingValidationError error) => error.MappingRow == row) == true)
			{
				// Only the first error for the row decides the result. Two error types share one
				// string, and every other type gets the same string as the first case.
				string errorType = mappingValidation.Errors.First((MappingValidationError error) => error.MappingRow == row).ErrorType;
				return errorType switch
				{
					var s1 when s1 == a.ho.쟟() => a.ho.쟪(),
					var s2 when s2 == a.ho.잟() => a.ho.쟭(),
					var s3 when s3 == a.ho.잭() => a.ho.쟭(),
					_ => a.ho.쟪(),
				};
			}
			return string.Empty;
		}

		private void AddMappingRow()
		{
			Rows.Add(new MappingRow { Cell = a.ho.잿(), Text = a.ho.잿(), Format = a.ho.잮() });
		}

		private void MoveRowUp(MappingRow row)
		{
			int index = Rows.IndexOf(row);
			// An index of 0 (already first) or -1 (not in the list) leaves Rows untouched.
			if (index <= 0)
			{
				return;
			}
			Rows.RemoveAt(index);
			Rows.Insert(index - 1, row);
		}

		private void MoveRowDown(MappingRow row)
		{
			int index = Rows.IndexOf(row);
			// Nothing happens for the last row or for a row that is not found.
			if (index < 0 || index >= Rows.Count - 1)
			{
				return;
			}
			Rows.RemoveAt(index);
			Rows.Insert(index + 1, row);
		}

		private void InsertRowBefore(MappingRow row)
		{
			int index = Rows.IndexOf(row);
			if (index < 0)
			{
				return;
			}
			// Inserting at the row's own index pushes that row down one place. The blank row uses
			// the same defaults as AddMappingRow.
			Rows.Insert(index, new MappingRow { Cell = a.ho.잿(), Text = a.ho.잿(), Format = a.ho.잮() });
		}

		private void InsertRowAfter(MappingRow row)
		{
			int index = Rows.IndexOf(row);
			if (index < 0)
			{
				return;
			}
			Rows.Insert(index + 1, new MappingRow { Cell = a.ho.잿(), Text = a.ho.잿(), Format = a.ho.잮() });
		}

		private void RemoveRow(MappingRow row)
		{
			Rows.Remove(row);
			// Selection is tracked by cell string, not by row, so it is cleared only when the
			// removed row owns the selected cell.
			if (selectedCell == row.Cell)
			{
				selectedCell = null;
			}
		}

		private void ToggleCell(string cell)
		{
			// The cell is selected before any lookup, so it stays highlighted even when no
			// definition matches.
			selectedCell = cell;
			if (_reportDefinitions?.reportDefinition == null)
			{
				return;
			}
			ReportDefinition definition = _reportDefinitions.reportDefinition.FirstOrDefault((ReportDefinition d) => d.CELL.ToString() == cell);
			if (definition == null)
			{
				return;
			}
			// This acts as a toggle: a second click on a mapped cell removes its row instead of
			// adding a duplicate.
			MappingRow existing = Rows.FirstOrDefault((MappingRow r) => r.Cell == cell);
			if (existing != null)
			{
				Rows.Remove(existing);
				return;
			}
			// If parsing fails, Row or Column is left at 0.
			int.TryParse(definition.FX4, out var row);
			int.TryParse(definition.FX5, out var column);
			MappingRow mappingRow = new MappingRow
			{
				Cell = cell,
				Row = row,
				Column = column,
				Part = definition.KD3,
				Source = definition.Source,
				Text = definition.Description ?? a.ho.잿(),
				Title = definition.TXT ?? a.ho.잿(),
				Format = ResolveFormat(definition.KD1, definition.KD5)
			};
			Rows.Add(mappingRow);
		}

		private static string NormalizeText(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return a.ho.잿();
			}
			// The trimmed text has every match of the pattern replaced. Null or empty input
			// returns the blank default.
			return Regex.Replace(value.Trim(), a.ho.쟩(), a.ho.잇());
		}

		private string ResolveFormat(string kind, string type)
		{
			// The type check comes first. Otherwise the kind selects one of two formats, and the
			// fallback is the default used for new rows.
			if (type == a.ho.인())
			{
				return a.ho.인();
			}
			return kind == a.ho.잎() ? a.ho.잎() : a.ho.잮();
		}

		private void RestoreSelection()
		{
			selectedReport = null;
			// Every node on the path from each root down to the folder is expanded. Roots that do
			// not contain the folder return an empty path and change nothing.
			if (selectedTreeNode != null && selectedFolder != null)
			{
				selectedFolder.ChildrenLoaded = false;
				selectedTreeNode = selectedFolder;
				foreach (ReportNode root in menus)
				{
					foreach (ReportNode node in FindPath(root, selectedTreeNode))
					{
						node.IsExpanded = true;
					}
				}
			}
		}

		private void ResetDialogState()
		{
			// Puts back empty question sets and empty dialog models before a dialog is loaded
			// again.
			dialogLoaded = false;
			AnswersLocked = false;
			CreatingDialog = false;
			lockedQuestions = [];
			dateQuestions = [];
			_reportModel = new ReportModel
			{
				Dialog = []
			};
			_previewModel = new ReportModel
			{
				Dialog = []
			};
		}

		private List<ReportNode> FindPath(ReportNode root, ReportNode target)
		{
			List<ReportNode> path = new List<ReportNode>();
			if (TryBuildPath(root, target, path))
			{
				return path;
			}
			return new List<ReportNode>();
		}

		private bool TryBuildPath(ReportNode node, ReportNode target, List<ReportNode> path)
		{
			if (node == null)
			{
				return false;
			}
			// The search backtracks: each node is appended before its subtree is searched and
			// removed if the target is not found there. For root→A→B with target B, the path is
			// [root, A, B]. ReferenceEquals means an equal copy does not match.
			path.Add(node);
			if (ReferenceEquals(node, target))
			{
				return true;
			}
			foreach (ReportNode child in node.Children)
			{
				if (TryBuildPath(child, target, path))
				{
					return true;
				}
			}
			path.RemoveAt(path.Count - 1);
			return false;
		}

		private bool IsQuestionLocked(string question)
		{
			return lockedQuestions.Contains(question);
		}

		private bool IsQuestionFixed(string question)
		{
			return dateQuestions.Contains(question);
		}

		private LockedDialogAnswer GetLockedAnswer(string question)
		{
			if (_lockedDialogAnswers.TryGetValue(question, out var answer))
			{
				return answer;
			}
			// A question with no stored answer gets a new empty LockedDialogAnswer instead of
			// null.
			return new LockedDialogAnswer();
		}

		private void ToggleLock(string question)
		{
			if (lockedQuestions.Contains(question))
			{
				lockedQuestions.Remove(question);
				return;
			}
			lockedQuestions.Add(question);
		}

		private void ToggleFixed(string question)
		{
			if (dateQuestions.Contains(question))
			{
				dateQuestions.Remove(question);
				return;
			}
			dateQuestions.Add(question);
		}

		private DateTime? ParseDate(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return null;
			}
			if (value.Trim() == a.ho.잌())
			{
				// The marker token maps to the fixed date 31 Dec 2099.
				return new DateTime(2099, 12, 31);
			}
			// Only the marker comparison uses the trimmed text; this parse uses the value as
			// given.
			if (!DateTime.TryParseExact(value, a.ho.쟷(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
			{
				return null;
			}
			return date;
		}

		private void SetDialogDate(ReportDialog dialog, DateTime? date)
		{
			// Uses the same pattern as ParseDate, so a stored date parses back. A null date clears
			// the answer.
			dialog.Answer = date?.ToString(a.ho.쟷(), CultureInfo.InvariantCulture) ?? string.Empty;
		}

		private void ApplyLockedAnswers()
		{
			// Clearing first keeps locks from an earlier load from carrying over. A question is
			// locked even when no dialog matches it.
			lockedQuestions.Clear();
			dateQuestions.Clear();
			foreach (LockedDialogAnswer locked in _lockedDialogAnswers.Values.Where((LockedDialogAnswer answer) => !string.IsNullOrEmpty(answer.Question)))
			{
				lockedQuestions.Add(locked.Question);
				ReportDialog dialog = _reportModel.Dialog.FirstOrDefault((ReportDialog d) => d.Question == locked.Question);
				if (dialog != null)
				{
					dialog.Answer = locked.Answer;
				}
			}
			foreach (string question in mappingDateQuestions)
			{
				dateQuestions.Add(question);
			}
		}

		private ReportNode FindNode(List<ReportNode> nodes, string nodeId)
		{
			// A pre-order search: a node is checked before its children, and the first match in
			// list order is returned. It returns null when nothing matches.
			foreach (ReportNode node in nodes)
			{
				if (node.NodeId == nodeId)
				{
					return node;
				}
				ReportNode found = FindNode(node.Children, nodeId);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}
	}
}
