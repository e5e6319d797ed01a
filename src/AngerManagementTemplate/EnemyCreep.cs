using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using Lotus.Threading;

namespace AngerManagementTemplate
{
    /// <summary>
    /// A creep moves in a straight line at a fixed speed and is pushed by the map current.
    /// </summary>
    class EnemyCreep
    {
        public Vector2 Position;
        public Vector2 Origin;
        public Vector2 Direction;
        public float Rotation;
        public float Speed;
        public float Scale;
        public int Cost;
        public float Radius;
        public Rectangle Source;
        
        public EnemyCreep(Vector2 Position, Vector2 Direction, float Scale, float Speed)
        {
            this.Direction = Direction;
            this.Position = Position;
            this.Scale = Scale;
            // Cost is truncated to an int. For example, Scale 1.5 gives 60 and Scale 0.01 gives 0.
            this.Cost = (int)(Scale * 40);
            // Rotation is set once here; Update does not turn the creep.
            this.Rotation = GetRotation(this.Direction);
            this.Speed = Speed;
            this.Source = new Rectangle(0, 0, 100, 100);
            this.Origin = new Vector2(this.Source.Width / 2, this.Source.Height / 2);
            UpdateRadius();
        }

        /// <summary>
        /// Method to calculate circle radious for hit radious of this enemy
        /// </summary>
        public void UpdateRadius()
        {
            // Half the scaled source width, but never below 10. For example, Scale 0.1 gives 5,
            // which is raised to 10. Call this again whenever Scale or Source changes.
            this.Radius = Math.Max(this.Scale * this.Source.Width / 2.0f, 10f);
        }

        /// <summary>
        /// Method to get rotation of current direction of movement
        /// </summary>
        /// <param name="Direction">Current direction of movement</param>
        /// <returns>Rotation of this creep</returns>
        private float GetRotation(Vector2 Direction)
        {
            // Zero when Direction points up (0, -1) and pi/2 when it points right (1, 0).
            return (float)(Math.Atan2(Direction.X, -Direction.Y));
        }

        /// <summary>
        /// Method to update creep position and direction
        /// </summary>
        /// <param name="Current">Direction and speed of map currents</param>
        public void Update(ref Vector2 Current)
        {
            // Direction is not normalised here, so its length scales the step as much as Speed
            // does.
            this.Position += this.Direction * this.Speed;
            this.Position += Current;
        }
    }
}
