/*
 * Runs delayed and repeating callbacks from the Update of a single persistent component, checked
 * against Time.time. Entries are matched by id, and ids need not be unique, so Reset and Remove
 * act on every entry that shares one. One-shot entries are collected during the pass and removed
 * after it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MIVEFEN.F260.Utils
{
    public class Timer : MonoBehaviour
    {
        /// <summary>
        /// One scheduled callback; interval is kept for one-shots as well, so Reset can restart
        /// their countdown.
        /// </summary>
        private class ActionDef
        {
            public string id;
            public float fireTime;
            public float interval;
            public bool repeat;
            public Action action;
        }

        /* @config: LoadSingleton */
        private static Timer _instance;

        private List<ActionDef> definedActions = new List<ActionDef>();
        private HashSet<ActionDef> actionsToRemove = new HashSet<ActionDef>();

        public static Timer Get()
        {
            if(_instance == null)
            {
                var go = new GameObject("__autocreated_timer");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<Timer>();
            }

            return _instance;
        }
        /* @config: /LoadSingleton */

        public void Schedule(string id, float inSeconds, Action action)
        {
            if(action == null)
            {
                return;
            }

            var def = new ActionDef();
            def.id = id;
            def.fireTime = Time.time + inSeconds;
            def.action = action;
            def.interval = inSeconds;
            def.repeat = false;

            definedActions.Add(def);
        }

        public void ScheduleRepeating(string id, float interval, Action action)
        {
            if(action == null)
            {
                return;
            }

            var def = new ActionDef();
            def.id = id;
            def.interval = interval;
            def.fireTime = Time.time + interval;
            def.action = action;
            def.repeat = true;

            definedActions.Add(def);
        }

        /// <summary>
        /// Restarts the countdown from now for each matching entry; a one-shot that has already
        /// fired is gone and is not affected.
        /// </summary>
        public void Reset(string id)
        {
            for(var i = 0; i < definedActions.Count; i++)
            {
                if(definedActions[i].id == id)
                {
                    definedActions[i].fireTime = Time.time + definedActions[i].interval;
                }
            }
        }

        public void Remove(string id)
        {
            definedActions.RemoveAll(a => a.id == id);
        }

        /// <summary>
        /// Time.time follows the time scale, so timers stop while the scale is zero. Each entry
        /// fires at most once per frame. Repeats are rescheduled from the current time: an interval
        /// of 2 that fires late at 2.03 fires next at 4.03.
        /// </summary>
        private void Update()
        {
            for(var i = 0; i < definedActions.Count; i++)
            {
                // Held apart from the list, which the callback may change through Remove.
                var def = definedActions[i];
                if(def.fireTime <= Time.time)
                {
                    def.action();
                    if (def.repeat)
                    {
                        def.fireTime = Time.time + def.interval;
                    }
                    else
                    {
                        actionsToRemove.Add(def);
                    }
                }
            }

            if(actionsToRemove.Count > 0)
            {
                // Removes the fired entries only, so entries sharing their id stay.
                definedActions.RemoveAll(a => actionsToRemove.Contains(a));
                actionsToRemove.Clear();
            }
        }
    }
}
