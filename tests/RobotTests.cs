/*
 * Checks the walking robot: patrol over the spawn points, hunting a player that enters its trigger
 * sphere, its shoot clip, its death when its health runs out, and its knock-out. Scene builds a
 * fresh game with the robot on the z axis at a chosen distance from the player at the origin. Each
 * test then advances time with EngineLoop.Run, moving the player or calling the robot's methods in
 * between, and reads the robot's parts through fields such as eFG, eRM, agent and wayPoint.
 */
using UnityEngine;
using Xunit;
using static GunnerTests;

public class RobotTests
{
    static (GameManager, EnemyRobotShooter, Animator) Scene(float z) {
        var game = ExampleScene.Game();
        var robot = ExampleScene.Robot(new Vector3(0, 0, z));
        return (game, robot, robot.GetComponent<Animator>());
    }

    [Fact]
    public void RobotPatrolsTheSpawnPointsAndChangesWaypointNearOne() {
        var (game, robot, animator) = Scene(40);
        // At 500 units away the player is far outside the sphere's radius of 35 plus the player's
        // 1, so only the patrol drives the robot.
        game.activePlayer.transform.position = new Vector3(0, 0, -500);
        var sphere = robot.GetComponent<SphereCollider>();
        var points = game.enemySpawnPoints;
        // 3.1 s is 155 frames.
        EngineLoop.Run(3.1f);
        Assert.Equal(new[] { points.GetChild(0), points.GetChild(1), points.GetChild(2) }, robot.wayPoint.wP);
        Assert.True(sphere.enabled && animator.GetBool("StartWalk"));
        Assert.Equal(2.5f, robot.agent.speed);
        // The first destination is waypoint 0 at z −10, 50 units from the robot's start at z 40.
        Assert.Equal(points.GetChild(0).position, robot.agent.destination);

        // The sphere is switched on once only; at 12 s the robot is within 30 units of its waypoint.
        sphere.enabled = false;
        // From here on GameManager holds no player at all.
        game.activePlayer = null;
        // Getting within 30 units means closing at least 20 of those 50, which takes 8 s of
        // walking at 2.5 units a second.
        EngineLoop.Run(9f);
        Assert.False(sphere.enabled);
        Assert.True(Vector3.Distance(robot.transform.position, points.GetChild(0).position) < 30);
        Assert.Contains(robot.agent.destination, new[] { points.GetChild(1).position, points.GetChild(2).position });
    }

    [Fact]
    public void RobotHuntsThePlayerThatEntersItsSphereThenStopsAndShootsUnlessElectrocutedOrGameOver() {
        var (game, robot, animator) = Scene(60);
        var player = game.activePlayer.transform;
        player.position = new Vector3(0, 0, 500);
        var sphere = robot.GetComponent<SphereCollider>();
        EngineLoop.Run(3.1f);
        // The player steps into the sphere behind the robot, which walks on to its waypoint.
        player.position = robot.transform.position + new Vector3(0, 0, 34);
        // 34 units is less than 35 + 1, so the trigger pass sends OnTriggerEnter in the next
        // frame.
        EngineLoop.Run(0.1f);
        // Child 1 is the aim point that ExampleScene put under the player.
        Assert.Same(player.GetChild(1), robot.playerTarget);
        // Its forward now points along +z, at the player behind it.
        Assert.True(robot.transform.forward.z > 0.99f);

        EngineLoop.Run(2.9f);
        // While hunting, the speed is 8 and the destination is the player's place.
        Assert.Equal(8, robot.agent.speed);
        Assert.Equal(player.position, robot.agent.destination);
        Assert.True(animator.GetBool("StartWalk") && !animator.GetBool("Shoot") && sphere.enabled);
        Assert.Equal(1, animator.GetFloat("Move"));

        EngineLoop.Run(3f);
        Assert.True(robot.agent.isStopped && animator.GetBool("Shoot") && !sphere.enabled);
        Assert.Equal(0, animator.GetFloat("Move"));

        // With this animator flag set, Shoot is off after 3 s, and it is back 3 s after the flag
        // is cleared.
        animator.SetBool("Electricuted", true);
        EngineLoop.Run(3f);
        Assert.False(animator.GetBool("Shoot"));
        animator.SetBool("Electricuted", false);
        EngineLoop.Run(3f);
        Assert.True(animator.GetBool("Shoot"));

        // 100 damage takes the player's 100 health to 0 and sets gameOver; within 0.1 s the robot
        // stops shooting and drops its target.
        game.ReducePlayerHealth(100, robot.transform, false);
        EngineLoop.Run(0.1f);
        Assert.False(animator.GetBool("Shoot") || robot.isTarget);
    }

