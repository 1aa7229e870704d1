// Stand-in for the game's .NET script host (ScriptHookVDotNet): not the game. It holds only what
// src/ and the NativeUI stand-in call, plus the host's side (RaiseTick, RaiseKeyDown, Game.Press)
// that example/ and the tests drive it with. Native calls and cleared tasks are written to standard
// output, one line each, in place of what the game would do.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace GTA
{
    public enum Control { Jump, Enter, PhoneLeft, PhoneRight, FrontendUp, FrontendDown, FrontendLeft, FrontendRight, FrontendAccept, FrontendCancel }

    public abstract class Script
    {
        public event EventHandler Tick;
        public event KeyEventHandler KeyDown;

        /// <summary>The game would run a frame here; the stand-in has nothing to wait for.</summary>
        public static void Yield() { }

        /// <summary>Host side: runs one frame, then forgets the controls pressed for it.</summary>
        public void RaiseTick() {
            try {
                Tick?.Invoke(this, EventArgs.Empty);
            } finally {
                Game.Pressed.Clear();
            }
        }

        /// <summary>Host side: the player pressed a key.</summary>
        public void RaiseKeyDown(Keys key) {
            KeyDown?.Invoke(this, new KeyEventArgs(key));
        }
    }

    public static class Game
    {
        internal static readonly HashSet<Control> Pressed = new HashSet<Control>();

        public static Player Player { get; } = new Player();

        /// <summary>Host side: the control counts as just pressed during the coming frame.</summary>
        public static void Press(Control control) {
            Pressed.Add(control);
        }

        public static bool IsControlJustPressed(int inputGroup, Control control) {
            return Pressed.Contains(control);
        }

        /// <summary>The on-screen keyboard: the next line of standard input, at most maxLength
        /// characters; null at its end.</summary>
        public static string GetUserInput(int maxLength) {
            string line = Console.In.ReadLine();
            return line != null && line.Length > maxLength ? line.Substring(0, maxLength) : line;
        }
    }

    public class Player
    {
        public Ped Character { get; } = new Ped();
    }

    public class Ped
    {
        public Tasks Task { get; }

        public Ped() {
            Task = new Tasks(this);
        }

        public override string ToString() {
            return "PlayerPed";
        }
    }

    public class Tasks
    {
        private readonly Ped _ped;

        internal Tasks(Ped ped) {
            _ped = ped;
        }

        public void ClearAllImmediately() {
            Console.WriteLine("CLEAR_PED_TASKS_IMMEDIATELY(" + _ped + ")");
        }
    }
}

namespace GTA.Native
{
    public enum Hash { TASK_PLAY_ANIM, HAS_ANIM_DICT_LOADED, REQUEST_ANIM_DICT }

    public class InputArgument
    {
        internal readonly object Value;

        private InputArgument(object value) {
            Value = value;
        }

        public static implicit operator InputArgument(Ped value) => new InputArgument(value);
        public static implicit operator InputArgument(string value) => new InputArgument(value);
        public static implicit operator InputArgument(int value) => new InputArgument(value);
        public static implicit operator InputArgument(float value) => new InputArgument(value);
        public static implicit operator InputArgument(bool value) => new InputArgument(value);

        public override string ToString() {
            return Convert.ToString(Value, CultureInfo.InvariantCulture);
        }
    }

    public static class Function
    {
        /// <summary>Dictionaries count as loaded once REQUEST_ANIM_DICT asked for them.</summary>
        private static readonly HashSet<string> RequestedDicts = new HashSet<string>();

        public static void Call(Hash hash, params InputArgument[] arguments) {
            Call<object>(hash, arguments);
        }

        public static T Call<T>(Hash hash, params InputArgument[] arguments) {
            Console.WriteLine(hash + "(" + string.Join(", ", arguments.Select(a => a.ToString())) + ")");
            if (hash == Hash.REQUEST_ANIM_DICT) RequestedDicts.Add((string) arguments[0].Value);
            if (hash == Hash.HAS_ANIM_DICT_LOADED) return (T)(object) RequestedDicts.Contains((string) arguments[0].Value);
            return default(T);
        }
    }
}
