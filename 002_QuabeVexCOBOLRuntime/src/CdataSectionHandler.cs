using System;
using System.Xml;
using System.Configuration;

namespace QuabeVex.COBOL.Runtime
{
    // ****************************************************************************
    // Native.COBOL.Tracing.CdataSectionHandler.cs
    // -------------
    //
    // This file contains the definition of a custom configuration handler for
    // the 'CDATA' section of an App.Config file.
    // 
    // This will allow us to read the '.traceConfig' section of the App.Config.
    // So that we may check at run-time to see if tracing is on or off.
    // 
    // ****************************************************************************
    public class CdataSectionHandler : ConfigurationSection
    {
        #region constants

        #endregion

        #region properties
        /// <summary>
        /// Stays null until DeserializeElement finds text with a '&gt;' followed by at least one
        /// more character.
        /// </summary>
        private string _cdata;
        public String Data
        {
            get
            {
                return _cdata;
            }
        }
        #endregion

        #region methods

        /// <summary>
        /// Returns an empty array rather than null when no data was read, so callers can iterate
        /// without a check.
        /// </summary>
        public string[] GetLines()
        {
            string[] arrSplitLines;

            if (_cdata != null)
            {
                // we are using the split method to break up the cdata
                string[] splitChr = { "\r\n", "\r", "\n" };
                // "\r\n" is listed first so a Windows line break splits once rather than leaving
                // an empty line between "\r" and "\n".
                arrSplitLines = _cdata.Split(splitChr, System.StringSplitOptions.None);
            }
            else
            {
                arrSplitLines = new string[0];
            }

            return arrSplitLines;
        }

        protected override void DeserializeElement(
            System.Xml.XmlReader reader,
            Boolean serializeCollectionKey)
        {
            string xmlString;

            xmlString = reader.ReadString();

            if (xmlString != null)
            {
                // Find the first ">" bracket (xml section start)
                Int32 startIndex = xmlString.IndexOf('>');

                // no start of section - not CDATA
                if (startIndex == -1 || startIndex + 1 == xmlString.Length)
                {
                    return;
                }

                // move start to start of data
                startIndex++;

                // find the end of cdata section (no endof section means it's invalid)
                Int32 endIndex;
                // Scans back for the last '<'; if none lies after the start, endIndex stops at
                // startIndex and the data is empty. For "<![CDATA[ab]]>", startIndex is 9 and
                // endIndex is 11, giving "ab".
                for (endIndex = xmlString.Length - 1; endIndex > startIndex; endIndex--)
                {
                    if (xmlString[endIndex] == '<')
                    {
                        break;
                    }
                }
                _cdata = xmlString.Substring(startIndex, endIndex - startIndex);
            }
        }
        #endregion
    }
}
