/*
 * Holds, for one named field, a set of usage flags that callers set through properties, and turns
 * them into a one-line report. ToString pads or cuts the name to a 35-character column, then
 * passes the text through GetMsg once per flag for five of them. GetMsg appends that flag's word
 * and puts "not" before it when the flag is false. Executed, Undefined and Called are stored but
 * ToString never prints them.
 */
namespace IdentifyUnreferencedDbFields
{
    using System;

    using TheDictionary;
    using Ixnovel.Dictionary;

    public class FieldUsed
    {
        private string name;
        private Boolean modified;
        private Boolean referenced;
        private Boolean defined;
        private Boolean qualified;
        private Boolean tested;
        private Boolean executed;
        private Boolean undefined;
        private Boolean called;

        public String Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public Boolean Modified
        {
            get { return this.modified; }
            set { this.modified = value; }
        }
        public Boolean Referenced
        {
            get { return this.referenced; }
            set { this.referenced = value; }
        }

        public Boolean Defined
        {
            get { return this.defined; }
            set { this.defined = value; }
        }

        public Boolean Qualified
        {
            get { return this.qualified; }
            set { this.qualified = value; }
        }
        public Boolean Tested
        {
            get { return this.tested; }
            set { this.tested = value; }
        }


        public Boolean Executed
        {
            get { return this.executed; }
            set { this.executed = value; }
        }

        public Boolean Undefined 
        {
            get { return this.undefined; }
            set { this.undefined = value; }
        }

        public Boolean Called
        {
            get { return this.called; }
            set { this.called = value; }
        }

        public FieldUsed(String name)
        {
            this.Name = name;
        }
        public override string ToString()
        {
            // The name is followed by 34 spaces and then cut to 35 characters, so a short name
            // gets padded to that width and a name longer than 35 is truncated.
            String text = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}                                  ", this.Name).Substring(0,35);
            text = FieldUsed.GetMsg(this.Modified, text, "modified,");
            text = FieldUsed.GetMsg(this.Referenced, text, "referenced,");
            text = FieldUsed.GetMsg(this.Defined, text, "defined,");
            text = FieldUsed.GetMsg(this.Qualified, text, "qualified,");
            text = FieldUsed.GetMsg(this.Tested, text, "tested");
           
            return text;
         }

        /// <summary>
        /// msg is the text built up so far and text is the word to add. With flag false and word
        /// "modified,", "ABC" becomes "ABC not  modified,", with two spaces before the word.
        /// </summary>
        private static String GetMsg(Boolean flag, String msg, String text)
        {
            if (!flag)
            {
                msg = string.Format("{0} not ", msg);
            }
            msg = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} {1}", msg, text);
            return msg;
        }
    }
}
