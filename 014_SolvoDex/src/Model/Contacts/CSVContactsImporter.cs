/*
 * Reads separated text from Reader into rows of string fields, then maps three chosen column
 * indices to first name, last name and email. Callers set Reader, call Parse, and then read
 * Preview or call GetContacts, which throws until a Parse has run to the end without cancel. Parse
 * fills data, can pick the columns from header names, and rebuilds preview. Changing a column
 * index or HasHeader afterwards rebuilds preview from the stored rows without reading again.
 * Progress is raised through ProgressChanged while reading, and CancelParsing stops the loop
 * between records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppDataWrapperNS;
using SolvoDex.Utils;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;

namespace SolvoDex.Model.Contacts
{
    public class CSVContactsImporter : IContactsImporter
    {
        /// <summary>
        /// Every record read, header row included; rows can differ in length, so each column lookup
        /// checks bounds.
        /// </summary>
        private IList<string[]> data;
        /// <summary>
        /// Three strings per data row, in the order first name, last name, email; replaced by a new
        /// list on each rebuild.
        /// </summary>
        private IList<string[]> preview;
        /// <summary>
        /// Set only by a Parse that finishes without cancel; while it is false, GetContacts throws
        /// and CalculatePreview builds nothing.
        /// </summary>
        private bool parsed = false;
        private char separator = ',';
        /// <summary>
        /// Column indices, despite the Row names; by default first and last name both read column 0
        /// and email reads column 1.
        /// </summary>
        private int firstNameRow = 0;
        private int lastNameRow = 0;
        private int emailRow = 1;
        private bool hasHeader = true;
        private bool autoSelectCols = false;
        private bool cancelParsing = false;
        /// <summary>
        /// Counts characters taken in ParseNextElement, not bytes, and feeds the progress
        /// percentage.
        /// </summary>
        private long bytesReaded = 0;
        private int lastReportedProgress = 0;

        public event ProgressChangedEventHandler ProgressChanged;
        private object cancelParsingLock = new object();
         
        public CSVContactsImporter()
        {
            data = new List<string[]>();
            preview = new List<string[]>();
        }

        public bool AutoSelectCols
        {
            get
            {
                lock (cancelParsingLock)
                {
                    return autoSelectCols;
                }
            }
            set
            {
                lock (cancelParsingLock)
                {
                    autoSelectCols = value;
                }
            }
        }

        public bool CancelParsing
        {
            get
            {
                return cancelParsing;
            }
            set
            {
                cancelParsing = value;
            }
        }

        public TextReader Reader { get; set; }

        public char Separator
        {
            get
            {
                return separator;
            }
            set
            {
                if (separator != value)
                {
                    separator = value;
                    // After a parse, a new separator marks the data unparsed, so the preview is
                    // rebuilt empty and GetContacts throws until Parse runs again.
                    if (parsed == true)
                    {
                        parsed = false;
                        CalculatePreview();
                    }
                }
            }
        }

        public int FirstNameRow
        {
            get
            {
                return firstNameRow;
            }
            set
            {
                if (firstNameRow != value)
                {
                    firstNameRow = value;
                    CalculatePreview();
                }
            }
        }

        public int LastNameRow
        {
            get
            {
                return lastNameRow;
            }
            set
            {
                if (lastNameRow != value)
                {
                    lastNameRow = value;
                    CalculatePreview();
                }
            }
        }

        public int EmailRow
        {
            get
            {
                return emailRow;
            }
            set
            {
                if (emailRow != value)
                {
                    emailRow = value;
                    CalculatePreview();
                }
            }
        }

        public bool HasHeader
        {
            get
            {
                return hasHeader;
            }
            set
            {
                if (hasHeader != value)
                {
                    hasHeader = value;
                    CalculatePreview();
                }
            }
        }

        public string[] Header
        {
            get
            {
                // Only the first stored row, and only while HasHeader is true; null otherwise,
                // including before any row is read.
                if (data.Count > 0 && HasHeader == true)
                {
                    return data[0];
                }
                return null;
            }
        }

        public IEnumerable<string[]> Data
        {
            get
            {
                return data;
            }
        }

        public IEnumerable<string[]> Preview
        {
            get
            {
                return preview;
            }
        }

        public IEnumerable<HeleniContactWrapper> GetContacts()
        {
            if (parsed == false)
            {
                throw new Exception("Trying to get contacts from not yet parsed CSV document");
            }
            List<HeleniContactWrapper> contacts = new List<HeleniContactWrapper>();
            // Starts at 1 when there is a header so the header row never becomes a contact.
            int i = 0;
            if (HasHeader == true)
            {
                i++;
            }
            for (; i < data.Count; i++)
            {
                // A column past the end of a short row gives an empty string instead of throwing.
                string firstName = FirstNameRow < data[i].Length ? data[i][FirstNameRow] : string.Empty;
                string lastName = LastNameRow < data[i].Length ? data[i][LastNameRow] : string.Empty;
                string email = EmailRow < data[i].Length ? data[i][EmailRow] : string.Empty;
                // Rows whose email cell fails isEmail are dropped, so there can be fewer contacts
                // than rows.
                if (ViewModel.ValidationUtils.isEmail(email) == true)
                {
                    HeleniContactWrapper contact = new HeleniContactWrapper("0", string.Empty, email, firstName, lastName);
                    contacts.Add(contact);
                }
            }

            return contacts;
        }

        /// <summary>
        /// totalSize is the expected input length used only for progress; with 0 no progress is
        /// reported. Returns false with no Reader or on any exception, and true on cancel even
        /// though nothing is marked parsed. Rows from an earlier call are discarded before reading.
        /// </summary>
        public bool Parse(long totalSize = 0)
        {
            if (Reader == null)
            {
                return false;
            }
            bool result = true;
            bytesReaded = 0;
            lastReportedProgress = 0;
            data.Clear();
            try
            {
                while (CancelParsing == false && Reader.Peek() >= 0)
                {
                    List<string> list = new List<string>();
                    if (totalSize != 0)
                    {
                        // Percent of totalSize read before this record, truncated: 25 of 1000
                        // characters gives 2.
                        int progress = (int)((float)bytesReaded / (float)totalSize * 100d);
                        // Reports only when the percent has grown by at least 2 since the last
                        // report, so from 0 the first event comes at 2.
                        if (progress - lastReportedProgress > 1)
                        {
                            lastReportedProgress = progress;
                            OnProgressChanged(new ProgressChangedEventArgs(progress, null));
                        }
                    }

                    bool endOfLine = false;
                    // Collects fields until ParseNextElement signals end of record or input ends;
                    // a blank line gives a one-field row holding an empty string.
                    while (Reader.Peek() >= 0 && endOfLine == false)
                    {
                        list.Add(ParseNextElement(Reader, out endOfLine));
                    }
                    data.Add(list.ToArray());
                }
                // On cancel the partly read rows stay in data, but columns and preview are left as
                // they were.
                if (CancelParsing == false)
                {
                    parsed = true;
                    AutoSelectColumns();
                    CalculatePreview();
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("--> Exception parsing CSV contacts file: " + e.Message);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Matches a header cell equal to "first name" or "last name", or one containing "email" or
        /// "e-mail", after ToLower; the first match in each loop wins. It writes the backing
        /// fields, which skips the per-property preview rebuild, and Parse rebuilds once
        /// afterwards.
        /// </summary>
        private void AutoSelectColumns()
        {
            if (autoSelectCols == true && Header != null)
            {
                // Header is null when HasHeader is false, so detection is skipped on a file
                // without a header row.
                for (int j = 0; j < Header.Count(); j++)
                {
                    string header = Header[j].ToLower();
                    if (header.Equals("first name") == true)
                    {
                        firstNameRow = j; break;
                    }
                }

                for (int j = 0; j < Header.Count(); j++)
                {
                    string header = Header[j].ToLower();
                    if (header.Equals("last name") == true)
                    {
                        lastNameRow = j; break;
                    }
                }

                for (int j = 0; j < Header.Count(); j++)
                {
                    string header = Header[j].ToLower();
                    if (header.Contains("email") == true || header.Contains("e-mail") == true)
                    {
                        emailRow = j; break;
                    }
                }
            }
            // Cleared whether or not detection ran, so setting AutoSelectCols to true applies to
            // one Parse only.
            autoSelectCols = false;
        }

        /// <summary>
        /// Reads one field character by character and returns at a separator or newline that is not
        /// inside quotes; endOfRecord tells the caller this field closed its row. The opening quote
        /// is dropped, later quotes are kept, and a quote right after another quote removes one of
        /// the pair. For the input "a""b", the value grows to a", then a"" shrinks back to a", then
        /// becomes a"b and a"b", and the separator strips the final quote, returning a"b.
        /// </summary>
        private string ParseNextElement(TextReader reader, out bool endOfRecord)
        {
            string value = string.Empty;
            bool insideQuotes = false;
            // Quotes seen in this field, less two for each doubled pair; an even count means the
            // quotes are balanced, so a separator or newline may end the field.
            int numRepeatedQuotes = 0;
            char lastChar = ' ';
            char currentChar = ' ';
            char lastLastChar = ' ';
            endOfRecord = false;
            while (reader.Peek() >= 0 && endOfRecord == false)
            {
                currentChar = (char)reader.Read();
                bytesReaded++;

                if (currentChar == '"')
                {
                    if (insideQuotes == true)
                    {
                        value += currentChar;
                    }
                    insideQuotes = true;
                    numRepeatedQuotes++;
                    if (lastChar == '"' && value.Length > 1)
                    {
                        value = value.Remove(value.Length - 1);
                        numRepeatedQuotes -= 2;
                    }
                }
                else if (currentChar == Separator)
                {
                    if (insideQuotes == false || (insideQuotes == true && numRepeatedQuotes % 2 == 0))
                    {
                        if (insideQuotes == true)
                        {
                            // Drops the closing quote; the Length == 1 case covers an empty quoted
                            // field, where "" leaves a single quote in value.
                            if ((lastChar == '"' && lastLastChar != '"') || value.Length == 1)
                            {
                                value = value.Remove(value.Length - 1);
                            }
                        }
                        return value;
                    }
                    else
                    {
                        value += currentChar;
                    }
                }
                else if (currentChar == '\n')
                {
                    if (insideQuotes == true)
                    {
                        value += currentChar;
                        // Inside quotes a newline is kept, and it closes the record only right
                        // after a balanced closing quote, with or without a carriage return
                        // between them.
                        if (numRepeatedQuotes % 2 == 0 && (lastChar == '"' || (lastLastChar == '"' && lastChar == '\r')))
                        {
                            endOfRecord = true;
                        }
                    }
                    else
                    {
                        endOfRecord = true;
                        return value;
                    }
                }
                else if (currentChar == '\r')
                {
                    // Outside quotes a carriage return is discarded, so CRLF and LF line endings
                    // parse the same.
                    if (insideQuotes == true)
                    {
                        value += currentChar;
                    }
                }
                else
                {
                    value += currentChar;
                }

                lastLastChar = lastChar;
                lastChar = currentChar;
            }

            // Last() throws on an empty string, so each check first makes sure the field is not
            // empty.
            if (value.Length > 0 && value.Last<char>() == '\n')
            {
                value = value.Remove(value.Length - 1);
            }
            if (value.Length > 0 && value.Last<char>() == '\r')
            {
                value = value.Remove(value.Length - 1);
            }
            if (value.Length > 0 && value.Last<char>() == '"')
            {
                value = value.Remove(value.Length - 1);
            }

            return value;
        }

        /// <summary>
        /// Builds a fresh list each time, so a Preview obtained earlier keeps its old rows; unlike
        /// GetContacts it keeps rows whatever their email value.
        /// </summary>
        private void CalculatePreview()
        {
            preview = new List<string[]>();
            if (parsed != false)
            {
                int i = 0;
                if (HasHeader == true)
                {
                    i++;
                }
                for (; i < data.Count; i++)
                {
                    string firstName = FirstNameRow < data[i].Length ? data[i][FirstNameRow] : string.Empty;
                    string lastName = LastNameRow < data[i].Length ? data[i][LastNameRow] : string.Empty;
                    string email = EmailRow < data[i].Length ? data[i][EmailRow] : string.Empty;
                    string[] previewData = new string[3] { firstName, lastName, email };
                    preview.Add(previewData);
                }
            }
        }

        protected virtual void OnProgressChanged(ProgressChangedEventArgs e)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(this, e);
            }
        }
    }
}
