// Does the engine's part for the two scripts: builds the scene as a scene file would, then runs
// the stand-in's frames with the input read from standard input, one command a line.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

public static class Program
{
    /// <summary>
    /// The ground is the stand-in physics' plane y = 0. The camera looks straight down on it from
    /// above the origin, so screen pixel (X, Y) lies over the ground point (X - 20, 0, Y - 20).
    /// </summary>
    public static (PlayerController player, EnemyController enemy) BuildScene(bool keyMode)
    {
        Engine.NewScene();
        var camera = new GameObject();
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0f, 10f, 0f);
        camera.transform.rotation = Quaternion.Euler(new Vector3(90f, 0f, 0f));

        var player = new GameObject();
        player.transform.position = new Vector3(0f, 0f, -12f);
        player.AddComponent<NavMeshAgent>().speed = 8f;
        player.AddComponent<Animator>();
        var playerController = player.AddComponent<PlayerController>();
        if (keyMode)
        {
            Engine.SetSerializedField(playerController, "ControllerType", PlayerController.ControllType.Key);
        }

        var enemy = new GameObject();
        enemy.AddComponent<NavMeshAgent>().speed = 1f;
        var animator = enemy.AddComponent<Animator>();
        animator.triggerStates["WALK"] = "Walk";
        animator.triggerStates["RUN"] = "Run";
        animator.triggerStates["ATTACK"] = "Attack";
        var enemyController = enemy.AddComponent<EnemyController>();
        Engine.SetSerializedField(enemyController, "Player", player.transform);
        Engine.SetSerializedField(enemyController, "PatrolRoot", new[] { Waypoint(-5f, 5f), Waypoint(5f, 5f), Waypoint(0f, -5f) });
        return (playerController, enemyController);
    }

    private static Transform Waypoint(float x, float z)
    {
        var waypoint = new GameObject().transform;
        waypoint.position = new Vector3(x, 0f, z);
        return waypoint;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// One frame in which the left button goes down at screen pixel (x, y).
    /// </summary>
    public static void Click(float x, float y)
    {
        Input.mousePosition = new Vector3(x, y, 0f);
        Input.buttonsDown.Add(0);
        Engine.Frame();
    }

    public static void Main(string[] args)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        var (player, enemy) = BuildScene(args.Contains("Key"));
        var playerAnimator = player.GetComponent<Animator>();
        var enemyAnimator = enemy.GetComponent<Animator>();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (words.FirstOrDefault())
            {
                case "click":
                    Click(float.Parse(words[1]), float.Parse(words[2]));
                    break;
                case "key":
                    var key = Enum.Parse<KeyCode>(words[1] + "Arrow");
                    Input.keysHeld.Add(key);
                    Frames(int.Parse(words[2]));
                    Input.keysHeld.Remove(key);
                    break;
                case "wait":
                    Frames(int.Parse(words[1]));
                    break;
                default:
                    Console.WriteLine("commands: click X Y | key Up|Down|Left|Right N | wait N");
                    continue;
            }
            var state = enemyAnimator.GetCurrentAnimatorStateInfo(0);
            Console.WriteLine($"player {player.transform.position} yaw {player.transform.rotation.eulerAngles.y:F1}"
                + $" SPEED {playerAnimator.GetFloat("SPEED"):F2} | enemy {enemy.transform.position}"
                + $" speed {enemy.GetComponent<NavMeshAgent>().speed:F2} {enemyAnimator.triggerStates.Values.FirstOrDefault(state.IsName)}"
                + $" {state.normalizedTime:F2}");
        }
    }
}
