/*
 * UI Text whose content comes from a key looked up in one static table, shared by all instances
 * and read from an XML TextAsset under Resources/Locale. The table is read on first use and again
 * after localeFile changes. FireRefreshAll then redraws every enabled instance through the
 * refreshAll event. Each instance joins that event on enable, with ForceRefresh in play mode or
 * EditorRefresh in the editor.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Xml;
using System.Text.RegularExpressions;

namespace MIVEFEN.F260.i18n
{
    public class LocalizedText : Text
    {
        public const string LOCALE_DIR = "Locale";
        static Dictionary<string, string> _localization;
        static Dictionary<string, string> localization
        {
            get
            {
                if (_localization == null)
                {
                    _localization = new Dictionary<string, string>();
                }
                return _localization;
            }
        }

        private static bool initialized;
        private static bool localeChanged;
        /// <summary>
        /// Setting this field directly skips the change flag; only the localeFile property makes
        /// the next lookup reread the table.
        /// </summary>
        public static string _localeFile;

        public static string localeFile
        {
            get
            {
                return _localeFile;
            }
            set
            {
                if (_localeFile != value)
                    localeChanged = true;
                _localeFile = value;
            }
        }

        [SerializeField]
        private string _key;

        /// <summary>
        /// Keeps only letters, digits and underscores, so "menu.play btn" becomes "menuplaybtn",
        /// and null becomes empty. Values set in the inspector go straight to _key and are not
        /// filtered.
        /// </summary>
        public string key
        {
            get
            {
                return _key;
            }

            set
            {
                _key = value != null ? Regex.Replace(value, "[^a-zA-Z0-9_]*", string.Empty) : string.Empty;
            }
        }

        /// <summary>
        /// Returns an empty string for a missing key, without a warning.
        /// </summary>
        public static string GetKey(string key)
        {
            if (!initialized || localeChanged)
                ReadLocale();
            if (localization.ContainsKey(key))
                return localization[key];
            else
                return string.Empty;
        }

        private static event Action refreshAll;

        /// <summary>
        /// After localeFile changes, the first handler rereads the table and the rest reuse it.
        /// </summary>
        public static void FireRefreshAll()
        {
            if(refreshAll != null)
            {
                refreshAll();
            }
        }

        /// <summary>
        /// Always rereads the table, so edits to the file show in the editor.
        /// </summary>
        void EditorRefresh()
        {
            ReadLocale();
            text = localizedText;
            SetAllDirty();
            SetVerticesDirty();
            SetMaterialDirty();
            cachedTextGenerator.Invalidate();
            Canvas.ForceUpdateCanvases();
        }

        public static void SaveLocalizations()
        {
            if (!initialized)
                ReadLocale();
        }

        public void ForceRefresh()
        {
            // Reads the table once per session, and again after the file name changes.
            if (!initialized || localeChanged)
                ReadLocale();
            text = localizedText;
            // Marking the graphic dirty, clearing the cached text generator and forcing a canvas
            // update make the new text show in the same frame.
            SetAllDirty();
            SetVerticesDirty();
            SetMaterialDirty();
            cachedTextGenerator.Invalidate();
            Canvas.ForceUpdateCanvases();
        }

        [ExecuteInEditMode]
        protected override void OnEnable()
        {
            
            // Removing the handler before adding it keeps repeated enables from subscribing twice.
            if (Application.isPlaying)
            {
                refreshAll -= ForceRefresh;
                refreshAll += ForceRefresh;
                ForceRefresh();
            }
            else
            {
                refreshAll -= EditorRefresh;
                refreshAll += EditorRefresh;
                EditorRefresh();
            }

            base.OnEnable();
        }

        [ExecuteInEditMode]
        protected override void OnDisable()
        {
            if (!Application.isPlaying)
            {
                refreshAll -= EditorRefresh;
            }
            else
            {
                refreshAll -= ForceRefresh;
            }

            base.OnDisable();
        }

        /// <summary>
        /// Merges into the existing table without clearing it: keys in the new file replace old
        /// values, and keys it lacks keep theirs. Only direct string children of the root resources
        /// element count; for example, &lt;string name="play"&gt;Play&lt;/string&gt; sets play to
        /// Play. A missing asset leaves the table as it is but still marks it as read.
        /// </summary>
        public static void ReadLocale()
        {
            if (string.IsNullOrEmpty(localeFile))
                localeFile = "defaultLocale";
            TextAsset localeAsset = Resources.Load<TextAsset>(LOCALE_DIR + "/" + localeFile);
            if (localeAsset != null)
            {
                var doc = new XmlDocument();
                // Disables resolving external resources, such as DTDs, that the XML references.
                doc.XmlResolver = null;
                doc.LoadXml(localeAsset.text);
                var resourcesNode = doc["resources"];
                if (resourcesNode.HasChildNodes)
                {
                    for (int i = 0; i < resourcesNode.ChildNodes.Count; i++)
                    {
                        if (resourcesNode.ChildNodes[i].Name == "string")
                        {
                            localization[resourcesNode.ChildNodes[i].Attributes["name"].Value] = resourcesNode.ChildNodes[i].InnerText;
                        }
                    }
                }
            }
            initialized = true;
            localeChanged = false;
        }

        public string localizedText
        {

            get
            {
                if (!initialized || localeChanged) ReadLocale();
                if (!string.IsNullOrEmpty(key) && localization.ContainsKey(key))
                {
                    return localization[key];
                }
                else
                {
                    Debug.LogWarning("No key " + key + " in localizations, or key null!");
                    return string.Empty;
                }
            }
            // Writes only to the in-memory table, so every instance with this key shows the value
            // on its next refresh. A later read of a file that contains the key overwrites it.
            set
            {
                if (!initialized) ReadLocale();
                localization[key] = value;
            }
        }
    }
}
