/*
 * Runs the action framework's timed rules against mocked agents: cooling times, finite effects,
 * aggro and timers. Each test builds agents with NewAgent and attaches a component with
 * AddInstance. It then moves time forward with Engine.Seconds and checks what expired, decayed or
 * fired. The constructor resets the engine before every test, so GameObjects and time from one
 * test do not carry into the next.
 */
using System.Collections.Generic;
using Fensanix;
using Fensanix.Action;
using Fensanix.App;
using Moq;
using UnityEngine;
using Xunit;

namespace Tests.Fensanix
{
    // The rules of 002's action framework that hold on their own: cooling, finite effects, aggro.
    public class ActionRulesTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so this reset runs before every
        /// one.
        /// </summary>
        public ActionRulesTests() { Engine.Reset(); }

        /// <summary>
        /// Pins the agent's abstract queries: always actable and targetable, sight range 10, level
        /// 1. CallBase keeps the real base-class logic, and DefaultValue.Mock returns mocks rather
        /// than null for members left unset. Assign attaches the agent to a container on a new
        /// GameObject named _name.
        /// </summary>
        static AActionAgent NewAgent(string _name)
        {
            var container = new GameObject(_name).AddComponent<ActionAgentContainer>();
            var agent = new Mock<AActionAgent> { CallBase = true, DefaultValue = DefaultValue.Mock };
            agent.Setup(a => a.IsActable()).Returns(true);
            agent.Setup(a => a.IsTargetable()).Returns(true);
            agent.Setup(a => a.GetSightRange()).Returns(10f);
            agent.Setup(a => a.LV).Returns(1);
            container.Assign(agent.Object);
            return agent.Object;
        }

        /// <summary>
        /// Mocks effect data with a fixed id, repeat count, tick time, sort group and sort level,
        /// the values the finite-effect rules are tested on.
        /// </summary>
        static IEffectData Effect(int _id, int _repeat, float _tic, int _sort, int _sortLV)
        {
            var e = new Mock<IEffectData>();
            e.Setup(x => x.GetID()).Returns(_id);
            e.Setup(x => x.GetRepeat()).Returns(_repeat);
            e.Setup(x => x.GetTic()).Returns(_tic);
            e.Setup(x => x.GetSort()).Returns(_sort);
            e.Setup(x => x.GetSortLV()).Returns(_sortLV);
            return e.Object;
        }

        [Fact]
        public void CoolingCountsDownEachFrameAndHonoursTheCorrection()
        {
            AActionAgent agent = NewAgent("agent");
            var cooling = agent.AddInstance<CoolingInstances>(agent);

            // Three seconds of cooling and one second later about two remain; the range allows for
            // frame steps. After 2.1 more seconds the entry is gone, and GetCoolTime gives 0 for
            // an id that is not cooling.
            cooling.Add(1, 3f);
            Assert.Equal(3f, cooling.GetCoolTime(1));
            Engine.Seconds(1f);
            Assert.InRange(cooling.GetCoolTime(1), 1.9f, 2.1f);
            Engine.Seconds(2.1f);
            Assert.False(cooling.Contains(1));
            Assert.Equal(0f, cooling.GetCoolTime(1));

            // A correction of 0.5 halves new cool times. 1.5 would become 0.75 but is held at 1,
            // and a 4-second cooling is stored as 2.
            cooling.CorrectCoolTimeMax(0.5f);
            Assert.Equal(1f, cooling.CalcCoolTimeMax(1.5f));   // never under a second
            cooling.Add(2, 4f);
            Assert.Equal(2f, cooling.GetCoolTime(2));
            // Reset answers false for an id that is not cooling (3) and true for one that is (2).
            Assert.False(cooling.Reset(3, 1f));
            Assert.True(cooling.Reset(2, 0.5f));
            cooling.SetCooling(1f);
            Assert.False(cooling.Contains(2));
        }

