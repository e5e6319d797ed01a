using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace ParticleEffects
{
	/// <summary>
	/// One long-lived particle: it lasts 500 to 899 ms and grows faster than the short-lived kind.
	/// It rises, drifts and fades out over its lifetime.
	/// </summary>
	class CurrentParticle
	{

        /// <summary>
        /// Parameterized constructor used to initialize particle
        /// </summary>
        /// <param name="Text">Texture to initialize particle</param>
        /// <param name="Velocity">Additional velocity to apply to particle</param>
        /// <param name="gameTime">Current game time</param>
        /// <param name="v2Origin">Origin of the particle</param>
        public CurrentParticle(ref Texture2D Text, Vector2 Velocity, ref GameTime gameTime, Vector2 v2Origin)
        {
            this.t2dImage = Text;
            this.rnd = new Random();
            this.v2Origin = v2Origin;
            this.V2Velocity = Velocity;
            clr = new Color(new Vector4(1f, 1f, 1f, 1f));
            // The constructor runs the same randomisation as a respawn, so new and reused
            // particles start alike.
            this.Initialize(ref gameTime, v2Origin, Velocity);
        }


        /// <summary>
        /// Initialize function for particle, randomizes values for particle
        /// </summary>
        /// <param name="gameTime">Current game time</param>
        /// <param name="Origin">Origin point for particle</param>
        /// <param name="Velocity">Velocity to apply to particle</param>
        public void Initialize(ref GameTime gameTime, Vector2 Origin, Vector2 Velocity)
        {
            this.v2Position = Origin;
            this.V2Velocity = Velocity;
            fOpacity = 1;
            fScale = 0.05f;
            // rnd.Next(0, 10) yields 0 to 9, so the growth per update is 0 to 0.03.
            fScaleDelta = rnd.Next(0, 10) / 300f;
            // Start angle is a whole degree from 0 to 359, converted to radians.
            fRotation = (float)(rnd.Next(0, 360) * Math.PI / 180f);
            // Spin per update lies between -0.01 and 0.0099 radians.
            fRotationDelta = (rnd.Next(0, 200) - 100f) / 10000;
            dTimeBegin = gameTime.TotalGameTime.TotalMilliseconds;
            // Lifetime is 500 to 899 ms; the upper bound of Next is exclusive.
            dTimeToLive = rnd.Next(500, 900);
            v2Heading = new Vector2();
            // Sideways drift of -0.15 to 0.149 per update.
            v2Heading.X = (rnd.Next(0, 300) - 150f) / 1000f;
            // Negative Y moves the particle up the screen, at 0.75 to 1.199 per update.
            v2Heading.Y = rnd.Next(750, 1200) / -1000f;
            bActive = true;
        }
 
        /// <summary>
        /// Update function, determines motion and opacity of particle
        /// </summary>
        /// <param name="gameTime">Current game time handle</param>
        public void Update(ref GameTime gameTime)
        {
            this.v2Position += v2Heading;
            // The upward speed shrinks by 0.1% each update; the sideways drift stays constant.
            v2Heading.Y = v2Heading.Y * .999f;
            this.v2Position += V2Velocity;

            // Alpha falls linearly with age. For example, with an 800 ms life, 200 ms in gives 1 -
            // 200/800 = 0.75. Past the lifetime the value goes below zero.
            fOpacity = 1 - (float)((gameTime.TotalGameTime.TotalMilliseconds - dTimeBegin) / dTimeToLive);
            clr = new Color(new Vector4(1f, 1f, 1f, fOpacity));
            this.fScale += fScaleDelta;
            this.fRotation += fRotationDelta;

            //expire particle when out of time
            if (gameTime.TotalGameTime.TotalMilliseconds > dTimeBegin + dTimeToLive)
                bActive = false;
        }

        /// <summary>
        /// Draw function, takes a sprite batch handle to draw the particle
        /// </summary>
        /// <param name="spriteBatch">Sprite batch to use for drawing</param>
        public void Draw(ref SpriteBatch spriteBatch)
        {
            // Rotation and scale pivot on point (50, 50) of the texture, at layer depth 1.
            spriteBatch.Draw(t2dImage, this.v2Position, null, clr, this.fRotation, new Vector2(50f, 50f), this.fScale, SpriteEffects.None, 1f);
        }

        /// <summary>
        /// Active flag for the particle
        /// </summary>
        public bool Active
        {
            get { return bActive; }
        }

        #region Declaration Section
        Texture2D t2dImage;     //image to use for particle

        Vector2 v2Origin;       //origin for particle
        Vector2 v2Position;     //position for particle
        Vector2 v2Heading;      //heading for this particle
        Vector2 V2Velocity;     //velocity for this particle
        float fScale;           //current scale for particle
        float fScaleDelta;      //change in scale over time
        float fRotation;        //current rotation for particle
        float fRotationDelta;   //change in rotation over time
        float fOpacity;         //current opacity (alpha) for particle
        Color clr;              //color mask for the particle

        double dTimeBegin;      //time (game time) for particle creation
        double dTimeToLive;     //amount of time for particle total life span
        bool bActive;           //active flag for particle

        Random rnd;             //random value creator
        #endregion



	}
}
