/*
 * Dialog view with a left and a right slot. Each line writes its message into textLine, shows the
 * title and character on the line's side and hides the other side. Every slot object is optional
 * and checked for null, but textLine must be set. Click handlers forward to the attached
 * controller unless the backlog panel is open, and EndDialog hides both the panel and the whole
 * view.
 */
using UnityEngine;
using MIVEFEN.F260.Dialog;
using System;
using UnityEngine.UI;

namespace MIVEFEN.F260.Dialog
{
    public class SimpleDialogView : DialogView
    {
        public GameObject titleLObj;
        public GameObject titleRObj;
        public GameObject charLObj;
        public GameObject charRObj;
        public Text titleL;
        public Text titleR;
        public CharacterView charL;
        public CharacterView charR;
        public Text textLine;
        /// <summary>
        /// While true, the next, previous and backlog handlers do nothing but warn.
        /// </summary>
        private bool backlogActive;
        public GameObject backlogGO;

        public override void DisplayLog(DialogLine[] line)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Any side that is not Left is drawn on the right. Characters are looked up through
        /// Character.Get, so they must already be in its cache; a null result is passed on to the
        /// CharacterView.
        /// </summary>
        public override void DisplayLine(DialogLine line)
        {
            textLine.text = line.message;
            if (DialogLine.Side.Left == line.character_side)
            {
                //activate left title
                if (titleLObj != null)
                {
                    titleLObj.SetActive(true);
                }

                if (titleL != null)
                {
                    titleL.text = line.title;
                }

                if (titleRObj != null)
                {
                    titleRObj.SetActive(false);
                }

                if(charLObj != null)
                {
                    charLObj.SetActive(true);
                }

                if (charL != null)
                {
                    charL.Display(Character.Get(line.character_id), line.character_emote);
                }

                if(charRObj != null)
                {
                    charRObj.SetActive(false);
                }
            }
            else //right
            {
                //activate right title
                if (titleRObj != null)
                {
                    titleRObj.SetActive(true);
                }

                if (titleR != null)
                {
                    titleR.text = line.title;
                }

                if (titleLObj != null)
                {
                    titleLObj.SetActive(false);
                }

                //activate right image
                if (charRObj != null)
                {
                    charRObj.SetActive(true);
                }

                if(charR != null)
                {
                    charR.Display(Character.Get(line.character_id), line.character_emote);
                }

                if(charLObj != null)
                {
                    charLObj.SetActive(false);
                }
            }
        }
        

        /// <summary>
        /// Reached through DialogController when the dialog ends or is skipped;
        /// DialogView.StartDialog turns the inactive object back on.
        /// </summary>
        public override void EndDialog()
        {
            backlogActive = false;
            if(backlogGO != null)
            {
                backlogGO.SetActive(false);
            }
            gameObject.SetActive(false);
        }

        /**
         * Calls DialogController to skip the dialog 
         */
        public override void Skip()
        {
            if(controller != null)
            {
                controller.Skip();
            }
        }

        /**
         * Calls DialogController to show next line if backlog is disabled
         */
        public void NextClickHandler()
        {
            if(!backlogActive && controller != null)
            {
                controller.NextLine();
            }
            else
            {
                Debug.LogWarning("No controller attached");
            }
        }

        /**
         * Calls DialogController to show previous line if backlog is disabled
         */
        public void PrevClickHandler()
        {
            if (!backlogActive && controller != null)
            {
                controller.PrevLine();
            }
            else
            {
                Debug.LogWarning("No controller attached");
            }
        }

        /**
         * Calls DialogController to show dialog backlog
         */
        public void BackClickHandler()
        {
            if (!backlogActive && controller != null)
            {
                controller.Backlog();
            }
            else
            {
                Debug.LogWarning("No controller attached");
            }
        }

        /// <summary>
        /// Hides the panel and reenables the next, previous and backlog handlers; backlogGO must be
        /// assigned here, unlike in EndDialog.
        /// </summary>
        public void CloseBacklogHandler()
        {
            backlogGO.SetActive(false);
            backlogActive = false;
        }
    }
}