        [Fact]
        public void FiniteEffectsKeepTheHigherSortLevelAndReleaseOnExpiry()
        {
            AActionAgent agent = NewAgent("agent");
            var effects = agent.AddInstance<FiniteEffects>(agent);
            var first = new Mock<IAbility>();
            var weaker = new Mock<IAbility>();
            var stronger = new Mock<IAbility>();

            // An effect that repeats (2) or has no time (0) is refused with null.
            Assert.Null(effects.New(Effect(1, 2, 1f, 0, 0), new List<IAbility>()));   // repeating: not finite
            Assert.Null(effects.New(Effect(1, 1, 0f, 0, 0), new List<IAbility>()));   // no time: not finite
            // All three effects share sort group 5. a at level 2 is kept; level 1 is refused
            // because a higher level holds the group; level 3 then replaces a and releases a's
            // ability once.
            BaseEffectInstance a = effects.New(Effect(1, 1, 1f, 5, 2), new List<IAbility> { first.Object });
            Assert.Null(effects.New(Effect(2, 1, 1f, 5, 1), new List<IAbility> { weaker.Object }));
            BaseEffectInstance b = effects.New(Effect(3, 1, 2f, 5, 3), new List<IAbility> { stronger.Object });

            Assert.False(effects.Contains(a));
            first.Verify(x => x.Release(), Times.Once());
            Assert.True(effects.Contains(b));
            // b lasts 2 seconds, so it is still present after 1.5 and gone after 2.1, and its
            // ability is released on expiry. The refused effect's ability was never taken on, so
            // it is never released.
            Engine.Seconds(1.5f);
            Assert.True(effects.Contains(b));
            Engine.Seconds(0.6f);
            Assert.False(effects.Contains(b));
            stronger.Verify(x => x.Release(), Times.Once());
            weaker.Verify(x => x.Release(), Times.Never());

            // Remove looks effects up by id: 9 was never added, 4 was.
            effects.New(Effect(4, 1, 5f, 0, 0), new List<IAbility>());
            Assert.False(effects.Remove(9));
            Assert.True(effects.Remove(4));
        }

        /// <summary>
        /// The app takes its semantics from the static mock, so the aggro rules read the boundary
        /// and decay values the test sets before the app is created.
        /// </summary>
        class TestApp : AActionApp
        {
            public static Mock<AActionSemantics> Semantics;
            protected override AActionSemantics CreateActionSemantics() { return Semantics.Object; }
        }

        [Fact]
        public void AggroPicksTheHighestPastTheBoundaryAndDecays()
        {
            TestApp.Semantics = new Mock<AActionSemantics> { CallBase = true };
            TestApp.Semantics.Setup(s => s.GetAggroBoundary()).Returns(2f);
            TestApp.Semantics.Setup(s => s.GetAggroDecTime()).Returns(1f);
            TestApp.Semantics.Setup(s => s.GetAggroOnDec()).Returns(5f);
            new GameObject("App").AddComponent<TestApp>();

            AActionAgent me = NewAgent("me"), t1 = NewAgent("t1"), t2 = NewAgent("t2"), t3 = NewAgent("t3");
            var aggro = me.AddInstance<AggroSystem>(me);

            // SetAggro adds to a target's value. t2 at 11 is highest, but against current target
            // t1 at 10 the gap of 1 is within the boundary of 2, so Check keeps t1. Adding 5 makes
            // t2 16, a gap of 6, and Check switches to t2.
            aggro.SetAggro(t1.gameObject, 10f);
            Assert.Same(t1.gameObject, aggro.Highest);
            aggro.SetAggro(t2.gameObject, 11f);
            Assert.Same(t2.gameObject, aggro.Highest);
            Assert.Same(t1.gameObject, aggro.Check(t1.gameObject));   // within the boundary: keep the current target
            aggro.SetAggro(t2.gameObject, 5f);
            Assert.Same(t2.gameObject, aggro.Check(t1.gameObject));

            // None of these become targets: the agent itself, an excluded object, and t1, whose
            // value falls to -10. Only t2 is left.
            aggro.SetAggro(me.gameObject, 100f);
            aggro.AddExclusion(t3.gameObject);
            aggro.SetAggro(t3.gameObject, 100f);
            aggro.SetAggro(t1.gameObject, -20f);
            Assert.Single(aggro.Targets);

            // One more second takes t2 below zero and it is dropped.
            Engine.Seconds(3.5f);                                        // 16 - 3 x 5
            Assert.True(aggro.Contains(t2.gameObject));
            Engine.Seconds(1f);
            Assert.False(aggro.Contains(t2.gameObject));
            Assert.Null(aggro.Highest);                                  // the decayed highest is not kept
        }

        [Fact]
        public void TimersSetOrClearedByAListenerLeaveTheOthersToFire()
        {
            AActionAgent agent = NewAgent("agent");
            var timers = agent.AddInstance<TimeTrigger>(agent);
            int fired = 0;

            // A listener adds a timer while the timers fire. The new timer still fires within the
            // same half second (fired = 1), and none are left afterward.
            timers.Add(0.1f, p => timers.Add(0.1f, q => fired++));
            Engine.Seconds(0.5f);
            Assert.Equal(1, fired);
            Assert.Equal(0, timers.Count);

            // The clearing listener runs out before the next two timers are added. Those two, at
            // 0.1 and 0.3, both fall within 0.5 seconds and bring fired to 3.
            timers.Add(0.1f, p => timers.Clear());
            Engine.Seconds(0.5f);
            timers.Add(0.1f, p => fired++);
            timers.Add(0.3f, p => fired++);
            Engine.Seconds(0.5f);
            Assert.Equal(3, fired);
        }
    }
}
