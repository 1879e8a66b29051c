/*
 * A string's hash that is the same in every run, as string.GetHashCode is in the engine's runtime;
 * the .NET runtime's string.GetHashCode differs from process to process. Seeds drawn from a name use it.
 */
namespace MideTra.Util
{
    public static class StringHash
    {
        public static int GetStableHashCode(this string s)
        {
            int h = 0;
            foreach (char c in s) { h = h * 31 + c; }
            return h;
        }
    }
}
