/*
 * Drives a whole Game1 through scripted keyboard, mouse and game pad input, and checks the game's
 * state fields between steps. Each test passes Run a local iterator. The script yields input steps
 * (keys, pad buttons, pointer moves, clicks), Until conditions and plain counts, and asserts
 * between yields on fields read by name through Get or written through Set. Most scripts reach the
 * pause menu through ToPauseMenu and start play through NewGame. The money figures all follow from
 * the 1000 a new game holds: a turret from key x costs 100, and one from y or b costs 300.
 */
using System.Collections;
using System.Collections.Generic;
using AngerManagementTemplate;
using Microsoft.Xna.Framework;
using Xunit;
using static AngerManagementTemplate.Tests.Play;

namespace AngerManagementTemplate.Tests
{
    /// <summary>
    /// One test a job of the game, each played from the start with the keyboard, the mouse and a game pad.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Joins the game state and the pause state with a slash, so a single string such as
        /// "Game/Pause" or "Game/Lose" pins both at once.
        /// </summary>
        static string State(Game1 game)
        {
            return Get<object>(game, "CurrentGameState") + "/" + Get<object>(game, "currentPauseState");
        }

        [Fact]
        public void StartPlaysTheIntroThroughToThePauseMenu()
        {
            // Run plays the game and feeds it the script's steps; the script runs only as far as
            // the game lets it advance.
            Run(game => Script(game));

            IEnumerable Script(Game1 game)
            {
                // Nothing is asserted until loading finishes, because the intro state is only
                // meaningful from then on.
                yield return Until(() => Get<bool>(game, "EverythingLoaded"));
                Assert.Equal("Intro", Get<object>(game, "CurrentGameState").ToString());
                yield return Key("Return");
                // Enter starts a positive intro countdown; its value is kept so the next step can
                // prove it keeps falling.
                int count = Get<int>(game, "introCount");
                Assert.True(count > 0);
                // Start held on the pad while the countdown runs does not restart it.
                yield return Pad(PadButton.Start);
                Assert.True(Get<int>(game, "introCount") < count);
                yield return Until(() => Get<bool>(game, "explosionStarted"));
                yield return Until(() => Get<object>(game, "CurrentGameState").ToString() == "Game");
                // Reaching the game state is not enough on its own: the intro movie must also have
                // played past frame 80, so the switch comes from the movie and not from a skip.
                Assert.True(Get<GameTraining360.MovieInstance>(game, "IntroMovieInstance").currentFrameCount > 80);
                // A short wait after the switch, after which the game must sit paused on its pause
                // menu and not in play.
                yield return 2;
                Assert.True(Get<bool>(game, "Paused"));
                Assert.Equal("Game/Pause", State(game));
            }
        }

        [Fact]
        public void PauseMenuWrapsAndResumesOnlyAStartedGame()
        {
            Run(game => Script(game));

            IEnumerable Script(Game1 game)
            {
                yield return ToPauseMenu(game);
                // Up from the first entry wraps to index 2 and Down wraps back to 0, which fixes
                // the menu at three entries.
                yield return Key("Up");
                Assert.Equal(2, Get<int>(game, "MainMenuSelectedIndex"));
                yield return Key("Down");
                Assert.Equal(0, Get<int>(game, "MainMenuSelectedIndex"));
                // B is the resume key, but before any game has started it must leave the game
                // paused.
                yield return Key("b");
                Assert.True(Get<bool>(game, "Paused"));

                yield return NewGame(game);
                Assert.False(Get<bool>(game, "Paused"));
                // Once a game is running, p pauses and b resumes it.
                yield return Key("p");
                Assert.True(Get<bool>(game, "Paused"));
                Assert.Equal("Game/Pause", State(game));
                yield return Key("b");
                Assert.False(Get<bool>(game, "Paused"));
            }
        }

