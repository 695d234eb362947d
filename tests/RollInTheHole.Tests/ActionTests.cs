/*
 * Checks action timing and interpolation on bare nodes. Each test adds actions through the shared
 * ActionManager, advances the shared Scheduler in fixed steps, and then asserts positions, scales,
 * rotations, colours or a callback log at exact elapsed times. Both singletons outlive each test,
 * so a test whose action never ends removes it before returning. Expected values are traced below,
 * counting only the time after each action's first tick.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using NortaTec;
using NortaTec.Actions;
using NortaTec.Base;
using Xunit;

namespace RollInTheHole.Tests
{
    /// <summary>
    /// The action system on plain NortaTec.Base.Node targets (no GraphicsDevice needed), driven
    /// as the game drives it: Scheduler.Instance.OnTick(dt). An interval action's first tick is its
    /// t = 0, so a duration of d ends on the tick where the later dts add up to d.
    /// </summary>
    public class ActionTests
    {
        /// <summary>
        /// Steps the shared scheduler the given number of times with the same dt, so Tick(2, 5)
        /// adds 10 units of time to every action still running, including any left by other tests.
        /// </summary>
        static void Tick(int times, float dt)
        {
            for (int i = 0; i < times; i++)
                Scheduler.Instance.OnTick(dt);
        }

        [Fact]
        public void SequenceRunsItsPartsInOrderAndItsCallFuncFiresOnce()
        {
            Node node = new Node();
            List<string> log = new List<string>();
            // The MoveTo takes 10 units. The assertions expect the CallFunc to run on the tick
            // that ends it, reading X = 50, and the MoveBy to count its own 10 units from that
            // tick.
            ActionManager.Instance.AddAction(Sequence.Construct(
                new MoveTo(10, new Vector2(50, 0)),
                new CallFunc(() => log.Add("call:" + node.Position.X)),
                new MoveBy(10, new Vector2(0, 20))), node);
            // One tick is the sequence's t = 0, so nothing has moved and the call has not fired.
            Tick(1, 5);
            Assert.Empty(log);
            Tick(2, 5);
            Assert.Equal(new[] { "call:50" }, log);
            Assert.Equal(new Vector2(50, 0), node.Position);
            // Two more ticks of 5 complete the MoveBy's 10 units: (50, 0) plus (0, 20).
            Tick(2, 5);
            Assert.Equal(new Vector2(50, 20), node.Position);
            // Ticks past the end change nothing: the log keeps one entry and the node stays at the
            // end point.
            Tick(5, 5);
            Assert.Single(log);
            Assert.Equal(new Vector2(50, 20), node.Position);
        }

        [Fact]
        public void RepeatForeverNeverFinishesAndRestartsItsInnerAction()
        {
            Node node = new Node();
            int calls = 0;
            // Each pass fires the call first and then moves by 10 over 4 units.
            ActionManager.Instance.AddAction(new RepeatForever(Sequence.Construct(
                new CallFunc(() => calls++), new MoveBy(4, new Vector2(10, 0)))), node);
            Tick(1, 1);
            Assert.Equal(1, calls);
            // Four units finish the first pass. The second pass starts on that same tick, so its
            // call has fired too and X = 10.
            Tick(4, 1);
            Assert.Equal(2, calls);
            Assert.Equal(10, node.Position.X);
            // Forty more units make ten more passes: 2 + 10 = 12 calls and X = 10 + 10 × 10 = 110.
            Tick(40, 1);
            Assert.Equal(12, calls);
            Assert.Equal(110, node.Position.X);
            // The action never ends on its own, so it is removed here; otherwise later tests
            // ticking the shared scheduler would keep moving this node.
            ActionManager.Instance.RemoveAllActionsForTarget(node);
        }

        [Fact]
        public void SpawnRunsBothAtOnce()
        {
            Node node = new Node();
            // Both parts receive the same elapsed time, and the ScaleTo is half as long as the
            // MoveTo.
            ActionManager.Instance.AddAction(new Spawn(new MoveTo(10, new Vector2(100, 0)), new ScaleTo(5, 3)), node);
            Tick(1, 1);
            // After 5 units the ScaleTo has ended at 3, while the MoveTo is halfway: 100 × 5 / 10
            // = 50.
            Tick(5, 1);
            Assert.Equal(3, node.ScaleX);
            Assert.Equal(50, node.Position.X);
            // Five more units end the MoveTo. The finished ScaleTo leaves both axes at 3.
            Tick(5, 1);
            Assert.Equal(new Vector2(100, 0), node.Position);
            Assert.Equal(3, node.ScaleY);
        }

        [Fact]
        public void MoveScaleRotateAndFadeReachTheirEndValuesExactlyAtTheirDuration()
        {
            Node moved = new Node(), scaled = new Node(), rotated = new Node(), faded = new Node();
            scaled.Scale = new Vector2(0.1f, 0.3f);
            rotated.Rotation = 0.3f;
            ActionManager.Instance.AddAction(new MoveTo(3, new Vector2(0.7f, -13.3f)), moved);
            ActionManager.Instance.AddAction(new ScaleTo(3, 0.8f, 1.7f), scaled);
            ActionManager.Instance.AddAction(new RotateBy(3, 1.1f), rotated);
            ActionManager.Instance.AddAction(new FadeOut(3), faded);
            // Three ticks give only 2 units after t = 0, so none of the 3-unit actions has reached
            // its end yet.
            Tick(3, 1);
            Assert.NotEqual(new Vector2(0.8f, 1.7f), scaled.Scale);
            Assert.NotEqual(0, faded.Color.A);
            // The fourth tick reaches 3 units, and each target must equal its end value exactly,
            // with no float drift.
            Tick(1, 1);
            Assert.Equal(new Vector2(0.7f, -13.3f), moved.Position);
            Assert.Equal(new Vector2(0.8f, 1.7f), scaled.Scale);
            Assert.Equal(0.3f + 1.1f, rotated.Rotation);
            Assert.Equal(new Color(0, 0, 0, 0), faded.Color);
        }

        [Fact]
        public void BlackTextFadesByAlphaOnlyAndFromWhereItIs()
        {
            // Only alpha 100 is set; the colour channels are already 0.
            Node text = new Node { Color = new Color(0, 0, 0, 100) };
            ActionManager.Instance.AddAction(new FadeOutToAlpha2(2), text);
            // One unit of 2 halves the alpha it started from (100 → 50), not full opacity, and R,
            // G and B stay 0.
            Tick(2, 1);
            Assert.Equal(new Color(0, 0, 0, 50), text.Color);
            Tick(1, 1);
            Assert.Equal(new Color(0, 0, 0, 0), text.Color);
        }

        [Fact]
        public void RemoveAllActionsForTargetStopsARunningAction()
        {
            Node node = new Node(), other = new Node();
            ActionManager.Instance.AddAction(new MoveBy(10, new Vector2(10, 0)), node);
            ActionManager.Instance.AddAction(new MoveBy(10, new Vector2(10, 0)), other);
            // Two units after t = 0 have moved each node to X = 2.
            Tick(3, 1);
            ActionManager.Instance.RemoveAllActionsForTarget(node);
            // Ten more units finish the other node's move at 10, while the removed one stays at 2.
            Tick(10, 1);
            Assert.Equal(2, node.Position.X);
            Assert.Equal(10, other.Position.X);
        }

        [Fact]
        public void AnActionMayRemoveActionsFromInsideAStep()
        {
            Node node = new Node();
            // The remover steps first; the move after it in the same tick must not step any more.
            ActionManager.Instance.AddAction(new Sequence(new DelayTime(2),
                new CallFunc(() => ActionManager.Instance.RemoveAllActionsForTarget(node))), new Node());
            // This is added second, so within each tick it steps after the remover.
            ActionManager.Instance.AddAction(new MoveBy(10, new Vector2(10, 0)), node);
            // The move gains 1 unit on the second tick. On the third tick the delay ends and the
            // call removes the move before its step, so X stays 1.
            Tick(5, 1);
            Assert.Equal(1, node.Position.X);
        }

        [Fact]
        public void AnEaseKeepsItsEndPoints()
        {
            Node node = new Node { Position = new Vector2(10, 0) };
            // Wraps a 4-unit MoveTo from 10 to 30.
            ActionManager.Instance.AddAction(new EaseSineInOut(new MoveTo(4, new Vector2(30, 0))), node);
            Tick(1, 1);
            Assert.Equal(10, node.Position.X);
            Tick(1, 1);
            // A quarter of the way in, linear motion would be at 15. The range requires a value
            // strictly between the start and that point.
            Assert.InRange(node.Position.X, 10.1f, 14.9f);
            // Three more units reach 4, and the eased move must land exactly on 30.
            Tick(3, 1);
            Assert.Equal(30, node.Position.X);
        }

        [Fact]
        public void ExponentialEasesStartSlowOrEndSlow()
        {
            Node easedIn = new Node(), easedOut = new Node();
            ActionManager.Instance.AddAction(new EaseExponentialIn(new MoveTo(4, new Vector2(100, 0))), easedIn);
            ActionManager.Instance.AddAction(new EaseExponentialOut(new MoveTo(4, new Vector2(100, 0))), easedOut);
            Tick(1, 1);
            // Two units is half the duration, where linear motion would be at 50. The ease-in must
            // still be under 10 and the ease-out already over 90.
            Tick(2, 1);
            Assert.InRange(easedIn.Position.X, 0, 10);
            Assert.InRange(easedOut.Position.X, 90, 100);
            // At the full 4 units the ease-out lands exactly on 100, while the ease-in only has to
            // be within 0.2 of it.
            Tick(2, 1);
            Assert.InRange(easedIn.Position.X, 99.8f, 100);
            Assert.Equal(100, easedOut.Position.X);
        }

        [Fact]
        public void MoveBy2MovesByItsOffsetOnTopOfOtherMoves()
        {
            Node node = new Node();
            ActionManager.Instance.AddAction(new MoveBy2(4, new Vector2(0, 10)), node);
            Tick(1, 1);
            // Half the duration gives half the offset: (0, 5).
            Tick(2, 1);
            Assert.Equal(new Vector2(0, 5), node.Position);
            // This move comes from outside the action. The remaining 5 of Y are then added on top
            // of it, so X keeps the 100 rather than being reset.
            node.Position += new Vector2(100, 0);
            Tick(3, 1);
            Assert.Equal(new Vector2(100, 10), node.Position);
        }

        [Fact]
        public void RepeatFinishesEveryPassThatASlowFrameSpans()
        {
            Node node = new Node();
            // Four passes of a 1-unit MoveBy of 10 each, ending at X = 40.
            ActionManager.Instance.AddAction(new Repeat(new MoveBy(1, new Vector2(10, 0)), 4), node);
            Tick(1, 0);
            // One 2.5-unit frame covers two whole passes and half the third: 10 + 10 + 5 = 25.
            Tick(1, 2.5f);
            Assert.Equal(25, node.Position.X);
            // Another 1.5 units make 4 in total, the repeat count, so all four passes are done and
            // X = 40.
            Tick(1, 1.5f);
            Assert.Equal(40, node.Position.X);
        }
    }
}
