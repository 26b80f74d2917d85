/*
 * Focusable page holding one table whose key/value pairs become two-cell rows, with an optional
 * two-cell header.
 */
using System.Collections.Generic;
using System.Linq;

namespace TalteVan.UI.FormsX
{
	public sealed class FocusablePageWithTable : FocusablePage
	{
		public FocusablePageWithTable(int pageNumber, IEnumerable<KeyValuePair<string, string>> table)
			: this(pageNumber, table, null)
		{ }

		public FocusablePageWithTable(int pageNumber, IEnumerable<KeyValuePair<string, string>> table, KeyValuePair<string, string>? header)
			: base(pageNumber)
		{
			var tableView = new Table(table.Select(r => new[] { r.Key, r.Value }).ToArray(), true, !header.HasValue ? null : new[] { header.Value.Key, header.Value.Value });
			// Keeps the table's left edge and size but sets its top to -6, just above the page
			// origin.
			tableView.Frame = new System.Drawing.Rectangle(tableView.Frame.Left, -6, tableView.Frame.Width, tableView.Frame.Height);
			AddChild(tableView);
		}
	}
}
