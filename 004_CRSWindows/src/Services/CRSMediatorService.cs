/*
 * Lets parts of the program communicate through string tokens without holding references to each
 * other. A token can carry a list of Action<object> callbacks, which Notify runs with one
 * argument. Separately, a token can carry a single Func<object>, which Send calls to return a
 * value. The two kinds live in separate dictionaries, so one token may name both.
 */
namespace com.fennozo.CRS.Windows.Services
{
    using System.Collections.Generic;
    using System;

    public class CRSMediatorService : ICRSMediatorService
    {
        /// <summary>
        /// Callback lists per token. A token stays in the dictionary even after Unsubscribe has
        /// emptied its list.
        /// </summary>
        private IDictionary<string, List<Action<object>>> _actionDictionary;
        private IDictionary<string, Func<object>> _functionDictionary;

        public CRSMediatorService()
        {
            _actionDictionary = new Dictionary<string, List<Action<object>>>();
            _functionDictionary = new Dictionary<string, Func<object>>();
        }

        #region ICRSMediatorService Methods

        public void Subscribe(string token, Action<object> callback)
        {
            if (_actionDictionary.ContainsKey(token))
            {
                var isMethodAlreadyAdded = false;

                //Only add the method if is not yet added
                foreach (var registeredCallback in _actionDictionary[token])
                {
                    // Compares the string form of the callback's method, not its target object. So
                    // the same method on a second instance counts as a duplicate and is not added.
                    isMethodAlreadyAdded = registeredCallback.Method.ToString() == callback.Method.ToString();
                    if (isMethodAlreadyAdded)
                    {
                        break;
                    }
                }
                if(!isMethodAlreadyAdded)
                {
                    _actionDictionary[token].Add(callback);
                }
            }
            else
            {
                _actionDictionary.Add(token, new List<Action<object>>() { callback });
            }
        }

        public void Unsubscribe(string token, Action<object> callback)
        {
            if (_actionDictionary.ContainsKey(token))
            {
                // Uses delegate equality, so both target and method must match for removal. A
                // callback that is not in the list is ignored.
                _actionDictionary[token].Remove(callback);
            }
        }

        /// <summary>
        /// Replaces any function already registered under the token, so only the latest
        /// registration answers Send.
        /// </summary>
        public void Subscribe(string token, Func<object> callback)
        {
            Unsubscribe(token);
            _functionDictionary.Add(token, callback);
        }

        public void Unsubscribe(string token)
        {
            if (_functionDictionary.ContainsKey(token))
            {
                _functionDictionary.Remove(token);
            }
        }

        public object Send(string token)
        {
            if (_functionDictionary.ContainsKey(token))
            {
                return _functionDictionary[token].Invoke();
            }
            else
            {
                // There is no fallback value: an unregistered token throws
                // NotImplementedException.
                throw new NotImplementedException($"No callbacks subscribed for function '{token}'");
            }
        }

        public void Notify(string token, object args = null)
        {
            if (_actionDictionary.ContainsKey(token))
            {
                // Callbacks run in subscription order on the caller's thread. They must not
                // subscribe or unsubscribe on this token, because List<T> throws if it is changed
                // during the foreach.
                foreach (var method in _actionDictionary[token])
                {
                    method.Invoke(args);
                }
            }
        }
        #endregion
    }
}
