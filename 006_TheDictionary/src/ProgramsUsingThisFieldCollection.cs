using System;
using System.Diagnostics;

namespace TheDictionary
{
     /// <summary>
     /// Collection of Programs using this Field in a data structure. Derives from the base ObjectModel collection type and adds a name property.
     /// </summary>
     [Serializable]
     [DebuggerStepThrough]
     public class ProgramsUsingThisFieldCollection : System.Collections.ObjectModel.Collection<ProgramsUsingThisField>
     {
          /// <summary>
          /// Field this list belongs to; a null or empty name is accepted, and items are not
          /// checked against it.
          /// </summary>
          public String FieldName { get; set; }

          public ProgramsUsingThisFieldCollection(String fieldName)
          {
               this.FieldName = fieldName;
          }
     }
}
