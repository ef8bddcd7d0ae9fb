/*
 * Holds a parsed dialog: characters keyed by id and lines in file order, filled by parsers and
 * read by DialogController.
 */
using System.Collections.Generic;
using MIVEFEN.F260.Exceptions;
using UnityEngine;

namespace MIVEFEN.F260.Dialog
{
    public class Dialog : IDialog
    {
        protected Dictionary<string, Character> characters;
        protected List<DialogLine> lines;

        public Dialog()
        {
            characters = new Dictionary<string, Character>();
            lines = new List<DialogLine>();
        }

        /// <summary>
        /// Returns the stored list itself, so changes made by callers show in this dialog.
        /// </summary>
        public virtual IList<DialogLine> GetLines()
        {
            return lines;
        }

        public virtual Dictionary<string, Character> GetCharacters()
        {
            return characters;
        }

        /// <summary>
        /// Ignores null with a warning; a character whose id already exists replaces the earlier
        /// one.
        /// </summary>
        public virtual void AddCharacter(Character ch)
        {
            if(ch == null)
            {
                Debug.LogWarning("Tried to add null character!");
                return;
            }

            if(characters == null)
            {
                characters = new Dictionary<string, Character>();
            }

            characters[ch.id] = ch;
        }

        /// <summary>
        /// Null lines are dropped without a warning; others are appended, keeping parse order.
        /// </summary>
        public virtual void AddLine<T>(T line) where T : DialogLine
        {
            if(line == null)
            {
                return;
            }

            if(lines == null)
            {
                lines = new List<DialogLine>();
            }

            lines.Add(line);
        }
    }
}
