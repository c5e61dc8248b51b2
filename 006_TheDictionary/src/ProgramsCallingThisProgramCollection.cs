using System;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace TheDictionary
{
     /// <summary>
     /// Collection of Programs calling this Program in a data structure. Derives from the base ObjectModel collection type and adds a name property.
     /// </summary>
     [Serializable]
     [DebuggerStepThrough]
     public class ProgramsCallingThisProgramCollection : Collection<ProgramsCallingThisProgram>
     {
          /// <summary>
          /// Program whose incoming callers this list holds; items are not checked to share this
          /// CalledProgram, and duplicates are kept.
          /// </summary>
          public String CalledProgram { get; set; }

          public ProgramsCallingThisProgramCollection(String calledProgram)
          {
               this.CalledProgram = calledProgram;
          }
     }
}
