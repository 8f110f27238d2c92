// Stand-in for the Arabic Support plug-in's ArabicFixerTool: shapes Arabic letters into their Unicode presentation forms and puts a line into visual right-to-left order, written from the Unicode standard.
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
	public static class ArabicFixerTool
	{
		/// <summary>Keeps the harakat (U+064B-U+0652) when true; drops them when false.</summary>
		public static bool showTashkeel = false;
		/// <summary>Writes 0-9 as Arabic-Indic digits (U+0660-U+0669) when true.</summary>
		public static bool useHinduNumbers = true;

		// Forms of U+0621..U+064A in Arabic Presentation Forms-B, which lists them in this order from
		// U+FE80: 1 = isolated only (hamza), 2 = isolated, final (joins the letter before only),
		// 4 = isolated, final, initial, medial (joins both sides), 0 = not in the block.
		const string FormCounts = "122224242444442222444444440000004444444224";
		const char Lam = '\u0644', Tatweel = '\u0640';
		static readonly int[] FirstForm = new int[FormCounts.Length];

		static ArabicFixerTool()
		{
			int code = 0xFE80;
			for (int i = 0; i < FormCounts.Length; i++)
			{
				FirstForm[i] = code;
				code += FormCounts[i] - '0';
			}
		}

		static int Forms(char c)
		{
			return c >= '\u0621' && c <= '\u064A' ? FormCounts[c - 0x0621] - '0' : 0;
		}

		static bool IsMark(char c)
		{
			return (c >= '\u0610' && c <= '\u061A') || (c >= '\u064B' && c <= '\u065F') || c == '\u0670';
		}

		// Joining type: D joins both sides, R only the letter before, C (tatweel) causes joining,
		// T (marks) is skipped, U joins nothing.
		static char Joining(char c)
		{
			if (IsMark(c)) return 'T';
			if (c == Tatweel) return 'C';
			int n = Forms(c);
			return n == 4 ? 'D' : n == 2 ? 'R' : 'U';
		}

		static char Around(string s, int i, int step)
		{
			for (i += step; i >= 0 && i < s.Length; i += step)
				if (Joining(s[i]) != 'T') return Joining(s[i]);
			return 'U';
		}

		// Lam followed by these alefs makes one ligature (isolated; +1 for final).
		static int LamAlef(char c)
		{
			switch (c)
			{
				case '\u0622': return 0xFEF5;
				case '\u0623': return 0xFEF7;
				case '\u0625': return 0xFEF9;
				case '\u0627': return 0xFEFB;
				default: return 0;
			}
		}

		static string Shape(string s)
		{
			var sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				char jt = Joining(c);
				if (jt != 'D' && jt != 'R')
				{
					sb.Append(c);
					continue;
				}
				char before = Around(s, i, -1);
				bool joinsBefore = before == 'D' || before == 'C';
				if (c == Lam)
				{
					int j = i + 1;
					while (j < s.Length && IsMark(s[j])) j++;
					if (j < s.Length && LamAlef(s[j]) != 0)
					{
						sb.Append((char)(LamAlef(s[j]) + (joinsBefore ? 1 : 0)));
						sb.Append(s, i + 1, j - i - 1);
						i = j;
						continue;
					}
				}
				char after = Around(s, i, 1);
				bool joinsAfter = jt == 'D' && (after == 'D' || after == 'R' || after == 'C');
				int form = joinsBefore ? (joinsAfter ? 3 : 1) : (joinsAfter ? 2 : 0);
				sb.Append((char)(FirstForm[c - 0x0621] + form));
			}
			return sb.ToString();
		}

		// Bidi class of a character: R (Arabic), L (other letters), E (digits), N (neutral).
		static char BidiClass(char c)
		{
			if ((c >= '0' && c <= '9') || (c >= '\u0660' && c <= '\u0669') || (c >= '\u06F0' && c <= '\u06F9')) return 'E';
			if (c == '\u060C') return 'N';
			if ((c >= '\u0600' && c <= '\u06FF') || (c >= '\u0750' && c <= '\u077F') || (c >= '\uFB50' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF')) return 'R';
			return char.IsLetter(c) ? 'L' : 'N';
		}

		static char Mirror(char c)
		{
			const string pairs = "()[]{}<>\u00AB\u00BB";
			int k = pairs.IndexOf(c);
			return k < 0 ? c : pairs[k ^ 1];
		}

		/// <summary>
		/// Shapes one line and returns it in visual order for a left-to-right renderer: the line reads
		/// right to left, while runs of Latin words and of digits keep their own left-to-right order
		/// (a simplified Unicode bidi algorithm with a right-to-left paragraph). A line without Arabic
		/// letters is returned as it is.
		/// </summary>
		public static string FixLine(string line)
		{
			bool arabic = false;
			foreach (char ch in line) if (BidiClass(ch) == 'R') { arabic = true; break; }
			if (!arabic) return line;

			var sb = new StringBuilder(line.Length);
			foreach (char ch in line)
			{
				if (!showTashkeel && ch >= '\u064B' && ch <= '\u0652') continue;
				sb.Append(useHinduNumbers && ch >= '0' && ch <= '9' ? (char)(ch - '0' + 0x0660) : ch);
			}
			string shaped = Shape(sb.ToString());

			// Units: a character with the marks that follow it, so marks stay after their letter.
			var units = new List<string>();
			var cls = new List<char>();
			foreach (char ch in shaped)
			{
				if (IsMark(ch) && units.Count > 0) { units[units.Count - 1] += ch; continue; }
				units.Add(ch.ToString());
				cls.Add(BidiClass(ch));
			}
			int n = units.Count;
			// A single separator between digits, and percent or currency signs next to digits, are part of the number.
			for (int i = 1; i + 1 < n; i++)
				if (cls[i] == 'N' && ".,:/".IndexOf(units[i][0]) >= 0 && cls[i - 1] == 'E' && cls[i + 1] == 'E') cls[i] = 'E';
			for (int pass = 0; pass < 2; pass++)
				for (int k = 0; k < n; k++)
				{
					int i = pass == 0 ? k : n - 1 - k, j = pass == 0 ? i - 1 : i + 1;
					if (j >= 0 && j < n && cls[i] == 'N' && cls[j] == 'E' && "%$#\u00B0\u066A".IndexOf(units[i][0]) >= 0) cls[i] = 'E';
				}
			// Digits after Latin text count as Latin.
			char strong = 'R';
			for (int i = 0; i < n; i++)
			{
				if (cls[i] == 'L' || cls[i] == 'R') strong = cls[i];
				else if (cls[i] == 'E' && strong == 'L') cls[i] = 'L';
			}
			// Neutrals between two Latin runs are Latin; all others follow the right-to-left line.
			for (int i = 0; i < n; i++)
			{
				if (cls[i] != 'N') continue;
				int end = i;
				while (end < n && cls[end] == 'N') end++;
				char dir = i > 0 && cls[i - 1] == 'L' && end < n && cls[end] == 'L' ? 'L' : 'R';
				for (int k = i; k < end; k++) cls[k] = dir;
				i = end - 1;
			}
			// Visual order: reverse the line, then put each left-to-right run back in reading order.
			var order = new List<int>();
			for (int i = n - 1; i >= 0; i--) order.Add(i);
			var result = new StringBuilder(shaped.Length);
			for (int p = 0; p < n; p++)
			{
				int q = p;
				while (q < n && cls[order[q]] != 'R') q++;
				for (int k = q - 1; k >= p; k--) result.Append(units[order[k]]);
				if (q < n)
				{
					string u = units[order[q]];
					result.Append(Mirror(u[0])).Append(u, 1, u.Length - 1);
				}
				p = q;
			}
			return result.ToString();
		}
	}
}
