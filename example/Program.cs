// The host's part: builds a scene in code, runs its frames and plays what Unity's assets and the
// player would. The tests use ExampleScene too.
using System;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public static class ExampleScene
{
    // The player stands at the origin; its child 1 is the aim point.
    public static GameManager Game() {
        // Empties the static scene and sets time back to 0, so each call, whether from Main or a
        // test, starts from nothing.
        EngineLoop.NewScene();
        // The object is active, so AddComponent runs GameManager's Awake at once and
        // GameManager.instance points at this new manager; Start waits for the first frame.
        var game = new GameObject("GameManager").AddComponent<GameManager>();
        game.uiMan = game.gameObject.AddComponent<UIManager>();
        game.activePlayer = new GameObject("Player") { tag = "Player" };
        game.activePlayer.AddComponent<CapsuleCollider>().radius = 1;
        // The order of these two calls fixes the child indexes: Body is child 0 and AimPoint child
        // 1, the one the robot test expects as its target.
        Child(game.activePlayer, "Body");
        Child(game.activePlayer, "AimPoint");
        game.enemySpawnPoints = new GameObject("EnemySpawnPoints").transform;
        // These become children 0, 1 and 2 of the spawn points, in this order; the robot test
        // compares the robot's waypoint list against them in the same order.
        foreach (var point in new[] { new Vector3(0, 0, -10), new Vector3(60, 0, 60), new Vector3(-60, 0, 60) }) {
            Child(game.enemySpawnPoints.gameObject, "WayPoint", point);
        }
        return game;
    }

    public static EnemyFireGrounded1 Gunner(Vector3 position) {
        var body = new GameObject("Gunner");
        body.transform.position = position;
        body.AddComponent<Animator>();
        body.AddComponent<AudioSource>();
        body.AddComponent<CapsuleCollider>();
        body.AddComponent<bl_MiniMapItem>();
        // Built active, so each behaviour's Awake runs inside its AddComponent call, before the
        // fields below are set; Start sees them all at the first frame.
        var gunner = body.AddComponent<EnemyFireGrounded1>();
        // The assignment gives both the gunner's health and the slider 100, so the bar starts
        // full.
        gunner.Slider = Canvas(body, gunner.enemyHealth = 100);
        gunner.mainCanvas = gunner.Slider.gameObject;
        // The muzzle sits one unit ahead of the body along +z.
        gunner.bulletSpawnLocation = Child(body, "Muzzle", position + Vector3.forward);
        gunner.bullet = new GameObject("Bullet");
        gunner.blast = new GameObject("Blast");
        gunner.ragdollDummy = new GameObject("Ragdoll").transform;
        gunner.gunSound = new AudioClip();
        gunner.fireRate = gunner.fireRateSound = 0.5f;
        gunner.maxRange = 400;
        gunner.damageValue = 5;
        gunner.killPoint = 10;
        return gunner;
    }

    // Built inactive, so that its scripts find each other in OnEnable.
    public static EnemyRobotShooter Robot(Vector3 position) {
        var body = new GameObject("Robot");
        body.SetActive(false);
        body.transform.position = position;
        body.AddComponent<NavMeshAgent>();
        body.AddComponent<Animator>();
        body.AddComponent<EnemyRobotMover>();
        var robot = body.AddComponent<EnemyRobotShooter>();
        var health = body.AddComponent<EnemyFireGroundedRobot>();
        var sphere = body.AddComponent<SphereCollider>();
        sphere.isTrigger = true;
        sphere.radius = 35;
        // The trigger sphere starts switched off; the patrol test finds it on by 3.1 s.
        sphere.enabled = false;
        body.AddComponent<Rigidbody>().isKinematic = true;
        body.AddComponent<AudioSource>();
        body.AddComponent<bl_MiniMapItem>();
        health.healthSlider = Canvas(body, health.enemyHealth = 200);
        health.mainCanvas = health.healthSlider.gameObject;
        health.ragdollDummy = new GameObject("RobotRagdoll").transform;
        health.destroyPoints = 20;
        robot.isWalker = true;
        robot.bulletParticle = new GameObject("BulletParticle");
        robot.bulletSpawnPoint = Child(body, "Muzzle", position + Vector3.forward);
        robot.gunSound = new AudioClip();
        // Activation wakes the body's own behaviours one by one in the order added, Awake then
        // OnEnable for each, with every field above already set.
        body.SetActive(true);
        return robot;
    }

    static Slider Canvas(GameObject body, float health) {
        var slider = Child(body, "Canvas", body.transform.position).gameObject.AddComponent<Slider>();
        // maxValue is set before value because the setter clamps to the range, whose maximum
        // starts at 1: in the other order 100 would be stored as 1.
        slider.maxValue = health;
        slider.value = health;
        return slider;
    }

    static Transform Child(GameObject parent, string name, Vector3 position = default) {
        var child = new GameObject(name).transform;
        // The parent is set first so that the position below is taken as a world position and
        // turned into a local one.
        child.parent = parent.transform;
        child.position = position;
        return child;
    }
}

public static class Program
{
    public static void Main() {
        var game = ExampleScene.Game();
        var gunner = ExampleScene.Gunner(new Vector3(0, 0, 15));
        var robot = ExampleScene.Robot(new Vector3(0, 0, 70));
        var robotHealth = robot.GetComponent<EnemyFireGroundedRobot>();
        var robotAnimator = robot.GetComponent<Animator>();
        var gunnerAnimator = gunner.GetComponent<Animator>();
        for (int second = 1; second <= 30; second++) {
            // One second is 50 frames of 0.02 s.
            EngineLoop.Run(1);
            // The gunner's look-around clip pauses its fire for 2 s.
            if (second == 3) gunner.gameObject.SendMessage("StopAnimation1");
            // The robot's shoot clip; the player shoots back, then knocks it out.
            if (robotAnimator.GetBool("Shoot")) {
                robot.gameObject.SendMessage("EnemyShoot");
                // The robot's 200 health drops by 50 on each of its first two shoot clips, to 150
                // and then 100; from the third clip on it is knocked out instead.
                if (robotHealth.enemyHealth > 100) robotHealth.ReduceEnemyHealth(50); else robot.DisableThings();
            }
            // From second 5 the gunner loses 25 a second: 75, 50, 25, then 0 at second 8, after
            // which the check stops further calls.
            if (second >= 5 && gunner.enemyHealth > 0) gunner.ReduceEnemy(25);
            string gunnerState = gunner.enemyHealth <= 0 ? "dead" : gunnerAnimator.GetBool("Shoot") ? "shooting" : "waiting";
            // The first matching test wins, so a dead robot prints dead even if its animator still
            // has Shoot set.
            string robotState = robotHealth.dead ? "dead" : robotAnimator.GetBool("Shoot") ? "shooting"
                : robot.isTarget ? "hunting" : robotAnimator.GetBool("StartWalk") ? "patrolling" : "waiting";
            // The ,2 ,3 and ,4 widths right-align the numbers and ,-8 left-aligns the gunner's
            // state, so the columns line up every second.
            Console.WriteLine($"{second,2} s  player {game.playerHealth,3}  kills {game.uiMan.killScore,2}  gunner {gunner.enemyHealth,3} {gunnerState,-8}  " +
                $"robot {robotHealth.enemyHealth,4} {robotState} at z {robot.transform.position.z:0.0}");
        }
    }
}
