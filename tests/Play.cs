using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using AngerManagementTemplate;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

// Every game test opens the one window under Xvfb: they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AngerManagementTemplate.Tests
{
    /// <summary>
    /// Runs a real Game1 as Program does and plays a script on the game's own thread: after each
    /// update the script goes on until it yields. It yields null to wait one update, a number to
    /// wait that many, or another script to play that one first. Input goes through X (xdotool),
    /// as a player's does.
    /// </summary>
    static class Play
    {
        const int MaxUpdates = 60000;
        static List<Game1> Ended = new List<Game1>();

        /// <summary>Returns true if the game quit by itself before the script was over.</summary>
        public static bool Run(Func<Game1, IEnumerable> script)
        {
            Game1 game = new Game1();
            game.IsFixedTimeStep = false;
            Stack<IEnumerator> scripts = new Stack<IEnumerator>();
            scripts.Push(script(game).GetEnumerator());
            int wait = 0, updates = 0;
            Exception failure = null;
            game.Components.Add(new Hook(game, () =>
            {
                try
                {
                    if (++updates > MaxUpdates)
                        throw new TimeoutException("the script did not end within " + MaxUpdates + " updates: " + Get<object>(game, "CurrentGameState") + "/" + Get<object>(game, "currentPauseState") + " paused " + Get<bool>(game, "Paused") + " life " + Get<float>(game, "Life"));
                    while (wait-- <= 0 && scripts.Count > 0)
                    {
                        if (!scripts.Peek().MoveNext())
                            scripts.Pop();
                        else if (scripts.Peek().Current is IEnumerable inner)
                            scripts.Push(inner.GetEnumerator());
                        else
                            wait = scripts.Peek().Current is int n ? n : 1;
                    }
                    if (scripts.Count == 0)
                        game.Exit();
                }
                catch (Exception e)
                {
                    failure = e;
                    game.Exit();
                }
            }));
            Xdo("mousemove 0 0");
            game.Run();
            // A disposed game's SDL and OpenGL can't be started again in the same process, and a
            // finalised one breaks the next game's window: every game stays as it ended.
            Ended.Add(game);
            bool quit = scripts.Count > 0;
            while (scripts.Count > 0)
                ((IDisposable)scripts.Pop()).Dispose();
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
            return quit;
        }

        /// <summary>Waits until the condition holds.</summary>
        public static IEnumerable Until(Func<bool> condition)
        {
            while (!condition())
                yield return null;
        }

        /// <summary>Holds a key (an X keysym such as Return or x) down for a few updates.</summary>
        public static IEnumerable Key(string key)
        {
            return KeyHeld(key, 10);
        }

        /// <summary>Holds a key down for the given number of updates.</summary>
        public static IEnumerable KeyHeld(string key, int updates)
        {
            Xdo("keydown " + key);
            try
            {
                yield return updates;
            }
            finally
            {
                // Also when the game quits while the key is down.
                Xdo("keyup " + key);
            }
            yield return 3;
        }

        /// <summary>
        /// Moves the pointer to a point of the window. An absolute move warps the pointer, which
        /// SDL's global mouse state does not see; a relative move is a mouse's own motion.
        /// </summary>
        public static IEnumerable Point(int x, int y)
        {
            Xdo("mousemove 0 0 mousemove_relative -- " + x + " " + y);
            yield return 10;
        }

        public static IEnumerable Click()
        {
            Xdo("mousedown 1");
            yield return 10;
            Xdo("mouseup 1");
            yield return 3;
        }

        /// <summary>
        /// Holds buttons (or the triggers) of a virtual game controller down for a few updates. SDL
        /// attaches it inside the game's process the first time, and MonoGame reads it as the first pad.
        /// </summary>
        public static IEnumerable Pad(params PadButton[] buttons)
        {
            if (VirtualPad == IntPtr.Zero)
            {
                VirtualPad = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
                yield return Until(() => GamePad.GetState(PlayerIndex.One).IsConnected);
            }
            try
            {
                foreach (PadButton button in buttons)
                    Press(button, true);
                yield return 10;
            }
            finally
            {
                foreach (PadButton button in buttons)
                    Press(button, false);
            }
            yield return 3;
        }

        static void Press(PadButton button, bool down)
        {
            // The triggers are SDL's axes 4 and 5, which rest at their lowest value.
            if (button >= PadButton.LeftTrigger)
                SDL_JoystickSetVirtualAxis(VirtualPad, button - PadButton.LeftTrigger + 4, down ? short.MaxValue : short.MinValue);
            else
                SDL_JoystickSetVirtualButton(VirtualPad, (int)button, (byte)(down ? 1 : 0));
        }

        static IntPtr VirtualPad;

        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_JoystickAttachVirtual(int type, int axes, int buttons, int hats);

        [DllImport("libSDL2-2.0.so.0")]
        static extern IntPtr SDL_JoystickOpen(int deviceIndex);

        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        /// <summary>From the start: waits for the loader, presses Enter (or the given press) and plays through the intro.</summary>
        public static IEnumerable ToPauseMenu(Game1 game, IEnumerable start = null)
        {
            yield return Until(() => Get<bool>(game, "EverythingLoaded"));
            yield return start ?? Key("Return");
            yield return Until(() => Get<object>(game, "CurrentGameState").ToString() == "Game" && Get<bool>(game, "Paused"));
        }

        /// <summary>From the pause menu: New Game, the meter left where it is, and into the game.</summary>
        public static IEnumerable NewGame(Game1 game)
        {
            yield return Key("Return");
            yield return Key("Return");
        }

        public static T Get<T>(object owner, string name)
        {
            return (T)Field(owner, name).GetValue(owner);
        }

        public static void Set(object owner, string name, object value)
        {
            Field(owner, name).SetValue(owner, value);
        }

        static FieldInfo Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        }

        static void Xdo(string arguments)
        {
            using (Process xdotool = Process.Start("xdotool", arguments))
            {
                xdotool.WaitForExit();
            }
        }

        class Hook : GameComponent
        {
            Action afterUpdate;

            public Hook(Game game, Action afterUpdate) : base(game)
            {
                this.afterUpdate = afterUpdate;
            }

            public override void Update(GameTime gameTime)
            {
                afterUpdate();
            }
        }
    }

    /// <summary>SDL's game controller buttons in its own order, then the two triggers.</summary>
    enum PadButton { A, B, X, Y, Back, Guide, Start, LeftStick, RightStick, LeftShoulder, RightShoulder, DPadUp, DPadDown, LeftTrigger, RightTrigger }
}
