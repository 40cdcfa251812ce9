/*
 * Holds the player's direction, state and elapsed run time, and raises an event whenever direction
 * or state actually changes. The events start as empty lambdas, so they can be invoked without
 * null checks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TelriRen
{
    public class PlayerModel
    {
        public Action<PlayerDirection> OnPlayerDirectionChanged = a => { };
        public Action<PlayerState> OnPlayerStateChanged = a => { };

        public Action OnPlayerFinishedLevel = () => { };
        
        public float CurrentTime;


        private PlayerDirection _currentDirection;

        private PlayerState _currentState;

        public PlayerDirection CurrentDirection
        {
            get { return _currentDirection; }
            set
            {
                if (value == _currentDirection)
                    return;
                _currentDirection = value;
                OnPlayerDirectionChanged(_currentDirection);
            }
        }

        public PlayerState CurrentState
        {
            get { return _currentState; }
            set
            {
                // Setting the same value again raises nothing, which is why Invalidate exists.
                if (_currentState == value)
                    return;
                _currentState = value;
                OnPlayerStateChanged(_currentState);
            }
        }

        /// <summary>
        /// Raises both events unconditionally, so listeners pick up the current values.
        /// </summary>
        public void Invalidate()
        {
            OnPlayerDirectionChanged(_currentDirection);
            OnPlayerStateChanged(_currentState);
        }
    }
}