        [Fact]
        public void DifficultyMeterStopsNearSixTenthsInTrialAndStartsAHarderGame()
        {
            Run(game => Script(game));

            IEnumerable Script(Game1 game)
            {
                yield return ToPauseMenu(game);
                // Enter on the first entry opens the difficulty meter and does not start play at
                // once.
                yield return Key("Return");
                Assert.Equal("Game/Meter", State(game));
                // Holding Right for 100 steps must bring the meter to rest between 0.6 and 0.61;
                // the nonzero trial count marks this as a trial run, where the meter stops there.
                yield return KeyHeld("Right", 100);
                float anger = Get<float>(game, "AngerLevel");
                Assert.InRange(anger, 0.6f, 0.61f);
                Assert.NotEqual(0, Get<int>(game, "TrialModeCount"));

                yield return Key("Return");
                Assert.False(Get<bool>(game, "Paused"));
                // A new game starts with 1000 money, 100 life and no towers, whatever the chosen
                // difficulty.
                Assert.Equal(1000, Get<int>(game, "Money"));
                Assert.Equal(100f, Get<float>(game, "Life"));
                Assert.Empty(Get<IList>(game, "Towers"));
                // The level scale grows with anger: for anger 0.6 it is 0.0023 × 1.5 = 0.00345,
                // compared to five decimal places.
                Assert.Equal(0.0023f * (0.9f + anger), Get<float>(Get<object>(game, "ActiveLevel"), "ScaleFactor"), 5);
            }
        }

        [Fact]
        public void GameRunsBlobsRiseAndTheSurfaceCostsLife()
        {
            Run(game => Script(game));

            IEnumerable Script(Game1 game)
            {
                yield return ToPauseMenu(game);
                yield return NewGame(game);
                // A new game starts with its doors closed, and no blob is looked for until they
                // open.
                Assert.True(Get<bool>(game, "DoorsClosed"));
                yield return Until(() => !Get<bool>(game, "DoorsClosed"));
                yield return Until(() => Get<IList>(game, "OilBlobs").Count > 0);
                object blob = Get<IList>(game, "OilBlobs")[0];
                // The starting height is kept so that, after ten more steps, a smaller Y shows the
                // blob has moved up the screen.
                float startY = Get<Vector2>(blob, "Position").Y;
                yield return 10;
                Assert.True(Get<Vector2>(blob, "Position").Y < startY);
                // Waits until a blob has cost life by reaching the surface; by then the score must
                // already be above 600.
                yield return Until(() => Get<float>(game, "Life") < 100f);
                Assert.True(Get<float>(game, "score") > 600);
            }
        }

        [Fact]
        public void BuyAndPlaceFollowsTheMouseAndTheRules()
        {
            Run(game => Script(game));

            IEnumerable Script(Game1 game)
            {
                yield return ToPauseMenu(game);
                yield return NewGame(game);
                IList towers = Get<IList>(game, "Towers");

                // The pointer is placed first, because the key only starts a placement and the
                // click drops the turret where the pointer is.
                yield return Point(400, 300);
                yield return Key("x");
                Assert.True(Get<bool>(game, "PlacingStructure"));
                yield return Click();
                Assert.Single(towers);
                Assert.Equal(new Vector2(400, 300), Get<Vector2>(towers[0], "Position"));
                // The x turret costs 100, so 1000 becomes 900.
                Assert.Equal(900, Get<int>(game, "Money"));

                // Too near the first turret, then too low: refused, and nothing is paid.
                yield return Point(440, 300);
                yield return Key("y");
                yield return Click();
                // A y turret 40 pixels from the first one and then one at height 460 are both
                // refused, and neither refusal changes the money.
                yield return Point(700, 460);
                yield return Click();
                Assert.Single(towers);
                Assert.Equal(900, Get<int>(game, "Money"));
                // At (700, 250) the y turret is accepted and costs 300, so 900 becomes 600.
                yield return Point(700, 250);
                yield return Click();
                Assert.Equal(2, towers.Count);
                Assert.Equal(600, Get<int>(game, "Money"));

                // With money cut to 299, key b must leave no placement in progress.
                Set(game, "Money", 299);
                yield return Point(900, 300);
                yield return Key("b");
                Assert.False(Get<bool>(game, "PlacingStructure"));

                // A shoulder button cancels a placement that the pad's X began.
                yield return Pad(PadButton.X);
                Assert.True(Get<bool>(game, "PlacingStructure"));
                yield return Pad(PadButton.LeftShoulder);
                Assert.False(Get<bool>(game, "PlacingStructure"));
                Assert.Equal(2, towers.Count);
                Assert.Equal(299, Get<int>(game, "Money"));
            }
        }

