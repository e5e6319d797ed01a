/*
 * Models a placeable turret whose type sets its base cost, range, damage, fire interval, turn
 * speed and sprite rectangles. The constructor fills those stats and then calls
 * CalculatedNextUpgrade, which precomputes the next level's values and display strings.
 * UpgradeTower copies the precomputed values in and computes the level after that. Each frame,
 * UpdateTurret(Target) eases the barrel toward the target, counts FireCount down and then runs the
 * parameterless UpdateTurret, which spins and fades the range indicator according to Selected.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System;


namespace AngerManagementTemplate
{
    class Tower
    {
        public enum TurretType {cannon, missile, laser, slower};
        public Vector2 Position;
        public Vector2 TopPosition;
        public Vector2 Origin;
        public Vector2 TopOrigin;
        public Vector2 Direction;
        public int Cost;
        public float Rotation;
        public float RotationSpeed;
        /// <summary>
        /// Number of UpdateTurret(Target) calls between shots; FireCount starts equal to it and is
        /// decremented once per call.
        /// </summary>
        public int FireRateValue;
        /// <summary>
        /// Range divided by 150, for example 200 / 150 ≈ 1.33 for a new cannon; recomputed whenever
        /// Range changes.
        /// </summary>
        public float RangeScale;
        public int FireCount;
        /// <summary>
        /// Moves only in steps of 5 from 0, so it lands exactly on 255 and on 0 and never wraps
        /// around the byte.
        /// </summary>
        public byte RangeAlpha;
        public float RangeRotation;
        public float UpgradeRange;
        public string DamageString;
        public string RangeString;
        public string FireRateString;
        public float UpgradeDamage;
        public int UpgradeCost;
        public float UpgradeFireRate;
        public float Damage;
        public bool Selected;
        public float Range;
        /// <summary>
        /// Only the slower type sets a base value, but CalculatedNextUpgrade adds 0.0005 on every
        /// call, so other types hold 0.0005 from construction onward.
        /// </summary>
        public float SlowAmount = 0f;
        
        public Rectangle TopSource;
        public Vector2 DesiredDirection; 
        public Rectangle BottomSource;
        public TurretType Type;
        public int UpgradeLevel;
        
        public Tower(Vector2 Position, TurretType Type)
        {
            this.Position = Position;
            // Computed once from the starting Position, so it does not follow later changes to
            // Position.
            this.TopPosition = this.Position + new Vector2(4, 3);
            this.Type = Type;
            this.UpgradeLevel = 1;
            this.Selected = false;
            // Each upgrade moves this 80x40 rectangle down one 40-pixel row; Origin is its centre,
            // (40, 20).
            this.BottomSource = new Rectangle(0, 0, 80, 40);
            // There is no default case, so a value outside the four types leaves Range, Damage,
            // RotationSpeed and the other stats at zero.
            switch (this.Type)
            {
                case TurretType.cannon:
                    this.Cost = 100;
                    this.RotationSpeed = 0.1f;
                    this.TopSource = new Rectangle(80, 0, 40, 40);
                    this.Origin = new Vector2(this.BottomSource.Width / 2, this.BottomSource.Height / 2);
                    this.Range = 200.0f;
                    this.Damage = .03f;
                    this.RangeScale = this.Range / 150;
					Direction = Vector2.UnitY;
                    this.FireRateValue = 25;
                    this.FireCount = FireRateValue;
                    break;
                case TurretType.laser:
                    this.Cost = 300;
                    this.RotationSpeed = 1.0f;
                    this.TopSource = new Rectangle(80, 40, 40, 40);
                    this.Origin = new Vector2(this.BottomSource.Width / 2, this.BottomSource.Height / 2);
                    this.Range = 250.0f;
                    this.Damage = .09f;
                    this.RangeScale = this.Range / 150;
					Direction = Vector2.UnitY;
                    this.FireRateValue = 45;
                    this.FireCount = FireRateValue;
                    break;
                case TurretType.missile:
                    this.Cost = 300;
                    this.RotationSpeed = 0.05f;
                    this.TopSource = new Rectangle(80, 80, 40, 40);
                    this.Origin = new Vector2(this.BottomSource.Width / 2, this.BottomSource.Height / 2);
                    this.Range = 300.0f;
                    this.Damage = .13f;
                    this.RangeScale = this.Range / 150;
					Direction = Vector2.UnitY;
                    this.FireRateValue = 70;
                    this.FireCount = FireRateValue;
                    break;
                case TurretType.slower:
                    this.Cost = 400;
                    this.RotationSpeed = 0.05f;
                    this.TopSource = new Rectangle(280, 0, 40, 40);
                    this.Origin = new Vector2(this.BottomSource.Width / 2, this.BottomSource.Height / 2);
                    this.Range = 100.0f;
                    this.Damage = 0f;
                    this.SlowAmount = .997f;
                    this.RangeScale = this.Range / 150;
					Direction = Vector2.UnitY;
                    this.FireRateValue = 70;
                    this.FireCount = FireRateValue;
                    break;
            }
            this.TopOrigin = new Vector2(20, 30);
            // Must run after the switch, because the upgrade values are derived from the base
            // stats set there.
            CalculatedNextUpgrade();
        }

        /// <summary>
        /// Method to calculate what the next upgrade will be
        /// </summary>
        private void CalculatedNextUpgrade()
        {
            // A slower tower goes from .997 to .9975 at construction and to .998 after its first
            // upgrade.
            SlowAmount += 0.0005f;

            this.UpgradeDamage = this.Damage * 2;
            // Truncated, so cannon 25 → 18, laser 45 → 33 and missile 70 → 52.
            this.UpgradeFireRate = (int)(this.FireRateValue * 0.75f);
            this.UpgradeRange = this.Range * 1.25f;
            // Because UpgradeTower copies this into Cost, cost triples each level: a cannon goes
            // 100 → 300 → 900.
            this.UpgradeCost = this.Cost * 3;
            // The strings are cumulative multipliers over the base stats after the next upgrade,
            // for example range 1.25² ≈ 1.6. A level above 3 matches no case and keeps the level-3
            // strings.
            switch (this.UpgradeLevel)
            {
                case 1:
                    this.DamageString = "2x";
                    this.RangeString = "1.25x";
                    this.FireRateString = "1.33x";
                    break;
                case 2:
                    this.DamageString = "4x";
                    this.RangeString = "1.6x";
                    this.FireRateString = "2x";
                    break;
                case 3:
                    this.DamageString = "8x";
                    this.RangeString = "2x";
                    this.FireRateString = "3x";
                    break;
            }
        }

        /// <summary>
        /// Method to upgrade this turret
        /// </summary>
        public void UpgradeTower()
        {
            // Incremented first so that CalculatedNextUpgrade selects the strings for the new
            // level.
            this.UpgradeLevel++;
            this.BottomSource.Y += 40;
            this.Cost = this.UpgradeCost;
            this.Range = this.UpgradeRange;
            this.Damage = this.UpgradeDamage;
            // FireCount is left unchanged here, so the new interval applies only once FireCount is
            // set from FireRateValue again.
            this.FireRateValue = (int)this.UpgradeFireRate;
            this.RangeScale = this.Range / 150;

            CalculatedNextUpgrade();
        }

        /// <summary>
        /// Method to turn toward the target and count down to the next shot
        /// </summary>
        /// <param name="Target">Position of the target</param>
        public void UpdateTurret(Vector2 Target)
        {
            // Target must differ from Position, because normalizing a zero vector gives non-finite
            // components that Lerp would then carry into Direction.
            DesiredDirection = Vector2.Normalize(Target - Position);
            // Moves RotationSpeed of the remaining way each call: the laser (1.0) snaps straight
            // to the target, while the cannon (0.1) closes 10% of the gap. The result is not
            // renormalized, which is fine because GetRotation uses only its angle.
            Direction = Vector2.Lerp(Direction, DesiredDirection, RotationSpeed);
            Rotation = GetRotation(Direction);
            FireCount--;
            UpdateTurret();
        }

        /// <summary>
        /// Method to update range rotation and opacity
        /// </summary>
        public void UpdateTurret()
        {
            if (Selected)
            {
                RangeRotation += 0.05f;
                if (RangeRotation > MathHelper.TwoPi)
                {
                    // Keeps the angle in (0, 2π] so that it never grows without bound.
                    RangeRotation -= MathHelper.TwoPi;
                }
                if (RangeAlpha < 255)
                {
                    RangeAlpha += 5;
                }
            }
            else
            {
                if (RangeAlpha > 0)
                {
                    RangeAlpha -= 5;
                }
            }
        }
        /// <summary>
        /// Method to calculate the angle of direction
        /// </summary>
        /// <param name="Direction">Current direction of turret</param>
        /// <returns>Rotation angle</returns>
        private float GetRotation(Vector2 Direction)
        {
            // Measures the angle clockwise from screen-up (0, -1), so the starting Direction UnitY
            // gives π.
            return (float)(Math.Atan2(Direction.X, -Direction.Y));
        }
    }
}
