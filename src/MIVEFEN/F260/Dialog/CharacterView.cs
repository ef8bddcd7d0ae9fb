/*
 * Base component that shows one character with a named emote.
 */
using UnityEngine;

namespace MIVEFEN.F260.Dialog
{
    public abstract class CharacterView : MonoBehaviour
    {
        public abstract void Display(Character ch, string emoteId);
    }
}
