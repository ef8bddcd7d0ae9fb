/*
 * Parses tab-separated character rows (id, image set, name, description) into Character objects
 * and serves their icon and emote sprites from Resources. Every constructed Character registers
 * itself by id in a static cache, which Get reads. Characters must therefore be built before views
 * look them up, for example when DialogBuilder parses a characters section. Sprites are loaded
 * lazily on first request and kept per instance.
 */
using System.Collections.Generic;
using MIVEFEN.F260.Exceptions;
using UnityEngine;

namespace MIVEFEN.F260.Dialog
{
    public class Character
    {
        /// <summary>
        /// Shared by all instances and filled by the constructor; a later character with the same
        /// id replaces the earlier entry.
        /// </summary>
        protected static Dictionary<string, Character> characters_cache;

        /// <summary>
        /// Returns its own dictionary keyed by id, but each constructor call also writes the static
        /// cache, so the result and Get see the same objects. With duplicate ids the last row wins.
        /// </summary>
        public static Dictionary<string, Character> LoadAll(string[] charDefs, char separator = '\t')
        {
            var retVal = new Dictionary<string, Character>();
            for(var i = 0; i< charDefs.Length; i++)
            {
                var ch = new Character(charDefs[i], separator);
                retVal[ch._id] = ch;
            }

            return retVal;
        }

        public static Character Get(string id)
        {
            if (characters_cache != null && characters_cache.ContainsKey(id))
                return characters_cache[id];
            else
                return null;
        }

        protected string _id;
        protected string _imgset_id;
        protected string _name;
        protected string _description;

        protected Sprite iconCache;
        protected Dictionary<string, Sprite> emotesCache;

        private Character() { }

        public Character(string line, char separator) : this(line.Split(separator)) { }

        /// <summary>
        /// Needs at least four tokens and ignores any extra ones. With fewer, the
        /// IndexOutOfRangeException becomes a ParsingException before the cache write, so a partial
        /// character is never registered. Example: "hero", "set1", "Hero", "Lead" gives id hero and
        /// image set set1.
        /// </summary>
        public Character(params string[] tokens)
        {
            if (characters_cache == null)
            {
                characters_cache = new Dictionary<string, Character>();
            }

            try
            {
                _id = tokens[0];
                _imgset_id = tokens[1];
                _name = tokens[2];
                _description = tokens[3];

                characters_cache[_id] = this;
            }
            catch (System.IndexOutOfRangeException)
            {
                throw new ParsingException("Error parsing character: wrong number of columns");
            }
        }

        public string id { get { return _id; } }
        public string name { get { return _name; } }
        public string description { get { return _description; } }
        
        /// <summary>
        /// Loads Dialog/Characters/&lt;image set&gt;/icon on the first call; if no sprite is found
        /// the cache stays null and the load is tried again on the next call.
        /// </summary>
        public virtual Sprite GetIcon()
        {
            if(iconCache == null)
            {
                iconCache = Resources.Load<Sprite>("Dialog/Characters/" + _imgset_id + "/icon");
            }

            return iconCache;
        }

        /// <summary>
        /// Fills the cache once from every sprite under Dialog/Characters/&lt;image set&gt;/emotes,
        /// keyed by sprite name. An empty folder leaves the cache empty, so it is reloaded on each
        /// call. Unknown ids throw DataNotFoundException.
        /// </summary>
        public virtual Sprite GetEmote(string id)
        {
            if(emotesCache == null)
            {
                emotesCache = new Dictionary<string, Sprite>();
            }

            if(emotesCache.Count == 0)
            {
                var sprites = Resources.LoadAll<Sprite>("Dialog/Characters/" + _imgset_id + "/emotes");
                for(var i = 0; i < sprites.Length; i++)
                {
                    emotesCache[sprites[i].name] = sprites[i];
                }
            }

            if (!emotesCache.ContainsKey(id))
            {
                throw new MIVEFEN.F260.Exceptions.DataNotFoundException("emote " + id + " not found for character " + this);
            }

            return emotesCache[id];
        }

        public override string ToString()
        {
            return string.Format("[{0}: image_set: {1}, name: {2}, description: {3}", _id, _imgset_id, _name, _description);
        }
    }
}
