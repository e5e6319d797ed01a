/*
 * Base for game screens, with empty virtual LoadContent, Update and Draw hooks for subclasses to
 * override; Quit starts false and is neither read nor set here.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
namespace Avatar_Jetpack
{
    public class GameScreen
    {
        public bool Quit = false;
        public virtual void LoadContent(ContentManager Content)
        {

        }
        public virtual void Update(GameTime gameTime)
        {

        }
        public virtual void Draw(GameTime gameTime, ref SpriteBatch Sprite)
        {

        }
    }
}
