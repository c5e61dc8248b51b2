using System;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace TheDictionary
{
     /// <summary>
     /// Collection of Fields in a data structure. Derives from the base ObjectModel collection type and adds a name property.
     /// </summary>
     [Serializable]
     [DebuggerStepThrough]
     public class FieldCollection : Collection<Field>
     {
          /// <summary>
          /// Name of the data structure the fields belong to; set only by the constructor or the
          /// setter, never derived from the items, so it can differ from them.
          /// </summary>
          public String FieldName { get; set; }

          public FieldCollection(String fieldName)
          {
               this.FieldName = fieldName;
          }
     }
}
