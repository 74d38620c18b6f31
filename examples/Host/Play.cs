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
            return EngineHost.RunUntil(() => EngineHost.IsLoaded("LevelLoader") && GameLevelLoader.SceneLoadDone);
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

        /// <summary>
        /// Steers the player's hole toward the nearest thing it can swallow: a hole of a lower level,
        /// else an item of its level or below.
        /// </summary>
        public static void SteerToPrey()
        {
            var player = ScoreViewModel.Instance.player;
            Vector3 best = Vector3.zero;
            float bestDistance = float.MaxValue;
            foreach (var hole in Object.FindObjectsOfType<PlayerController>())
            {
                if (hole != player && !hole.IsDead && hole.GetItemLevel() < player.GetItemLevel()) Consider(hole.transform.position, player, ref best, ref bestDistance);
            }
            foreach (var item in Object.FindObjectsOfType<ItemInfo>())
            {
                if (bestDistance == float.MaxValue && item.eatLevel <= player.GetItemLevel()) Consider(item.transform.position, player, ref best, ref bestDistance);
            }
            ReleaseJoystick();
            if (bestDistance < float.MaxValue) HoldJoystickToward(best - player.transform.position);
        }

        static void Consider(Vector3 position, PlayerController player, ref Vector3 best, ref float bestDistance)
        {
            float distance = (position - player.transform.position).sqrMagnitude;
            if (distance < bestDistance)
            {
                best = position;
                bestDistance = distance;
            }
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