    [Fact]
    public void RobotShootClipFiresUntilTheRobotIsDead() {
        var (_, robot, _) = Scene(20);
        var played = robot.GetComponent<AudioSource>().played;
        EngineLoop.Run(0.1f);
        // One shoot clip makes one bullet clone at the muzzle and plays the gun sound once.
        robot.gameObject.SendMessage("EnemyShoot");
        var bullet = Assert.Single(EngineLoop.objects, o => o.name == "BulletParticle(Clone)");
        Assert.Equal(robot.bulletSpawnPoint.position, bullet.transform.position);
        Assert.Same(robot.gunSound, Assert.Single(played));

        // 200 damage empties its 200 health, so the next clip makes no bullet and plays no sound.
        robot.eFG.ReduceEnemyHealth(200);
        robot.gameObject.SendMessage("EnemyShoot");
        Assert.Equal(1, Clones("BulletParticle"));
        Assert.Single(played);
    }

    [Fact]
    public void RobotHuntsWhenHitAndDiesOnce() {
        var (game, robot, animator) = Scene(60);
        // The robot is put under a parent so the test can see that death unparents it.
        robot.transform.parent = new GameObject("Enemies").transform;
        var minimap = robot.GetComponent<bl_MiniMapItem>();
        EngineLoop.Run(0.1f);
        robot.eFG.ReduceEnemyHealth(50);
        // 200 − 50 = 150 shows on the bar, and being hit is enough on its own to make the robot
        // hunt.
        Assert.Equal(150, robot.eFG.healthSlider.value);
        Assert.True(robot.isTarget);

        robot.eFG.ReduceEnemyHealth(150);
        // The first call takes 150 to 0; the extra 50 leaves health at 0 and the kill points
        // counted once, 20 in all.
        robot.eFG.ReduceEnemyHealth(50);
        Assert.Equal(0, robot.eFG.enemyHealth);
        Assert.False(robot.eFG.mainCanvas.activeSelf || robot.gameObject.activeSelf);
        Assert.Null(robot.transform.parent);
        Assert.True(minimap.removed && minimap.hidden);
        Assert.True(!animator.GetBool("Shoot") && animator.GetBool("Dead"));
        Assert.False(robot.eRM.enabled || robot.agent.enabled);
        Assert.Equal(20, game.uiMan.killScore);
        var ragdoll = Assert.Single(EngineLoop.objects, o => o.name == "RobotRagdoll(Clone)");
        Assert.Equal(robot.transform.position, ragdoll.transform.position);

        // The inactive robot is still destroyed, because the destroy list ignores activity: its
        // ragdoll goes within 2.8 s and the body within 0.3 s more.
        EngineLoop.Run(2.8f);
        Assert.Equal(0, Clones("RobotRagdoll"));
        Assert.True(robot.gameObject);
        EngineLoop.Run(0.3f);
        Assert.False(robot.gameObject);
    }

    [Fact]
    public void KnockedOutRobotIsThrownBackAndKilled() {
        var (game, robot, _) = Scene(60);
        var body = robot.GetComponent<Rigidbody>();
        EngineLoop.Run(0.1f);
        // Knocks the robot out directly, without its health running out.
        robot.DisableThings();
        Assert.False(robot.agent.enabled || body.isKinematic);
        // Facing +z, back is -z and up is +y.
        Assert.True(Vector3.Distance(new Vector3(0, 5, -5), body.velocity) < 1e-4f);
        Assert.True(robot.eFG.dead);
        Assert.Equal(20, game.uiMan.killScore);
    }
}
