using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameTraining360
{
    /// <summary>
    /// Plays a sprite sheet cut into columns x rows equal cells, read left to right, then top to
    /// bottom. While idle (done) it draws nothing, because its destination is empty.
    /// </summary>
    public class MovieInstance
    {
        public Texture2D Sprite;
        public Rectangle sourceRect;
        public Rectangle destinationRect = Rectangle.Empty;
        // Milliseconds of game time per frame; the default plays the sheet at 24 frames a second.
        public float interval = 1000f / 24;
        // Frames played since Activate.
        public int currentFrameCount = 0;
        public bool done;

        private int columns, rows;
        private int frame = 0;
        private float elapsed = 0;

        /// <summary>
        /// done sets whether the new instance starts idle.
        /// </summary>
        public MovieInstance(int columns, int rows, ref Texture2D sprite, bool done)
        {
            this.columns = columns;
            this.rows = rows;
            this.Sprite = sprite;
            this.done = done;
            this.sourceRect = Cell(0);
        }

        /// <summary>
        /// Plays from the first frame into the given rectangle.
        /// </summary>
        public void Activate(Rectangle destination)
        {
            destinationRect = destination;
            frame = 0;
            elapsed = 0;
            currentFrameCount = 0;
            sourceRect = Cell(0);
            done = false;
        }

        /// <summary>
        /// Plays from the first frame centred on the position, scale times the size of one frame.
        /// </summary>
        public void Activate(Vector2 position, float scale)
        {
            int width = (int)(Sprite.Width / columns * scale);
            int height = (int)(Sprite.Height / rows * scale);
            Activate(new Rectangle((int)position.X - width / 2, (int)position.Y - height / 2, width, height));
        }

        public void Update(GameTime gameTime)
        {
            if (done)
            {
                return;
            }

            elapsed += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            while (elapsed >= interval)
            {
                elapsed -= interval;
                frame++;
                currentFrameCount++;
                if (frame >= columns * rows)
                {
                    done = true;
                    destinationRect = Rectangle.Empty;
                    return;
                }
                sourceRect = Cell(frame);
            }
        }

        private Rectangle Cell(int index)
        {
            int width = Sprite.Width / columns;
            int height = Sprite.Height / rows;
            return new Rectangle(index % columns * width, index / columns * height, width, height);
        }
    }
}
