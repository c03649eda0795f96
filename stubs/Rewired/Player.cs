// Stand-in for Rewired's Player: buttons and axes by action name that the host presses and sets (SetButton, SetAxis); GetButtonDown/Up hold for the one frame (Time.frameCount) where the change is first seen.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        private class ButtonState
        {
            public bool Raw;
            public bool PressedPending;
            public bool ReleasedPending;
            public bool Held;
            public bool Down;
            public bool Up;
        }

        private readonly Dictionary<string, ButtonState> buttons = new Dictionary<string, ButtonState>();
        private readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private int sampledFrame = -1;

        public readonly int id;
        public string name;
        public bool isPlaying = true;
        public readonly ControllerHelper controllers = new ControllerHelper();

        public Player(int id)
        {
            this.id = id;
            name = "Player" + id;
        }

        /// <summary>
        /// Unlike Rewired, which reads the player's assigned controllers, button state in this stub
        /// comes only from these calls.
        /// </summary>
        public void SetButton(string actionName, bool down)
        {
            Sample();
            ButtonState state = State(actionName);
            if (down && !state.Raw)
            {
                state.PressedPending = true;
            }
            else if (!down && state.Raw)
            {
                state.ReleasedPending = true;
            }
            state.Raw = down;
        }

        public void SetAxis(string actionName, float value)
        {
            axes[actionName] = value;
        }

        public bool GetButton(string actionName)
        {
            Sample();
            return State(actionName).Held;
        }

        public bool GetButtonDown(string actionName)
        {
            Sample();
            return State(actionName).Down;
        }

        public bool GetButtonUp(string actionName)
        {
            Sample();
            return State(actionName).Up;
        }

        public float GetAxis(string actionName)
        {
            float value;
            if (axes.TryGetValue(actionName, out value) && value != 0f)
            {
                return value;
            }
            return GetButton(actionName) ? 1f : 0f;
        }

        /// <summary>
        /// This stub returns the same value as GetAxis, whereas in Rewired the raw value skips the
        /// input behaviour's processing.
        /// </summary>
        public float GetAxisRaw(string actionName)
        {
            return GetAxis(actionName);
        }

        public Vector2 GetAxis2D(string xAxisActionName, string yAxisActionName)
        {
            return new Vector2(GetAxis(xAxisActionName), GetAxis(yAxisActionName));
        }

        internal void Sample()
        {
            int frame = Time.frameCount;
            if (sampledFrame == frame)
            {
                return;
            }
            sampledFrame = frame;
            foreach (ButtonState state in buttons.Values)
            {
                bool wasHeld = state.Held;
                state.Held = state.Raw || state.PressedPending;
                state.Down = state.Held && (!wasHeld || (state.PressedPending && state.ReleasedPending));
                state.Up = wasHeld && !state.Held;
                state.PressedPending = false;
                state.ReleasedPending = false;
            }
        }

        private ButtonState State(string actionName)
        {
            ButtonState state;
            if (!buttons.TryGetValue(actionName, out state))
            {
                state = new ButtonState();
                buttons[actionName] = state;
            }
            return state;
        }

        public class ControllerHelper
        {
            private readonly List<Joystick> joysticks = new List<Joystick>();

            public int joystickCount => joysticks.Count;
            public IList<Joystick> Joysticks => joysticks.AsReadOnly();

            public void AddController(Joystick joystick, bool removeFromOtherPlayers)
            {
                if (removeFromOtherPlayers)
                {
                    foreach (Player other in ReInput.players.AllPlayers)
                    {
                        other.controllers.RemoveController(joystick);
                    }
                }
                if (!joysticks.Contains(joystick))
                {
                    joysticks.Add(joystick);
                }
            }

            public void RemoveController(Joystick joystick)
            {
                joysticks.Remove(joystick);
            }
        }
    }
}
