using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GameTraining360;
using ParticleEffects;
using Avatar_Jetpack.GameScreens.MenuScreens;
using Lotus.Threading;

namespace AngerManagementTemplate
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        GamerServicesComponent GamerServices;
        private bool Xbox;

        SoundEffect BuySound;
        SoundEffect CannonFireSound;
        SoundEffect LaserFireSound;
        SoundEffect MissileFireSound;
        SoundEffect DoorCloseSound;
        SoundEffect DoorOpenSound;

        Texture2D BulletExplosion;
        ParticleEmitter MissileSmokeEmitter;
        Texture2D MissileSmokeParticle;
        Texture2D CurrentSpriteParticle;

        #region Colors
        float sign;
        float R, G, B;
        bool colorUp = false;
        Color VariableColor;
        Color InverseVariableColor;
        #endregion

        #region inputStates

        public static KeyboardState KS;
        public static KeyboardState LKS;
        public static GamePadState GS;
        public static GamePadState LGS;

        public static GamePadState GS2, LGS2;

        PlayerIndex firstPlayerIndex, secondPlayerIndex;

        MouseState MS, LMS;
        Vector2 MousePosition = new Vector2(640, 400);
        Vector2 MinMouse = new Vector2(150, 180);
        Vector2 MaxMouse = new Vector2(1130, 450);

        float ThumbstickSensitivity = 5f;

        #endregion

        #region Game assets

        //Menu game assets
        Texture2D CreditScreen;
        Texture2D LoseScreen;
        Texture2D PauseScreen;
        Texture2D HowToPlay;
        SpriteFont spriteFont;
        Texture2D GameBackground;
        Texture2D TurretSprite;
        Texture2D OilSprite;
        Texture2D CannonShotTexture;
        Texture2D RangeOverlay;

        Texture2D CursorTexture;

        Texture2D LaserShotTexture;

        Texture2D MissileTexture;

        Texture2D CNNOverlay;
        SpriteFont GameFont;

        Vector2 DesiredCurrent;
        int CurrentCount;

        Texture2D PressATexture;

        float ClosestEnemyRange;
        int ClosestEnemy;
        float TempRange;

        //Ocean floor
        Texture2D DoorTexture;
        Texture2D MeterTexture;
        Texture2D MeterArrowTexture;
        Door LeftDoor, RightDoor;

        //Level Stuff
        Level Level1;
        Level ActiveLevel;

        //Current emitter
        ParticleEffects.CurrentParticleEmitter CurrentEmitter;

        //Buy menu 
        bool BuyMenu = false;
        Tower TowerToplace;
        Texture2D BuyMenuTexture;
        Texture2D UpgradeMenuTexture;
        Texture2D OverlayX;
        Color TextColor;

        Texture2D AngerMeterBackground;
        Texture2D AngerMeterTrialBackground;

        MovieInstance IntroMovieInstance;

        Texture2D AngerArrow;
        Texture2D LincolnJaw;

        float currentVib = 0f;
        float OOpitch;
        int minusVal;
        SoundEffectInstance OOinst;
        SoundEffect OO;
        Texture2D IntroScreen;
        Texture2D PressStart;
        Texture2D OopsText;

        Song MainTheme;
        Song Oceannoise;

        SoundEffect RigExplosion;
        SoundEffect RigSiren;

        Texture2D MenuBackground;

        #endregion

        #region game stuff
        SoundEffect MenuClick, MenuSelect;
        //other game graphics


        Texture2D QuitScreenTrial;


        Texture2D QuitScreen;


        Texture2D SignInNotification;
        double Score = 0;
        bool EverythingLoaded = false;

        VelleVexScreen velleVexScreen;

        List<MovieInstance> BulletExplosions = new List<MovieInstance>();
        Random RockRand = new Random();
        int TimeMultiplier = 10000;
        Color ScoreColor = Color.Black;
        GameState CurrentGameState = GameState.Intro;
        #endregion

        #region Pause menu vars

        public enum PauseState { HowToPlay, Meter, Credits, Lose, Pause };
        PauseState currentPauseState = PauseState.Pause;

        bool Paused = false;
        bool PlayGameFirstRun = true;
        bool OkCheckInput = true;
        List<MenuOption> PauseMenuOptions = new List<MenuOption>();
        bool PauseOptionToResume = false;
        bool PauseFirstRun = true;

        #endregion

        enum GameState { Intro, Menu, AngerMeter, Credits, Game };

        GameState TransitionNextState;
        bool TransitionActive = false;
        float TransitionX = -1280;

        #region Oil game vars
        List<Tower> Towers = new List<Tower>();
        List<EnemyCreep> OilBlobs = new List<EnemyCreep>();
        int Money = 0;
        float Life = 100f;
        Vector2 CursorOffset = new Vector2(10, 10);
        float CursorRotation = 0f;
        float score = 1;
        float drawScore = 0;

        List<CNNString> CNNStrings = new List<CNNString>();
        int numActive = 0;
        List<int> RecentHeadlines = new List<int>();

        Vector2 Current = new Vector2(0, 0);

        bool TowerSelected = false;
        int TowerSelectedIndex = 0;
        bool CanPlaceTurret = false;
        bool WaitOneTick = false;

        //ocean floor things
        bool DoorsClosed = false;
        bool ClosedSoundPlayed = false;
        float GageRotation = 0f;
        Vector2 GagePosition = new Vector2(175, 500);
        Vector2 GageArrowOffset = new Vector2(150, 200);
        byte GageAlpha = 0;

        List<CannonShot> CannonShots = new List<CannonShot>();
        Vector2 CannonOrigin = new Vector2(5, 5);

        List<LaserShot> LaserShots = new List<LaserShot>();

        List<Missile> Missiles = new List<Missile>();

        Vector2 EmitterPosition = new Vector2(640, 700);
        Vector2 CurrentEmitterVelocity = new Vector2(0, -10);

        byte BuyMenuAlpha = 0;
        byte UpgradeMenuAlpha = 0;

        bool PlacingStructure = false;


        float PurchaseVolume = 0.3f;

        Vector2 UpgradeMenuOffset = new Vector2(900, 200);
        Vector2 UpgradeStartPos = new Vector2(0, 200);
        Vector2 UpgradeNextStartPos = new Vector2(0, 50);
        Vector2 UpgradeTextOffset = new Vector2(0, 30);
        Color UpgradeNextColor = Color.Red;
        float BuyScale = 1;
        Color Over10Color = Color.White;
        Color Over30Color = Color.White;
        Color Over40Color = Color.White;

        #endregion

        #region Anger Meter

        float ArrowRotation = 0;
        bool AngerMeterFirstRun = true;
        float AngerLevel = 0f;
        int TrialModeCount = 0;
        #endregion

        #region Intro vars

        ManagedThread IntroThread = new ManagedThread(3);

        private bool explosionDone = false, explosionStarted = false;
        int introCount = -2;

        #endregion

        #region Main menu vars
        List<MenuOption> MainMenuOptions = new List<MenuOption>();
        int MainMenuSelectedIndex = 0;
        bool ExitMode = false;
        bool find2Player = false;

        #region multiplayer stuff
        bool MainMenuFirstRun = false;
        #endregion

        Color MainMenuColor = Color.Red;
        Color MainMenuSelectedColor = Color.White;
        #endregion

        #region Multiplayer vars
        bool MultiPlayer = false;

        #endregion

        #region Credits vars
        bool TellingAFriend = false;
        int TellAFriendCount = 0;

        int friendsTold = 0;
        bool DisplaySignInNotification = false;
        int signInCount = 120;

        #endregion

        #region Rig stuff
        List<RigPart> RigParts = new List<RigPart>();

        #endregion

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferHeight = 800;
            graphics.PreferredBackBufferWidth = 1280;
            Content.RootDirectory = "Content";
            GamerServices = new GamerServicesComponent(this);
            Components.Add(GamerServices);

            IsMouseVisible = true;

        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            Xbox = false;


            #region Xbox Preprocessor

            // With Xbox set, the cursor always follows the left stick, and the M money key is
            // disabled.
#if XBOX
            Xbox = true;
