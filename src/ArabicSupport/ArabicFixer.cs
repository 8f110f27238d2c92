/*
 * Splits text into lines and passes each line to ArabicFixerTool.FixLine, after storing the two
 * option flags statically on ArabicFixerTool. A mixed-text overload leaves words with cased
 * letters untouched and sends the runs of other words between them through the fix in batches.
 */
using System;

namespace ArabicSupport
{
    public class ArabicFixer
    {
        public static string Fix(string str)
        {
            // The single-argument form uses fixed defaults: tashkeel hidden and Hindu digits on.
            return Fix(str, false, true);
        }

        public static string Fix(string str, bool rtl)
        {
            if (rtl)
                return Fix(str);

            // Splitting on single spaces means doubled spaces give empty entries; those fail the
            // Length check and are added to the pending batch.
            string[] splits = str.Split(' ');

            string newStr = string.Empty;
            string toBeFixed = string.Empty;

            foreach (string s in splits)
            {
                // Tests only the middle character, lowered. For "abc" index 1 is 'b', so the word
                // is kept as is. The pending batch is fixed first and written before it, so word
                // order is kept.
                if (s.Length > 0 && char.IsLower(s.ToLower()[s.Length / 2])) // A to Z and a to z
                {
                    newStr += Fix(toBeFixed) + s + " ";
                    toBeFixed = string.Empty;
                }
                else
                {
                    // Each pending word keeps a trailing space, so the batch reaches Fix as "w1 w2
                    // ".
                    toBeFixed += s + " ";
                }

            }
            if (toBeFixed != string.Empty)
            {
                newStr += Fix(toBeFixed);
            }

            return newStr;
        }

        public static string Fix(string str, bool showTashkeel, bool useHinduNumbers)
        {
            // These flags are static and stay set after this call, so every later FixLine call
            // reads whatever the most recent Fix call stored.
            ArabicFixerTool.showTashkeel = showTashkeel;
            ArabicFixerTool.useHinduNumbers = useHinduNumbers;

            if (str.Contains("\n"))
                str = str.Replace("\n", Environment.NewLine);

            if (str.Contains(Environment.NewLine))
            {
                string[] separators = new string[] { Environment.NewLine };
                string[] lines = str.Split(separators, StringSplitOptions.None);

                if (lines.Length == 0)
                    return ArabicFixerTool.FixLine(str);
                else if (lines.Length == 1)
                    return ArabicFixerTool.FixLine(str);
                else
                {
                    // Each line is fixed on its own and rejoined with Environment.NewLine, so line
                    // order is kept.
                    string newStr = ArabicFixerTool.FixLine(lines[0]);
                    if (lines.Length > 1)
                    {
                        for (int i = 1; i < lines.Length; i++)
                            newStr += Environment.NewLine + ArabicFixerTool.FixLine(lines[i]);

                    }
                    return newStr;
                }
            }
            else
                return ArabicFixerTool.FixLine(str);
        }
    }
}
