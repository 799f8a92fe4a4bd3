// Stand-in for the control system's S+ runtime (Crestron.Logos.SplusLibrary): the string
// functions the module calls on its buffers.
using System;
using Crestron.Logos.SplusObjects;

namespace Crestron.Logos.SplusLibrary
{
    public static class Functions
    {
        public static bool TestForTrue(int value) { return value != 0; }

        public static void ClearBuffer(BufferInput buffer) { buffer.Text = ""; }

        /// <summary>The 1-based place of match in the source's text, 0 when it is absent.</summary>
        public static int Find(CrestronString match, BufferInput source)
        {
            return source.Text.IndexOf(match.ToString(), StringComparison.Ordinal) + 1;
        }

        /// <summary>Takes from the source everything up to and including the first match and returns it.</summary>
        public static string Remove(CrestronString match, BufferInput source)
        {
            int end = Find(match, source);
            if (end == 0)
                return "";
            end += match.ToString().Length - 1;
            string taken = source.Text.Substring(0, end);
            source.Text = source.Text.Substring(end);
            return taken;
        }
    }
}