#endif

            #endregion

            base.Initialize();
            
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // The intro loads synchronously so it can draw immediately. Everything else loads on
            // IntroThread, and EverythingLoaded gates the Start prompt until that finishes.
            LoadIntro();
            IntroThread.AddTask(new ThreadTask(LoadEverythingElse));
            
            
        }

        void LoadEverythingElse()
        {
            LoadActualGame();
            LoadMenu();
            LoadCredits();
            LoadAngerMeter();
            LoadTransition();
            LoadSoundEffects();
            EverythingLoaded = true;
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        void LoadSoundEffects()
        {
            BuySound = Content.Load<SoundEffect>("Game/Sounds/Buy");
            CannonFireSound = Content.Load<SoundEffect>("Game/Sounds/Cannon");
            LaserFireSound = Content.Load<SoundEffect>("Game/Sounds/Laser");
            MissileFireSound = Content.Load<SoundEffect>("Game/Sounds/Missile");
            DoorCloseSound = Content.Load<SoundEffect>("Game/Sounds/DoorClose");
            DoorOpenSound = Content.Load<SoundEffect>("Game/Sounds/DoorOpen");
        }

        /// <summary>
        /// Dumps the current game and the current level, and resets the buy menu and allows for the Pause menu to be accessible
        /// </summary>
        void ResetGame()
        {
            // Oil state is reset before the level so that the new level starts with fresh
            // difficulty and no leftover blobs.
            ResetOilGame();
            PauseOptionToResume = true;
            ResetLevel();
        }

        #region MovieInstances

        void LoadMovieInstances()
        {
            CurrentSpriteParticle = Content.Load<Texture2D>("blacksmoke");
            MissileSmokeParticle = Content.Load<Texture2D>("innerWake2");

            MissileSmokeEmitter = new ParticleEmitter(new Vector2(-100,-100));
            CurrentEmitter = new CurrentParticleEmitter(EmitterPosition);

            BulletExplosion = Content.Load<Texture2D>("Game/BulletExplosion");

            BulletExplosions.Add(new MovieInstance(5, 4, ref BulletExplosion,true));
            BulletExplosions.Add(new MovieInstance(5, 4, ref BulletExplosion, true));
            BulletExplosions.Add(new MovieInstance(5, 4, ref BulletExplosion, true));
            BulletExplosions.Add(new MovieInstance(5, 4, ref BulletExplosion, true));
            BulletExplosions.Add(new MovieInstance(5, 4, ref BulletExplosion, true));
            BulletExplosions.Add(new MovieInstance(5, 4, ref BulletExplosion, true));
            BulletExplosions.Add(new MovieInstance(5, 4, ref BulletExplosion, true));
            BulletExplosions.Add(new MovieInstance(5, 4, ref BulletExplosion, true));
            BulletExplosions.Add(new MovieInstance(5, 4, ref BulletExplosion, true));
            BulletExplosions.Add(new MovieInstance(5, 4, ref BulletExplosion, true));
        }

        /// <summary>
        /// Explosions come from a fixed pool of ten. If all ten are playing, the new explosion is
        /// skipped. Setting i to Count ends the loop after the first free slot is used.
        /// </summary>
        void AddBulletExplosion(Vector2 Pos)
        {
            for (int i = 0; i < BulletExplosions.Count; i++)
            {
                if (BulletExplosions[i].done)
                {
                    BulletExplosions[i].Activate(Pos, 1);

                    i = BulletExplosions.Count;
                }
            }
        }

        void UpdateMovieInstances(GameTime gameTime)
        {
            IntroMovieInstance.Update(gameTime);
            MissileSmokeEmitter.Update(Content, ref gameTime, Vector2.Zero);
            UpdateCurrentEmitter(gameTime);

            for (int i = 0; i < BulletExplosions.Count; i++)
            {
                if (!BulletExplosions[i].done)
                {
                    BulletExplosions[i].Update(gameTime);
                }
            }
        }

        void DrawMovieInstances()
        {
            MissileSmokeEmitter.Draw(ref spriteBatch);
            
            for (int i = 0; i < BulletExplosions.Count; i++)
            {
                if (!BulletExplosions[i].done)
                {
                    spriteBatch.Draw(BulletExplosions[i].Sprite, BulletExplosions[i].destinationRect, BulletExplosions[i].sourceRect, Color.White);
                }
            }
        }
        #endregion

        float RockSpeed()
        {
            sign = 1;
            if (RockRand.Next(0, 2) == 1)
            {
                sign = -1;
            }
            // Returns a value in (-1, 1) with a random sign.
            return sign * (float)RockRand.NextDouble();
        }

        void UpdateGame()
        {
            
        }

        public void UpdateColor()
        {
            // The clear colour ramps R, then G, then B up by 0.001 per tick, then back down in the
            // same order. Each channel takes about 1000 ticks.
            if (colorUp)
            {
                if (R < 1)
                {
                    R += .001f;
                }
                else if (G < 1)
                {
                    G += .001f;
                }
                else if (B < 1)
                {
                    B += .001f;
                }
                else
                {
                    colorUp = false;
                }
            }
            else
            {
                if (R > 0)
                {
                    R -= .001f;
                }
                else if (G > 0)
                {
                    G -= .001f;
                }
                else if (B > 0)
                {
                    B -= .001f;
                }
                else
                {
                    colorUp = true;
                }
            }

            VariableColor = new Color(R, G, B);

            float inverseR = 1 - R, inverseG = 1 - G, inverseB = 1 - B;
            InverseVariableColor = new Color(inverseR, inverseG, inverseB);
        }

        public static bool CheckInput(Buttons Button)
        {
            return GS.IsButtonDown(Button) && LGS.IsButtonUp(Button);
        }

        public static bool CheckInput(Keys Key)
        {
            return KS.IsKeyDown(Key) && LKS.IsKeyUp(Key);
        }

        void ProcessInput()
        {

        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // The last-frame states are saved before new ones are read. CheckInput relies on this
            // pair to detect a press on the frame it happens, not while the input is held.
            LMS = MS;
            MS = Mouse.GetState();

            LKS = KS;
            KS = Keyboard.GetState();

            LGS = GS;
            // All single-player input reads the controller that pressed Start on the intro screen.
            GS = GamePad.GetState(firstPlayerIndex);

            if (!Xbox)
            {
                MousePosition = new Vector2(MS.X, MS.Y);
            }
            else
            {
                if (!Paused)
                {
                    // Stick Y is subtracted because screen Y grows downward. At full tilt the
                    // cursor moves 5 px per tick.
                    MousePosition.X += GS.ThumbSticks.Left.X * ThumbstickSensitivity;
                    MousePosition.Y -= GS.ThumbSticks.Left.Y * ThumbstickSensitivity;
                }
            }

            // Both the mouse and the stick cursor are confined to the play field, x 150 to 1130
            // and y 180 to 450.
            Vector2.Clamp(ref MousePosition, ref MinMouse, ref MaxMouse, out MousePosition);

            CursorRotation = MathHelper.WrapAngle(CursorRotation + .05f);

            switch (CurrentGameState)
            {
                case GameState.Intro:
                    UpdateIntro(gameTime);
                    break;
                case GameState.Menu:
                    if (!TransitionActive)
                    {
                    }
                    break;
                case GameState.AngerMeter:
                    UpdateAngerMeter(gameTime);
                    break;
                case GameState.Credits:
                    UpdateCredits(gameTime);
                    break;
                case GameState.Game:
                    if (!TransitionActive)
                    {
                        UpdateActualGame(gameTime);
                    }
                    break;
                default:
                    break;
            }

            if (TransitionActive)
            {
                UpdateTransition(gameTime);
            }

            base.Update(gameTime);
        }

        void LoadActualGame()
        {
            LoadPauseMenu();
            LoadMovieInstances();

            spriteFont = Content.Load<SpriteFont>("Basic/Font");
            LoadOilGame();

        }

        #region pause menu and update

        void UpdateActualGame(GameTime gameTime)
        {
            // Entering the game opens the pause menu first. OkCheckInput swallows one tick so the
            // press that got here is not read again.
            if (PlayGameFirstRun)
            {
                currentPauseState = PauseState.Pause;
                Paused = true;
                PlayGameFirstRun = false;
                OkCheckInput = false;
            }

            UpdateMovieInstances(gameTime);

            if (!Paused)
            {
                UpdateOilGame(ref gameTime);
            }
            else
            {
                UpdateCNN();
                switch (currentPauseState)
                {
                    case PauseState.HowToPlay:
                        if (OkCheckInput)
                        {
                            if (CheckInput(Buttons.A) || CheckInput(Keys.Enter))
                            {
                                currentPauseState = PauseState.Meter;
                            }
                        }
                        else
                        {
                            OkCheckInput = true;
                        }
                        break;

                    case PauseState.Meter:
                        UpdateAngerMeter(gameTime);
                        break;

                    case PauseState.Credits:
                        velleVexScreen.Update(gameTime);
                        if (CheckInput(Buttons.Back) || CheckInput(Buttons.B) || CheckInput(Buttons.A) || CheckInput(Keys.Enter))
                        {
                            currentPauseState = PauseState.Pause;
                        }
                        break;

                    case PauseState.Lose:

                        if (CheckInput(Buttons.B) || CheckInput(Buttons.A) || CheckInput(Keys.Enter))
                        {
                            currentPauseState = PauseState.Pause;
                            // After a loss, the game is reset, and B can no longer resume it from
                            // the pause menu.
                            ResetGame();
                            PauseOptionToResume = false;
                        }
                        break;

                    case PauseState.Pause:
                        UpdatePauseMenu();
                        break;
                }
            }
        }

        void LoadPauseMenu()
        {
            CreditScreen = Content.Load<Texture2D>("Game/Credits");
            LoseScreen = Content.Load<Texture2D>("Game/LoseScreen");
            PauseScreen = Content.Load<Texture2D>("Game/PauseScreen");
            HowToPlay = Content.Load<Texture2D>("Game/HowToPlay");

            float currentIndex = 0;

            Vector2 spacing = new Vector2(0, 60);
            Vector2 StartPos = new Vector2(300, 325);

            PauseMenuOptions.Add(new MenuOption("New Game", StartPos + currentIndex * spacing));
            currentIndex++;

            PauseMenuOptions.Add(new MenuOption("Credits", StartPos + currentIndex * spacing));
            currentIndex++;

            PauseMenuOptions.Add(new MenuOption("Exit", StartPos + currentIndex * spacing));
            currentIndex++;
        }

        void UpdatePauseMenu()
        {
            if (PauseFirstRun)
            {
                ExitMode = false;
                PauseFirstRun = false;
            }
            // Rumble from the gauge or the meter is stopped while the pause menu is open.
            GamePad.SetVibration(firstPlayerIndex, 0f, 0f);

            TellAFriend();
            if (!ExitMode)
            {
                if (CheckInput(Buttons.DPadUp) || CheckInput(Buttons.LeftThumbstickUp) || CheckInput(Buttons.RightThumbstickUp) || CheckInput(Keys.Up))
                {
                    // Selection wraps from the first item to the last, and the Down handler wraps
                    // the other way.
                    MainMenuSelectedIndex = (MainMenuSelectedIndex == 0) ? PauseMenuOptions.Count - 1 : MainMenuSelectedIndex - 1;

                    MenuClick.Play();
                }

                if (CheckInput(Buttons.DPadDown) || CheckInput(Buttons.LeftThumbstickDown) || CheckInput(Buttons.RightThumbstickDown) || CheckInput(Keys.Down))
                {
                    MenuClick.Play();
                    MainMenuSelectedIndex = (MainMenuSelectedIndex == PauseMenuOptions.Count - 1) ? 0 : MainMenuSelectedIndex + 1;
                }

                if (CheckInput(Buttons.B) || CheckInput(Keys.B))
                {
                    if (PauseOptionToResume)
                    {
                        Paused = false;
                    }
                }

                if (CheckInput(Buttons.A) || CheckInput(Keys.Enter))
                {
                    MenuSelect.Play();

                    // These cases follow the order the options are added in LoadPauseMenu.
                    switch (MainMenuSelectedIndex)
                    {
                        case 0:
                            currentPauseState = PauseState.Meter;
                            // PauseFirstRun is re-armed so that ExitMode is cleared the next time
                            // the pause menu opens.
                            PauseFirstRun = true;
                            break;
                        case 1:
                            currentPauseState = PauseState.Credits;
                            break;
                        case 2:
                            ExitMode = true;
                            break;
                    }
                }
            }
            else
            {
                // While the quit prompt is up in trial mode, X on any controller opens the
                // marketplace for that controller.
                if (Guide.IsTrialMode)
                {
                    for (PlayerIndex player = PlayerIndex.One; player <= PlayerIndex.Four; player++)
                    {
                        if (GamePad.GetState(player).Buttons.X == ButtonState.Pressed)
                        {
                            ActivateBuyScreen(player);
                        }
                    }
                }

                if (CheckInput(Buttons.A) || CheckInput(Keys.Enter))
                {
                    Quit();
                }

                if (CheckInput(Buttons.B) || CheckInput(Keys.B))
                {
                    ExitMode = false;
                }
            }
        }

        void DrawPauseMenu()
        {
            spriteBatch.Draw(PauseScreen, Vector2.Zero, Color.White);

            for (int i = 0; i < PauseMenuOptions.Count; i++)
            {
                Color OptionColor;
                float StringScale;

                if (i == MainMenuSelectedIndex)
                {
                    OptionColor = MainMenuSelectedColor;
                    StringScale = 1.7f;
                }
                else
                {
                    OptionColor = MainMenuColor;
                    StringScale = 1.2f;
                }

                spriteBatch.DrawString(GameFont, PauseMenuOptions[i].Text, PauseMenuOptions[i].Position + Vector2.One, Color.Black, 0, Vector2.Zero, StringScale, SpriteEffects.None, 0f);
                spriteBatch.DrawString(GameFont, PauseMenuOptions[i].Text, PauseMenuOptions[i].Position, OptionColor, 0, Vector2.Zero, StringScale, SpriteEffects.None, 0f);
            }

            if (ExitMode)
            {
                if (Guide.IsTrialMode)
                {
                    spriteBatch.Draw(QuitScreenTrial, Vector2.Zero, Color.White);
                }
                else
                {
                    spriteBatch.Draw(QuitScreen, Vector2.Zero, Color.White);
                }
            }

            DrawBuyScreen();
        }
        #endregion
        void DrawActualGame(GameTime gameTime)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            DrawOilGame();
            DrawMovieInstances();

            if (Paused)
            {
                switch (currentPauseState)
                {
                    case PauseState.HowToPlay:
                        spriteBatch.Draw(HowToPlay, Vector2.Zero, Color.White);
                        break;
                    case PauseState.Credits:
                        velleVexScreen.Draw(gameTime,ref spriteBatch);
                        break;
                    case PauseState.Lose:
                        spriteBatch.Draw(LoseScreen, Vector2.Zero, Color.White);
                        break;
                    case PauseState.Meter:
                        DrawAngerMeter();
                        break;
                    case PauseState.Pause:
                        DrawPauseMenu();
                        break;
                }
            }
            spriteBatch.End();
        }

        void StartNewGame(GameTime gameTime)
        {
            UpdateActualGame(gameTime);
        }

        #region actual game

        void LoadOilGame()
        {
            GameFont = Content.Load<SpriteFont>("Basic/Akka");

            CursorTexture = Content.Load<Texture2D>("Game/Cursor");
            GameBackground = Content.Load<Texture2D>("Game/Background");
            CNNOverlay = Content.Load<Texture2D>("Game/HUD");
            TurretSprite = Content.Load<Texture2D>("Game/TurretSprites");
            CannonShotTexture = Content.Load<Texture2D>("Game/CannonShot");
            LaserShotTexture = Content.Load<Texture2D>("Game/Lasershottexture");
            MissileTexture = Content.Load<Texture2D>("Game/Missile");
            OilSprite = Content.Load<Texture2D>("Game/OilSprite");
            RangeOverlay = Content.Load<Texture2D>("Game/RangeOverlay");
            PressATexture = Content.Load<Texture2D>("Game/PressATexture");
            LoadLevels();
            LoadBuyMenu();
            LoadCNN();
            ResetOilGame();
            LoadOceanFloorStuff();

            
        }

        void ResetOilGame()
        {
            // A new game starts with the doors closed. The player gets a full gauge sweep to place
            // turrets before the first blob appears.
            CloseOceanFloorDoors();
            score = 1;
            Life = 100f;
            // Every new game starts with 1000 money, 100 life, and no turrets, blobs or shots.
            Money = 1000;
            UpdateCostColors();

            Towers = new List<Tower>();
            TowerSelected = false;

            OilBlobs = new List<EnemyCreep>();
            Missiles = new List<Missile>();

            CannonShots = new List<CannonShot>();
            LaserShots = new List<LaserShot>();
        }

        void UpdateOilGame(ref GameTime gameTime)
        {
            if (!Xbox)
            {
                if (CheckInput(Keys.M))
                {
                    Money += 1000;
                }
            }

            UpdateCheatCode();
            UpdateCurrent();
            UpdateOceanFloorDoors();
            UpdateSelectedTurrets();
            UpdateTowers();
            UpdateOilUserInput();
            UpdateCNN();

            if (!WaitOneTick)
            {
                UpdateBuyMenu();
            }

            UpdateWeapons(ref gameTime);
            UpdateEnemies();
            UpdateLevel();
            UpdateScore();
        }

        void UpdateScore()
        {
            // The cleanup cost rises by one every unpaused tick, so it measures time survived.
            score++;
            drawScore = score;
        }

        void UpdateCheatCode()
        {
            // All four buttons held together raise Money to one million. They never lower it if
            // the player already has more.
            if (GS.IsButtonDown(Buttons.LeftTrigger) && GS.IsButtonDown(Buttons.RightTrigger) && GS.IsButtonDown(Buttons.RightStick) && GS.IsButtonDown(Buttons.LeftStick))
            {
                if (Money < 1000000)
                {
                    Money = 1000000;
                }
            }
        }

        void LoadCNN()
        {
            CNNStrings.Add(new CNNString(spriteFont, "Recent study indicates that oil infused tuna 'may have heath benefits'"));
            CNNStrings.Add(new CNNString(spriteFont, "Special Report!  Anger Management now banned in 17 countries"));
            CNNStrings.Add(new CNNString(spriteFont, "In international news Japan has stopped its war on whales. They are now focusing exclusively on baby penguins"));
            CNNStrings.Add(new CNNString(spriteFont, "In recent news a growing group of Louisiana fisherman have purchased a fleet of WW2 era German U-Boats"));
            CNNStrings.Add(new CNNString(spriteFont, "Academy of American Engineers present award to British Engineering Organization for making everyone look better"));
            CNNStrings.Add(new CNNString(spriteFont, "Global DNN poll: Do You think The oil leak was good for the environment? See the shocking results at 8pm"));
            CNNStrings.Add(new CNNString(spriteFont, "Alabama triathlon postponed due to DP being a 'douchebag'"));
            CNNStrings.Add(new CNNString(spriteFont, "Excerpt from Interview with local waterfowl along Florida coast 'cluk-bagook'  (bird was unavailable for additional commen due to death)"));
            CNNStrings.Add(new CNNString(spriteFont, "After almost a year of searching the lost baby dolphin has finally been found! The memorial service is being held this Sunday."));
            CNNStrings.Add(new CNNString(spriteFont, "DP health division reports that the mercury found in fish is bad for your health"));
            CNNStrings.Add(new CNNString(spriteFont, "DP legal division releases report: Any oil spill cleanup crew workers most likely already had cancer"));
            CNNStrings.Add(new CNNString(spriteFont, "DP management pointed out in a press release Tuesday that Iceland didn't have to pay for the Volcano disaster"));
            CNNStrings.Add(new CNNString(spriteFont, "Leading scientists estimate over 124 Billion milliliters of oil has been spilled to date"));
            CNNStrings.Add(new CNNString(spriteFont, "Previous Republican vice-presidential candidate insists that 'Drill Baby Drill' is still a good idea"));
            CNNStrings.Add(new CNNString(spriteFont, "Is the entire ocean now flammable?  Find out the shocking truth tonight at 10pm"));
            CNNStrings.Add(new CNNString(spriteFont, "DP health department chair notes that many doctors 'Recommend taking fish-oil daily'"));
            CNNStrings.Add(new CNNString(spriteFont, "DP environmental scientists Claim that Oil is already a chief component in whale blubber"));
            CNNStrings.Add(new CNNString(spriteFont, "Alabama coastal militia begins arming against mutant oil turtles"));
        }

        void UpdateCNN()
        {
            // Only one headline scrolls at a time. numActive returns to 0 when the current
            // headline reports that it has left the screen.
            if (numActive == 0)
            {
                // The history holds at most six recent headline indices. Once it has six entries,
                // the oldest is dropped before a new one is added. The search loop below only ends
                // if there are more headlines than history entries.
                if(RecentHeadlines.Count > 5)
                {
                    RecentHeadlines.RemoveAt(0);
                }

                numActive++;
                int val = RockRand.Next(CNNStrings.Count);
                // Steps forward through the list, wrapping to 0, until it finds a headline that
                // has not been shown recently.
                while (RecentHeadlines.Contains(val)) 
                {
                    if (val < CNNStrings.Count - 1)
                    {
                        val++;
                    }
                    else
                    {
                        val = 0;
                    }
                }
                CNNStrings[val].Reset();
                RecentHeadlines.Add(val);
            }
            
            for (int i = 0; i < CNNStrings.Count; i++)
            {
                // CNNString.Update returns -1 exactly once, on the tick its headline leaves, and 0
                // otherwise. That is how numActive drops back to zero.
                numActive += CNNStrings[i].Update();
            }
        }

        void DrawCNN()
        {
            spriteBatch.Draw(CNNOverlay, Vector2.Zero, Color.White);

            for (int i = 0; i < CNNStrings.Count; i++)
            {
                CNNStrings[i].Draw(ref spriteBatch);
            }
        }

        void UpdateCurrent()
        {
            CurrentCount--;
            if (CurrentCount < 0)
            {
                // A new drift target is drawn every 100 to 299 ticks.
                CurrentCount = RockRand.Next(100, 300);
                // This is integer division, so the result can only be -1, 0 or 1. Random values
                // from -100 to -80 give -1, values from 80 to 99 give 1, and everything else gives
                // 0. The drift target is therefore mostly still water, with an occasional push
                // left or right.
                DesiredCurrent.X = RockRand.Next(-100, 100)/80;
            }

            // The current eases toward the target by 1% of the gap each tick. A change from 0 to 1
            // needs roughly 70 ticks to get halfway.
            Current = Vector2.Lerp(Current, DesiredCurrent, .01f);
        }

        void UpdateSelectedTurrets()
        {
            TowerSelected = false;
            BuyMenu = false;
            for (int i = 0; i < Towers.Count; i++)
            {
                Towers[i].Selected = false;
                // Hovering within 20 px selects a turret. If turrets overlap, the first one in the
                // list wins.
                if (Vector2.Distance(Towers[i].Position, MousePosition) < 20)
                {
                    if (!TowerSelected)
                    {
                        Towers[i].Selected = true;
                        TowerSelected = true;
                        TowerSelectedIndex = i;
                    }
                }
            }

            if (!TowerSelected)
            {
                // The buy menu shows whenever no turret is under the cursor. Otherwise the upgrade
                // and sell menu for the hovered turret shows.
                BuyMenu = true;
            }
        }

        void UpdateOilUserInput()
        {
            if (CheckInput(Buttons.Start) || CheckInput(Buttons.Back) || CheckInput(Keys.P))
            {
                Paused = true;
                currentPauseState = PauseState.Pause;
                PauseFirstRun = true;
            }

            WaitOneTick = false;
            if (PlacingStructure)
            {
                CanPlaceTurret = false;
                // Turrets may only go above y 450. The cursor is clamped to a maximum of 450, so
                // this excludes only the bottom edge row. Turrets must also be at least 60 px from
                // every existing turret.
                if (MousePosition.Y < 450)
                {
                    CanPlaceTurret = true;
                    for (int i = 0; i < Towers.Count; i++)
                    {
                        if (Vector2.Distance(MousePosition, Towers[i].Position) < 60)
                        {
                            CanPlaceTurret = false;

                            break;
                        }
                    }
                }
                TowerToplace.Position = MousePosition;
                TowerToplace.TopPosition = TowerToplace.Position + new Vector2(4, 3);

                // On mouse, a placement is only a fresh left click. Holding the button does not
                // place repeatedly.
                if (CheckInput(Buttons.A) || (MS.LeftButton == ButtonState.Pressed && LMS.LeftButton == ButtonState.Released))
                {
                    if (CanPlaceTurret)
                    {
                        Towers.Add(new Tower(MousePosition, TowerToplace.Type));
                        BuySound.Play(PurchaseVolume, 0, 0);
                        // Money is only deducted here on a successful placement. Choosing a turret
                        // in the buy menu only checks that the player can afford it.
                        Money -= TowerToplace.Cost;
                        UpdateCostColors();
                        PlacingStructure = false;
                        // WaitOneTick stops the buy menu from reading the same press in this tick.
                        // Otherwise it could upgrade or sell the turret just placed.
                        WaitOneTick = true;
                    }
                }
                else if (CheckInput(Buttons.LeftShoulder) || CheckInput(Buttons.RightShoulder))
                {
                    // Either shoulder button cancels placement without spending money.
                    PlacingStructure = false;
                }
            }
        }

        void DrawUserInput()
        {
            if (PlacingStructure)
            {
                spriteBatch.Draw(TurretSprite, TowerToplace.Position, TowerToplace.BottomSource, Color.White, 0f, TowerToplace.Origin, 1f, SpriteEffects.None, 0f);
                spriteBatch.Draw(TurretSprite, TowerToplace.TopPosition, TowerToplace.TopSource, Color.White, TowerToplace.Rotation, TowerToplace.TopOrigin, 1, SpriteEffects.None, 0f);

                // Range art rotates and scales about the pivot (150, 150).
                spriteBatch.Draw(RangeOverlay, TowerToplace.Position, null, new Color(Color.White, 255), TowerToplace.RangeRotation, new Vector2(150, 150), TowerToplace.RangeScale, SpriteEffects.None, 0);

                spriteBatch.Draw(PressATexture,TowerToplace.Position, Color.White);
                if (!CanPlaceTurret)
                {
                    spriteBatch.Draw(OverlayX, TowerToplace.Position, null, Color.White, 0, new Vector2(20), 1, SpriteEffects.None, 0);
                }
            }
            else
            {
                spriteBatch.Draw(CursorTexture, MousePosition, null, Color.White, CursorRotation, CursorOffset, 1, SpriteEffects.None, 0f);
            }
        }

        void UpdateEnemies()
        {
            for (int i = 0; i < OilBlobs.Count; i++)
            {
                OilBlobs[i].Update(ref Current);

                for (int j = 0; j < CannonShots.Count; j++)
                {
                    if (CannonShots[j].inUse)
                    {
                        // The hit test uses the blob's current radius, which shrinks after each
                        // hit through UpdateRadius.
                        if (Vector2.Distance(CannonShots[j].Position, OilBlobs[i].Position) < OilBlobs[i].Radius)
                        {
                            OilBlobs[i].Scale -= CannonShots[j].Damage;
                            OilBlobs[i].UpdateRadius();
                            // A shot is spent on its first hit, so it cannot damage two blobs.
                            CannonShots[j].inUse = false;
                            AddBulletExplosion(CannonShots[j].Position);
                        }
                    }
                }

                // Blobs that shrink below scale 0.1 count as destroyed and pay out their Cost.
                // Damage from all weapons is taken off Scale.
                if (OilBlobs[i].Scale < .1f)
                {
                    Money += OilBlobs[i].Cost;
                    UpdateCostColors();
                    OilBlobs.RemoveAt(i);
                    RemoveMissileTarget(i--);
                }
                else
                {
                    if (OilBlobs[i].Position.Y < 0)
                    {
                        // Only blobs that leave through the top inside the screen's width cost
                        // Life. Blobs that drift off the sides and then rise are removed without
                        // penalty.
                        if (OilBlobs[i].Position.X > 0 && OilBlobs[i].Position.X < 1280)
                        {
                            // Life loss is three times the blob's remaining scale. A blob of scale
                            // 0.5 reaching the surface costs 1.5 of the starting 100.
                            Life -= OilBlobs[i].Scale * 3;

                            // Losing happens once Life goes below zero, not when it reaches zero.
                            // The Lose screen takes over through the pause path.
                            if (Life < 0)
                            {
                                Paused = true;
                                currentPauseState = PauseState.Lose;
                                GamePad.SetVibration(firstPlayerIndex, 0f, 0f);
                            }
                        }

                        OilBlobs.RemoveAt(i);
                        RemoveMissileTarget(i--);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the missiles' blob indexes in step with a removed blob: a missile that followed
        /// it loses its target, and those that followed later blobs move down one.
        /// </summary>
        void RemoveMissileTarget(int RemovedIndex)
        {
            for (int i = 0; i < Missiles.Count; i++)
            {
                if (Missiles[i].EnemyIndex == RemovedIndex)
                {
                    Missiles[i].EnemyIndex = int.MaxValue;
                }
                else if (Missiles[i].EnemyIndex > RemovedIndex)
                {
                    Missiles[i].EnemyIndex--;
                }
            }
        }

        /// <summary>
        /// Returns the index of the nearest blob strictly inside Range, or -1 if there is none.
        /// Starting the best distance at Range makes the range check and the nearest search a
        /// single pass.
        /// </summary>
        int ClosestEnemyInrange(Vector2 Position, float Range)
        {
            ClosestEnemy = -1;
            ClosestEnemyRange = Range;

            for (int i = 0; i < OilBlobs.Count; i++)
            {
                Vector2.Distance(ref Position, ref OilBlobs[i].Position, out TempRange);
                if (TempRange < ClosestEnemyRange)
                {
                    ClosestEnemyRange = TempRange;
                    ClosestEnemy = i;
                }
            }

            return ClosestEnemy;
        }

        void UpdateTowers()
        {
            int EnemyIndex;

            for (int i = 0; i < Towers.Count; i++)
            {
                if (Towers[i].Type == Tower.TurretType.slower)
                {
                    Towers[i].UpdateTurret();

                    for (int j = 0; j < OilBlobs.Count; j++)
                    {
                        if (Vector2.Distance(Towers[i].Position, OilBlobs[j].Position) < Towers[i].Range)
                        {
                            // The slow is multiplicative and is applied again on every tick the
                            // blob stays in range. A blob under one slower for several ticks keeps
                            // shrinking in speed until the 0.2 floor holds it. The compound
                            // assignment also writes the product back before Max clamps it.
                            OilBlobs[j].Speed = MathHelper.Max(.2f, OilBlobs[j].Speed *= Towers[i].SlowAmount);
                        }
                    }
                }
                else
                {
                    EnemyIndex = ClosestEnemyInrange(Towers[i].Position, Towers[i].Range);

                    if (EnemyIndex > -1)
                    {
                        switch (Towers[i].Type)
                        {
                            case Tower.TurretType.cannon:
                                // Cannons aim ahead of the blob rather than at it. The lead is the
                                // blob's direction times its speed times a quarter of the
                                // distance. For example, a blob 200 px away moving at speed 2
                                // gives an aim point 2 × 200 × 0.25 = 100 px further along its
                                // path. Farther targets therefore get more lead.
                                Towers[i].UpdateTurret(OilBlobs[EnemyIndex].Position + OilBlobs[EnemyIndex].Direction * OilBlobs[EnemyIndex].Speed * Vector2.Distance(Towers[i].Position, OilBlobs[EnemyIndex].Position) * .25f);
                                if (Towers[i].FireCount < 0)
                                {
                                    Towers[i].FireCount = Towers[i].FireRateValue;
                                    FireCannonShot(ref Towers[i].TopPosition, ref Towers[i].Direction, Towers[i].Damage);
                                }
                                break;
                            case Tower.TurretType.laser:
                                Towers[i].UpdateTurret(OilBlobs[EnemyIndex].Position);
                                if (Towers[i].FireCount < 0)
                                {
                                    Towers[i].FireCount = Towers[i].FireRateValue;
                                    FireLaserShot(ref Towers[i].TopPosition, ref Towers[i].Direction, EnemyIndex, Towers[i].Damage);
                                }
                                break;
                            case Tower.TurretType.missile:
                                Towers[i].UpdateTurret(OilBlobs[EnemyIndex].Position);
                                if (Towers[i].FireCount < 0)
                                {
                                    Towers[i].FireCount = Towers[i].FireRateValue;
                                    FireMissile(ref Towers[i].TopPosition, ref Towers[i].Direction, Towers[i].Damage, EnemyIndex);
                                }
                                break;
                        }
                    }
                    else
                    {
                        Towers[i].UpdateTurret();
                    }
                }
            }
        }

        void LoadOceanFloorStuff()
        {
            DoorTexture = Content.Load<Texture2D>("Game/Door");
            MeterTexture = Content.Load<Texture2D>("Game/Meter");
            MeterArrowTexture = Content.Load<Texture2D>("Game/MeterArrow");
            CloseOceanFloorDoors();
        }

        void CloseOceanFloorDoors()
        {
            LeftDoor = new Door();
            RightDoor = new Door();

            LeftDoor.Position = new Vector2(540, 700);
            RightDoor.Position = new Vector2(740, 700);

            LeftDoor.Origin = new Vector2(0, 5);
            RightDoor.Origin = new Vector2(0, 5);

            GageRotation = -MathHelper.PiOver2;

            LeftDoor.Rotation = 0f;
            RightDoor.Rotation = -MathHelper.Pi;

            DoorsClosed = true;
            // The sound flag is set to true here so that starting closed does not trigger the
            // close sound.
            ClosedSoundPlayed = true;
            

        }

        void ResetOceanFloorDoors()
        {
            LeftDoor = new Door();
            RightDoor = new Door();

            LeftDoor.Position = new Vector2(540, 700);
            RightDoor.Position = new Vector2(740, 700);

            LeftDoor.Origin = new Vector2(0, 5);
            RightDoor.Origin = new Vector2(0, 5);

            LeftDoor.Rotation = -MathHelper.Pi;
            RightDoor.Rotation = 0;

            GageRotation = -MathHelper.PiOver2;

            DoorsClosed = false;
            ClosedSoundPlayed = false;
            // The null check is needed because this can run before LoadSoundEffects has finished
            // on the loader thread.
            if (DoorOpenSound != null)
            {
                DoorOpenSound.Play(1, 0, 0);
            }
        }

        void UpdateOceanFloorDoors()
        {
            // While the doors are open, the left door swings from -π toward 0 at 0.001 rad per
            // tick. That is about 3142 ticks of open well before the doors count as closed and the
            // gauge phase starts.
            if (LeftDoor.Rotation > 0)
            {
                DoorsClosed = true;
                // ClosedSoundPlayed ensures the closing sound plays once per close rather than
                // every tick.
                if (!ClosedSoundPlayed)
                {
                    DoorCloseSound.Play(1, 0, 0);
                    ClosedSoundPlayed = true;
                }
            }
            else
            {
                LeftDoor.Rotation += .001f;
                RightDoor.Rotation -= .001f;
            }

            UpdatePressureGage();
        }

        void UpdatePressureGage()
        {
            if (DoorsClosed)
            {
                // Rumble strength follows the pressure gauge. GageRotation runs from -π/2 to π/2,
                // which maps linearly to 0..1. The rumble grows from nothing to full as the gauge
                // fills.
                GamePad.SetVibration(firstPlayerIndex, (GageRotation + MathHelper.PiOver2)/ MathHelper.Pi, 0 );
                CurrentEmitter.Active = false;
                // The alpha is a byte stepped by 5 from 0. It lands exactly on 255 after 51 steps,
                // so it never wraps. The step has to stay a divisor of 255 for that to hold.
                if (GageAlpha < 255)
                {
                    GageAlpha += 5;
                }
                // At 0.005 rad per tick the needle sweeps π radians in about 628 ticks. After that
                // sweep the doors reopen.
                GageRotation += .005f;
                if (GageRotation > MathHelper.PiOver2)
                {
                    ResetOceanFloorDoors();
                }
            }
            else
            {
                GamePad.SetVibration(firstPlayerIndex, 0f, 0f);
                CurrentEmitter.Active = true;
                if (GageAlpha > 0)
                {
                    // Counting down by 5 from a multiple of 5 reaches exactly 0, so the byte does
                    // not underflow.
                    GageAlpha -= 5;
                }
            }
        }

        void DrawDoorsAndGage()
        {
            spriteBatch.Draw(DoorTexture, LeftDoor.Position, null, Color.White, LeftDoor.Rotation, LeftDoor.Origin, 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(DoorTexture, RightDoor.Position, null, Color.White, RightDoor.Rotation, LeftDoor.Origin, 1f, SpriteEffects.None, 0f);

            if (DoorsClosed)
            {
                spriteBatch.Draw(MeterTexture, GagePosition, new Color(Color.White, GageAlpha));
                spriteBatch.Draw(MeterArrowTexture, GagePosition + GageArrowOffset + new Vector2(0, -30), null, new Color(Color.White, GageAlpha), GageRotation, GageArrowOffset, 1f, SpriteEffects.None, 0f);
            }
        }

        void LoadLevels()
        {
            Level1 = new Level(1);
            ActiveLevel = Level1;
        }

        void ResetLevel()
        {
            Level1 = new Level(1);
            Level1.UpdateDifficulty(AngerLevel);
            ActiveLevel = Level1;
        }

        void UpdateLevel()
        {
            // Blobs spawn and the level ramps up only while the doors are open. The closed gauge
            // phase is a pause in both.
            if (!DoorsClosed)
            {
                ActiveLevel.Update();

                if (ActiveLevel.SpawnNext())
                {
                    OilBlobs.Add(ActiveLevel.SpawnEnemy());
                }
            }
        }

        void ChangeLevel(Level PrevLevel)
        {
            ActiveLevel = new Level(PrevLevel.LevelNumber + 1);
        }

        void UpdateWeapons(ref GameTime gameTime)
        {
            UpdateCannonShots();
            UpdateMissiles(gameTime);
            UpdateLasers();
        }

        void DrawWeapons()
        {
            DrawCannonShots();
            DrawMissiles();
            DrawLasers();
        }

        /// <summary>
        /// Cannon shots are pooled. A spent shot is reused before a new one is allocated, so the
        /// list only grows to the largest number of shots in flight at once.
        /// </summary>
        void FireCannonShot(ref Vector2 Position, ref Vector2 Direction, float Damage)
        {
            CannonFireSound.Play(.5f, 0, 0);
            
            bool Fired = false;
            for (int i = 0; i < CannonShots.Count; i++)
            {
                if (!CannonShots[i].inUse)
                {
                    Fired = true;
                    CannonShots[i].Reset(ref Position, ref Direction, Damage);

                    break;
                }
            }

            if (!Fired)
            {
                CannonShots.Add(new CannonShot(ref Position, ref Direction, Damage));
            }
        }

        void UpdateCannonShots()
        {
            for (int i = 0; i < CannonShots.Count; i++)
            {
                CannonShots[i].Update(ref Current);
            }
        }

        void DrawCannonShots()
        {
            for (int i = 0; i < CannonShots.Count; i++)
            {
                if (CannonShots[i].inUse)
                {
                    spriteBatch.Draw(CannonShotTexture, CannonShots[i].Position, null, Color.White, 0f, CannonOrigin, 1, SpriteEffects.None, 0f);
                }
            }
        }

        void FireLaserShot(ref Vector2 Position, ref Vector2 Direction, int EnemyIndex, float Damage)
        {
            LaserFireSound.Play(.3f, 0, 0);
            // Laser damage is applied instantly when fired. The LaserShot created below is only
            // the visible beam.
            OilBlobs[EnemyIndex].Scale -= Damage;
            // The beam rectangle is 20 px wide and as long as the distance to the target.
            LaserShots.Add(new LaserShot(new Rectangle((int)Position.X, (int)Position.Y, 20, (int)Vector2.Distance(Position, OilBlobs[EnemyIndex].Position)), Direction));
        }

        void UpdateLasers()
        {
            for (int i = 0; i < LaserShots.Count; i++)
            {
                LaserShots[i].lifeTime--;
                // The beam narrows by one pixel per tick from 18 and disappears after about 19
                // ticks.
                LaserShots[i].DestRectangle.Width = LaserShots[i].lifeTime;
                if (LaserShots[i].lifeTime < 0)
                {
                    LaserShots.RemoveAt(i);
                }
            }
        }

        void DrawLasers()
        {
            for (int i = 0; i < LaserShots.Count; i++)
            {
                spriteBatch.Draw(LaserShotTexture, LaserShots[i].DestRectangle, null, Color.White, LaserShots[i].Rotation, new Vector2(50, 0), SpriteEffects.None, 0f);
            }
        }

        void FireMissile(ref Vector2 Position, ref Vector2 Direction, float Damage, int EnemyIndex)
        {
            MissileFireSound.Play(.4f, 0, 0);
            Missiles.Add(new Missile(Position, Direction, Damage, EnemyIndex));
        }

        void UpdateMissiles(GameTime gameTime)
        {
            // The smoke emitter is active only while at least one missile is in flight.
            MissileSmokeEmitter.Active = false;
            for (int i = 0; i < Missiles.Count; i++)
            {
                Missiles[i].Update();
                MissileSmokeEmitter.Active = true;
                if (Missiles[i].AddParticle)
                {
                    MissileSmokeEmitter.AddParticle(Missiles[i].Position, Vector2.Zero, ref MissileSmokeParticle, ref gameTime);
                }

                // Missiles follow a blob by list index, kept in step by RemoveMissileTarget. A
                // missile whose blob is gone fails the range check and is dropped.
                if (Missiles[i].EnemyIndex < OilBlobs.Count && OilBlobs[Missiles[i].EnemyIndex] != null)
                {
                    // The missile re-aims straight at its target on every tick, with no turn
                    // limit.
                    Missiles[i].DesiredDirection = -Vector2.Normalize(Vector2.Subtract(Missiles[i].Position, OilBlobs[Missiles[i].EnemyIndex].Position));

                    // A missile hits when it comes within 10 px of the target.
                    if (Vector2.Distance(Missiles[i].Position, OilBlobs[Missiles[i].EnemyIndex].Position) < 10)
                    {
                        OilBlobs[Missiles[i].EnemyIndex].Scale -= Missiles[i].Damage;
                        AddBulletExplosion(Missiles[i].Position);
                        Missiles.RemoveAt(i);
                    }
                }
                else
                {
                    Missiles.RemoveAt(i);
                }
            }
        }

        void DrawMissiles()
        {
            for (int i = 0; i < Missiles.Count; i++)
            {
                spriteBatch.Draw(MissileTexture, Missiles[i].Position, Missiles[i].SourceRect, Color.White, Missiles[i].Rotation, Missiles[i].Origin, 1f, SpriteEffects.None, 0f);
            }
        }

        void UpdateCurrentEmitter(GameTime gameTime)
        {
            // Current particles drift sideways at ten times the water current, so the flow is
            // visible.
            CurrentEmitterVelocity.X = Current.X * 10;
            CurrentEmitter.AddParticle(EmitterPosition, CurrentEmitterVelocity, ref CurrentSpriteParticle, ref gameTime);
            CurrentEmitter.Update(Content, ref gameTime, CurrentEmitterVelocity);
        }

        void LoadBuyMenu()
        {
            OverlayX = Content.Load<Texture2D>("Game/OverlayX");
            BuyMenuTexture = Content.Load<Texture2D>("Game/Menu");
            UpgradeMenuTexture = Content.Load<Texture2D>("Game/UpgradeHUD");
            SetupUpgradeMenu();
        }

        void UpdateBuyMenu()
        {          
            if (BuyMenu)
            {
                // Fading stops at 250, which is a multiple of 5, so the byte never wraps. The
                // opposite menu is hidden at once rather than faded.
                if (BuyMenuAlpha < 250)
                {
                    BuyMenuAlpha += 5;
                }

                if (UpgradeMenuAlpha > 0)
                {
                    UpgradeMenuAlpha = 0;
                }
            }
            else
            {
                if (UpgradeMenuAlpha < 250)
                {
                    UpgradeMenuAlpha += 5;
                }

                if (BuyMenuAlpha > 0)
                {
                    BuyMenuAlpha = 0;
                }
            }

            if (BuyMenu)
            {
                // Cannon costs 100, and missile and laser cost 300. These thresholds must match
                // the values UpdateCostColors and DrawBuyMenu show.
                if (CheckInput(Keys.X) || CheckInput(Buttons.X))
                {
                    if (Money >= 100)
                    {
                        TowerToplace = new Tower(MousePosition, Tower.TurretType.cannon);
                        PlacingStructure = true;
                    }
                }

                if (CheckInput(Keys.B) || CheckInput(Buttons.B))
                {
                    if (Money >= 300)
                    {
                        TowerToplace = new Tower(MousePosition, Tower.TurretType.missile);
                        PlacingStructure = true;
                    }
                }

                if (CheckInput(Keys.Y) || CheckInput(Buttons.Y))
                {
                    if (Money >= 300)
                    {
                        TowerToplace = new Tower(MousePosition, Tower.TurretType.laser);
                        PlacingStructure = true;
                    }
                }
            }
            else
            {
                if (!PlacingStructure)
                {
                    if (CheckInput(Keys.A) || CheckInput(Buttons.A))
                    {
                        if (TowerSelected)
                        {
                            // Turrets stop upgrading at level 4. The upgrade text is hidden from
                            // that level on too.
                            if (Towers[TowerSelectedIndex].UpgradeLevel < 4)
                            {
                                if (Money >= Towers[TowerSelectedIndex].UpgradeCost)
                                {
                                    Money -= Towers[TowerSelectedIndex].UpgradeCost;
                                    UpdateCostColors();
                                    Towers[TowerSelectedIndex].UpgradeTower();
                                }
                            }
                        }
                    }

                    if (CheckInput(Keys.X) || CheckInput(Buttons.X))
                    {
                        if (TowerSelected)
                        {
                            BuySound.Play(PurchaseVolume, 0, 0);
                            // Selling refunds half of the turret's Cost, truncated to an integer.
                            Money += Towers[TowerSelectedIndex].Cost / 2;
                            UpdateCostColors();
                            Towers.RemoveAt(TowerSelectedIndex);
                            TowerSelected = false;
                        }
                    }
                }
            }
        }

        void SetupUpgradeMenu()
        {
            UpgradeStartPos += UpgradeMenuOffset;
            UpgradeNextStartPos += UpgradeMenuOffset;
        }

        void DrawBuyMenu()
        {
            spriteBatch.Draw(BuyMenuTexture, Vector2.Zero, new Color(Color.White, BuyMenuAlpha));
            spriteBatch.Draw(UpgradeMenuTexture, Vector2.Zero, new Color(Color.White, UpgradeMenuAlpha));

            spriteBatch.DrawString(GameFont, Money.ToString(), new Vector2(255, 200), Color.White, 0f, Vector2.Zero, 1.6f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(GameFont, Math.Round(Life).ToString(), new Vector2(260, 243), Color.Red, 0f, Vector2.Zero, 1.6f, SpriteEffects.None, 0f);

            if (TowerSelected)
            {
                if (Money >= Towers[TowerSelectedIndex].UpgradeCost)
                {
                    TextColor = new Color(Color.Green, UpgradeMenuAlpha);
                }
                else
                {
                    TextColor = new Color(Color.Red, UpgradeMenuAlpha);
                }

                int i = 0;

                if (Towers[TowerSelectedIndex].UpgradeLevel < 4)
                {
                    spriteBatch.DrawString(GameFont, "    $" + Towers[TowerSelectedIndex].UpgradeCost.ToString(), UpgradeMenuOffset + new Vector2(15, -2), TextColor, 0f, Vector2.Zero, 1.5f, SpriteEffects.None, 0f);
                    spriteBatch.DrawString(GameFont, "    $" + (Towers[TowerSelectedIndex].Cost / 2).ToString() + " SELL", UpgradeMenuOffset + new Vector2(12, 183), new Color(Color.Red, UpgradeMenuAlpha), 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                    spriteBatch.DrawString(GameFont, "Lv:" + (Towers[TowerSelectedIndex].UpgradeLevel + 1).ToString() + "  UPGRADE", UpgradeNextStartPos + UpgradeTextOffset * i, TextColor, 0f, Vector2.Zero, BuyScale, SpriteEffects.None, 0f);
                    i++;
                    spriteBatch.DrawString(GameFont, "Damage: " + Towers[TowerSelectedIndex].DamageString, UpgradeNextStartPos + UpgradeTextOffset * i, TextColor, 0f, Vector2.Zero, BuyScale, SpriteEffects.None, 0f);
                    i++;
                    spriteBatch.DrawString(GameFont, "Rate: " + Towers[TowerSelectedIndex].FireRateString, UpgradeNextStartPos + UpgradeTextOffset * i, TextColor, 0f, Vector2.Zero, BuyScale, SpriteEffects.None, 0f);
                    i++;
                    spriteBatch.DrawString(GameFont, "Range: " + Towers[TowerSelectedIndex].RangeString, UpgradeNextStartPos + UpgradeTextOffset * i, TextColor, 0f, Vector2.Zero, BuyScale, SpriteEffects.None, 0f);
                    i++;
                }
            }
            else
            {
                spriteBatch.DrawString(GameFont, "$100", new Vector2(844, 210), new Color(Over10Color,BuyMenuAlpha), 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.DrawString(GameFont, "$300", new Vector2(844, 260), new Color(Over30Color, BuyMenuAlpha), 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.DrawString(GameFont, "$300", new Vector2(844, 310), new Color(Over30Color, BuyMenuAlpha), 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);
            }
        }

        /// <summary>
        /// updates the colors on the buy menu based on if the player can afford that item
        /// </summary>
        void UpdateCostColors()
        {
            Over10Color = Color.Red;
            Over30Color = Color.Red;
            Over40Color = Color.Red;

            // The thresholds match the buy prices: white means affordable, red means not.
            if(Money >= 100)
            {
                Over10Color = Color.White;
            }
            if (Money >= 300)
            {
                Over30Color = Color.White;
            }

        }

       

        void DrawOilGame()
        {
            spriteBatch.Draw(GameBackground, Vector2.Zero, Color.White);

            CurrentEmitter.Draw(ref spriteBatch);

            DrawTowers();
            DrawWeapons();
            DrawTowerTops();
            DrawEnemies();
            DrawDoorsAndGage();
            
            DrawCNN();
            DrawBuyMenu();
            DrawUserInput();
            DrawIntroMovieInstance();

            spriteBatch.DrawString(spriteFont, "Cleanup Cost: $"+ Math.Round(drawScore, 0).ToString(), new Vector2(800, 650), Color.Yellow);
        }

        void DrawTowerTops()
        {
            for (int i = 0; i < Towers.Count; i++)
            {
                spriteBatch.Draw(TurretSprite, Towers[i].TopPosition, Towers[i].TopSource, Color.White, Towers[i].Rotation, Towers[i].TopOrigin, 1, SpriteEffects.None, 0f);
                if (Towers[i].Selected)
                {
                    spriteBatch.Draw(RangeOverlay, Towers[i].Position, null, new Color(Color.White, Towers[i].RangeAlpha), Towers[i].RangeRotation, new Vector2(150, 150), Towers[i].RangeScale, SpriteEffects.None, 0);
                }
            }
        }

        void DrawTowers()
        {
            for (int i = 0; i < Towers.Count; i++)
            {
                spriteBatch.Draw(TurretSprite, Towers[i].Position, Towers[i].BottomSource, Color.White, 0f, Towers[i].Origin, 1f, SpriteEffects.None, 0f);
            }
        }

        void DrawEnemies()
        {
            for (int i = 0; i < OilBlobs.Count; i++)
            {
                spriteBatch.Draw(OilSprite, OilBlobs[i].Position, OilBlobs[i].Source, Color.White, OilBlobs[i].Rotation, OilBlobs[i].Origin, OilBlobs[i].Scale, SpriteEffects.None, 0f);
            }
        }
        #endregion

        #region Anger meter

        void LoadAngerMeter()
        {
            AngerArrow = Content.Load<Texture2D>("Anger/Arrow");
            AngerMeterBackground = Content.Load<Texture2D>("Anger/AngerBackground");
            AngerMeterTrialBackground = Content.Load<Texture2D>("Anger/AngerTrialBackground");
        }

        void UpdateAngerMeter(GameTime gameTime)
        {
            if (AngerMeterFirstRun)
            {
                currentVib = .4f;
                AngerMeterFirstRun = false;
            }
            // The controller rumbles at the meter value, so a higher anger level means stronger
            // vibration.
            GamePad.SetVibration(firstPlayerIndex, currentVib, currentVib);

            // The meter value currentVib, from 0 to 1, sets both the arrow angle (0 to π) and
            // AngerLevel. AngerLevel therefore equals currentVib.
            ArrowRotation = MathHelper.Pi * currentVib;
            AngerLevel = ArrowRotation / MathHelper.Pi;

            if (RockRand.Next(2) == 0)
            {
                minusVal = -1;
            }
            else
            {
                minusVal = 1;
            }

            if (GS.IsButtonDown(Buttons.DPadRight) || GS.IsButtonDown(Buttons.LeftThumbstickRight) || GS.IsButtonDown(Buttons.RightThumbstickRight) || KS.IsKeyDown(Keys.Right))
            {
                // Within one step of the top, the value snaps to exactly 1 and the arrow points
                // fully right.
                if (currentVib <= .995f)
                {
                    // In trial mode the meter can only be raised while it is below 0.6, so it tops
                    // out at about 0.605.
                    if (!Guide.IsTrialMode || currentVib < .6f)
                    {
                        currentVib += .005f;
                    }
                }
                else
                {
                    currentVib = 1f;
                    ArrowRotation = MathHelper.Pi;
                }
            }
            else if(GS.IsButtonDown(Buttons.DPadLeft) || GS.IsButtonDown(Buttons.LeftThumbstickLeft) || GS.IsButtonDown(Buttons.RightThumbstickLeft) || KS.IsKeyDown(Keys.Left))
            {
                if (currentVib >= .005f)
                {
                    currentVib -= .005f;
                }
                else
                {
                    // Near the bottom, the value snaps to exactly 0.
                    currentVib = 0f;
                    ArrowRotation = 0f;
                }
            }

            if(CheckInput(Buttons.A) || CheckInput(Buttons.Start) || CheckInput(Keys.Enter))
            {
                MenuSelect.Play();
                Paused = false;
                // Confirming the meter starts a new game. ResetLevel reads AngerLevel here to set
                // the difficulty.
                ResetGame();
                GamePad.SetVibration(firstPlayerIndex, 0f, 0f);
            }

            if (Guide.IsTrialMode)
            {
                for (PlayerIndex player = PlayerIndex.One; player <= PlayerIndex.Four; player++)
                {
                    if (GamePad.GetState(player).Buttons.X == ButtonState.Pressed)
                    {
                        ActivateBuyScreen(player);
                    }
                }
            }
        }

        void DrawAngerMeter()
        {
            spriteBatch.Draw(AngerMeterBackground, Vector2.Zero, Color.White);
            // In trial mode above 0.4, the trial overlay blinks. The counter cycles from 40 down
            // to 0, and the overlay is drawn while the counter is at 10 or more, which is about
            // three quarters of each cycle.
            if (Guide.IsTrialMode && currentVib > .4f)
            {
                TrialModeCount--;
                if (TrialModeCount < 10)
                {
                    if (TrialModeCount < 0)
                    {
                        TrialModeCount = 40;
                    }
                }
                else
                {
                    spriteBatch.Draw(AngerMeterTrialBackground, Vector2.Zero, Color.White);
                }
            }

            // The arrow jitters by a random amount up to currentVib/15 rad in a random direction.
            // At full anger this is about 0.067 rad.
            spriteBatch.Draw(AngerArrow, new Vector2(graphics.PreferredBackBufferWidth * .486f + 18, graphics.PreferredBackBufferHeight * .7f + 18), null, Color.White, ArrowRotation + (float)(RockRand.NextDouble() * (currentVib / 15) * minusVal), new Vector2(249, 27.5f), 1f, SpriteEffects.None, 0f);

            DrawBuyScreen();
        }

        #endregion

        #region Intro!
        
        void LoadIntro()
        {
            
            Oceannoise = Content.Load<Song>("Game/Sounds/BackgroundNoise");    
            MediaPlayer.Play(Oceannoise);
            MediaPlayer.IsRepeating = true;

            IntroScreen = Content.Load<Texture2D>("Intro/RigBackground");
            PressStart = Content.Load<Texture2D>("Intro/Start");

            RigExplosion = Content.Load<SoundEffect>("Game/Sounds/RigSiren2");

            RigSiren = Content.Load<SoundEffect>("Game/Sounds/RigSiren1");
            MainTheme = Content.Load<Song>("Game/Sounds/oilspill");
            LoadRigExplosion();
        }

        void UpdateIntro(GameTime gameTime)
        {

            UpdateRigExplosion(gameTime);


            // introCount stays at -2 while idle. Once started it counts down and stops at -1, so
            // the value 0 is hit exactly once and the explosion fires once.
            if (introCount > -1)
            {
                introCount--;
            }
            if (introCount == 0)
            {
                explosionDone = false;
                IntroMovieInstance.Activate(new Rectangle(0, 0, 1280, 800));
                RigExplosion.Play(1, 0, 0);
                explosionStarted = true;
                MediaPlayer.Play(MainTheme);
            }

            if (!explosionStarted)
            {
                // Start is ignored until background loading has finished, and taken only once.
                if (EverythingLoaded && introCount == -2)
                {
                    if (CheckInput(Keys.Enter))
                    {
                        // 160 ticks pass between Start and the explosion. The Oops text shows
                        // during the last 79 ticks.
                        introCount = 160;
                        RigSiren.Play(1, 0, 0);
                    }

                    for (PlayerIndex player = PlayerIndex.One; player <= PlayerIndex.Four; player++)
                    {
                        if (GamePad.GetState(player).Buttons.Start == ButtonState.Pressed)
                        {
                            // The controller that pressed Start becomes the player's controller
                            // for the rest of the game.
                            firstPlayerIndex = player;
                            RigSiren.Play(1, 0, 0);
                            introCount = 160;
                            break;
                        }
                    }
                }
            }
            else
            {

                if (explosionDone)
                {
                    CurrentGameState = GameState.Game;
                    // The loader thread is no longer needed once the game is running.
                    IntroThread.Kill();
                }
            }
        }

        void DrawIntro()
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            spriteBatch.Draw(IntroScreen, Vector2.Zero, Color.White);
            DrawRigExplosion();
            if (EverythingLoaded && introCount == -2)
            {
                spriteBatch.Draw(PressStart, Vector2.Zero, Color.White);
            }
            spriteBatch.End();
        }

        #endregion

        #region Main menu

        void LoadMenu()
        {
            MenuSelect = Content.Load<SoundEffect>("Menu/MenuSelect");

            QuitScreenTrial = Content.Load<Texture2D>("Menu/QuitScreenTrial");

            QuitScreen = Content.Load<Texture2D>("Menu/QuitScreen");

            LoadBuyScreen();

            MenuClick = Content.Load<SoundEffect>("Menu/Click");
        }

        void Quit()
        {
            // The loader thread is stopped before exiting so it does not keep the process alive.
            IntroThread.KillImmediately();

            this.Exit();
        }

        #endregion

        void TellAFriend()
        {
            #region Xbox
            if (TellingAFriend)
            {
                if (Guide.IsVisible)
                {
                    TellAFriendCount++;
                    // A reward is given only if the message guide stays open for more than 380
                    // ticks. Closing it sooner gives nothing. Each reward is 100, up to ten times,
                    // for at most 1000 in total.
                    if (TellAFriendCount > 380)
                    {
                        TellingAFriend = false;
                        if (friendsTold < 10)
                        {
                            friendsTold++;
                            Money += 100;
                        }
                    }
                }
                else
                {
                    TellingAFriend = false;
                }
            }
            for (PlayerIndex player = PlayerIndex.One; player <= PlayerIndex.Four; player++)
            {
                if (GamePad.GetState(player).Buttons.Y == ButtonState.Pressed)
                {
                    // Any exception from the gamer services calls is discarded so that a Y press
                    // cannot stop the pause menu.
                    try
                    {
                        bool signedIn = false;
                        for (int i = 0; i < SignedInGamer.SignedInGamers.Count; i++)
                        {
                            if (SignedInGamer.SignedInGamers[i].PlayerIndex == player)
                            {
                                if (SignedInGamer.SignedInGamers[i].IsSignedInToLive)
                                {
                                    signedIn = true;
                                }
                            }
                        }
                        if (signedIn)
                        {
                            if (!Guide.IsVisible)
                            {
                                string gameMessage = "Check out Gulf Oil Crisis in Xbox Indie Games and see if you can do a better job at stopping the oil leak!";
                                Guide.ShowComposeMessage(player, gameMessage, null);
                                TellingAFriend = true;
                                TellAFriendCount = 0;
                            }
                        }
                        else
                        {
                            DisplaySignInNotification = true;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            #endregion
        }

        void LoadBuyScreen()
        {
            SignInNotification = Content.Load<Texture2D>("Menu/SignIn");
        }

        void DrawBuyScreen()
        {
            if (DisplaySignInNotification)
            {
                // The sign-in notice stays up for 120 ticks, then the counter resets for the next
                // time.
                signInCount--;
                if(signInCount > 0)
                {
                    spriteBatch.Draw(SignInNotification, new Vector2(640 - SignInNotification.Width / 2, 400 - SignInNotification.Height / 2), Color.White);
                }
                else
                {
                    DisplaySignInNotification = false;
                    signInCount = 120;
                }
            }
        }

        public void ActivateBuyScreen(PlayerIndex player)
        {
            #region Xbox
            bool signedIn = false;
            for (int i = 0; i < SignedInGamer.SignedInGamers.Count; i++)
            {
                if (SignedInGamer.SignedInGamers[i].PlayerIndex == player)
                {
                    if (SignedInGamer.SignedInGamers[i].IsSignedInToLive)
                    {
                        signedIn = true;
                    }
                }
            }
            if (signedIn)
            {
                if (!Guide.IsVisible)
                {
                    Guide.ShowMarketplace(player);
                }
            }
            else
            {
                DisplaySignInNotification = true;
            }
            #endregion
        }

        void LoadCredits()
        {
            velleVexScreen = new VelleVexScreen();
            velleVexScreen.LoadContent(Content);
        }

        void UpdateCredits(GameTime gameTime)
        {
            if (CheckInput(Buttons.B) || CheckInput(Buttons.Back) || CheckInput(Keys.Enter))
            {
                CurrentGameState = GameState.Menu;
            }
        }

        void DrawCredits(GameTime gameTime)
        {
        }

        void LoadTransition()
        {

        }

        void ActivateTransition(GameState NextState)
        {
            TransitionActive = true;
            TransitionNextState = NextState;

            TransitionX = -1280;
        }

        void UpdateTransition(GameTime gameTime)
        {
            TransitionX += 10;

            // TransitionX steps by 10 from -1280, so it equals exactly 0 after 128 ticks. The
            // start value must stay a multiple of 10 for the state switch to happen.
            if (TransitionX == 0)
            {
                switch (CurrentGameState)
                {
                    case GameState.Menu:
                        // The first-run flags of the state being left are re-armed so that
                        // returning to that state re-runs its setup.
                        MainMenuFirstRun = true;
                        break;
                    case GameState.AngerMeter:
                        AngerMeterFirstRun = true;
                        break;
                }
                CurrentGameState = TransitionNextState;
                switch (CurrentGameState)
                {
                    case GameState.Game:
                        PlayGameFirstRun = true;

                        StartNewGame(gameTime);
                        break;
                }
            }

            // The transition ends once it has passed 1280, about 257 ticks after it started.
            if (TransitionX > 1280)
            {
                TransitionActive = false;
            }
        }

        void DrawTransition()
        {
        }

        #region Rig

        void LoadRigExplosion()
        {
            Texture2D rigExplosion = Content.Load<Texture2D>("Rig/ExplosionTexture");
            IntroMovieInstance = new MovieInstance(10, 12, ref rigExplosion, true);
            IntroMovieInstance.interval = 250f / 24;

            RigParts.Add(new RigPart(Content.Load<Texture2D>("Rig/Rig1"), GetVelo(), GetRotation(), GetScaleSpeed()));
            RigParts.Add(new RigPart(Content.Load<Texture2D>("Rig/Rig2"), GetVelo(), GetRotation(), GetScaleSpeed()));
            RigParts.Add(new RigPart(Content.Load<Texture2D>("Rig/Rig3"), GetVelo(), GetRotation(), GetScaleSpeed()));
            RigParts.Add(new RigPart(Content.Load<Texture2D>("Rig/Rig4"), GetVelo(), GetRotation(), GetScaleSpeed()));
            RigParts.Add(new RigPart(Content.Load<Texture2D>("Rig/Rig5"), GetVelo(), GetRotation(), GetScaleSpeed()));
            RigParts.Add(new RigPart(Content.Load<Texture2D>("Rig/Rig6"), GetVelo(), GetRotation(), GetScaleSpeed()));
            RigParts.Add(new RigPart(Content.Load<Texture2D>("Rig/Rig7"), GetVelo(), GetRotation(), GetScaleSpeed()));
            RigParts.Add(new RigPart(Content.Load<Texture2D>("Rig/Rig8"), GetVelo(), GetRotation(), GetScaleSpeed()));
            RigParts.Add(new RigPart(Content.Load<Texture2D>("Rig/Rig9"), GetVelo(), GetRotation(), GetScaleSpeed()));
            RigParts.Add(new RigPart(Content.Load<Texture2D>("Rig/Rig10"), GetVelo(), GetRotation(), GetScaleSpeed()));
            RigParts.Add(new RigPart(Content.Load<Texture2D>("Rig/Rig11"), GetVelo(), GetRotation(), GetScaleSpeed()));
            RigParts.Add(new RigPart(Content.Load<Texture2D>("Rig/Rig12"), GetVelo(), GetRotation(), GetScaleSpeed()));
            RigParts.Add(new RigPart(Content.Load<Texture2D>("Rig/Rig13"), GetVelo(), GetRotation(), GetScaleSpeed()));

            OopsText = Content.Load<Texture2D>("Rig/Oops");
        }

        Vector2 GetVelo()
        {
            // Debris velocity ranges from -10 to 9.9 px per tick on each axis.
            return new Vector2(RockRand.Next(-100, 100) / 10f, RockRand.Next(-100, 100) / 10f);
        }

        float GetRotation()
        {
            // Spin ranges from about -0.02 to 0.02 rad per tick.
            return RockRand.Next(-100, 100) / 5000f;
        }

        float GetScaleSpeed()
        {
            // Growth ranges from 0 to about 0.05 scale per tick, so debris only ever enlarges.
            return RockRand.Next(100) / 2000f;
        }

        void UpdateRigExplosion(GameTime gameTime)
        {
            IntroMovieInstance.Update(gameTime);

            // The intro is treated as finished after frame 80 of the explosion sheet.
            if (IntroMovieInstance.currentFrameCount > 80)
            {
                explosionDone = true;
            }

            if (explosionStarted)
            {
                foreach (RigPart part in RigParts)
                {
                    part.Update();
                }
            }
        }

        void DrawIntroMovieInstance()
        {
            spriteBatch.Draw(IntroMovieInstance.Sprite, IntroMovieInstance.destinationRect, IntroMovieInstance.sourceRect, Color.White);
        }

        void DrawRigExplosion()
        {
            foreach (RigPart part in RigParts)
            {
                part.Draw(ref spriteBatch);
            }

            if (introCount > 0 && introCount < 80)
            {
                spriteBatch.Draw(OopsText, Vector2.Zero, Color.White);
            }

            DrawIntroMovieInstance();
        }

        #endregion

        #region Rig parts

        private class RigPart
        {
            private Texture2D Image;
            private Vector2 Position, Velocity;
            private byte Alpha;
            private float Rotation;
            private Vector2 Origin;
            private float RotationIncrement;
            private float Scale, ScaleIncrement;

            public RigPart(Texture2D Image, Vector2 Velocity, float RotationIncrement, float ScaleIncrement)
            {
                Alpha = 255;
                this.Image = Image;
                Position = Vector2.Zero;
                this.Velocity = Velocity;
                // The origin is the centre of the 1280×800 screen. Each part rotates and scales
                // about the screen centre, and drawing at Position + Origin keeps an unmoved part
                // aligned.
                Origin = new Vector2(640, 400);
                Rotation = 0;
                Scale = 1;
                this.RotationIncrement = RotationIncrement;
                this.ScaleIncrement = ScaleIncrement;
            }

            public void Update()
            {
                Position += Velocity;
                Rotation += RotationIncrement;
                Scale += ScaleIncrement;
            }

            public void Draw(ref SpriteBatch Sprite)
            {
                Sprite.Draw(Image, Position + Origin, null, new Color(Color.White, Alpha), Rotation, Origin, Scale, SpriteEffects.None, 0f);
            }
        }

        #endregion

        #region CNN String
        private class CNNString
        {
            Vector2 Position;
            SpriteFont Font;
            public string Text = "";
            float estLength = 0;
            Vector2 Velocity = new Vector2(-2.5f, 0);
            public bool Active = false;

            public CNNString(SpriteFont Font, string Text)
            {
                this.Font = Font;
                this.Text = Text;
                // Width is estimated at 12 px per character instead of measured with the font. A
                // 60-character headline is treated as 720 px wide. At 2.5 px per tick it takes
                // (1280 + 720) / 2.5 = 800 ticks to cross and leave.
                estLength = Text.Length * 12;
                Active = false;
            }

            public void Reset()
            {
                Position = new Vector2(1280, 123);
                Active = true;
            }

            public int Update()
            {
                if (Active)
                {
                    Position += Velocity;
                    // The headline deactivates only after its estimated full width has passed the
                    // left edge, so long lines are not cut off early.
                    if (Position.X < -estLength)
                    {
                        Active = false;
                        return -1;
                    }
                }
                return 0;
            }

            public void Draw(ref SpriteBatch Sprite)
            {
                if (Active)
                {
                    Sprite.DrawString(Font, Text, Position, Color.White);
                }
            }
        }
        #endregion

        #region ocean floor
        private class Door
        {
            public Vector2 Origin;
            public Vector2 Position = Vector2.Zero;
            public float Rotation = 0f;
        }
        #endregion

        #region level stuff

        private class Level
        {
            public int EnemiesToSpawn;
            float SpawnTimeFactor = .0025f;
            float ScaleFactor = .0023f;
            float SpeedFactor = .0005f;

            float MaxScale, MinScale;

            public int LevelNumber;

            float SpawnTime;
            float MinSpeed, MaxSpeed;
            Random SpawnTimer;
            float MaxSpawnTime, MinSpawnTime;
            float PosVa = 1;

            public Level(int LevelNumber)
            {
                SpawnTimer = new Random();
                this.LevelNumber = LevelNumber;

                switch (LevelNumber)
                {
                    case 1:
                        EnemiesToSpawn = 10;
                        MaxSpawnTime = 100;
                        MinSpawnTime = 50;
                        MinSpeed = 2;
                        MaxSpeed = 4;
                        MaxScale = 50;
                        MinScale = 20;
                        break;
                    case 2:
                        EnemiesToSpawn = 20;
                        MaxSpawnTime = 50;
                        MinSpawnTime = 20;
                        MinSpeed = 3;
                        MaxSpeed = 7;
                        MaxScale = 100;
                        MinScale = 30;
                        break;
                    case 3:
                        EnemiesToSpawn = 40;
                        MaxSpawnTime = 50;
                        MinSpawnTime = 30;
                        MinSpeed = 4;
                        MaxSpeed = 8;
                        MaxScale = 120;
                        MinScale = 50;
                        break;
                    case 4:
                        EnemiesToSpawn = 60;
                        MaxSpawnTime = 50;
                        MinSpawnTime = 40;
                        MinSpeed = 5;
                        MaxSpeed = 10;
                        MaxScale = 140;
                        MinScale = 60;
                        break;
                }
            }

            public void UpdateDifficulty(float Difficulty)
            {
                // Difficulty is offset by 0.1 before it scales the growth factors. An anger level
                // of 0.4 multiplies spawn, scale and speed growth by 1.3. An anger level of 0
                // multiplies them by 0.9, so the lowest setting ramps up slower than the default
                // level.
                float ActDifficulty = Difficulty - .1f;


                SpawnTimeFactor *= 1f + ActDifficulty;
                ScaleFactor *= 1f + ActDifficulty;
                SpeedFactor *= 1f + ActDifficulty;
            }

            public void Update()
            {
                MaxSpawnTime -= SpawnTimeFactor;

                MinSpawnTime -= SpawnTimeFactor;
                MinSpeed += SpeedFactor;
                MaxSpeed += SpeedFactor;
                MaxScale += ScaleFactor;
                MinScale += ScaleFactor;

                // The clamps stop the ramp. Spawn delay never falls below 3 to 5 ticks, and speed
                // and scale stop growing at their caps.
                MaxSpawnTime = MathHelper.Clamp(MaxSpawnTime, 5, 100);
                MinSpawnTime = MathHelper.Clamp(MinSpawnTime, 3, 100);

                MaxSpeed = MathHelper.Clamp(MaxSpeed, 1, 50);
                // At the caps, MinSpeed stays one below MaxSpeed so the Random.Next range below
                // stays valid.
                MinSpeed = MathHelper.Clamp(MinSpeed, 1, 49);

                MaxScale = MathHelper.Clamp(MaxScale, 1, 300);
                MinScale = MathHelper.Clamp(MinScale, 1, 200);

                SpawnTime--;
            }

            public string StuffString()
            {
                return "XSpwn: " + MaxSpawnTime.ToString() + "\nMSpwn: " + MinSpawnTime.ToString() + "\nXScle: " + MaxScale.ToString() + "\nMScle: " + MinScale.ToString() + "\nXSpd: " + MaxSpeed.ToString() + "\nMSpd: " + MinSpeed.ToString() + "\n";
            }

            public bool SpawnNext()
            {
                if (SpawnTime < 0)
                {
                    // The delay until the next spawn is drawn from [MinSpawnTime, MaxSpawnTime) in
                    // ticks, truncated to whole numbers. On level 1 this starts as 50 to 99 ticks
                    // and shrinks as Update runs.
                    SpawnTime = SpawnTimer.Next((int)MinSpawnTime, (int)MaxSpawnTime);

                    return true;
                }
                return false;
            }

            public EnemyCreep SpawnEnemy()
            {
                // Blobs start at x 625 to 674 just above the bottom of the screen. Scale and speed
                // are stored ×100 and ×10. For example, level 1 gives scale 0.20 to 0.49 and speed
                // 0.2 to 0.3 at the start.
                return new EnemyCreep(new Vector2(625 + SpawnTimer.Next(50), 710), GetOilDirection(), SpawnTimer.Next((int)MinScale, (int)MaxScale) / 100f, SpawnTimer.Next((int)MinSpeed, (int)MaxSpeed) / 10f);
            }

            Vector2 GetOilDirection()
            {
                PosVa = .5f;
                if (SpawnTimer.Next(2) == 1)
                {
                    PosVa = -.5f;

                }


                // Sideways drift is up to ±0.5 per unit of upward travel. The y of -1 always
                // points up the screen.
                return new Vector2((float)SpawnTimer.NextDouble() * PosVa, -1);
            }
        }

        #endregion

        #region weapons

        private class CannonShot
        {
            public Vector2 Position;
            Vector2 Direction;

            float Speed;
            int LifeTime;
            public float Damage;

            public bool inUse = false;

            public CannonShot(ref Vector2 Position, ref Vector2 Direction, float Damage)
            {
                Reset(ref Position, ref Direction, Damage);
            }

            public void Reset(ref Vector2 Pos, ref Vector2 Dir, float Damage)
            {
                Position = Pos;
                Direction = Dir;
                LifeTime = 100;
                Speed = 5;
                inUse = true;
                this.Damage = Damage;
            }

            public void Update(ref Vector2 Current)
            {
                // A shot lives 100 ticks at 5 px per tick plus the current. That is about 500 px
                // of travel before it expires unused.
                LifeTime--;
                if (inUse)
                {
                    Position += Direction * Speed;
                    // Shots drift with the same water current as the blobs.
                    Position += Current;
                    if (LifeTime < 0)
                    {
                        inUse = false;
                    }
                }
            }
        }

        private class LaserShot
        {
            public float Rotation;
            public int lifeTime;
            public Rectangle DestRectangle;

            public LaserShot(Rectangle Dest, Vector2 Direction)
            {
                lifeTime = 18;
                DestRectangle = Dest;
                Rotation = GetRotation(Direction);
            }

            private float GetRotation(Vector2 Direction)
            {
                // The atan2(x, -y) angle treats "up" as zero rotation. Adding π flips it so the
                // beam texture extends from the turret toward the target.
                return (float)Math.Atan2(Direction.X, -Direction.Y) + MathHelper.Pi;
            }
        }

        private class Missile
        {
            public int EnemyIndex;
            public Vector2 Position, Direction;
            float Speed;
            public Rectangle SourceRect;
            public float Rotation;
            int LifeTime;
            public float Damage;

            public Vector2 DesiredDirection;

            public Vector2 Origin = new Vector2(10, 15);

            public bool AddParticle = false;



            int FrameCount = 0, FrameNumber = 0;
            public Missile(Vector2 Pos, Vector2 Dir, float Damage, int EnemyIndex)
            {
                this.EnemyIndex = EnemyIndex;
                Position = Pos;

                Speed = 4;
                Direction = Dir;
                this.Damage = Damage;
                Rotation = GetRotation(Direction);
                DesiredDirection = Direction;
                SourceRect = new Rectangle(0, 30, 20, 30);
            }

            private float GetRotation(Vector2 Direction)
            {
                return (float)Math.Atan2(Direction.X, -Direction.Y);
            }

            public void Update()
            {
                LifeTime--;
                Direction = DesiredDirection;

                Position += Direction * Speed;

                Rotation = GetRotation(Direction);

                // Toggling every tick means smoke is emitted on alternate ticks only.
                AddParticle = !AddParticle;


            }
        }


        #endregion




        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(VariableColor);

            switch (CurrentGameState)
            {
                case GameState.Intro:
                    DrawIntro();
                    break;
                case GameState.Menu:
                    break;
                case GameState.AngerMeter:
                    DrawAngerMeter();
                    break;
                case GameState.Credits:
                    DrawCredits(gameTime);
                    break;
                case GameState.Game:
                    DrawActualGame(gameTime);
                    break;
            }
            
            if (TransitionActive)
            {
                DrawTransition();
            }
            
            base.Draw(gameTime);
        }

        #region Menu options

        public class MenuOption
        {
            public Vector2 Position;
            public string Text;

            public MenuOption(string text, Vector2 pos)
            {
                Position = pos;
                Text = text;
            }
        }

        #endregion
    }
}
