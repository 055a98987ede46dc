/*
 * Hosts the game: the constructor creates the graphics manager, a gamer services component and the
 * input state, Initialize adds a ScreenManager and opens the Title screen, LoadContent fixes a
 * full-screen 1280x720 back buffer, and Update polls Input before the base update runs the
 * components. The static Viewport that Width, Height, Center and SafeArea read is only set in
 * LoadContent, so before then it is a default Viewport and all of them come out as zero.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;
#endregion


namespace Cubicle
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    class BaseGame : Game
    {
        #region Fields

        GraphicsDeviceManager graphics;

        public static int Width { get { return Viewport.Width; } }
        public static int Height { get { return Viewport.Height; } }
        static Viewport viewport;
        public static Viewport Viewport { get { return viewport; } }

        public static Vector2 Center { get { return new Vector2(Width / 2, Height / 2); } }

        //The area that will be displayed on an HDTV
        public static Rectangle SafeArea
        {
            get
            {
                // Insets 10 percent on each side; at 1280x720 this gives X 128, Y 72, width 1024,
                // height 576.
                return new Rectangle((int)(Viewport.Width * 0.1f), (int)(Viewport.Height * 0.1f),
                    (int)(Viewport.Width * 0.8f), (int)(Viewport.Height * 0.8f));
            }
        }


        #endregion

        #region Initialization

        protected BaseGame()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));
            
            Input.Initialize();
        }

        protected override void Initialize()
        {
            base.Initialize();

            ScreenManager screenManager = new ScreenManager(this, graphics);
            Components.Add(screenManager);
            // Initialized before the first AddScreen so the manager's isInitialized flag is set
            // and the Title screen loads its content right away.
            screenManager.Initialize();

            screenManager.AddScreen(null, new Title());

            RandomHelper.Initialize();
        }

        #endregion


        protected override void LoadContent()
        {
            // Set Resolution
            graphics.IsFullScreen = true;
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            viewport = new Viewport(0, 0, 1280, 720);
            graphics.ApplyChanges();

            base.LoadContent();
        }


        #region Update and Draw

        protected override void Update(GameTime gameTime)
        {
            Input.Update();

            base.Update(gameTime);
        }

        #endregion

        static void Main(string[] args)
        {
            using (BaseGame game = new BaseGame())
            {
                game.Run();
            }
        }
    }
}
