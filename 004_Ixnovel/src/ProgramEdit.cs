namespace Ixnovel
{
    /// <summary>
    /// A program in a program-usage tree: the source to open (Name) at Line with Hilite selected,
    /// the program whose callers or callees are listed below it (ThisProgram) and the program at the
    /// other end of the call (OtherProgram, empty for a program listed by its name).
    /// </summary>
    public class ProgramEdit
    {
        public string Name { get; }
        public int Line { get; }
        public string Hilite { get; }
        public string ThisProgram { get; }
        public string OtherProgram { get; }

        public ProgramEdit(string name, int line, string hilite, string thisProgram, string otherProgram)
        {
            Name = name;
            Line = line;
            Hilite = hilite;
            ThisProgram = thisProgram;
            OtherProgram = otherProgram;
        }
    }
}