        [Fact]
        public void TurretsShootBlobsAndKillsPayTheirCost()
        {
            Run(game => Script(game));

            IEnumerable Script(Game1 game)
            {
                yield return ToPauseMenu(game);
                yield return NewGame(game);
                // Three turrets on one row, 70 pixels apart, cost 100 + 300 + 300 = 700, which
                // leaves 300 of the starting 1000.
                foreach (var (x, key) in new[] { (580, "x"), (650, "y"), (720, "b") })
                {
                    yield return Point(x, 440);
                    yield return Key(key);
                    yield return Click();
                }
                Assert.Equal(3, Get<IList>(game, "Towers").Count);
                Assert.Equal(300, Get<int>(game, "Money"));

                bool cannon = false, laser = false, missile = false;
                // Shot lists can empty again between checks, so each flag stays set once its kind
                // has been seen; money rising above 300 shows that kills have paid.
                yield return Until(() =>
                {
                    cannon |= Get<IList>(game, "CannonShots").Count > 0;
                    laser |= Get<IList>(game, "LaserShots").Count > 0;
                    missile |= Get<IList>(game, "Missiles").Count > 0;
                    return cannon && laser && missile && Get<int>(game, "Money") > 300;
                });
            }
        }

        [Fact]
        public void UpgradeUpToLevelFourThenSell()
        {
            Run(game => Script(game));

            IEnumerable Script(Game1 game)
            {
                yield return ToPauseMenu(game);
                yield return NewGame(game);
                yield return Point(400, 300);
                yield return Key("x");
                yield return Click();
                object tower = Get<IList>(game, "Towers")[0];

                // The first upgrade costs 300 (900 becomes 600); a second press at 600 is refused,
                // since the next step costs 900.
                yield return Key("a");
                Assert.Equal(2, Get<int>(tower, "UpgradeLevel"));
                Assert.Equal(600, Get<int>(game, "Money"));
                yield return Key("a");
                Assert.Equal(2, Get<int>(tower, "UpgradeLevel"));

                // With 10000, the three presses pay 900 for level 3 and 2700 for level 4; the
                // third press neither raises the tower past 4 nor charges anything, leaving 6400.
                Set(game, "Money", 10000);
                yield return Key("a");
                yield return Key("a");
                yield return Key("a");
                Assert.Equal(4, Get<int>(tower, "UpgradeLevel"));
                Assert.Equal(10000 - 900 - 2700, Get<int>(game, "Money"));

                // x on a placed tower sells it and refunds half of 2700, so 6400 becomes 7750.
                yield return Key("x");
                Assert.Empty(Get<IList>(game, "Towers"));
                Assert.Equal(10000 - 900 - 2700 + 2700 / 2, Get<int>(game, "Money"));
            }
        }

        [Fact]
        public void LosingShowsTheLoseScreenAndResetsToAPauseMenuThatCannotResume()
        {
            Run(game => Script(game));

            IEnumerable Script(Game1 game)
            {
                yield return ToPauseMenu(game);
                yield return NewGame(game);
                yield return Point(400, 300);
                yield return Key("x");
                yield return Click();
                // A turret is placed and life cut to almost nothing, so the next blob to surface
                // ends the game.
                Set(game, "Life", 0.01f);
                yield return Until(() => Get<bool>(game, "Paused"));
                Assert.Equal("Game/Lose", State(game));

                // Enter on the lose screen returns to the pause menu with life back at 100 and
                // every tower gone.
                yield return Key("Return");
                Assert.Equal("Game/Pause", State(game));
                Assert.Equal(100f, Get<float>(game, "Life"));
                Assert.Empty(Get<IList>(game, "Towers"));
                // The reset counts as no game started, so b does not resume it.
                yield return Key("b");
                Assert.True(Get<bool>(game, "Paused"));
            }
        }

