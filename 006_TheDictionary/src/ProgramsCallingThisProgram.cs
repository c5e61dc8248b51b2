using System;
using System.Diagnostics;
using System.Globalization;

namespace TheDictionary
{
     /// <summary>
     /// Same fields as ProgramsCalledByThisProgram, but describes the edge from the called side;
     /// keep the two types in step when adding fields.
     /// </summary>
     [Serializable]
     [DebuggerStepThrough]
     public class ProgramsCallingThisProgram
     {
          /// <summary>
          /// The program being called.
          /// </summary>
          public String CalledProgram { get; set; }

          /// <summary>
          /// The program which is making the call.
          /// </summary>
          public String CallingProgram { get; set; }

          /// <summary>
          /// The line number where the call is being made.
          /// </summary>
          public int Line { get; set; }

          /// <summary>
          /// The number of parameters being used in the call statement.
          /// </summary>
          public int ParamCount { get; set; }

          public ProgramsCallingThisProgram(String calledProgram, String callingProgram, int line, int paramCount)
          {
               this.CalledProgram = calledProgram;
               this.CallingProgram = callingProgram;
               this.Line = line;
               this.ParamCount = paramCount;
          }

          /// <summary>
          /// Leads with CallingProgram, for example "A calls B on line 120 with 3 parameters."
          /// </summary>
          public override String ToString()
          {
               // Culture-dependent number formatting makes this display text only, not a stable
               // key.
               return String.Format(CultureInfo.CurrentCulture, "{0} calls {1} on line {2} with {3} parameters.", this.CallingProgram, this.CalledProgram, this.Line, this.ParamCount);
          }
     }
}
