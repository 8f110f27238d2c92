// Stand-in for the Unify community wiki's CSVReader script: splits CSV text into a grid, written from the CSV format (RFC 4180).
using System.Collections.Generic;
using System.Text;

public class CSVReader
{
	/// <summary>
	/// Splits CSV text into a grid indexed [column, row]. A quoted cell may hold commas and line
	/// breaks, and a doubled quote in it stands for one quote. Lines end at \n, \r\n or \r; a last
	/// empty line is not a row. The grid is as wide as the widest row; missing cells are "".
	/// </summary>
	public static string[,] SplitCsvGrid(string csvText)
	{
		var rows = new List<List<string>>();
		var row = new List<string>();
		var cell = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < csvText.Length; i++)
		{
			char c = csvText[i];
			if (quoted)
			{
				if (c != '"') cell.Append(c);
				else if (i + 1 < csvText.Length && csvText[i + 1] == '"') { cell.Append('"'); i++; }
				else quoted = false;
			}
			else if (c == '"') quoted = true;
			else if (c == ',') { row.Add(cell.ToString()); cell.Clear(); }
			else if (c == '\r' || c == '\n')
			{
				if (c == '\r' && i + 1 < csvText.Length && csvText[i + 1] == '\n') i++;
				row.Add(cell.ToString());
				cell.Clear();
				rows.Add(row);
				row = new List<string>();
			}
			else cell.Append(c);
		}
		if (cell.Length > 0 || row.Count > 0 || quoted)
		{
			row.Add(cell.ToString());
			rows.Add(row);
		}

		int width = 0;
		foreach (List<string> r in rows) if (r.Count > width) width = r.Count;
		var grid = new string[width, rows.Count];
		for (int y = 0; y < rows.Count; y++)
			for (int x = 0; x < width; x++)
				grid[x, y] = x < rows[y].Count ? rows[y][x] : "";
		return grid;
	}
}
