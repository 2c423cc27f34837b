/*
 * Pretty-prints XML and JSON text for display. Every method wraps its body in SmartInspect
 * EnterMethod and LeaveMethod, with the Leave call in a finally block, so the debug trace stays
 * paired on every return or exception. FormatXml parses the input and rewrites it indented through
 * an in-memory writer, and returns the input unchanged if that fails. FormatJson does not parse;
 * it scans characters, inserts line breaks and asks GetIndent for three spaces per nesting level.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Gurock.SmartInspect;


namespace myPortalSmartAddin.Helpers
{
    internal static class HttpResponseUtils
    {
        public static string FormatXml(string input, int indent)
        {
            SiAuto.Main.EnterMethod(Level.Debug, "FormatXml");

            try
            {
                MemoryStream mStream = new MemoryStream();
                // The writer encodes into the memory stream as UTF-16, and the reader below
                // decodes those bytes back into a string.
                XmlTextWriter writer = new XmlTextWriter(mStream, Encoding.Unicode);
                XmlDocument document = new XmlDocument();
                // A null resolver means loading the input does not fetch any external resource
                // that the XML refers to.
                document.XmlResolver = null;

                try
                {
                    // Load the XmlDocument with the XML.
                    document.LoadXml(input);

                    writer.Formatting = Formatting.Indented;
                    writer.Indentation = indent;

                    // Write the XML into a formatting XmlTextWriter
                    document.WriteContentTo(writer);
                    writer.Flush();
                    // The stream position is at the end after writing, which is why it is reset to
                    // 0 before reading.
                    mStream.Flush();

                    // Have to rewind the MemoryStream
                    //  in order to output
                    // it.  
                    mStream.Position = 0;

                    // Read MemoryStream contents into a StreamReader.
                    StreamReader sReader = new StreamReader(mStream);
                    
                    // Extract the text from the StreamReader.
                    return sReader.ReadToEnd();
                }
                catch (Exception ex)
                {
                    SiAuto.Main.LogException(ex);
                    // If the input is not well-formed XML, the exception is logged and the
                    // original text is returned, so callers always get something to display.
                    return input;
                }
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, "FormatXml");
            }
        }


        public static string FormatJson(string input)
        {
            SiAuto.Main.EnterMethod(Level.Debug, "FormatJson");

            try
            {
                string formattedJson = "";

                int identation = 0;

                bool valuesMode = true;

                // Trace for {"a":1,"b":[2]}: the output is "{", then "   \"a\":1,", "   \"b\":", "
                // [", "      2", "   ]" and "}" on successive lines, with every non-bracket,
                // non-comma character copied as value text.
                for (int i = 0; i < input.Length; i++)
                {
                    char ch = input[i];

                    switch (ch)
                    {
                        case '{':
                        case '[':
                            // At depth 0 no newline is added first, so the output does not begin
                            // with an empty line.
                            if (identation == 0)
                                formattedJson = formattedJson + GetIndent(identation) + ch; // first {
                            else
                                formattedJson = formattedJson + "\n" + GetIndent(identation) + ch;
                            identation = identation + 1;
                            valuesMode = true;
                            break;

                        case '}':
                        case ']':
                            // A closing bracket is indented one level less than its contents, and
                            // the depth is lowered after it is written.
                            formattedJson = formattedJson + "\n" + GetIndent(identation - 1) + ch;
                            identation = identation - 1;
                            valuesMode = true;
                            break;

                        // The comma stays at the end of its line, and setting valuesMode makes the
                        // next value character start a new line.
                        case ',':
                            formattedJson += ch;
                            valuesMode = true;
                            break;

                        default:

                            // valuesMode is true right after a bracket or comma, so only the first
                            // character of a run starts a new indented line, and the rest of the
                            // run stays on that line.
                            if (valuesMode)
                                formattedJson = formattedJson + "\n" + GetIndent(identation);

                            formattedJson += ch;

                            valuesMode = false;
                            break;
                    }
                }

                return formattedJson;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, "FormatJson");
            }
        }

        /// <summary>
        /// Builds three spaces per level, so an offset of 2 gives six spaces, and zero or a
        /// negative offset gives an empty string because the loop never runs.
        /// </summary>
        static string GetIndent(int offset)
        {
            SiAuto.Main.EnterMethod(Level.Debug, "GetIndent");

            try
            {
                string indent = "";

                for (int i = 0; i < offset; i++)
                    indent += "   ";

                return indent;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, "GetIndent");
            }

        }

    }
}
