/*
 * Base component for dialog display. Each instance registers itself by dialogViewId in a static
 * table and stays hidden until DialogController calls StartDialog.
 */
using MIVEFEN.F260.Dialog;
using UnityEngine;
using System.Collections.Generic;

namespace MIVEFEN.F260.Dialog
{
    public abstract class DialogView : MonoBehaviour
    {
        public static Dictionary<string, DialogView> existingDialogViews;

        public string dialogViewId;
        protected IDialogController controller;

        /// <summary>
        /// Warns when another live view already holds the id; a destroyed one compares equal to
        /// null in Unity and is replaced silently. The newest view always takes the entry.
        /// </summary>
        public virtual void Awake()
        {
            if(existingDialogViews == null)
            {
                existingDialogViews = new Dictionary<string, DialogView>();
            }

            if(existingDialogViews.ContainsKey(dialogViewId) && existingDialogViews[dialogViewId] != this && existingDialogViews[dialogViewId] != null)
            {
                Debug.LogWarning("You're loading the same DialogView multiple times!");
            }

            existingDialogViews[dialogViewId] = this;

            gameObject.SetActive(false);
        }

        public virtual void StartDialog()
        {
            gameObject.SetActive(true);
        }

        public abstract void DisplayLog(DialogLine[] lines);

        public abstract void DisplayLine(DialogLine line);

        /// <summary>
        /// Called by DialogController.StartDialog; derived views forward clicks through this
        /// reference.
        /// </summary>
        public virtual void AttachController(IDialogController controller)
        {
            this.controller = controller;
        }

        public abstract void EndDialog();

        public abstract void Skip();
    }
}
