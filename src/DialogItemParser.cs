/*
 * Parses the items section of a dialog file. Each line is split on commas, and every non-empty
 * entry is added to the dialog as an SCItem, with the entry used for both constructor arguments.
 */
using System;
using MIVEFEN.F260.Dialog;
using UnityEngine;
using UnityEngine.Assertions;

public class DialogItemParser : IParser
{
    public bool SupportsSection(string section)
    {
        return section.ToLower().Equals("items");
    }

    public bool ParseLine<T>(ParserSettings settings, string line) where T : DialogLine
    {
        // Section names match case-insensitively, as in SupportsSection, and lines from other
        // sections return false.
        if (!settings.currentSection.ToLower().Equals("items"))
            return false;

        var items = line.Split(',');

        // The dialog must implement IItemContainer, or any items line throws.
        if (settings.dialog is IItemContainer == false)
            throw new ArgumentException("DialogItemParser has to be used with a dialog implementing IItemContainer!");

        var d = settings.dialog as IItemContainer;

        for (int i = 0; i < items.Length; i++)
        {
            if (!string.IsNullOrEmpty(items[i]))
                d.AddItem(new SCItem(items[i], items[i]));
        }

        return true;
    }
}