        [Fact]
        public void CreditsShowAndEnterGoesBack()
        {
            Run(game => Script(game));

            IEnumerable Script(Game1 game)
            {
                yield return ToPauseMenu(game);
                // Down moves to entry 1, which Enter opens as the credits; Enter there returns to
                // the pause menu.
                yield return Key("Down");
                yield return Key("Return");
                Assert.Equal("Game/Credits", State(game));
                Assert.NotNull(Get<object>(game, "velleVexScreen"));
                yield return Key("Return");
                Assert.Equal("Game/Pause", State(game));
            }
        }

        [Fact]
        public void ExitPromptCancelsWithBAndQuitsWithEnter()
        {
            // Run returns whether the game quit, and that is only true if Enter on the exit prompt
            // ended it.
            bool quit = Run(game => Script(game));
            Assert.True(quit);

            IEnumerable Script(Game1 game)
            {
                yield return ToPauseMenu(game);
                yield return Key("Up");
                yield return Key("Return");
                // Up wraps to entry 2, where Enter opens the exit prompt.
                Assert.True(Get<bool>(game, "ExitMode"));
                // In trial mode the pad's X would open the marketplace, which asks for a sign-in.
                yield return Pad(PadButton.X);
                Assert.True(Get<bool>(game, "DisplaySignInNotification"));
                Assert.True(Get<bool>(game, "ExitMode"));
                yield return Key("b");
                // B leaves the exit prompt without quitting.
                Assert.False(Get<bool>(game, "ExitMode"));
                // The selection still rests on entry 2: the first Enter reopens the prompt and the
                // second quits, so Assert.Fail is reached only if the script is resumed after
                // that.
                yield return Key("Return");
                yield return Key("Return");
                Assert.Fail("Enter on the quit prompt did not quit");
            }
        }

        [Fact]
        public void TellAFriendWithNobodySignedInShowsTheSignInNoticeForItsTicks()
        {
            Run(game => Script(game));

            IEnumerable Script(Game1 game)
            {
                // Here the pause menu is reached through the pad's Start button in place of the
                // default step.
                yield return ToPauseMenu(game, Pad(PadButton.Start));
                yield return Pad(PadButton.Y);
                Assert.True(Get<bool>(game, "DisplaySignInNotification"));
                int ticks = 0;
                // Each check of the condition adds one to ticks, so this counts how long the
                // sign-in notice stays up.
                yield return Until(() => { ticks++; return !Get<bool>(game, "DisplaySignInNotification"); });
                Assert.InRange(ticks, 100, 120);
                // The counter ends at 120 even though between 100 and 120 checks were counted.
                Assert.Equal(120, Get<int>(game, "signInCount"));
            }
        }

        [Fact]
        public void MoneyKeyAddsAThousandAndThePadCombinationGivesAMillion()
        {
            Run(game => Script(game));

            IEnumerable Script(Game1 game)
            {
                yield return ToPauseMenu(game);
                yield return NewGame(game);
                // m adds 1000, so 1000 becomes 2000.
                yield return Key("m");
                Assert.Equal(2000, Get<int>(game, "Money"));
                // Three of the four pad buttons do nothing; with the right stick added, money is
                // set to 1000000 rather than raised by it, since 2000 is not kept.
                yield return Pad(PadButton.LeftTrigger, PadButton.RightTrigger, PadButton.LeftStick);
                Assert.Equal(2000, Get<int>(game, "Money"));
                yield return Pad(PadButton.LeftTrigger, PadButton.RightTrigger, PadButton.LeftStick, PadButton.RightStick);
                Assert.Equal(1000000, Get<int>(game, "Money"));
            }
        }
    }
}
