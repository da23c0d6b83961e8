/*
 * Checks the ground gunner in a scene from ExampleScene, driving it only through EngineLoop.Run
 * and direct calls, and reads the result from the player's health, bullet clones, played sounds,
 * animator flags and kill score. Clones, which RobotTests also uses, counts the live objects that
 * Instantiate made from a named original. Each test builds its own scene, since ExampleScene.Game
 * empties the shared static lists, and the assembly attribute stops tests from running at the same
 * time over that state.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The stand-in's scene is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GunnerTests
{
    public static int Clones(string name) => EngineLoop.objects.Count(o => o.name == name + "(Clone)");

    [Fact]
    public void GunnerWithThePlayerInRangeShootsThroughTheGameManager() {
        var game = ExampleScene.Game();
        var gunner = ExampleScene.Gunner(new Vector3(0, 0, 15));
        // 2.1 s is 105 frames; each of the two hits costs damageValue 5, leaving 100 − 10 = 90.
        EngineLoop.Run(2.1f);
        // Two shots, two fireRate periods apart.
        Assert.Equal(90, game.playerHealth);
        Assert.Equal(2, Clones("Bullet"));
        Assert.Equal(2, gunner.GetComponent<AudioSource>().played.Count);
        Assert.True(gunner.GetComponent<Animator>().GetBool("Shoot"));
        // A forward z below −0.99 means the gunner has turned from +z to face the player at the
        // origin.
        Assert.True(gunner.transform.forward.z < -0.99f);
    }

    [Fact]
    public void GunnerHoldsFireOutOfRangeHurtsNobodyBehindAWallAndStopsAtGameOver() {
        var game = ExampleScene.Game();
        var animator = ExampleScene.Gunner(new Vector3(0, 0, 15)).GetComponent<Animator>();
        var player = game.activePlayer.transform;
        // The player is now 25 units from the gunner instead of 15.
        player.position = new Vector3(0, 0, 40);
        EngineLoop.Run(2f);
        Assert.False(animator.GetBool("Shoot"));
        Assert.Equal(0, Clones("Bullet"));

        player.position = new Vector3(0, 0, 0);
        var wall = new GameObject("Wall");
        wall.transform.position = new Vector3(0, 0, 7);
        // A radius-1 collider at z 7 stands on the line from the gunner at 15 to the player at 0:
        // bullets still appear, but no damage reaches the player.
        wall.AddComponent<CapsuleCollider>().radius = 1;
        EngineLoop.Run(2f);
        Assert.Equal(2, Clones("Bullet"));
        Assert.Equal(100, game.playerHealth);

        Object.Destroy(wall);
        // 5 is exactly one shot of 5 damage, so the next hit brings health to 0 and sets gameOver.
        game.playerHealth = 5;
        EngineLoop.Run(2f);
        Assert.True(game.gameOver);
        int shots = Clones("Bullet");
        // Three more seconds add no bullet clone once the game is over.
        EngineLoop.Run(3f);
        Assert.False(animator.GetBool("Shoot"));
        Assert.Equal(shots, Clones("Bullet"));
    }

    [Fact]
    public void GunnerDiesOnceCountingItsPointsAndClearsAway() {
        var game = ExampleScene.Game();
        var gunner = ExampleScene.Gunner(new Vector3(0, 0, 15));
        var mesh = gunner.gameObject.AddComponent<SkinnedMeshRenderer>();
        gunner.meshToDisable = new[] { mesh };
        var animator = gunner.GetComponent<Animator>();
        // Five frames run first, so the gunner's Start has already run.
        EngineLoop.Run(0.1f);
        gunner.ReduceEnemy(40);
        Assert.Equal(60, gunner.Slider.value);
        Assert.False(animator.GetBool("Dead"));

        gunner.ReduceEnemy(60);
        // The second 60 lands after death; the kill score staying at 10 shows the points are
        // counted only once.
        gunner.ReduceEnemy(60);
        Assert.True(animator.GetBool("Dead"));
        Assert.False(gunner.GetComponent<CapsuleCollider>().enabled);
        Assert.Equal(10, game.uiMan.killScore);
        Assert.False(mesh.enabled);
        Assert.True(gunner.GetComponent<bl_MiniMapItem>().hidden);
        Assert.False(gunner.mainCanvas.activeSelf);
        Assert.Equal(1, Clones("Ragdoll"));
        Assert.Equal(1, Clones("Blast"));

        EngineLoop.Run(1.1f);
        Assert.Equal(0, Clones("Blast"));
        // Blast is gone within 1.1 s and Ragdoll within another 4; the gunner itself outlives both
        // and is gone one second later.
        EngineLoop.Run(4f);
        Assert.Equal(0, Clones("Ragdoll"));
        Assert.True(gunner.gameObject);
        EngineLoop.Run(1f);
        Assert.False(gunner.gameObject);
    }
}
