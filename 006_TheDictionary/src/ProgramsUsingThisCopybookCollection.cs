using System;
using System.Diagnostics;

namespace TheDictionary
{
     /// <summary>
     /// Collection of Programs using this Copybook in a data structure. Derives from the base ObjectModel collection type and adds a name property.
     /// </summary>
     [Serializable]
     [DebuggerStepThrough]
     public class ProgramsUsingThisCopybookCollection : System.Collections.ObjectModel.Collection<ProgramsUsingThisCopybook>
     {
          /// <summary>
          /// Copybook this list belongs to; items are added through the base Collection and are not
          /// filtered or deduplicated against this name.
          /// </summary>
          public String CopybookName { get; set; }

          public ProgramsUsingThisCopybookCollection(String copybookName)
          {
               this.CopybookName = copybookName;
          }
     }
}
