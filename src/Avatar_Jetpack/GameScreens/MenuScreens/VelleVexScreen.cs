using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Avatar_Jetpack.GameScreens.MenuScreens
{
    /// <summary>
    /// The credits screen: one full-screen picture. The caller has begun the SpriteBatch.
    /// </summary>
    public class VelleVexScreen : GameScreen
    {
        Texture2D Background;

        public override void LoadContent(ContentManager Content)
        {
            Background = Content.Load<Texture2D>("Credits/VelleVex");
        }

        public override void Draw(GameTime gameTime, ref SpriteBatch Sprite)
        {
            Sprite.Draw(Background, Vector2.Zero, Color.White);
        }
    }
}
