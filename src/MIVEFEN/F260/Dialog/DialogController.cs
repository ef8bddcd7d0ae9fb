/*
 * Steps through the lines of an IDialog on an attached DialogView and runs a one-shot callback
 * when the dialog ends. A view must be attached with AttachView before StartDialog. StartDialog
 * then links the view back to this controller, and the view's handlers call NextLine, PrevLine and
 * Skip. currentLineIdx holds the index of the line on screen, or -1 when none is shown.
 */
using System;
using System.Collections.Generic;
using MIVEFEN.F260.Dialog;
using MIVEFEN.F260.Exceptions;
using UnityEngine;

namespace MIVEFEN.F260.Dialog
{
    public class DialogController : MonoBehaviour, IDialogController
    {
        /* @config: LoadSingleton */
        private static DialogController _instance;

        /// <summary>
        /// Creates a persistent object carrying this component on first access when none exists.
        /// </summary>
        public static DialogController instance
        {
            get
            {
                if (_instance == null)
                {
                    // Init a new instance.
                    var g = new GameObject("_autocreated_DialogController");
                    _instance = g.AddComponent<DialogController>();
                    // Make this object persist all scenes.
                    DontDestroyOnLoad(g);
                    DontDestroyOnLoad(_instance);
                }

                return _instance;
            }
        }
        /* @config: /LoadSingleton */

        private IList<DialogLine> lines;
        private int currentLineIdx;

        /// <summary>
        /// Runs once at the end of a dialog and is then cleared.
        /// </summary>
        private Action currentCallback;
        public void SetCallback(Action callback)
        {
            currentCallback = callback;
        }

        private DialogView view;

        /// <summary>
        /// An empty dialog ends at once: NextLine finds no line at index 0, closes the view and
        /// fires the callback.
        /// </summary>
        public void StartDialog(IDialog dialog)
        {
            lines = dialog.GetLines();
            currentLineIdx = -1;

            if(view != null)
            {
                view.AttachController(this);
                view.StartDialog();

                NextLine();
            }
            else
            {
                Debug.LogWarning("Dialog started, but no view has been attached, progress is impossible,");
            }
            
        }

        /// <summary>
        /// Ends the dialog at any point, in the same way NextLine ends it after the last line.
        /// </summary>
        public void Skip()
        {
            view.EndDialog();

            currentLineIdx = -1;

            if (currentCallback != null)
            {
                // Cleared before the call, so a callback that sets a new callback keeps it.
                var callbackTemp = currentCallback;
                currentCallback = null;

                callbackTemp.Invoke();
            }

            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// With three lines the index goes -1, 0, 1, 2; at 2 the test 3 &gt; 3 fails and the dialog
        /// ends.
        /// </summary>
        public void NextLine()
        {
            if(lines.Count > (currentLineIdx+1) )
            {
                view.DisplayLine(lines[++currentLineIdx]);
            }
            else
            {
                view.EndDialog();

                currentLineIdx = -1;

                if (currentCallback != null)
                {
                    var callbackTemp = currentCallback;
                    currentCallback = null;

                    callbackTemp.Invoke();
                }

                Resources.UnloadUnusedAssets();
            }
        }

        /// <summary>
        /// Does nothing on the first line or before any line is shown.
        /// </summary>
        public void PrevLine()
        {
            if(currentLineIdx > 0)
            {
                view.DisplayLine(lines[--currentLineIdx]);
            }
        }

        public void Backlog()
        {
            throw new NotImplementedException();
        }

        public void AttachView(DialogView view)
        {
            if(this.view != null)
            {
                Debug.LogWarning("Warning: will detach previous DialogView!");
            }
            this.view = view;
        }

        public bool isFirstLine()
        {
            return currentLineIdx == 0;
        }

        public bool isLastLine()
        {
            return currentLineIdx == lines.Count - 1;
        }
    }

    /// <summary>
    /// Mutable state shared between DialogBuilder and the parsers: the dialog being filled, the
    /// current section name and the column separator.
    /// </summary>
    public class ParserSettings
    {
        public IDialog dialog;

        public string currentSection;

        public char currentSeparator;
    }
}
