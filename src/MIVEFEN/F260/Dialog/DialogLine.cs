/*
 * Parses one tab-separated dialog row into id, character id, emote, side, title and message,
 * exposed as virtual read-only properties that subclasses may override.
 */
using System;
using MIVEFEN.F260.Exceptions;

namespace MIVEFEN.F260.Dialog
{
    public class DialogLine
    {
        public enum Side
        {
            Left, Right
        }

        private string _id;
        private string _ch_id;
        private string _ch_emote;
        private Side _side;
        private string _title;
        private string _message;

        private DialogLine() { }

        /**
         * line should contain the whole line or just overriden separated values as per ParserSettings
         */
        public DialogLine(string line, char separator = '\t') : this(line.Split(separator)) {}

        /// <summary>
        /// Needs at least six tokens and ignores any extra ones; too few raise a ParsingException
        /// that gives the count. The side must be exactly L or R, so "l" is rejected. A backslash
        /// followed by n in the message becomes a real line break.
        /// </summary>
        public DialogLine(params string[] tokens)
        {
            try
            {
                _id = tokens[0];
                _ch_id = tokens[1];
                _ch_emote = tokens[2];

                if ("L".Equals(tokens[3]))
                {
                    _side = Side.Left;
                }
                else if ("R".Equals(tokens[3]))
                {
                    _side = Side.Right;
                }
                else
                {
                    // Thrown inside the try but not caught by the IndexOutOfRangeException
                    // handler, so it reaches the caller unchanged.
                    throw new ParsingException("Error parsing dialog line: unknown side '" + tokens[3] + "'");
                }

                _title = tokens[4];
                _message = tokens[5].Replace("\\n", "\n");
            }
            catch (IndexOutOfRangeException)
            {
                throw new ParsingException("Error parsing dialog line: wrong number of columns: " + tokens.Length);
            }
        }

        public virtual string id { get { return _id; } }
        public virtual string character_id { get { return _ch_id; } }
        public virtual string character_emote { get { return _ch_emote; } }
        public virtual Side character_side { get { return _side; } }
        public virtual string title { get { return _title; } }
        public virtual string message { get { return _message; } }
    }
}
