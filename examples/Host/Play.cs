// The player's hands: buttons and fields of the menus reached through the binding paths that their
// views use, and the joystick of a round.
using Dravetix.DataBinding;
using UnityEngine;

namespace Host
{
    public static class Play
    {
        /// <summary>Runs frames for the given seconds of game time (3 frames by default).</summary>
        public static void Wait(float seconds = 0.1f)
        {
            EngineHost.RunFor(seconds);
        }

        /// <summary>Presses a button bound to a command ("Source.Command"); false if it is disabled.</summary>
        public static bool Press(string path)
        {
            var command = (ICommand)Read(path);
            if (!command.CanExecute()) return false;
            command.Execute();
            Wait();
            return true;
        }

        /// <summary>Sets a bound property from a view, through a binding on its path.</summary>
        public static void Enter(string path, object value)
        {
            var view = new View { Value = value };
            var binding = new Binding(path, view, "Value", Binding.BindingMode.OneWayToSource);
            binding.Bind();
            binding.Unbind();
            Wait();
        }

        /// <summary>Reads a bound property as a view does.</summary>
        public static object Read(string path)
        {
            var view = new View();
            var binding = new Binding(path, view, "Value", Binding.BindingMode.OneWay);
            binding.Bind();
            binding.Unbind();
            return view.Value;
        }

        /// <summary>
        /// Starts a round from the main menu as the player does: the mode's button, a power-up in
        /// the picker (or none), the start button; then waits for the level to load.
        /// </summary>
        public static bool StartRound(string modeCommand, string powerUpCommand = null)
        {
            if (!Press("MainMenuViewModel." + modeCommand)) return false;
            if (powerUpCommand != null) Press("MainMenuViewModel." + powerUpCommand);
            Press("MainMenuViewModel.StartGame");
            return EngineHost.RunUntil(() => GameLevelLoader.SceneLoadDone);
        }

        /// <summary>
        /// Puts a finger on the round's joystick and pushes it so that the player's hole heads the
        /// given way in the city, as the player steers by what the hole's camera shows; then keeps
        /// it there.
        /// </summary>
        public static void HoldJoystickToward(Vector3 worldDirection)
        {
            var hole = ScoreViewModel.Instance.player.transform;
            float x = Vector3.Dot(worldDirection, hole.right), y = Vector3.Dot(worldDirection, hole.forward);
            HoldJoystick(new Vector2(x, y));
        }

        /// <summary>Puts a finger on the round's joystick and pushes it the given way, then keeps it there.</summary>
        public static void HoldJoystick(Vector2 direction)
        {
            var joystick = Object.FindObjectOfType<JoystickBinder>().gameObject;
            EngineHost.PointerDown(joystick, Vector2.zero);
            EngineHost.Drag(joystick, direction * 100);
        }

        public static void ReleaseJoystick()
        {
            var joystick = Object.FindObjectOfType<JoystickBinder>().gameObject;
            EngineHost.PointerUp(joystick, Vector2.zero);
        }

        class View
        {
            public object Value { get; set; }
        }
    }
}
