/*
 * Handles the characters and lines sections for DialogBuilder, matching section names
 * case-insensitively.
 */
using System;
using MIVEFEN.F260.Dialog;
using UnityEngine;

namespace MIVEFEN.F260.Dialog
{
    public class DefaultDialogParser : IParser
    {

        public DefaultDialogParser()
        {
        }

        public bool SupportsSection(string section)
        {
            return "characters".Equals(section.ToLower()) || "lines".Equals(section.ToLower());
        }

        /// <summary>
        /// Rows in characters become Character objects, which also enter Character's static cache;
        /// rows in lines are built as T through its (string, char) constructor. Returning false for
        /// any other section lets the builder try its next parser.
        /// </summary>
        public bool ParseLine<T>(ParserSettings settings, string line) where T : DialogLine
        {
            if ("characters".Equals(settings.currentSection.ToLower()))
            {
                var ch = new Character(line, settings.currentSeparator);
                settings.dialog.AddCharacter(ch);
                Debug.Log("Added character: " + ch);

                return true;
            }
            else if ("lines".Equals(settings.currentSection.ToLower()))
            {
                var dialogLine = (T) Activator.CreateInstance(typeof(T), line, settings.currentSeparator);
                settings.dialog.AddLine(dialogLine);
                return true;
            }

            //nothing found checkout other section handlers
            return false;
        }
    }
}
