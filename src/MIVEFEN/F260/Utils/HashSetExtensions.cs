using System.Collections.Generic;
using System.Linq;

namespace MIVEFEN.F260.Utils
{
    public static class HashSetExtensions
    {
        /// <summary>
        /// Removes a random element and returns it; default(T) when the set is empty.
        /// </summary>
        public static T TakeRandom<T>(this HashSet<T> set)
        {
            if (set.Count == 0)
            {
                return default(T);
            }
            T item = set.ElementAt(UnityEngine.Random.Range(0, set.Count));
            set.Remove(item);
            return item;
        }
    }
}
