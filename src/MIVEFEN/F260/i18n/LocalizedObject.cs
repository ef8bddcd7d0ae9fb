/*
 * Keeps active only the objects whose langCode exactly equals Settings.language. It refreshes on
 * enable and stays registered with Settings until disabled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MIVEFEN.F260.i18n
{
    public class LocalizedObject : MonoBehaviour, IRefreshable
    {
        [System.Serializable]
        public class LOBJData
        {
            public string langCode;
            public GameObject obj;
        }

        /// <summary>
        /// An object listed under several codes ends in the state set by its last entry.
        /// </summary>
        public List<LOBJData> objects;

        void OnEnable()
        {
            Refresh();
            Settings.RegisterListener(this);
        }

        void OnDisable()
        {
            Settings.DeregisterListener(this);
        }

        public void Refresh()
        {
            objects.ForEach(ld => ld.obj.SetActive(ld.langCode == Settings.language));
        }
    }
}
