using System;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace TheDictionary
{
     /// <summary>
     /// Collection of Programs Called By this Program in a data structure. Derives from the base ObjectModel collection type and adds a name property.
     /// </summary>
     [Serializable]
     [DebuggerStepThrough]
     public class ProgramsCalledByThisProgramCollection : Collection<ProgramsCalledByThisProgram>
     {
          /// <summary>
          /// Program whose outgoing calls this list holds; nothing checks that each item's
          /// CallingProgram matches it, and duplicates are allowed.
          /// </summary>
          public String CallingProgram { get; set; }

          public ProgramsCalledByThisProgramCollection(String callingProgram)
          {
               this.CallingProgram = callingProgram;
          }
     }
}
