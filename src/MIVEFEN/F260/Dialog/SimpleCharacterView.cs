/*
 * Shows a character's emote sprite in a UI Image at the sprite's own pixel size.
 */
using UnityEngine.UI;

namespace MIVEFEN.F260.Dialog
{
    public sealed class SimpleCharacterView : CharacterView
    {
        public Image character;

        public override void Display(Character ch, string emote)
        {
            character.sprite = ch.GetEmote(emote);
            character.SetNativeSize();
        }
    }
}
