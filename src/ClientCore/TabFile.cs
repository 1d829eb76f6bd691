/*
 * Holds rows of tab-separated text as string arrays and answers typed lookups by row and column,
 * falling back to a caller-supplied default. The string constructor loads a whole text at once and
 * discards its first line. The empty constructor starts with no rows, which are then fed one at a
 * time by processOneLine, which appends, or by processOneLineEx, which keeps a single row at index
 * 0 and overwrites it. The binary overload of processOneLineEx reads length-prefixed UTF-8 fields
 * instead of text lines.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace ClientCore
{
    public class TabFile
    {
        /// <summary>
        /// One entry per kept line, in reading order; the row index used by the getters is the
        /// position in this list, so after the dropped first line, row 0 is the second line of the
        /// text.
        /// </summary>
        List<string[]> mRows;
        public TabFile(string txt)
        {
            StringReader reader = new StringReader(txt);

            mRows = new List<string[]>();

            string line = null;
            bool firstLine = true;

            // 逐行读取文件的原始数据
            while ((line = reader.ReadLine()) != null)
            {
                // The first line is discarded whatever it contains, even if it has tabs.
                if (firstLine)
                {
                    // 丢掉第一行
                    firstLine = false;
                }
                else
                {
                    // Lines with no tab are skipped, so a one-column line or a blank line never
                    // becomes a row: "a\tb" is kept, "a" is not.
                    if (line.Contains("\t"))
                    {
                        // Split keeps empty fields, so "a\t\tb" gives three entries with an empty
                        // middle and column indices stay aligned.
                        string[] lineArray = line.Split(new char[] { '\t' });
                        mRows.Add(lineArray);
                    }
                }

            }
        }

        public TabFile()
        {
            mRows = new List<string[]>();
        }

        /// <summary>
        /// Unlike the constructor, no header is skipped and no tab is required; only empty lines
        /// are left out. Returns true for every line read, empty ones included, and false only at
        /// end of input, so a caller loops until false.
        /// </summary>
        public bool processOneLine(StringReader reader)
        {
            string line = null;

            if ((line = reader.ReadLine()) != null)
            {
                if (line.Length > 0)
                {
                    string[] lineArray = line.Split(new char[] { '\t' });
                    mRows.Add(lineArray);
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same reading rule, but only one row is ever held: the first non-empty line creates row 0
        /// and each later one replaces it, so RowNum stays at 0 or 1.
        /// </summary>
        public bool processOneLineEx(StringReader reader)
        {
            string line = null;

            if ((line = reader.ReadLine()) != null)
            {
                if (line.Length > 0)
                {
                    string[] lineArray = line.Split(new char[] { '\t' });

                    if (mRows.Count <= 0)
                    {
                        mRows.Add(lineArray);
                    }
                    else
                    {
                        mRows[0] = lineArray;
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Reads one record: an Int32 field count, then for each field an Int32 byte length
        /// followed by that many UTF-8 bytes. Once row 0 exists its array is reused and written in
        /// place, so later records need no more fields than the first one had.
        /// </summary>
        public bool processOneLineEx(BinaryReader reader)
        {
            try
            {

                int row = reader.ReadInt32();

                string[] lineArray = null;

                if (mRows.Count <= 0)
                {
                    lineArray = new string[row];

                    mRows.Add(lineArray);
                }
                else
                {
                    lineArray = mRows[0];
                }

                for (int i = 0; i < row; i++)
                {
                    int stringLength = reader.ReadInt32();

                    byte[] stringBytes = reader.ReadBytes(stringLength);

                    lineArray[i] = Encoding.UTF8.GetString(stringBytes);
                }
                return true;
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
        }

        public string getString(int row, int col, string defaultValue)
        {
            // Both indices are range-checked against that row's own length, so rows of different
            // widths are fine and any miss returns defaultValue instead of throwing.
            if (row >= 0 && row < mRows.Count)
            {
                string[] lineArray = mRows[row];
                if (col >= 0 && col < lineArray.Length)
                {
                    return lineArray[col];
                }
            }
            return defaultValue;
        }

        public int getInteger(int row, int col, int defaultValue)
        {
            if (row >= 0 && row < mRows.Count)
            {
                string[] lineArray = mRows[row];
                if (col >= 0 && col < lineArray.Length)
                {
                    int o = 0;
                    // A field that is not a whole number, such as "12.5" or "", falls through to
                    // defaultValue; "12" returns 12.
                    if (int.TryParse(lineArray[col], out o))
                    {
                        return o;
                    }
                }
            }
            return defaultValue;
        }

        public float getFloat(int row, int col, float defaultValue)
        {
            if (row >= 0 && row < mRows.Count)
            {
                string[] lineArray = mRows[row];
                if (col >= 0 && col < lineArray.Length)
                {
                    float f = 0;
                    // Parsing follows the current culture's number format, so the decimal
                    // separator must match it; unparsable text gives defaultValue.
                    if (float.TryParse(lineArray[col], out f))
                    {
                        return f;
                    }
                }
            }
            return defaultValue;
        }

        // 配置表行数
        public int RowNum
        {
            get
            {
                // Counts only kept rows, not the dropped first line or skipped lines.
                return mRows.Count;
            }
        }
    }
}
