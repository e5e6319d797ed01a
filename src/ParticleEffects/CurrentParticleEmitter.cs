using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace ParticleEffects
{
	/// <summary>
	/// Keeps up to 100 particles. While Active, particles that expire are respawned at the current
	/// origin, so the stream never runs dry.
	/// </summary>
	class CurrentParticleEmitter
	{

		private List<CurrentParticle> particle;

		public Vector2 v2Origin;
		private uint iMaxParticles;

        public double dNextEmission;

        public bool Active = false;

        /// <summary>
        /// particle emitte parameterized constructor
        /// </summary>
        /// <param name="v2Origin">Origin point for the particle</param>
        public CurrentParticleEmitter(Vector2 v2Origin)
    	{
     		this.v2Origin = v2Origin;
      		this.iMaxParticles = 100;
        	this.particle = new List<CurrentParticle>();
            Active = false; 
    	}

        /// <summary>
        /// Add particle method
        /// </summary>
        /// <param name="Position">Position for this particle</param>
        /// <param name="Velocity">Velocity for this particle</param>
        /// <param name="gameTime">elapsed game time</param>
        /// <param name="text">Texture for the image</param>
        public void AddParticle(Vector2 Position, Vector2 Velocity, ref Texture2D text, ref GameTime gameTime)
        {
            // Later respawns in Update start from the latest position passed in here.
            v2Origin = Position;
            // Once 100 particles exist, further calls only move the origin and add nothing.
            if (this.particle.Count < iMaxParticles)
            {
                CurrentParticle Particle = new CurrentParticle(ref text, Velocity, ref gameTime, v2Origin);
                this.particle.Add(Particle);
            }
        }
 
        /// <summary>
        /// Update the particle emitter, updating all the contained particles
        /// </summary>
        /// <param name="Content">Content manager for the game</param>
        /// <param name="gameTime">Game time elapsed</param>
        public void Update(ContentManager Content, ref GameTime gameTime, Vector2 Velocity)
        {
            // Particles are never removed from the list. When the emitter is inactive, expired
            // particles stay in it and are still updated and drawn.
            foreach (CurrentParticle Parti in this.particle)
            {
                //update how long this particle has been alive for
                Parti.Update(ref gameTime);

                //always have particles
                if (!Parti.Active && Active)
                {
                    Parti.Initialize(ref gameTime, v2Origin, Velocity);
                }
            }
        }
 
        /// <summary>
        /// Draw method for emitted particles
        /// </summary>
        /// <param name="spriteBatch">sprite batch to draw particles</param>
        public void Draw(ref SpriteBatch spriteBatch)
        {
            foreach (CurrentParticle Parti in this.particle)
            {
                Parti.Draw(ref spriteBatch);
            }
        }

	}
}
