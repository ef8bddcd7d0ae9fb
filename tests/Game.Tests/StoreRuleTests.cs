/*
 * Tests the store-side rules: inventory use, coin purchases and analysis skips, packs that pass a
 * parental gate before reaching the store, toast topics, hardware back routing, and the Timer.
 * GateConsole redirects console output and error for its lifetime. RightAnswer solves the gate's
 * printed question, and StoreCalls counts the purchase requests in the store's log. Backable and
 * ToastLog record what the handlers deliver to them. Each test runs inside Isolated.Run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    /// <summary>Reads the gate's printed question and the store's log, for the purchase tests.</summary>
    sealed class GateConsole : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the writer that was
        /// in place before the redirect, and Dispose restores it.
        /// </summary>
        readonly TextWriter oldOut = Console.Out;
        public readonly StringWriter Out = new StringWriter(), Log = new StringWriter();

        public GateConsole() { Console.SetOut(Out); Console.SetError(Log); }

        public string RightAnswer()
        {
            // Last takes the most recent question, because each gate shown prints a new one. Last
            // throws if no question was printed. For example, "what is 7 x 8?" gives "56".
            var m = Regex.Matches(Out.ToString(), @"what is (\d+) x (\d+)\?").Last();
            return (int.Parse(m.Groups[1].Value) * int.Parse(m.Groups[2].Value)).ToString();
        }

        /// <summary>
        /// A count of 0 means the request never reached the store.
        /// </summary>
        public int StoreCalls(string id) { return Regex.Matches(Log.ToString(), "purchase of " + id + " asked").Count; }

        /// <summary>
        /// Error output goes to TextWriter.Null rather than back to its earlier writer, so later
        /// store logging is discarded.
        /// </summary>
        public void Dispose() { Console.SetOut(oldOut); Console.SetError(TextWriter.Null); }
    }

    sealed class Backable : IHardwareBackable
    {
        public int backs;
        public void HardwareBackAction() { backs++; }
    }

    sealed class ToastLog : IToastListener
    {
        public readonly List<string> raised = new List<string>(), dropped = new List<string>();
        public void OnRaise(Toast toast) { raised.Add(toast.id); }
        public void OnDrop(Toast toast) { dropped.Add(toast.id); }
    }

    public class StoreRuleTests
    {
        // ---- inventory and coin purchases ----

        [Fact]
        public void TheInventoryGivesOutOnlyWhatItHoldsAndReportsEachChange()
        {
            Isolated.Run(() =>
            {
                Console.SetError(TextWriter.Null);
                var inventory = Player.inventory;
                var changes = new List<string>();
                inventory.onChange += changes.Add;
                inventory.Add("bonus_hint", 2);
                // Asking for 3 when 2 are held fails and leaves the count unchanged.
                Assert.False(inventory.TryUse("bonus_hint", 3));
                Assert.Equal(2, inventory.Get("bonus_hint"));
                Assert.True(inventory.TryUse("bonus_hint", 2));
                Assert.Equal(0, inventory.Get("bonus_hint"));
                Assert.False(inventory.TryUse("full_combo", 1));
                // Only the add and the successful use raise onChange; the failed uses report
                // nothing.
                Assert.Equal(new[] { "bonus_hint", "bonus_hint" }, changes);
                // "hint" is not a known item id, so Add throws instead of creating an entry.
                Assert.Throws<KeyNotFoundException>(() => inventory.Add("hint", 1));
            });
        }

        [Fact]
        public void CoinPurchasesChargePriceTimesAmountOrChangeNothing()
        {
            Isolated.Run(() =>
            {
                Console.SetError(TextWriter.Null);
                Player.AddMoney(2500);
                Assert.True(Shop.TryBuying("bonus_hint", 2));              // 2 x 1000
                Assert.Equal(500, Player.money);
                Assert.Equal(2, Player.inventory.Get("bonus_hint"));
                var answers = new List<bool>();
                // The callback reports false when the player can't afford the item, and neither
                // money nor inventory changes.
                Shop.TryBuying("full_combo", 1, answers.Add);              // 2000, not affordable
                Assert.Equal(new[] { false }, answers);
                Assert.Equal(500, Player.money);
                Assert.Equal(0, Player.inventory.Get("full_combo"));
                // coins_1 is a pack, and this overload rejects it.
                Assert.Throws<ArgumentException>(() => Shop.TryBuying("coins_1"));

                // Skipping an analysis costs 5 coins per second of wait and goes to no inventory.
                ScenarioController.Load("sc_03_LO");
                var photo = SCItemBuilder.BuildFor("torn_photo", 0, 10);
                ScenarioItemsManager.Add("sc_03_LO", photo);
                AnalyzeItemHelper.Analyze(photo);
                // The analysis has just started, so nearly all of its 10 seconds remain.
                Assert.InRange(AnalyzeItemHelper.GetAnalyzeTimeLeft(), 9f, 10f);
                AnalyzeItemHelper.BuySkipWaitTime();
                // 10 seconds at 5 coins each is 50 coins.
                Assert.Equal(500 - 5 * 10, Player.money);
                Assert.Equal(0f, AnalyzeItemHelper.GetAnalyzeTimeLeft());
            });
        }

        // ---- packs: parental gate and store ----

        [Fact]
        public void APackReachesTheStoreOnlyAfterTheRightGateAnswer()
        {
            Isolated.Run(() =>
            {
                using (var console = new GateConsole())
                {
                    // The controller is initialised with the pack list before any purchase is
                    // tried.
                    IAPController.Get().Init(Shop.allIAPs, Shop.instance);
                    var answers = new List<bool>();
                    Shop.TryBuying("coins_1", answers.Add);
                    // Buying a pack only shows the gate; nothing goes to the store yet.
                    Assert.Equal(0, console.StoreCalls("coins_1"));
                    // A wrong answer (the right one with a 0 appended) sends nothing and ends that
                    // attempt.
                    ParentalGateBinding.Answer(console.RightAnswer() + "0");
                    Assert.Equal(0, console.StoreCalls("coins_1"));
                    // A later gate shown for something else no longer buys the pack.
                    ParentalGateBinding.Show();
                    ParentalGateBinding.Answer(console.RightAnswer());
                    Assert.Equal(0, console.StoreCalls("coins_1"));
                    Assert.Empty(answers);

                    Shop.TryBuying("coins_1", answers.Add);
                    ParentalGateBinding.Answer(console.RightAnswer());
                    // The right answer to the pack's own gate sends exactly one request.
                    Assert.Equal(1, console.StoreCalls("coins_1"));
                    ParentalGateBinding.Show();
                    ParentalGateBinding.Answer(console.RightAnswer());
                    // A later gate does not send the pack again.
                    Assert.Equal(1, console.StoreCalls("coins_1"));
                    Assert.Equal(new[] { false }, answers);                  // the store declined it
                    Assert.Equal(0, Player.money);
                }
            });
        }

        [Fact]
        public void APaidPackAwardsItsRewardsOnceAndAnUnpaidOneNothing()
        {
            Isolated.Run(() =>
            {
                using (var console = new GateConsole())
                {
                    IAPController.Get().Init(Shop.allIAPs, Shop.instance);
                    var answers = new List<bool>();
                    Shop.TryBuying("coins_1", answers.Add);
                    // The store accepts only the next request, so the later energy_2 request is
                    // declined.
                    UnityPurchasing.ApproveNextPurchase();
                    ParentalGateBinding.Answer(console.RightAnswer());
                    Assert.Equal(new[] { true }, answers);
                    // The coins_1 pack pays 10000 coins.
                    Assert.Equal(10000, Player.money);

                    Shop.TryBuying("energy_2", answers.Add);
                    ParentalGateBinding.Answer(console.RightAnswer());
                    Assert.Equal(new[] { true, false }, answers);
                    // A declined pack adds nothing.
                    Assert.Equal(0, Player.inventory.Get("energy_box"));

                    Shop.instance.PurchaseCompleted("energy_2", true);       // the callback was used up
                    // A completion reported later still grants the pack's 8 energy boxes without
                    // calling the used-up callback again.
                    Assert.Equal(8, Player.inventory.Get("energy_box"));
                    Assert.Equal(2, answers.Count);
                    Shop.instance.PurchaseCompleted("coins_2", false);
                    // A failed completion adds no coins.
                    Assert.Equal(10000, Player.money);
                }
            });
        }

        // ---- toasts ----

        [Fact]
        public void DroppingATopicRemovesAllItsToastsAndTellsEachListenerOnce()
        {
            Isolated.Run(() =>
            {
                Console.SetError(TextWriter.Null);
                var log = new ToastLog();
                ToastManager.RegisterListener(log);
                // The second registration of the same listener must not double its notifications,
                // as the counts below show.
                ToastManager.RegisterListener(log);
                ToastManager.Raise("investigate.feather");
                ToastManager.Raise("interrogate.leo");
                Assert.Equal(new[] { "investigate.feather", "interrogate.leo" }, log.raised);
                ToastManager.Drop("investigate.feather");
                // Dropping a topic tells the listener once.
                Assert.Equal(new[] { "investigate.feather" }, log.dropped);
                // The toast on the other topic stays active.
                Assert.Equal("interrogate.leo", Assert.Single(ToastManager.GetActiveToasts()).id);
                ToastManager.DeregisterListener(log);
                ToastManager.Raise("hidden_objects.plac_zabaw");
                // A single deregistration stops all notifications.
                Assert.Equal(2, log.raised.Count);
            });
        }

        [Fact]
        public void RaisingAToastAgainRefreshesItInsteadOfAddingAnother()
        {
            Isolated.Run(() =>
            {
                Console.SetError(TextWriter.Null);
                ToastManager.Raise("investigate.feather");
                var first = ToastManager.GetActiveToasts().Single().raiseDate;
                // The short sleep makes sure the second raise gets a later timestamp.
                Thread.Sleep(5);
                ToastManager.Raise("investigate.feather");
                Assert.True(Assert.Single(ToastManager.GetActiveToasts()).raiseDate > first);
            });
        }

        [Fact]
        public void ScheduledToastsAreRaisedOnceTheirTimeHasCome()
        {
            Isolated.Run(() =>
            {
                Console.SetError(TextWriter.Null);
                Clock.At(Clock.Day.AddHours(12));
                var log = new ToastLog();
                ToastManager.RegisterListener(log);
                // Init starts the periodic check that raises scheduled toasts.
                ToastManager.Init();
                // This time is already past the clock, so the first check raises it; the next one
                // is still ahead.
                ToastManager.Schedule("investigate.torn_photo", Clock.Day.AddHours(11));
                ToastManager.Schedule("interrogate.kra", Clock.Day.AddHours(13));
                Host.Run(0.5f);
                Assert.Equal(new[] { "investigate.torn_photo" }, log.raised);
                Assert.Equal(new[] { "investigate.torn_photo" }, ToastManager.GetActiveToasts().Select(t => t.id));
                Clock.At(Clock.Day.AddHours(14));
                // The clock is now past the second toast's time, and 6 s is longer than the 5 s
                // check interval.
                Host.Run(6f);                                              // checked every 5 s
                Assert.Equal(new[] { "investigate.torn_photo", "interrogate.kra" }, log.raised);
                Assert.Equal(2, ToastManager.GetActiveToasts().Count);
            });
        }

        // ---- hardware back ----

        [Fact]
        public void BackGoesToTheLastRegisteredBackableThatIsStillRegistered()
        {
            Isolated.Run(() =>
            {
                Console.SetError(TextWriter.Null);
                var a = new Backable();
                var b = new Backable();
                var c = new Backable();
                HardwareBackHandler.Register(a);
                HardwareBackHandler.Register(b);
                HardwareBackHandler.Register(c);
                // c is removed before any key press, so it must never receive a back.
                HardwareBackHandler.Deregister(c);
                Input.PressKey(KeyCode.Escape);
                Host.Frame(0.02f);
                // b is the last registered backable still registered, so it gets the back.
                Assert.Equal((0, 1, 0), (a.backs, b.backs, c.backs));
                HardwareBackHandler.Register(a);                           // registering again moves it on top
                Input.PressKey(KeyCode.Escape);
                Host.Frame(0.02f);
                Assert.Equal((1, 1, 0), (a.backs, b.backs, c.backs));
                Host.Frame(0.02f);                                         // no key, no back
                HardwareBackHandler.Deregister(a);
                HardwareBackHandler.Deregister(b);
                // With none registered, a direct escape reaches no one and does nothing.
                HardwareBackHandler.EscapePressed();
                Assert.Equal((1, 1, 0), (a.backs, b.backs, c.backs));
            });
        }

        // ---- timer ----

        [Fact]
        public void ATimerCallbackMayScheduleAgainOrRemoveItsOwnId()
        {
            Isolated.Run(() =>
            {
                var timer = MIVEFEN.F260.Utils.Timer.Get();
                int once = 0, ticks = 0, other = 0;
                Action again = null;
                // The one-shot callback schedules its own id again from inside itself until it has
                // run 3 times.
                again = () => { if (++once < 3) timer.Schedule("again", 1f, again); };
                timer.Schedule("again", 1f, again);
                // This repeating callback removes its own id during its second call.
                timer.ScheduleRepeating("tick", 1f, () => { if (++ticks == 2) timer.Remove("tick"); });
                timer.ScheduleRepeating("other", 1f, () => other++);
                Host.Run(5.5f, 0.1f);
                // Over 5.5 s the one-shot runs at 1, 2 and 3 s, tick stops after 2 calls, and
                // other runs at each whole second, 5 times.
                Assert.Equal((3, 2, 5), (once, ticks, other));
            });
        }
    }
}
