/*
 * Reads the text once, character by character. The current cell grows in a StringBuilder and the
 * current row in a list. A quoted flag switches between copying characters literally and treating
 * commas and line breaks as delimiters.
 */
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Splits CSV text into rows of cells: comma separated, a quoted cell may hold commas, line breaks
/// and doubled quotes.
/// </summary>
public static class CsvParser2
{
    public static string[][] Parse(string text)
    {
        var rows = new List<string[]>();
        var row = new List<string>();
        var cell = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                // Inside quotes, commas and line breaks are kept. A doubled quote adds one literal
                // quote, and a single quote ends quoting. A quote in the middle of an unquoted
                // cell only switches quoting on and is not kept.
                if (c != '"') cell.Append(c);
                else if (i + 1 < text.Length && text[i + 1] == '"') cell.Append(text[++i]);
                else quoted = false;
            }
            else if (c == '"') quoted = true;
            else if (c == ',')
            {
                row.Add(cell.ToString());
                cell.Length = 0;
            }
            else if (c == '\n' || c == '\r')
            {
                // A \r\n pair counts as one break, so Windows line endings give no empty rows
                // between lines.
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                row.Add(cell.ToString());
                cell.Length = 0;
                rows.Add(row.ToArray());
                row.Clear();
            }
            else cell.Append(c);
        }
        // Text that does not end in a line break still yields its last row. A trailing newline
        // adds no empty row, and empty text gives zero rows.
        if (cell.Length > 0 || row.Count > 0)
        {
            row.Add(cell.ToString());
            rows.Add(row.ToArray());
        }
        return rows.ToArray();
    }
}
