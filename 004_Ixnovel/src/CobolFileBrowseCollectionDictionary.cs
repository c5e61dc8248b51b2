using System.Collections.Generic;

namespace Ixnovel
{
    /// <summary>
    /// The cobol files loaded in a cobol browser, keyed by file name.
    /// </summary>
    public class CobolFileBrowseCollectionDictionary : Dictionary<string, CobolFileBrowse>
    {
    }
}
