// The level props, each spawned from its prefab in a loaded level (scene 1 with LevelCtr.preLoadLevelID set, as
// the game starts a level); the engine's messages are delivered by the host as the physics engine would, and what
// the physics engine would move is moved by the test. Level 2: ball, 3 cubes, ring, 2 bombs, plank, vortex pair,
// switch vortex, fan, speed-up area. Level 10002: ball, 2 cubes, ring, car, 2 magnets, switch fan, rope.
// Level 20002: ball, 2 cubes, ring, hanging block, switch move block, switch scale block. The iron ball hangs on
// the rope; the two trampolines (Prefabs/Tranpoline, Prefabs/PhysicTranpoline) have no level item type, so a test
// spawns them into the loaded level.
using System;
using System.Linq;
using Game;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test loads a level with Load, takes props by their child index under itemsRoot (the file
/// order listed above), and plays the engine's part itself. Begin and Retry raise the HUD's two
/// events, and Collide and Trigger send contact messages carrying the other prop's collider.
/// Positions and velocities are set by hand wherever the physics engine would move things. The
/// field items is shared by every helper and is replaced on each Load, so Item always reads from
/// the level loaded last. Many tests finish by calling Retry to check that each prop returns to its
/// loaded state.
/// </summary>
public class PropsTests : GameTest
{
    Transform items;

    Transform Load(int id)
    {
        LevelCtr.preLoadLevelID = id;
        Host.LoadNow(1);
        Host.Frames(2);
        // Two frames after the load let the level spawn its items before they are read.
        return items = LevelCtr.instance.itemsRoot;
    }

    /// <summary>
    /// With the default empty path, the component is read from the indexed child itself; a path
    /// reaches a nested part such as "Node4/IronBall".
    /// </summary>
    T Item<T>(int index, string path = "") where T : Component => items.GetChild(index).Find(path).GetComponent<T>();
    // The HUD raises these: the end of its opening seal animation, and its Retry button.
    static void Begin() => UIResponse.BeginActionComplete();
    static void Retry() => UIResponse.Retry();

    /// <summary>
    /// The impulse is the value the props compare against. The ball's effect shows at 11 but not at
    /// 9, a bomb goes off at 7 but not at 5, and a plank breaks at 10 but not at 9.
    /// </summary>
    static void Collide(Component receiver, Component other, float impulse) => Host.SendMessage(receiver.gameObject, "OnCollisionEnter2D",
        new Collision2D(other.GetComponent<Collider2D>(), receiver.GetComponent<Collider2D>(), Vector2.zero, impulse));
    /// <summary>
    /// Enter is the default; the magnet tests pass OnTriggerStay2D.
    /// </summary>
    static void Trigger(Component receiver, Component other, string message = "OnTriggerEnter2D") =>
        Host.SendMessage(receiver.gameObject, message, other.GetComponent<Collider2D>());

    static bool Plays(string clip, Action act)
    {
        Resources.Load<AudioClip>("Sounds/" + clip).length = 1f; // a second-long clip, so the source is heard playing it
        var source = SoundManager.Instance.GetComponent<AudioSource>();
        // If the source was already playing, the result counts as false, so only a sound started
        // by act is credited.
        bool before = source.isPlaying;
        act();
        return !before && source.isPlaying;
    }

    static readonly string[] states = { "Cube_Normal", "Cube_Shoot", "Cube_Hit", "Cube_InRing", "Fan", "Fan_Sleeping" };
    /// <summary>
    /// Returns the first listed state the animator is in, or null if it is in none of them.
    /// </summary>
    static string State(Animator an) => Array.Find(states, an.GetCurrentAnimatorStateInfo(0).IsName);

    /// <summary>
    /// Collects the y of every point on the trampoline's line.
    /// </summary>
    static float[] Heights(TranpolineCtr t) { var y = new float[t.lr.positionCount]; for (int i = 0; i < y.Length; i++) y[i] = t.lr.GetPosition(i).y; return y; }

    /// <summary>
    /// Compares by distance, within 0.001 by default.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f) => Assert.True((expected - actual).magnitude < tolerance, $"expected {expected}, got {actual}");

    [Fact]
    public void CubeFollowsItsSpeedAndTheBallIsSwallowedByTheRingAndComesBackOnReset()
    {
        Load(2);
        var cube = Item<Cube>(1);
        var ball = Item<BallCtr>(0);
        var ring = Item<CircleRing>(4);
        // A cube stays kinematic until Begin raises the end of the seal.
        Assert.True(cube.rb2d.isKinematic);
        Begin();
        Assert.False(cube.rb2d.isKinematic);
        Host.Seconds(2.1f);
        Assert.Equal("Cube_Normal", State(cube.an));
        // Moving the ball to (-3, 0, 0) switches the cube to Cube_Shoot on the next frame, and a
        // velocity of (3, 0) switches it to Cube_Hit.
        ball.transform.position = new Vector3(-3, 0, 0);
        Host.Step();
        Assert.Equal("Cube_Shoot", State(cube.an));
        cube.rb2d.velocity = new Vector2(3, 0);
        Host.Step();
        Assert.Equal("Cube_Hit", State(cube.an));

        // Entering from (0, -5.5) takes the cube. After 1.9 s it is deactivated two units lower,
        // at (0, -7.5).
        cube.transform.position = new Vector3(0, -5.5f, 0);
        Trigger(ring, cube);
        Assert.False(cube.GetComponent<Collider2D>().enabled);
        Assert.Equal("Cube_InRing", State(cube.an));
        Host.Seconds(1.9f);
        Assert.False(cube.gameObject.activeSelf);
        Near(new Vector3(0, -7.5f, 0), cube.transform.position);

        // Retry restores the cube's active state, collider, simulation, kinematic body and origin
        // position.
        Retry();
        Assert.True(cube.gameObject.activeSelf);
        Assert.True(cube.GetComponent<Collider2D>().enabled && cube.rb2d.simulated && cube.rb2d.isKinematic);
        Near(Vector3.zero, cube.transform.position);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void BallShowsItsHitEffectOverTheThresholdAndSleepsWhenSlowOrUnhit()
    {
        Load(2);
        Begin();
        var ball = Item<BallCtr>(0);
        var cube = Item<Cube>(1);
        // An impulse of 9 shows no effect; 11 plays the particle effect at (-5.5, 0, 0).
        Collide(ball, cube, 9f);
        Assert.False(ball.particle.isPlaying);
        Collide(ball, cube, 11f);
        Assert.True(ball.particle.isPlaying);
        Near(new Vector3(-5.5f, 0, 0), ball.particle.transform.position);

        // At speed 8, the ball is not asleep after 1.5 s but is by 2.1 s. After a slow hit it
        // wakes again, and it sleeps between 0.9 s and 1.1 s later.
        ball.rb2d.velocity = new Vector2(8, 0);
        Host.Seconds(1.5f);
        Assert.False(ball.IsSleep());
        Host.Seconds(0.6f);
        Assert.True(ball.IsSleep());
        ball.rb2d.velocity = new Vector2(1, 0);
        Collide(ball, cube, 1f);
        Host.Seconds(0.9f);
        Assert.False(ball.IsSleep());
        Host.Seconds(0.2f);
        Assert.True(ball.IsSleep());
    }

    [Fact]
    public void BoombExplodesOnAHardHitPushingWhatIsInRangeAndComesBackOnReset()
    {
        Load(2);
        Begin();
        var bomb = Item<Boomb>(5);
        var chained = Item<Boomb>(6);
        var near = Item<Cube>(3);
        var far = Item<Cube>(1);
        // An impulse of 5 leaves the bomb whole.
        Collide(bomb, Item<BallCtr>(0), 5f);
        Assert.True(bomb.GetComponent<SpriteRenderer>().enabled);

        // An impulse of 7 sets it off. It pushes cube 3 straight along +x but leaves cube 1 alone,
        // hides its own sprite and collider, plays its particles, and sets off the second bomb
        // too. After 1.1 s both bombs are inactive.
        Collide(bomb, Item<BallCtr>(0), 7f);
        Assert.True(near.rb2d.velocity.x > 0 && Mathf.Abs(near.rb2d.velocity.y) < 1e-3f);
        Assert.Equal(Vector2.zero, far.rb2d.velocity);
        Assert.False(bomb.GetComponent<SpriteRenderer>().enabled || bomb.GetComponent<Collider2D>().enabled);
        Assert.True(bomb.transform.GetChild(0).GetComponent<ParticleSystem>().isPlaying);
        Assert.False(chained.GetComponent<SpriteRenderer>().enabled);
        Host.Seconds(1.1f);
        Assert.False(bomb.gameObject.activeSelf || chained.gameObject.activeSelf);

        // After Retry the bomb is whole again and can explode a second time.
        Retry();
        Assert.True(bomb.gameObject.activeSelf && bomb.GetComponent<SpriteRenderer>().enabled && bomb.GetComponent<Collider2D>().enabled);
        Collide(bomb, Item<BallCtr>(0), 7f);
        Assert.False(bomb.GetComponent<SpriteRenderer>().enabled);
    }

    [Fact]
    public void PlankBreaksOverItsBreakForceAndIsRebuiltOnReset()
    {
        Load(2);
        var plank = Item<Plank>(7);
        var right = plank.pR;
        var ball = Item<BallCtr>(0);
        ball.transform.position = new Vector3(0, -4, 0);
        Collide(plank, ball, 9f);
        Assert.Equal(plank.transform, right.parent);

        // With the ball at (0, -4), a break frees the right piece, which gets a simulated body and
        // its particles. The collider shrinks from width 4 at offset 0 to width 3 at offset -0.5,
        // still covering the part that is left.
        Collide(plank, ball, 10f);
        Assert.Null(right.parent);
        Assert.True(right.GetComponent<Rigidbody2D>().simulated);
        Assert.True(right.GetComponentInChildren<ParticleSystem>().isPlaying);
        var col = plank.GetComponent<BoxCollider2D>();
        Assert.Equal(new Vector2(-0.5f, 0), col.offset);
        Assert.Equal(new Vector2(3, 0.3f), col.size);

        // After a break, the plank's velocity is held at zero while its spin is kept.
        var rb = plank.GetComponent<Rigidbody2D>();
        rb.velocity = new Vector2(2, 1);
        rb.angularVelocity = 30;
        Host.Frames(2);
        Assert.Equal(Vector2.zero, rb.velocity);
        Assert.Equal(30, rb.angularVelocity);

        // Retry parents the right piece to the plank again, stops its simulation, puts it back at
        // (-1.5, -4, 0) and restores the full collider.
        right.position = new Vector3(0, -9, 0);
        Retry();
        Assert.Equal(plank.transform, right.parent);
        Assert.False(right.GetComponent<Rigidbody2D>().simulated);
        Near(new Vector3(-1.5f, -4, 0), right.position);
        Assert.Equal(new Vector2(4, 0.3f), col.size);
        Assert.Equal(Vector2.zero, col.offset);
    }

    [Fact]
    public void VortexAttractsMovesToItsPairAndSpitsOutAndTheSwitchedPairWaitsForItsSwitch()
    {
        Load(2);
        Begin();
        var v1 = Item<Vortex>(8, "Vortex1");
        var v2 = Item<Vortex>(8, "Vortex2");
        var cube = Item<Cube>(1);
        cube.transform.position = new Vector3(-3, 4.3f, 0);
        cube.rb2d.velocity = new Vector2(2, 0);
        // A cube entering Vortex1 stops at once. After 0.25 s it is at Vortex2 moving at (0, 6),
        // and after another 0.25 s its scale is back to one.
        Trigger(v1, cube);
        Assert.Equal(Vector2.zero, cube.rb2d.velocity);
        Host.Seconds(0.25f);
        Near(v2.transform.position, cube.transform.position);
        Assert.Equal(new Vector2(0, 6), cube.rb2d.velocity);
        Host.Seconds(0.25f);
        Near(Vector3.one, cube.transform.localScale);

        var sw = Item<SwitchPairVortex>(9);
        // The switched pair stays inactive until the ball hits its switch. The hit then turns off
        // the switch's trigger and swaps the switch's sprite.
        Assert.False(sw.pairVortex.activeSelf);
        Trigger(sw, Item<BallCtr>(0));
        Assert.True(sw.pairVortex.activeSelf);
        Assert.False(sw.triggerCollider.enabled);
        Assert.Equal(sw.triggerAfter, sw.switchSpriteRenderer.sprite);
        // One frame passes before the newly active pair is used; then it carries the ball from its
        // first vortex to its second.
        Host.Step();
        var ball = Item<BallCtr>(0);
        Trigger(sw.pairVortex.transform.GetChild(0).GetComponent<Vortex>(), ball);
        Host.Seconds(0.25f);
        Near(sw.pairVortex.transform.GetChild(1).position, ball.transform.position);

        // Retry hides the pair and restores the switch's collider and sprite.
        Retry();
        Assert.False(sw.pairVortex.activeSelf);
        Assert.True(sw.triggerCollider.enabled);
        Assert.Equal(sw.triggerBefore, sw.switchSpriteRenderer.sprite);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void SwitchFanBlowsOnceTriggeredAndSleepsOnResetAndTheFansApplyTheirEffectors()
    {
        Load(10002);
        var fan = Item<SwitchFan>(7);
        // The switch fan starts asleep, with its particles and effector off; the ball's trigger
        // starts it, and Retry puts it back to sleep.
        Assert.Equal("Fan_Sleeping", State(fan.an));
        Assert.False(fan.particle.activeSelf || fan.areaEff.enabled);
        Assert.Equal(50, fan.areaEff.forceMagnitude);
        Trigger(fan, Item<BallCtr>(0));
        Assert.Equal("Fan", State(fan.an));
        Assert.True(fan.particle.activeSelf && fan.areaEff.enabled);
        Retry();
        Assert.Equal("Fan_Sleeping", State(fan.an));
        Assert.False(fan.particle.activeSelf || fan.areaEff.enabled);

        // Loading level 2 replaces items, so the indices below refer to level 2.
        Load(2);
        var plain = Item<AreaEffector2D>(10, "Effector");
        Assert.True(plain.enabled);
        Assert.Equal(50, plain.forceMagnitude);
        Assert.Equal(new Vector2(1.5f, 4), plain.GetComponent<BoxCollider2D>().size);
        var speedUp = Item<SpeedUpArea>(11);
        Assert.Equal(30, speedUp.GetComponent<AreaEffector2D>().forceMagnitude);
        Assert.True(Plays("加速带声音", () => Trigger(speedUp, Item<BallCtr>(0))));
    }

    [Fact]
    public void SwitchBlocksMoveAndScaleTheirBlocksOnceTriggeredAndReset()
    {
        Load(20002);
        var move = Item<SwitchMoveBlock>(5, "Switch");
        var block = move.blockRb;
        Trigger(move, Item<BallCtr>(0));
        // The switch drives the block at (10, 0), and it stops in the first frame after reaching x
        // = 7.1.
        Assert.Equal(new Vector2(10, 0), block.velocity);
        block.transform.position = new Vector3(7.1f, 0, 0);
        Host.Step();
        Assert.Equal(Vector2.zero, block.velocity);

        var scale = Item<Switch2ScaleBlock>(6, "Switch");
        var sr = scale.block.GetComponent<SpriteRenderer>();
        var box = scale.block.GetComponent<BoxCollider2D>();
        Trigger(scale, Item<BallCtr>(0));
        // The block grows from height 1 to height 3, still in between at 0.3 s and done by 0.7 s.
        // The box offset stays at minus half the height, -0.5 for 1 and -1.5 for 3.
        Host.Seconds(0.3f);
        Assert.InRange(sr.size.y, 1.1f, 2.9f);
        Host.Seconds(0.4f);
        Assert.Equal(new Vector2(1, 3), sr.size);
        Assert.Equal(new Vector2(1, 3), box.size);
        Assert.Equal(new Vector2(0, -1.5f), box.offset);

        // Retry puts the block back at (3, 0, 0) at rest with size 1, and the switch works again.
        Retry();
        Near(new Vector3(3, 0, 0), block.transform.position);
        Assert.Equal(Vector2.zero, block.velocity);
        Assert.Equal(new Vector2(1, 1), sr.size);
        Assert.Equal(new Vector2(0, -0.5f), box.offset);
        Trigger(move, Item<BallCtr>(0));
        Assert.Equal(new Vector2(10, 0), block.velocity);
    }

    [Fact]
    public void CarEnteringTheRingFromAboveDrivesInAndIsRestoredOnReset()
    {
        Load(10002);
        var car = Item<Car>(4);
        var ring = Item<CircleRing>(3);
        car.transform.position = new Vector3(0, -4.5f, 0);
        // A car taken from above loses all its colliders, is drawn only outside the mask, and
        // moves down at (0, -5).
        Trigger(ring, car);
        Assert.All(car.GetComponentsInChildren<Collider2D>(), c => Assert.False(c.enabled));
        Assert.All(car.GetComponentsInChildren<SpriteRenderer>(), r => Assert.Equal(SpriteMaskInteraction.VisibleOutsideMask, r.maskInteraction));
        Assert.Equal(new Vector2(0, -5), car.GetComponent<Rigidbody2D>().velocity);

        var wheel = car.transform.GetChild(0);
        wheel.localPosition = new Vector3(2, 2, 0);
        wheel.GetComponent<Rigidbody2D>().angularVelocity = 90;
        // Retry restores the colliders and mask setting, stops the car and its wheels, and puts
        // the wheel and the car back where they spawned.
        Retry();
        Assert.All(car.GetComponentsInChildren<Collider2D>(), c => Assert.True(c.enabled));
        Assert.All(car.GetComponentsInChildren<SpriteRenderer>(), r => Assert.Equal(SpriteMaskInteraction.None, r.maskInteraction));
        Assert.Equal(Vector2.zero, car.GetComponent<Rigidbody2D>().velocity);
        Assert.Equal(0, wheel.GetComponent<Rigidbody2D>().angularVelocity);
        Near(new Vector3(0.7f, -0.5f, 0), wheel.localPosition);
        Near(new Vector3(-3, -3, 0), car.transform.position);
    }

    [Fact]
    public void MagnetRepelsSamePolesAndAttractsOppositePolesAndCubesInItsField()
    {
        Load(10002);
        Begin();
        var pole = Item<CT>(5, "Y");
        var other = Item<Rigidbody2D>(6);
        // The stay message from item 5's Y child, carrying item 6's X collider, pushes item 6's
        // body straight down; with item 6's Y collider it pushes it up and to the right.
        Trigger(pole, Item<Collider2D>(6, "X"), "OnTriggerStay2D");
        Assert.True(other.velocity.y < 0 && Mathf.Abs(other.velocity.x) < 1e-3f);
        other.velocity = Vector2.zero;
        Trigger(pole, Item<Collider2D>(6, "Y"), "OnTriggerStay2D");
        Assert.True(other.velocity.x > 0 && other.velocity.y > 0);

        var cube = Item<Cube>(2);
        // Cube 2 within the X child's reach is pushed straight down.
        Trigger(Item<CT>(5, "X"), cube, "OnTriggerStay2D");
        Assert.True(cube.rb2d.velocity.y < 0 && Mathf.Abs(cube.rb2d.velocity.x) < 1e-3f);
    }

    [Fact]
    public void RopeAndTrampolineRopeLayOutTheirNodesAndTheLineFollowsAndTheHangingBlockIsRestored()
    {
        Load(10002);
        var rope = Item<Rope>(8);
        var lr = rope.GetComponent<LineRenderer>();
        // The nodes are spaced by (0.25, -1), so each joint but the last measures |(0.25, 1)| ≈
        // 1.031. The last joint has length 0, because the iron ball hangs on node 4.
        for (int i = 0; i < 5; i++) Near(new Vector3(7 + 0.25f * i, 5 - i, 0), rope.transform.GetChild(i).position);
        Near(new Vector3(8, 1, 0), Item<IronBall>(8, "Node4/IronBall").transform.position);
        var joints = rope.GetComponentsInChildren<DistanceJoint2D>();
        Assert.All(joints[..^1], j => Assert.Equal(new Vector2(0.25f, 1).magnitude, j.distance, 4));
        Assert.Equal(0, joints[^1].distance);
        // The 13 line points put node k at point 3k. Moving node 4 moves point 12 on the next
        // Step, while point 3 stays on node 1 at (7.25, 4).
        Assert.Equal(13, lr.positionCount);
        rope.transform.GetChild(4).position = new Vector3(9, 1.5f, 0);
        Host.Step();
        Near(new Vector3(7.25f, 4, 0), lr.GetPosition(3));
        Near(new Vector3(9, 1.5f, 0), lr.GetPosition(12));

        var tramp = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/PhysicTranpoline"), items).GetComponent<PhysicTranpoline>();
        tramp.transform.position = new Vector3(-5, 6, 0);
        Host.Step();
        // After a frame in place, AdjustRope lays the four nodes down from (-5, 6) in steps of
        // 4/3. The 10 line points again put node k at point 3k.
        tramp.AdjustRope();
        for (int i = 0; i < 4; i++) Near(new Vector3(-5, 6 - 4 / 3f * i, 0), tramp.transform.GetChild(i).position);
        Host.Step();
        var tlr = tramp.GetComponent<LineRenderer>();
        Assert.Equal(10, tlr.positionCount);
        Near(tramp.transform.GetChild(1).position, tlr.GetPosition(3));
        Near(tramp.transform.GetChild(3).position, tlr.GetPosition(9));

        Load(20002);
        // Item 4's second child is the hanging block. Retry restores its position, its rotation
        // and its hinge anchor of (0, 3).
        var block = items.GetChild(4).GetChild(1);
        var hinge = block.GetComponent<HingeJoint2D>();
        Assert.Equal(new Vector2(0, 3), hinge.anchor);
        Assert.Equal(2, block.GetComponent<Rigidbody2D>().mass);
        block.localPosition = new Vector3(2, -2, 0);
        block.localEulerAngles = new Vector3(0, 0, 40);
        hinge.anchor = Vector2.zero;
        Retry();
        Near(new Vector3(-3, 2, 0), block.position);
        Near(Vector3.zero, block.eulerAngles);
        Assert.Equal(new Vector2(0, 3), hinge.anchor);
    }

    [Fact]
    public void RopeAwayFromTheOriginKeepsItsNodesAndSpacingWhenAdjusted()
    {
        Load(10002);
        var rope = Item<Rope>(8);
        // Adjusting a rope that sits at (7, 5) keeps its loaded node positions and joint lengths.
        rope.AdjustRope();
        for (int i = 0; i < 5; i++) Near(new Vector3(7 + 0.25f * i, 5 - i, 0), rope.transform.GetChild(i).position);
        Assert.All(rope.GetComponentsInChildren<DistanceJoint2D>()[..^1], j => Assert.Equal(new Vector2(0.25f, 1).magnitude, j.distance, 4));
    }

    [Fact]
    public void TrampolineBendsUnderWhatItsAreaFindsAndSpringsBack()
    {
        Load(2);
        var tramp = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Tranpoline"), items).GetComponent<TranpolineCtr>();
        Host.Step();
        // The crate is on the Character_Box layer and half a unit below the trampoline, which
        // bends to below -0.9.
        var crate = new GameObject("Crate", typeof(BoxCollider2D)) { layer = LayerMask.NameToLayer("Character_Box") };
        crate.transform.position = new Vector3(0, -0.5f, 0);
        Host.Step();
        float Lowest() => Heights(tramp).Min();
        Assert.True(Lowest() < -0.9f, "bent to " + Lowest());
        // With the crate gone, 300 frames bring every point back to within 0.01 of zero.
        crate.SetActive(false);
        Host.Frames(300);
        Assert.True(Lowest() > -0.01f, "sprang back to " + Lowest());
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void IronBallPlaysItsSoundOnAHit()
    {
        Load(10002);
        var iron = Item<IronBall>(8, "Node4/IronBall");
        // Any hit on the iron ball plays its clip, even with an impulse of 1.
        Assert.True(Plays("铁球", () => Collide(iron, Item<Cube>(1), 1f)));
    }

    [Theory]
    [InlineData(0, "砖块被打中")]
    [InlineData(7, "砖块掉到地上")]
    public void CubePlaysTheHitSoundForTheBallAndTheLandingSoundForAnythingElse(int other, string clip)
    {
        Load(2);
        // Child 0 is the ball, which plays the hit clip; child 7 is the plank, which plays the
        // landing clip.
        Assert.True(Plays(clip, () => Collide(Item<Cube>(1), items.GetChild(other), 1f)));
    }

    [Theory]
    [InlineData(0f, true, false, -0.5f, 3f, true)]
    [InlineData(-6f, false, true, 0.5f, 3f, true)]
    [InlineData(-3f, true, true, 0f, 2f, false)]
    public void PlankBreaksThePieceOnTheSideItIsHitAndBothInTheMiddle(float ballX, bool right, bool left, float offsetX, float width, bool sound)
    {
        Load(2);
        var plank = Item<Plank>(7);
        var ball = Item<BallCtr>(0);
        ball.transform.position = new Vector3(ballX, -3, 0);
        // A ball at x 0 breaks the right piece, at -6 the left piece, and at -3 both. One piece
        // lost leaves width 3 at offset -0.5 or 0.5; both lost leave width 2 with no sound.
        Assert.Equal(sound, Plays("木板被打碎", () => Collide(plank, ball, 10f)));
        Assert.Equal(right, plank.pR.parent == null);
        Assert.Equal(left, plank.pL.parent == null);
        Assert.Equal(new Vector2(offsetX, 0), plank.GetComponent<BoxCollider2D>().offset);
        Assert.Equal(width, plank.GetComponent<BoxCollider2D>().size.x);
    }

    [Theory]
    [InlineData(0.5f, true)]
    [InlineData(-0.5f, false)]
    public void TheRingTakesTheCarOnlyFromAbove(float dy, bool taken)
    {
        Load(10002);
        var ring = Item<CircleRing>(3);
        var car = Item<Car>(4);
        car.transform.position = ring.transform.position + new Vector3(0, dy, 0);
        // Only the car placed above the ring's centre is taken: its collider turns off and it
        // starts moving.
        Trigger(ring, car);
        Assert.Equal(taken, !car.GetComponent<Collider2D>().enabled);
        Assert.Equal(taken, car.GetComponent<Rigidbody2D>().velocity != Vector2.zero);
    }

    [Theory]
    [InlineData("cube")]
    [InlineData("bomb")]
    [InlineData("scale")]
    public void AResetCutsShortWhatThePropWasStillDoing(string prop)
    {
        Load(prop == "scale" ? 20002 : 2);
        Begin();
        var cube = items.GetChild(1);
        if (prop == "cube")
        {
            cube.position = new Vector3(0, -5.5f, 0);
            Trigger(Item<CircleRing>(4), cube);
        }
        else if (prop == "bomb") Collide(Item<Boomb>(5), Item<BallCtr>(0), 7f);
        else Trigger(Item<Switch2ScaleBlock>(6, "Switch"), Item<BallCtr>(0));
        // Retry comes 0.3 s into the swallow, the explosion or the growth. Two seconds later the
        // prop is still in its reset state, so whatever was left of the action never lands.
        Host.Seconds(0.3f);
        Retry();
        Host.Seconds(2f);
        if (prop == "cube") Assert.True(cube.gameObject.activeSelf && cube.position == Vector3.zero);
        else if (prop == "bomb") Assert.True(items.GetChild(5).gameObject.activeSelf);
        else Assert.Equal(Vector2.one, Item<SpriteRenderer>(6, "Block").size);
    }

    [Fact]
    public void VortexTakesOnlyCubesAndTheBallAndNothingJustSpatOutOrThroughAOneWayVortex()
    {
        Load(2);
        Begin();
        var v1 = Item<Vortex>(8, "Vortex1");
        var v2 = Item<Vortex>(8, "Vortex2");
        var bomb = Item<Boomb>(5);
        // A bomb is not taken: 0.3 s later it is still at (3, -3, 0).
        Trigger(v1, bomb);
        Host.Seconds(0.3f);
        Near(new Vector3(3, -3, 0), bomb.transform.position);

        var cube = Item<Cube>(1);
        Trigger(v1, cube);
        Host.Seconds(0.25f);
        // Just after being spat out, the cube is not taken back by Vortex2; 1.3 s later the same
        // trigger stops it again.
        Trigger(v2, cube);
        Assert.Equal(new Vector2(0, 6), cube.rb2d.velocity);
        Host.Seconds(1.3f);
        Trigger(v2, cube);
        Assert.Equal(Vector2.zero, cube.rb2d.velocity);

        var sw = Item<SwitchPairVortex>(9);
        Trigger(sw, bomb);
        Host.Step();
        var oneWay = sw.pairVortex.transform.GetChild(1);
        var ball = Item<BallCtr>(0);
        ball.rb2d.velocity = new Vector2(3, 0);
        // A ball entering child 1 of the switched pair keeps its velocity, and that vortex's
        // particles start half-transparent black.
        Trigger(oneWay.GetComponent<Vortex>(), ball);
        Assert.Equal(new Vector2(3, 0), ball.rb2d.velocity);
        Assert.Equal(new Color(0, 0, 0, 0.5f), oneWay.GetComponentInChildren<ParticleSystem>().main.startColor.color);
    }

    [Fact]
    public void MagnetIgnoresItsOwnPolesAndActsOnlyWithinTwoUnits()
    {
        Load(10002);
        Begin();
        var pole = Item<CT>(5, "X");
        // The magnet's own Y pole leaves its body still, and cube 1, farther than two units away,
        // is not moved.
        Trigger(pole, Item<Collider2D>(5, "Y"), "OnTriggerStay2D");
        Assert.Equal(Vector2.zero, Item<Rigidbody2D>(5).velocity);
        var far = Item<Cube>(1);
        Trigger(pole, far, "OnTriggerStay2D");
        Assert.Equal(Vector2.zero, far.rb2d.velocity);
    }

    [Theory]
    [InlineData("Character", true)]
    [InlineData("Ball", false)]
    public void TrampolineBendsOnlyUnderItsTwoLayers(string layer, bool bends)
    {
        Load(2);
        var tramp = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Tranpoline"), items).GetComponent<TranpolineCtr>();
        var thing = new GameObject("Thing", typeof(CircleCollider2D)) { layer = LayerMask.NameToLayer(layer) };
        thing.transform.position = new Vector3(1, -0.3f, 0);
        Host.Frames(2);
        // The same thing bends the trampoline below -0.5 on the Character layer but not on the
        // Ball layer.
        Assert.Equal(bends, Heights(tramp).Min() < -0.5f);
    }

    [Fact]
    public void TrampolineAwayFromTheOriginBendsUnderWhatIsOnIt()
    {
        Load(2);
        var tramp = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Tranpoline"), items).GetComponent<TranpolineCtr>();
        tramp.transform.position = new Vector3(5, 3, 0);
        var crate = new GameObject("Crate", typeof(BoxCollider2D)) { layer = LayerMask.NameToLayer("Character_Box") };
        crate.transform.position = new Vector3(5, 2.5f, 0);
        Host.Frames(2);
        // Placed at (5, 3) with the crate 0.5 below, the trampoline bends to about -1, as it does
        // at the origin, so the heights are measured from the trampoline rather than as world y.
        Assert.InRange(Heights(tramp).Min(), -1.1f, -0.9f);
    }

    [Fact]
    public void TwoTrampolinesSpringBackEachToItsOwnHeight()
    {
        Load(2);
        var prefab = Resources.Load<GameObject>("Prefabs/Tranpoline");
        var low = UnityEngine.Object.Instantiate(prefab, items).GetComponent<TranpolineCtr>();
        var high = UnityEngine.Object.Instantiate(prefab, items).GetComponent<TranpolineCtr>();
        // Raising one trampoline's ends to y = 1 makes it settle at 1 while the other settles at
        // 0, so each keeps its own rest height.
        high.head.localPosition = new Vector3(-3, 1, 0);
        high.tail.localPosition = new Vector3(3, 1, 0);
        Host.Frames(300);
        Assert.All(Heights(low), y => Assert.Equal(0, y, 2));
        Assert.All(Heights(high), y => Assert.Equal(1, y, 2));
    }
}
