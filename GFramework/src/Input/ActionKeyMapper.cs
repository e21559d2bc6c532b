/*
 * Turns keyboard events into named actions, each bound to an ordered key sequence that fires once
 * every key of it has been pressed in order while held. _keysDict holds the sequences and
 * _actionState holds, for each action in progress, the index of the last key matched; the press
 * handler advances that index and the release handler drops it. Initialize must run before any
 * action can fire, since it subscribes both handlers to the game's keyboard events. Subscribers
 * get the action's name through ActionFired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GFramework.Base;

namespace GFramework.Input
{
    public class ActionKeyMapper
    {
        private Dictionary<string, Keys[]> _keysDict;
        /// <summary>
        /// Has entries only for actions whose first key is down; a missing entry means matching
        /// starts again at index 0.
        /// </summary>
        private Dictionary<string, int> _actionState;
       
        public event EventHandler<ActionEventArgs> ActionFired;
        private bool _enabled = true;

        public ActionKeyMapper()
        {
            _keysDict = new Dictionary<string, Keys[]>();
            _actionState = new Dictionary<string, int>();
        }
        public void Initialize()
        {
            GameManager.Instance.Keyboard.KeysDown += new EventHandler<KeyboarKeyEventArgs>(InputEventSender_keyboardKeyPressed);
            GameManager.Instance.Keyboard.KeysUp += new EventHandler<KeyboarKeyEventArgs>(InputEventSender_keyboardKeyReleased);
            
        }

        /// <summary>
        /// Stores or replaces the sequence under name; a sequence such as W, W returns false and
        /// leaves any earlier binding untouched.
        /// </summary>
        public bool AddAction(string name, params Keys[] keys)
        {
            //Return false if duplicate keys passed in params
            if (keys.Length != keys.Distinct().Count()) return false;
            _keysDict[name] = keys;
            return true;
        }

        void InputEventSender_keyboardKeyPressed(object o, KeyboarKeyEventArgs e)
        {
            if (!Enabled) return;
            // Only the first key in the event is matched; other keys reported in the same event
            // are ignored.
            var key = e.Keys.First();
            foreach (var entry in _keysDict)
            {

                if (_actionState.ContainsKey(entry.Key))
                {
                    int state = _actionState[entry.Key];
                    // A key that is neither the next nor a repeat of the last leaves progress
                    // unchanged: with LeftAlt held, pressing Q keeps EXIT1 at index 0 while EXIT2
                    // moves to 1 and fires.
                    int lastIndex = entry.Value.Length - 1;
                    // For EXIT1 (LeftAlt, X): LeftAlt sets index 0, X moves it to 1 and fires, and
                    // pressing X again while LeftAlt is held fires once more through this branch.
                    if (state == lastIndex && entry.Value[lastIndex] == key)
                    {
                        FireAction(entry.Key);
                    }
                    else if (state < lastIndex && entry.Value[state + 1] == key)
                    {
                        _actionState[entry.Key]++;
                        if (state + 1 == lastIndex) FireAction(entry.Key);
                    }
                }
                else
                {
                    // A single-key action fires here on its first press and later through the
                    // repeat branch.
                    if(entry.Value[0]== key)
                    {
                        _actionState[entry.Key]=0;
                        if (entry.Value.Length == 1) FireAction(entry.Key);
                    }
                }
                
            }

          
          
        }

        /// <summary>
        /// Releasing any key of a sequence pressed so far drops its progress, except the final
        /// key, so that pressing it again fires the action again.
        /// </summary>
        void InputEventSender_keyboardKeyReleased(object o, KeyboarKeyEventArgs e)
        {
            if (!Enabled) return;
            var key = e.Keys.First();
            foreach (var entry in _keysDict)
            {

                if (_actionState.ContainsKey(entry.Key))
                {
                    // Checks keys from 0 up to the smaller of the current index and the
                    // second-to-last position; for EXIT1 at index 1 only LeftAlt is checked.
                    for (int i = 0; i <= _actionState[entry.Key] && i < entry.Value.Length - 1; i++)
                    {
                        if (entry.Value[i] == key)
                        {
                            _actionState.Remove(entry.Key);
                            break;
                        }
                    }


                }
            }
           
        }

        public bool RemoveAction(string name)
        {
            if (_keysDict.ContainsKey(name))
            {
                // Only the binding is removed; an entry already in _actionState under this name
                // stays there.
                _keysDict.Remove(name);
                return true;
            }
            else return false;
        }

        void FireAction(string name)
        {
            // No args are created when nothing is subscribed.
            if(ActionFired!= null)
            {
                ActionEventArgs args = new ActionEventArgs(name);
                ActionFired(this,args);
            }
        }

        /// <summary>
        /// Binds four single-key movement actions and three exit actions, two of which need LeftAlt
        /// held before X or Q.
        /// </summary>
        public void AddDefaultActions()
        {
            AddAction(ActionNames.FORWARD, Keys.W);
            AddAction(ActionNames.BACKWARD, Keys.S);
            AddAction(ActionNames.STRAFERIGHT, Keys.D);
            AddAction(ActionNames.STRAFELEFT, Keys.A);
            AddAction(ActionNames.EXIT1, Keys.LeftAlt, Keys.X);
            AddAction(ActionNames.EXIT2, Keys.LeftAlt, Keys.Q);
            AddAction(ActionNames.EXIT3, Keys.Escape);
            
        }

       

        public bool Enabled
        {
            get {return _enabled;}
            set 
            {
                _enabled = value;
                // Disabling drops all progress, so after re-enabling each sequence must start
                // again from its first key.
                if (!_enabled) _actionState.Clear();
            }
        }


    }

    public class ActionEventArgs : EventArgs
    {
        public ActionEventArgs(string name )
        {
            ActionName = name;
        }
        public string ActionName { get; private set; }
        

    }
}
