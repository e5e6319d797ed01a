/*
 * Checks the classes under the game one at a time: tower upgrades, blob cost, radius and movement,
 * particle emitters, the ManagedThread task queue and MovieInstance frame stepping. Most tests
 * build the object directly and step it with hand-made GameTime values from At. The MovieInstance
 * test alone runs inside Run, because its texture needs the game's GraphicsDevice. The thread
 * tests coordinate with ManualResetEventSlim and bound their final waits at five seconds, so a
 * task that never finishes fails the test.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using AngerManagementTemplate;
using GameTraining360;
using Lotus.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ParticleEffects;
using Xunit;
using static AngerManagementTemplate.Tests.Play;

namespace AngerManagementTemplate.Tests
{
    /// <summary>
    /// The rules that the jobs rest on, class by class.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Gives the same span as both total and elapsed time, so one number sets both clocks a
        /// class might read.
        /// </summary>
        static GameTime At(double milliseconds)
        {
            return new GameTime(System.TimeSpan.FromMilliseconds(milliseconds), System.TimeSpan.FromMilliseconds(milliseconds));
        }

        [Fact]
        public void TowerUpgradeTriplesCostDoublesDamageAndWidensRange()
        {
            Tower cannon = new Tower(new Vector2(100, 100), Tower.TurretType.cannon);
            Assert.Equal(300, cannon.UpgradeCost);

            // One upgrade to level 2 records 300 as the tower's cost, sets damage to 0.06 and
            // range to 250, and sets the range scale to 250/150 ≈ 1.667. The fire rate value drops
            // to 18 and the next upgrade triples to 900.
            cannon.UpgradeTower();
            Assert.Equal(2, cannon.UpgradeLevel);
            Assert.Equal(300, cannon.Cost);
            Assert.Equal(0.06f, cannon.Damage, 5);
            Assert.Equal(250f, cannon.Range);
            Assert.Equal(250f / 150, cannon.RangeScale, 5);
            Assert.Equal(18, cannon.FireRateValue);
            Assert.Equal(900, cannon.UpgradeCost);
            Assert.Equal("4x", cannon.DamageString);

            // Level 3 brings the fire rate value down to 13 and triples the next upgrade cost
            // again, 900 to 2700.
            cannon.UpgradeTower();
            Assert.Equal(13, cannon.FireRateValue);
            Assert.Equal(2700, cannon.UpgradeCost);
        }

        [Fact]
        public void EnemyCreepCostRadiusAndMovement()
        {
            EnemyCreep blob = new EnemyCreep(new Vector2(100, 700), new Vector2(0.5f, -1), 1.5f, 2f);
            Assert.Equal(60, blob.Cost);
            Assert.Equal(75f, blob.Radius);
            // After a scale change the radius is stale until UpdateRadius runs; at scale 0.1 it
            // becomes 10.
            blob.Scale = 0.1f;
            blob.UpdateRadius();
            Assert.Equal(10f, blob.Radius);
            // A very small blob is worth nothing.
            Assert.Equal(0, new EnemyCreep(Vector2.Zero, -Vector2.UnitY, 0.01f, 1f).Cost);

            Vector2 current = new Vector2(-1, 0);
            // With the current (-1, 0), the blob moves from (100, 700) to (100, 698): x is
            // unchanged and y drops by 2.
            blob.Update(ref current);
            Assert.Equal(new Vector2(100, 698), blob.Position);
        }

        [Fact]
        public void ParticleEmittersKeepAHundredAndRespawnOnlyWhileActive()
        {
            Texture2D image = null;
            GameTime start = At(0), late = At(1000);
            ParticleEmitter smoke = new ParticleEmitter(Vector2.Zero);
            CurrentParticleEmitter current = new CurrentParticleEmitter(Vector2.Zero);
            // 150 particles are offered, but each emitter holds at most 100.
            for (int i = 0; i < 150; i++)
            {
                smoke.AddParticle(new Vector2(i, 0), Vector2.Zero, ref image, ref start);
                current.AddParticle(new Vector2(i, 0), Vector2.Zero, ref image, ref start);
            }
            List<Particle> smokeParticles = Get<List<Particle>>(smoke, "particle");
            List<CurrentParticle> currentParticles = Get<List<CurrentParticle>>(current, "particle");
            Assert.Equal(100, smokeParticles.Count);
            Assert.Equal(100, currentParticles.Count);

            // Every particle has outlived its life by then.
            smoke.Update(null, ref late, Vector2.Zero);
            current.Update(null, ref late, Vector2.Zero);
            Assert.DoesNotContain(smokeParticles, particle => particle.Active);
            Assert.DoesNotContain(currentParticles, particle => particle.Active);

            // Once the emitters are active, the same late update brings every particle back to
            // life.
            smoke.Active = current.Active = true;
            smoke.Update(null, ref late, Vector2.Zero);
            current.Update(null, ref late, Vector2.Zero);
            Assert.All(smokeParticles, particle => Assert.True(particle.Active));
            Assert.All(currentParticles, particle => Assert.True(particle.Active));
        }

        [Fact]
        public void ManagedThreadRunsTasksInOrderAndReportsEachId()
        {
            List<string> done = new List<string>();
            ManualResetEventSlim last = new ManualResetEventSlim();
            ManagedThread worker = new ManagedThread(3);
            // Task a sleeps first, so if the tasks ran in parallel, b and c would finish ahead of
            // it. Its callback gets id 7, and the tasks built without an id report -1.
            worker.AddTask(new ThreadTask(() => { Thread.Sleep(50); done.Add("a"); }, id => done.Add("a finished " + id), 7));
            worker.AddTask(new ThreadTask(() => done.Add("b")));
            worker.AddTask(new ThreadTask(() => done.Add("c"), id => { done.Add("c finished " + id); last.Set(); }));

            Assert.True(last.Wait(5000));
            Assert.Equal(new[] { "a", "a finished 7", "b", "c", "c finished -1" }, done);
        }

        [Fact]
        public void KillStopsAfterTheRunningTaskAndKillImmediatelyDoesNotWait()
        {
            List<string> done = new List<string>();
            ManualResetEventSlim started = new ManualResetEventSlim(), release = new ManualResetEventSlim(), finished = new ManualResetEventSlim();
            ManagedThread worker = new ManagedThread(3);
            // The first task blocks until release is set, so Kill arrives while it is still
            // running.
            worker.AddTask(new ThreadTask(() => { started.Set(); release.Wait(); }, id => finished.Set()));
            worker.AddTask(new ThreadTask(() => done.Add("queued")));
            started.Wait();
            worker.Kill();
            release.Set();
            // The running task still finishes and its callback fires after Kill. The 200 ms sleep
            // then gives the queued task time to run if it were going to, and it must not.
            Assert.True(finished.Wait(5000));
            Thread.Sleep(200);
            Assert.Empty(done);

            ManualResetEventSlim interrupted = new ManualResetEventSlim();
            started.Reset();
            ManagedThread blocked = new ManagedThread(3);
            blocked.AddTask(new ThreadTask(() =>
            {
                started.Set();
                // The worker sleeps forever, so only an interrupt can end this task.
                try { Thread.Sleep(Timeout.Infinite); }
                catch (ThreadInterruptedException) { interrupted.Set(); throw; }
            }, id => done.Add("blocked finished")));
            started.Wait();
            Stopwatch clock = Stopwatch.StartNew();
            blocked.KillImmediately();
            // KillImmediately must return within a second without waiting for the task, and the
            // interrupt must reach it. The task's completion callback never runs.
            Assert.True(clock.ElapsedMilliseconds < 1000);
            Assert.True(interrupted.Wait(5000));
            Thread.Sleep(200);
            Assert.Empty(done);
        }

        [Fact]
        public void MovieInstancePlaysTheCellsByIntervalThenIdlesDrawingNothing()
        {
            Run(game => Script(game));

            IEnumerable Script(Game1 game)
            {
                // A 10 by 8 sheet split into 5 columns and 4 rows gives 20 cells of 2 by 2 pixels.
                // The movie starts done, with nothing to draw.
                Texture2D sheet = new Texture2D(game.GraphicsDevice, 10, 8);
                MovieInstance movie = new MovieInstance(5, 4, ref sheet, true);
                Assert.True(movie.done);
                Assert.Equal(Rectangle.Empty, movie.destinationRect);

                // Activating at (100, 100) with scale 1 centres one 2 by 2 cell there, giving (99,
                // 99, 2, 2), and starts on the top-left cell.
                movie.Activate(new Vector2(100, 100), 1);
                Assert.False(movie.done);
                Assert.Equal(new Rectangle(99, 99, 2, 2), movie.destinationRect);
                Assert.Equal(new Rectangle(0, 0, 2, 2), movie.sourceRect);
                movie.interval = 10;
                // With a 10 ms interval, the update at 25 ms lands on frame 2, the cell at x 4.
                movie.Update(At(25));
                Assert.Equal(2, movie.currentFrameCount);
                Assert.Equal(new Rectangle(4, 0, 2, 2), movie.sourceRect);
                // At 45 ms the source is (4, 2): column 2 of row 1, which is frame 7 in the 5-wide
                // grid.
                movie.Update(At(45));
                Assert.Equal(new Rectangle(4, 2, 2, 2), movie.sourceRect);

                // Far past the last cell, the movie stops at frame 20, marks itself done and
                // clears its destination.
                movie.Update(At(1000));
                Assert.True(movie.done);
                Assert.Equal(20, movie.currentFrameCount);
                Assert.Equal(Rectangle.Empty, movie.destinationRect);

                // Activating with a rectangle restarts the movie at frame 0 and draws into exactly
                // that rectangle.
                movie.Activate(new Rectangle(0, 0, 1280, 800));
                Assert.Equal(0, movie.currentFrameCount);
                Assert.Equal(new Rectangle(0, 0, 1280, 800), movie.destinationRect);
                yield break;
            }
        }
    }
}
