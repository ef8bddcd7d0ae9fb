/*
 * Builds a tab-separated dialog with items, named by the id plus the current language, e.g.
 * "intro" with "pl" gives "intro_pl"; the items parser is added before the default parser.
 */
using MIVEFEN.F260.Dialog;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public static class DialogStarter
{
    public static IDialog Create(string id)
    {
        id = id + "_" + Settings.language;
        return new DialogBuilder(id)
            .Prepare<DialogWithItems>()
            .SetSeparator('\t')
            .AddParser(new DialogItemParser())
            .AddParser(new DefaultDialogParser())
            .Build<DialogLine>();
    }
}
