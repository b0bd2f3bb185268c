/*
 * Provides static wrappers over the inherited StringManager lookups. Each one supplies
 * typeof(StringResources) as the resource owner, so callers pass only an id and text, plus an
 * optional language list.
 */
using TELTATRO.CoreKit;

namespace TELTATRO.XmlBookViewerKit
{
    internal abstract class StringResources : StringManager
    {
        /// Lets us get a string from our own resources
        public static string Get(int id, string s)
        {
            return Get(typeof(StringResources), id, s);
        }
        public static string Get(StringList langs, int id, string s)
        {
            return Get(langs, typeof(StringResources), id, s);
        }
        public static string GetSL(int id, string s)
        {
            return GetSL(typeof(StringResources), id, s);
        }
    }
}
