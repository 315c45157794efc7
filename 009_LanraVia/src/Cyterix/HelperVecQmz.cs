/*
 * Writes each labelled line's label to debug output with its running position. Unlabelled lines
 * still advance the counter. A null sequence prints nothing.
 */
namespace LanraVia.Cyterix
{
    using System.Collections.Generic;
    using System.Diagnostics;

    public class HelperVecQmz
    {
        // DEBUG
        public static void DebugPrint(IEnumerable<Line> lines)
        {
            if (lines != null)
            {
                int cnt = 0;

                foreach (var line in lines)
                {
                    cnt++;
                    if (!string.IsNullOrEmpty(line.Label))
                        Debug.WriteLine($"{cnt}.) '{line.Label}'");
                }
            }
        }
        

    }
}
