using System;
using System.Diagnostics;
using System.Globalization;

namespace TheDictionary
{
     /// <summary>
     /// One call edge seen from the calling side. Line and ParamCount are stored as given, with no
     /// range check, so zero or negative values pass through.
     /// </summary>
     [Serializable]
     [DebuggerStepThrough]
     public class ProgramsCalledByThisProgram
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

          public ProgramsCalledByThisProgram(String calledProgram, String callingProgram, int line, int paramCount)
          {
               this.CalledProgram = calledProgram;
               this.CallingProgram = callingProgram;
               this.Line = line;
               this.ParamCount = paramCount;
          }

          /// <summary>
          /// The sentence leads with CalledProgram, so the same edge reads in the opposite
          /// direction from ProgramsCallingThisProgram.
          /// </summary>
          public override String ToString()
          {
               // Current culture means the line and parameter numbers follow the user's digit
               // formatting, so this text should not be parsed back.
               return String.Format(CultureInfo.CurrentCulture, "{0} is called by {1} on line {2} with {3} parameters.", this.CalledProgram, this.CallingProgram, this.Line, this.ParamCount);
          }
     }
}
