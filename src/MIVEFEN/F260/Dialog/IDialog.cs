/*
 * Dialog data contract holding ordered lines and string-keyed characters, with methods to add
 * either kind.
 */
namespace MIVEFEN.F260.Dialog
{
    using System.Collections;
    using System.Collections.Generic;

    using UnityEngine;

    public interface IDialog
    {
        IList<DialogLine> GetLines();
        Dictionary<string, Character> GetCharacters();
        void AddCharacter(Character character);
        void AddLine<T>(T line) where T : DialogLine;
    }
}
