/*
 * Holds a list of inclusive numeric ranges read from a text file and answers whether a value falls
 * in any of them. Each non-empty line is either "start-end" or one number, which becomes a range
 * from that number to itself. Because '-' separates the bounds, a line cannot express a negative
 * number. Any bad line stops the load; the ranges added before it stay in the list. Errors are
 * wrapped in an exception that names the file.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MelsaRia.Tools
{
    public class Range
    {
        public double Start;
        public double End;
    }

    /// <summary>
    /// Ranges may overlap. Exists returns at the first match, and an empty list matches nothing.
    /// </summary>
    public class RangeList : List<Range>
    {
        public RangeList() { }

        public bool Exists(string value)
        {
            bool exists = false;
            try
            {
                exists = Exists(Convert.ToDouble(value));
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Value {0} is not numeric", value), ex);
            }
            return exists;
        }

        /// <summary>
        /// Both bounds are inclusive: with the range 100-200, both 100 and 200 match and 200.5 does
        /// not.
        /// </summary>
        public bool Exists(double value)
        {
            bool exists = false;
            foreach (Range range in this)
            {
                if (value >= range.Start && value <= range.End)
                {
                    exists = true;
                    break;
                }
            }
            return exists;
        }

        public void LoadFile(string filename)
        {
            try
            {
                string[] lines = File.ReadAllLines(filename);
                int lineNum = 0;
                foreach (string line in lines)
                {
                    lineNum++;
                    if (!string.IsNullOrEmpty(line))
                    {
                        // "100-200" gives 100 to 200, and "150" gives 150 to 150. A
                        // whitespace-only line reaches Convert and fails.
                        string[] rangeParts = line.Split('-');
                        if (rangeParts.Length > 2)
                            throw new Exception(string.Format("Line {0}. Too many dashes. {1}", lineNum, line));

                        Range range = new Range();
                        try
                        {
                            range.Start = Convert.ToDouble(rangeParts[0]);
                            if (rangeParts.Length > 1)
                                range.End = Convert.ToDouble(rangeParts[1]);
                            else
                                range.End = range.Start;
                            // Thrown inside the inner try, so the catch below rewraps it under
                            // "Ranges must be numeric".
                            if (range.Start > range.End)
                                throw new Exception(string.Format("The start range {0} cannot be larger than the end range {1}", range.Start, range.End));

                            Add(range);
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(string.Format("Line {0}. Ranges must be numeric. {1}", lineNum, line), ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error loading " + filename, ex);
            }
        }
    }
}
