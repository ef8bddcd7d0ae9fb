using System.Collections.Generic;
using UnityEngine;

namespace MIVEFEN.Test
{
    /// <summary>
    /// Held inactive in a room scene for DebugGameLoader.PlayHO; activating its object starts the
    /// room's hidden-object game, named after the scene, with no required items.
    /// </summary>
    public class DummyGameStarter : MonoBehaviour
    {
        public int hints = 3;
        public int itemsToFind = 10;

        void OnEnable()
        {
            HOGame.Setup(hints, new List<string>(), itemsToFind);
            HOGame.StartGame(gameObject.scene.name);
        }
    }
}
