/*
 * Checks the two scripts end to end. Each test builds the click-mode scene with Program.BuildScene
 * and drives it with the example's frame helpers or with Engine.Frame directly. It then asserts on
 * transforms, on the animators and on the enemy's agent. The enemy's private routine and reason
 * fields are read and written by reflection. The scene and the input live in static state, and
 * BuildScene's call to Engine.NewScene is what resets them between tests and whenever a test
 * rebuilds the scene in key mode.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using static Program;
using RoutineType = EnemyController.RoutineType;

/// <summary>
/// Each test runs the example's scene on the stand-in's frames, as the example does.
/// </summary>
public class JobTests
{
    private static readonly Vector3 kWaypoint0 = new Vector3(-5f, 0f, 5f);
    private static readonly Vector3 kWaypoint1 = new Vector3(5f, 0f, 5f);
    private static readonly Vector3 kWaypoint2 = new Vector3(0f, 0f, -5f);

    private PlayerController m_player;
    private EnemyController m_enemy;

    /// <summary>
    /// xUnit creates a new instance for each test, so every test starts from a fresh scene with the
    /// player at (0, 0, -12) and the enemy at the origin.
    /// </summary>
    public JobTests() => (m_player, m_enemy) = BuildScene(false);

    private Transform Player => m_player.transform;
    private Transform Enemy => m_enemy.transform;
    private NavMeshAgent EnemyAgent => m_enemy.GetComponent<NavMeshAgent>();
    private AnimatorStateInfo EnemyState => m_enemy.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
    private float PlayerSpeedParameter => m_player.GetComponent<Animator>().GetFloat("SPEED");

    private static FieldInfo EnemyField(string name) =>
        typeof(EnemyController).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);

    private RoutineType Routine => (RoutineType)EnemyField("m_routine").GetValue(m_enemy);

    /// <summary>
    /// Lets the enemy patrol for a second, then puts the player 3 units in front of it.
    /// </summary>
    private void PutPlayerInFront()
    {
        Frames(60);
        Player.position = Enemy.position + Enemy.forward * 3f;
    }

    private void RunUntil(RoutineType routine)
    {
        // Gives up after 120 frames even if the routine never arrives, so the caller's assertions
        // fail instead of the loop hanging.
        for (int i = 0; i < 120 && Routine != routine; i++)
        {
            Engine.Frame();
        }
    }

    [Fact]
    public void ClickWalksThePlayerToTheGroundPointUnderIt()
    {
        // Pixel (25, 10) lies over the ground point (5, 0, -10). From (0, 0, -12) that is about
        // 5.39 units, which at speed 8 (0.133 a frame) takes about 41 frames, well within the 61
        // that follow.
        Click(25f, 10f);
        Frames(1);
        Assert.True(PlayerSpeedParameter > 0f);
        Frames(60);
        Assert.Equal(0f, Vector3.Distance(Player.position, new Vector3(5f, 0f, -10f)), 3);
        Assert.Equal(0f, PlayerSpeedParameter);
    }

    [Fact]
    public void ArrowKeysTurnThePlayerAndMoveItAlongItsFacing()
    {
        (m_player, m_enemy) = BuildScene(true);
        // Held keys persist across frames until removed, because Engine.Frame clears only
        // buttonsDown. The expected end point is 5 units along +x and 5 along -z from the start,
        // facing yaw 0.
        foreach (var (key, frames) in new[] { (KeyCode.RightArrow, 30), (KeyCode.UpArrow, 60), (KeyCode.LeftArrow, 30), (KeyCode.DownArrow, 60) })
        {
            Input.keysHeld.Add(key);
            Frames(frames);
            Input.keysHeld.Remove(key);
        }
        Assert.Equal(0f, Vector3.Distance(Player.position, new Vector3(5f, 0f, -17f)), 3);
        Assert.Equal(0f, Player.rotation.eulerAngles.y, 3);
    }

    [Fact]
    public void EachModeIgnoresTheOtherModesInput()
    {
        Input.keysHeld.Add(KeyCode.UpArrow);
        Input.keysHeld.Add(KeyCode.RightArrow);
        Frames(30);
        Assert.Equal(new Vector3(0f, 0f, -12f), Player.position);
        Assert.Equal(0f, Player.rotation.eulerAngles.y);

        (m_player, m_enemy) = BuildScene(true);
        // BuildScene emptied keysHeld through Engine.NewScene, so only the click acts here. After
        // 29 more frames the key-mode player must still stand exactly at its start.
        Click(25f, 10f);
        Frames(29);
        Assert.Equal(new Vector3(0f, 0f, -12f), Player.position);
    }

    [Fact]
    public void PatrolWalksTheWaypointsInOrderFiringWalkOnEach()
    {
        var visited = new List<Vector3>();
        // If each waypoint is reached before the next is set, the fourth destination comes after
        // about 29.4 units of walking (7.07 + 11.18 + 11.18) at 1 unit a second. That is some 1770
        // frames, inside the 3000 cap.
        for (int i = 0; i < 3000 && visited.Count < 4; i++)
        {
            Engine.Frame();
            if (visited.Count == 0 || !visited[^1].Equals(EnemyAgent.destination))
            {
                visited.Add(EnemyAgent.destination);
                // A trigger resets the clip time to 0, and the animators then play one deltaTime
                // in the same frame. So a Walk entered this frame shows a time of at most 1/60.
                Assert.True(EnemyState.IsName("Walk") && EnemyState.normalizedTime <= Time.deltaTime);
            }
        }
        Assert.Equal(new[] { kWaypoint1, kWaypoint2, kWaypoint0, kWaypoint1 }, visited);
    }

    [Fact]
    public void PlayerInFrontIsChasedAtRunSpeed()
    {
        PutPlayerInFront();
        Frames(10);
        Assert.Equal(RoutineType.Chase, Routine);
        Assert.True(EnemyState.IsName("Run"));
        Assert.Equal(4f, EnemyAgent.speed);
        // At 4 units a second, ten frames close at most about 0.67 of the 3 units between them.
        Assert.True(Vector3.Distance(Enemy.position, Player.position) < 2.6f);
    }

    [Fact]
    public void PlayerAsNearButBehindTheEnemyIsNotSeen()
    {
        Frames(60);
        Player.position = Enemy.position - Enemy.forward * 3f;
        Frames(10);
        Assert.Equal(RoutineType.Patrol, Routine);
    }

    [Fact]
    public void PlayerInSightAtTheStartIsChasedFromTheFirstFrame()
    {
        // The enemy starts at the origin with zero Euler angles, so its forward is +z and this
        // point is 3 units straight ahead of it before any frame runs.
        Player.position = new Vector3(0f, 0f, 3f);
        Engine.Frame();
        Assert.Equal(RoutineType.Chase, Routine);
    }

    [Fact]
    public void AttackFacesThePlayerAndSwingsAgainOnceTheClipHasPlayed()
    {
        PutPlayerInFront();
        RunUntil(RoutineType.Attack);
        Assert.True(EnemyState.IsName("Attack"));
        Assert.True(Vector3.Angle(Player.position - Enemy.position, Enemy.forward) < 1f);

        // Once the enemy stands where the player stood, the player steps aside but stays in
        // range: the next swing turns the enemy to it.
        Frames(20);
        // Yaw 90 maps a flat direction (x, 0, z) to (z, 0, -x), so this moves the player half a
        // unit sideways to the enemy's facing.
        Player.position += Quaternion.Euler(new Vector3(0f, 90f, 0f)) * Enemy.forward * 0.5f;
        float lastTime = 0f;
        // The loop ends when the clip time drops, which only a new trigger does, or after 90
        // frames. A one-second clip lasts 60 frames, so a repeat swing shows up within the cap.
        for (int i = 0; i < 90 && EnemyState.normalizedTime >= lastTime; i++)
        {
            lastTime = EnemyState.normalizedTime;
            Engine.Frame();
        }
        Assert.True(EnemyState.IsName("Attack") && EnemyState.normalizedTime < lastTime);
        Assert.True(Vector3.Angle(Player.position - Enemy.position, Enemy.forward) < 1f);
    }

    [Fact]
    public void EnemyChasesAgainOutOfRangeAndPatrolsFromTheNearestWaypointOnceThePlayerIsFar()
    {
        PutPlayerInFront();
        RunUntil(RoutineType.Attack);
        Player.position = kWaypoint2;
        Frames(1);
        Assert.Equal(RoutineType.Chase, Routine);
        Assert.True(EnemyState.IsName("Run"));

        // Chasing toward the player has brought the enemy nearest the third waypoint.
        Frames(59);
        Player.position = new Vector3(0f, 0f, -16f);
        Frames(2);
        Assert.Equal(RoutineType.Patrol, Routine);
        Assert.True(EnemyState.IsName("Walk"));
        Assert.Equal(1f, EnemyAgent.speed);
        Assert.Equal(kWaypoint2, EnemyAgent.destination);
    }

    [Fact]
    public void ChangeRoutineTakesOnlyTheListedTransitions()
    {
        // One frame runs Start before any Update, so whatever Start sets up is in place before the
        // fields are overwritten.
        Engine.Frame();
        var reasonType = typeof(EnemyController).GetNestedType("ReasonForChange", BindingFlags.NonPublic);
        foreach (var (from, reason, to) in new[]
        {
            (RoutineType.Patrol, "Near", RoutineType.Chase), (RoutineType.Patrol, "Far", RoutineType.Patrol),
            (RoutineType.Chase, "Far", RoutineType.Patrol), (RoutineType.Chase, "Near", RoutineType.Attack),
            (RoutineType.Chase, "Damage", RoutineType.Chase), (RoutineType.Attack, "Far", RoutineType.Chase),
            (RoutineType.Attack, "Near", RoutineType.Attack)
        })
        {
            EnemyField("m_routine").SetValue(m_enemy, from);
            // ReasonForChange is private, so the value is parsed by name against the nested type
            // and stored boxed.
            EnemyField("m_reasonForChange").SetValue(m_enemy, Enum.Parse(reasonType, reason));
            Assert.Equal(to, m_enemy.ChangeRoutine());
        }
    }
}
