/*
 * Checks the game's progression rules by driving its static classes directly. Each test body runs
 * inside Isolated.Run, and its asserts expect a fresh player with no money, items or progress.
 * Clock moves the game's time by calling DateTimeHelper's private HandleServerDate through
 * reflection, so energy regeneration and daily rewards can be checked at chosen moments. Saved
 * gives a restart test one prefs path per process and name, and runs its two bodies one after the
 * other. The tests cover achievement tiers and claims, the level, energy and hint tables, star
 * caps per building, energy use and refill, and the daily reward cycle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using T = Achievement.Type;

namespace Game.Tests
{
    /// <summary>The game's clock is the device clock plus the server's offset; this gives the
    /// answer the server would, so DateTimeHelper.GetUtc reads about `utc` from now on.</summary>
    static class Clock
    {
        /// <summary>
        /// Each call replaces the earlier offset, so a test can move the clock forward or back. If
        /// the private method is renamed or stops being static, GetMethod returns null and the
        /// Invoke line throws a NullReferenceException.
        /// </summary>
        public static void At(DateTime utc)
        {
            typeof(DateTimeHelper).GetMethod("HandleServerDate", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { utc.ToString("o") });
        }

        /// <summary>
        /// A fixed UTC midnight that the timed tests use as their base. They add hours or days to
        /// it, so every day boundary falls at a known point.
        /// </summary>
        public static readonly DateTime Day = new DateTime(2031, 3, 10, 0, 0, 0, DateTimeKind.Utc);
    }

    /// <summary>A prefs file shared by the two runs of a restart test.</summary>
    static class Saved
    {
        /// <summary>
        /// The process id keeps test processes that run in parallel from sharing a file, and the
        /// name keeps two restart tests in one process apart. Both runs of one test compute the
        /// same path.
        /// </summary>
        public static string File(string name)
        {
            return Path.Combine(Path.GetTempPath(), "ruletests-" + Environment.ProcessId + "-" + name + ".prefs");
        }

        /// <summary>
        /// The first delete means the first run starts without saved prefs. Running the two actions
        /// in separate isolated runs means the second one sees only what was persisted. The finally
        /// removes the file even when an assertion throws.
        /// </summary>
        public static void Restart(string name, Action before, Action after)
        {
            System.IO.File.Delete(File(name));
            try
            {
                Isolated.Run(before);
                Isolated.Run(after);
            }
            finally { System.IO.File.Delete(File(name)); }
        }
    }

    public class ProgressRuleTests
    {
        // ---- achievements ----

        [Fact]
        public void AdvancingCarriesTheOverflowIntoLaterTiersAndStopsAtTheFirstUnfilledOne()
        {
            Isolated.Run(() =>
            {
                Console.SetError(TextWriter.Null);
                Achievements.TryAdvance(T.FoundItems, 30);          // tier 1 (25) full, 5 into tier 2
                // Claiming completed tier 1 moves the type on to tier 2, which holds the 5 points
                // carried past tier 1's target of 25.
                Achievements.TryClaim(T.FoundItems);
                var a = Achievements.GetCurrentAchievement(T.FoundItems);
                Assert.Equal((2, 5), (a.tier, a.currentValue));

                // The full tier 1 passes everything on: tier 2 takes 45 of it, tier 3 (75) the
                // remaining 75 exactly, and nothing is left for tier 4.
                Achievements.TryAdvance(T.FoundItems, 120);
                // Each claim pays one completed tier, so two claims move from tier 2 past tier 3
                // and stop at tier 4.
                Achievements.TryClaim(T.FoundItems);
                Achievements.TryClaim(T.FoundItems);
                a = Achievements.GetCurrentAchievement(T.FoundItems);
                Assert.Equal((4, 0), (a.tier, a.currentValue));

                // `a` is still the object fetched above and is not read again, so the assert only
                // holds if TryAdvance updates that live instance. Tier 4's target is 100, so 10
                // points give progress 0.1.
                Achievements.TryAdvance(T.FoundItems, 10);
                Assert.False(a.isCompleted());
                Assert.Equal(0.1f, a.getProgress(), 4);

                // A single tier caps at its target and returns what is left over, or what is
                // still missing as a negative number.
                var single = new Achievement(T.EarnedStars, 1, 25);
                // An empty tier with target 25 takes 20 points: 20 - 25 = -5 are still missing.
                Assert.Equal(-5, single.Advance(20));
                // The tier now holds 20 + 12 = 32, which is capped at 25, and the 7 over are
                // returned.
                Assert.Equal(7, single.Advance(12));
                Assert.Equal(25, single.currentValue);
                // A full tier keeps nothing, so all 3 points come back.
                Assert.Equal(3, single.Advance(3));
            });
        }

        [Fact]
        public void ClaimingPaysOnlyTheLowestCompletedTierAndCompletedCountsTypes()
        {
            Isolated.Run(() =>
            {
                Console.SetError(TextWriter.Null);
                Achievements.TryAdvance(T.FoundItems, 25 + 50 + 75 + 100);  // tiers 1-4 full
                // CountCompleted counts achievement types, not tiers: four full FoundItems tiers
                // still count as 1.
                Assert.Equal(1, Achievements.CountCompleted());
                Achievements.TryAdvance(T.InvestigatedItems, 25);
                Assert.Equal(2, Achievements.CountCompleted());

                // Only the lowest completed tier is paid (100 coins), and the type moves on to
                // tier 2.
                Achievements.TryClaim(T.FoundItems);
                Assert.Equal(100, Player.money);
                Assert.Equal(2, Achievements.GetCurrentAchievement(T.FoundItems).tier);
                Achievements.TryClaim(T.FoundItems);
                Achievements.TryClaim(T.FoundItems);
                // Tiers 2 and 3 pay coins only; the energy box comes with tier 4.
                Assert.Equal(0, Player.inventory.Get("energy_box"));
                Achievements.TryClaim(T.FoundItems);                   // tier 4: 250 coins and 1 energy
                Assert.Equal(100 + 100 + 100 + 250, Player.money);
                Assert.Equal(1, Player.inventory.Get("energy_box"));

                Achievements.TryClaim(T.FoundItems);                   // tier 5 is not complete
                Assert.Equal(550, Player.money);
                var a = Achievements.GetCurrentAchievement(T.FoundItems);
                Assert.Equal(5, a.tier);
                Assert.False(a.isClaimed());
                // Now that FoundItems sits on an incomplete tier it no longer counts, which leaves
                // only InvestigatedItems.
                Assert.Equal(1, Achievements.CountCompleted());
            });
        }

        // ---- level, energy and hint tables ----

        [Fact]
        public void MaxEnergyAndHintsRiseByOneEveryFiveLevelsUpToTheirCaps()
        {
            Isolated.Run(() =>
            {
                // The range starts below zero and runs past both caps. Negative levels map to 0.
                // Level 0 gives 10 energy and 1 hint, and both gain one every 5 levels until they
                // reach their caps at level 50 (10 + 50/5 = 20, and 1 + 50/5 = 11).
                for (int level = -2; level <= 60; level++)
                {
                    Assert.Equal(level < 0 ? 0 : Math.Min(20, 10 + level / 5), EnergyMapper.map(level));
                    Assert.Equal(level < 0 ? 0 : Math.Min(11, 1 + level / 5), HintMapper.map(level));
                }
            });
        }

        [Fact]
        public void LevelsAreFractionalBetweenThresholdsAndNextLevelExpRunsOutAtTheTop()
        {
            Isolated.Run(() =>
            {
                // 350000 lies halfway between the level 1 threshold (200000) and the level 2
                // threshold (500000), so it maps to 1.5, and 150000 more exp reaches level 2.
                Assert.Equal(1.5f, ExpMapper.map(350000), 4);           // between 200000 and 500000
                Assert.Equal(150000, ExpMapper.expToNextLevel(350000));
                int exp = 0, level = 0;
                // The loop walks the table by adding expToNextLevel until it returns 0. Each
                // threshold must map to an exact whole level, and each midpoint to half a level,
                // which makes the interpolation linear.
                for (int step; (step = ExpMapper.expToNextLevel(exp)) > 0; level++)
                {
                    Assert.Equal(level, ExpMapper.map(exp), 4);
                    Assert.Equal(level + 0.5f, ExpMapper.map(exp + step / 2), 3);
                    exp += step;
                }
                // Fifty steps means level 50 is the top. Past it, expToNextLevel gives 0 and map
                // does not drop below 50.
                Assert.Equal(50, level);
                Assert.Equal(0, ExpMapper.expToNextLevel(exp + 1000));
                Assert.True(ExpMapper.map(exp) >= 50);
            });
        }

        [Fact]
        public void NoLevelNeedsLessExpThanTheLevelBefore()
        {
            Isolated.Run(() =>
            {
                int exp = 0, last = 0;
                for (int step; (step = ExpMapper.expToNextLevel(exp)) > 0; exp += step)
                {
                    // The failure message reads the level from map at the next threshold, so it
                    // names the level whose cost is lower than the one before it.
                    Assert.True(step >= last, "level " + Mathf.FloorToInt(ExpMapper.map(exp + step)) + " needs " + step + ", the one before " + last);
                    last = step;
                }
            });
        }

        [Fact]
        public void ExpGainsPayOneLevelUpEachWithTheEnergyBoxAtLevelThree()
        {
            Isolated.Run(() =>
            {
                Console.SetError(TextWriter.Null);
                var levels = new List<float>();
                // The handler records each level the player reaches, in order.
                Player.onLevelChanged += levels.Add;
                // One short of the 200000 threshold, so there is no level-up and no pay.
                Player.AddXP(199999);
                Assert.Equal(0, Player.money);
                Player.AddXP(1);                                         // level 1
                // Each level-up pays 200 coins.
                Assert.Equal(200, Player.money);
                Player.AddXP(700000);                                    // 900000: level 3
                // This gain crosses levels 2 and 3 but pays 200 only once, and level 3 also gives
                // the energy box. A single AddXP pays one level-up however many levels it crosses.
                Assert.Equal(400, Player.money);
                Assert.Equal(1, Player.inventory.Get("energy_box"));
                Player.AddXP(1100000);                                   // 2000000: level 5, two levels at once
                Assert.Equal(600, Player.money);
                // The box belongs to level 3 only, so reaching level 5 adds none.
                Assert.Equal(1, Player.inventory.Get("energy_box"));
                Assert.Equal(new float[] { 1, 3, 5 }, levels);
                // Level 5 raises max energy to 10 + 5/5 = 11, as EnergyMapper gives, and current
                // energy also reads the new maximum.
                Assert.Equal(11, Player.energyController.maxEnergy);
                Assert.Equal(11, Player.energy);
            });
        }

        // ---- stars per building ----

        [Fact]
        public void StarsAreFractionalBetweenThresholdsAndCapAtTheBuildingsMax()
        {
            Isolated.Run(() =>
            {
                // For House, 300000 points lie 100000 into the 210000-point gap between star 1 and
                // star 2. That gives 1 + 100000/210000 stars, and 110000 points are left to the
                // next star.
                Assert.Equal(1 + 100000f / 210000f, StarMapper.map(300000, ETopLocation.House), 4);
                Assert.Equal(110000, StarMapper.pointsToStar(300000, ETopLocation.House));
                Assert.Equal(320000, StarMapper.pointsToStar(500000, ETopLocation.School));
                foreach (var building in new[] { ETopLocation.House, ETopLocation.School, ETopLocation.Park })
                {
                    int points = 0, stars = 0;
                    // For each building the loop adds pointsToStar until it returns 0. Every
                    // threshold must map to a whole star, the number of steps must equal the
                    // building's cap, and doubling the points must not go past that cap.
                    for (int step; (step = StarMapper.pointsToStar(points, building)) > 0; stars++)
                    {
                        Assert.Equal(stars, StarMapper.map(points, building), 4);
                        points += step;
                    }
                    Assert.Equal(StarMapper.getMaxStarsFor(building), stars);
                    Assert.Equal(stars, StarMapper.map(points, building));
                    Assert.Equal(stars, StarMapper.map(points * 2, building));
                }
                Assert.Equal(new[] { 15, 13, 12 }, new[] { StarMapper.getMaxStarsFor(ETopLocation.House),
                    StarMapper.getMaxStarsFor(ETopLocation.School), StarMapper.getMaxStarsFor(ETopLocation.Park) });
                // The string overload takes a room name and gives the cap of the building it
                // belongs to. Here these rooms give the School and Park caps.
                Assert.Equal(13, StarMapper.getMaxStarsFor("klasa"));    // a room counts as its building
                Assert.Equal(12, StarMapper.getMaxStarsFor("plac_zabaw"));
            });
        }

        // ---- energy ----

        [Fact]
        public void SpentEnergyStacksAndComesBackOnePointEveryTenMinutes()
        {
            Isolated.Run(() =>
            {
                Console.SetError(TextWriter.Null);
                var t0 = Clock.Day.AddHours(12);
                Clock.At(t0);
                var energy = Player.energyController;
                // At level 0 the meter starts full, at 10.
                Assert.Equal(10, energy.energy);
                Assert.True(energy.TryUseEnergy(3));
                Assert.True(energy.TryUseEnergy(1));                     // full again at t0 + 40 min
                Assert.Equal(6, energy.energy);
                // While points remain, the timer reads zero; it shows a wait only once the meter
                // is empty.
                Assert.Equal(TimeSpan.Zero, energy.GetTimeToFill());
                Clock.At(t0.AddSeconds(601));                            // 1799 s left: 3 points missing
                // With 1799 s left until full, 3 ten-minute points are still missing, so 10 - 3 =
                // 7.
                Assert.Equal(7, energy.energy);
                Clock.At(t0.AddMinutes(30).AddSeconds(1));
                // 1801 s in, 599 s remain, so one point is missing.
                Assert.Equal(9, energy.energy);
                Clock.At(t0.AddMinutes(40).AddSeconds(1));
                // Past the full time the meter stays capped at 10.
                Assert.Equal(10, energy.energy);
            });
        }

        [Fact]
        public void EnergyCannotGoBelowZeroAndRefillFillsTheMeterAtOnce()
        {
            Isolated.Run(() =>
            {
                Console.SetError(TextWriter.Null);
                var t0 = Clock.Day.AddHours(12);
                Clock.At(t0);
                var energy = Player.energyController;
                // A request larger than the meter fails and takes nothing.
                Assert.False(energy.TryUseEnergy(11));
                Assert.Equal(10, energy.energy);
                Assert.True(energy.TryUseEnergy(10));
                Assert.Equal(0, energy.energy);
                Assert.False(energy.TryUseEnergy(1));
                // At zero the timer shows the wait for the first point: 100 min less 9 x 10 min.
                Assert.InRange(energy.GetTimeToFill().TotalSeconds, 599, 601);
                // After 300 s of the 600 s wait, about 300 s remain.
                Clock.At(t0.AddSeconds(300));
                Assert.InRange(energy.GetTimeToFill().TotalSeconds, 299, 301);
                // Refill tops up the meter at once and clears the wait.
                energy.Refill();
                Assert.Equal(10, energy.energy);
                Assert.Equal(TimeSpan.Zero, energy.GetTimeToFill());
            });
        }

        // ---- daily reward ----

        [Fact]
        public void LoginsOnFollowingDaysPayTheFiveRewardsInTurnOncePerDay()
        {
            Isolated.Run(() =>
            {
                Console.SetError(TextWriter.Null);
                // The expected five rewards in payment order; the sixth day starts again at the
                // first.
                var rewards = new[]
                {
                    new[] { new Reward(Reward.Type.Money, 1000) },
                    new[] { new Reward(Reward.Type.Money, 2000) },
                    new[] { new Reward(Reward.Type.Money, 1000), new Reward(Reward.Type.Hint) },
                    new[] { new Reward(Reward.Type.Money, 1000), new Reward(Reward.Type.FullCombo) },
                    new[] { new Reward(Reward.Type.Energy, 1) },
                };
                Clock.At(Clock.Day.AddHours(12));                        // first run pays nothing
                Assert.Equal(-1, DailyRewardChecker.CheckReward().first);
                Clock.At(Clock.Day.AddHours(23));
                // A later check on the same first day still pays nothing.
                Assert.Equal(-1, DailyRewardChecker.CheckReward().first);
                for (int day = 1; day <= 6; day++)
                {
                    // The day counts from midnight, so half past midnight is a new day.
                    Clock.At(Clock.Day.AddDays(day).AddMinutes(30));
                    var r = DailyRewardChecker.CheckReward();
                    // Day d pays reward (d - 1) % 5, so day 6 gets index 0 again.
                    Assert.Equal((day - 1) % 5, r.first);
                    Assert.Equal(rewards[(day - 1) % 5], r.second);
                    Clock.At(Clock.Day.AddDays(day).AddHours(23));
                    // A second check on a day that has already paid gives -1 and an empty reward
                    // list.
                    r = DailyRewardChecker.CheckReward();
                    Assert.Equal(-1, r.first);
                    Assert.Empty(r.second);
                }
            });
        }

        [Fact]
        public void ALoginTwoDaysOrMoreAfterTheLastRewardPaysNothingAndTheDayAfterItPaysTheNext()
        {
            Isolated.Run(() =>
            {
                Console.SetError(TextWriter.Null);
                Clock.At(Clock.Day.AddHours(12));
                // The first run records day 0 and pays nothing.
                DailyRewardChecker.CheckReward();
                Clock.At(Clock.Day.AddDays(2).AddMinutes(-1));           // the last minute of day 1 pays
                // 23:59 on day 1 is still the day after day 0, so it pays the first reward.
                Assert.Equal(0, DailyRewardChecker.CheckReward().first);
                Clock.At(Clock.Day.AddDays(3).AddMinutes(1));            // day 2 was skipped
                // A gap of two calendar days since the last paid reward pays nothing.
                Assert.Equal(-1, DailyRewardChecker.CheckReward().first);
                Clock.At(Clock.Day.AddDays(4).AddMinutes(1));
                // The unpaid day-3 login makes day 4 a following day. The cycle resumes at the
                // reward after the last one paid instead of starting again at 0.
                Assert.Equal(1, DailyRewardChecker.CheckReward().first);
            });
        }
    }
}
