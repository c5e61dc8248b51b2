/*
 * A serializable dictionary that maps a name string to its FieldUsed record, with the constructor
 * needed to restore it when deserialized.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace IdentifyUnreferencedDbFields
{
    [Serializable]
    internal class FieldUsedCollection : Dictionary<string, FieldUsed>
    {
        public FieldUsedCollection()
        {            
        }

        protected FieldUsedCollection(SerializationInfo info, StreamingContext context) : base(info, context) { }        
    }
}
