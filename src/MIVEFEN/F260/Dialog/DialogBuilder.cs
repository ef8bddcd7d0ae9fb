/*
 * Reads a text resource under Dialog/ line by line and hands each row to the registered parsers,
 * which fill an IDialog. The constructor sets the defaults: tab separator, empty section and a
 * plain Dialog. Prepare, AddParser and SetSeparator adjust these fluently, and Build does the
 * reading. Settings persist between calls, so a second Build adds to the same dialog and starts in
 * the last section.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using MIVEFEN.F260.Exceptions;

namespace MIVEFEN.F260.Dialog
{
    public class DialogBuilder
    {
        /// <summary>
        /// Matches a header such as "  [lines]" followed by a carriage return, and captures the
        /// text between the brackets without trimming it, so "[ lines ]" gives " lines ".
        /// </summary>
        protected static readonly Regex sectionRegex = new Regex(@"^\s*\[(.*)\]\s*$");

        private List<IParser> parserList;
        private ParserSettings settings;
        private string resFileName;

        public DialogBuilder(string dialogFileName)
        {
            parserList = new List<IParser>();
            resFileName = dialogFileName;

            settings = new ParserSettings();
            settings.currentSection = string.Empty;
            settings.dialog = new Dialog();
            settings.currentSeparator = '\t';
        }

        /// <summary>
        /// Replaces the dialog being filled, so it must come before Build.
        /// </summary>
        public DialogBuilder Prepare<T>() where T : IDialog, new()
        {
            settings.dialog = new T();
            return this;
        }

        public DialogBuilder AddParser(IParser parser)
        {
            parserList.Add(parser);
            return this;
        }

        public DialogBuilder SetSeparator(char separator)
        {
            settings.currentSeparator = separator;
            return this;
        }

        /// <summary>
        /// Blank lines are skipped and headers switch the section; rows before any header run under
        /// the empty section. Other rows lose their carriage returns and go to the parsers.
        /// </summary>
        public IDialog Build<T>() where T : DialogLine
        {
            string dialogPath = "Dialog/" + resFileName;
            TextAsset input = Resources.Load<TextAsset>(dialogPath);
            if (input == null)
                throw new MIVEFEN.F260.Exceptions.DataNotFoundException("dialog " + dialogPath + " not found");

            Debug.Log(resFileName);

            string[] parsedLines = input.text.Split(new char[] { '\n' });
            for (int i = 0; i < parsedLines.Length; i++)
            {
                if (string.IsNullOrEmpty(parsedLines[i].Trim()))
                    continue; //skip empty lines

                if (sectionRegex.IsMatch(parsedLines[i]))
                {
                    string section = sectionRegex.Match(parsedLines[i]).Groups[1].Value;
                    Debug.Log("parsing " + section);
                    settings.currentSection = section;
                }
                else
                {
                    ParseLine<T>(settings, parsedLines[i].Replace("\r", System.String.Empty));
                }
            }

            return settings.dialog;
        }

        /// <summary>
        /// Parsers are tried in the order they were added; the first that supports the section and
        /// returns true ends the search. A row that no parser takes is dropped silently.
        /// </summary>
        private void ParseLine<T>(ParserSettings settings, string line) where T : DialogLine
        {
            foreach (IParser parser in parserList)
            {
                if (parser.SupportsSection(settings.currentSection) && parser.ParseLine<T>(settings, line))
                    break; //line parsed
            }
        }
    }
}
