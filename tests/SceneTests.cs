/*
 * Builds a new Scene for each test, loads it into the engine and drives it with "run", "key",
 * "set", "click" and "mouse" commands through scene.Run. Assertions then read the scene's objects,
 * the recorded Graphics.blits and the RenderTexture temporary count. Draw and Shots step
 * Engine.Frame directly. The timings fit 50 frames to a second: a 0.5 s fire delay spaces shots 25
 * or 26 frames apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in and the scripts' statics are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test for each thing the scene does, through the scene as the start builds it.
public class SceneTests
{
    private readonly Scene scene = new Scene();

    public SceneTests()
    {
        // The hotkey flag is static and keeps its value from the previous test, so it is reset
        // before loading; the start-up test expects it false until the fade ends.
        UIManager.b_enableHotkeys = false;
        Engine.Load(scene.Build);
    }

    private void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            // A non-empty answer is an error message, like the closed-panel one checked in the
            // bloom test.
            Assert.Equal("", scene.Run(line));
        }
    }

    private string Label(string name) => scene.sliders[name].valueDisplay.text;

    [Fact]
    public void StartUpFadesClearTheMaskThenTurnOnHotkeysThenFadeTheText()
    {
        // The switch comes between 30 and 31 runs, which is why the other tests open with "run
        // 31".
        Run("run 30");
        Assert.False(UIManager.b_enableHotkeys);
        Assert.True(scene.fadeMask.gameObject.activeSelf);
        Run("run 1");
        Assert.True(UIManager.b_enableHotkeys);
        Assert.False(scene.fadeMask.gameObject.activeSelf);
        Run("run 95");
        Assert.Equal(1f, scene.tutorialText.color.a);
        Run("run 50");
        Assert.InRange(scene.tutorialText.color.a, 0f, 0.05f);
    }

    [Fact]
    public void BloomPanelSetsTheEffectAndViewModes()
    {
        Run("run 31", "key Q");
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        // The expected values show the panel rounding: 0.456 to 0.46, 7.6 to 8 iterations, 0.56 to
        // 0.6.
        Run("run 10", "set threshold 0.456", "set blurIterations 7.6", "set uiScale 0.56", "set viewMode 2", "run 1");
        Assert.Equal(1f, scene.bloomPanel.alpha);
        Assert.Equal(0.46f, scene.bloom.threshold);
        Assert.Equal("0.46", Label("threshold"));
        Assert.Equal(8, scene.bloom.iterations);
        Assert.Equal(0.6f, scene.fountainPanel.transform.localScale.x);
        // View mode 2 ends in pass 5; Alpha2 gives pass 4, the pass Draw gets from view mode 1.
        Assert.Equal(5, Graphics.blits.Last().pass);
        Run("key Alpha2");
        Assert.Equal(4, Graphics.blits.Last().pass);
        Run("key E", "click bloomDefaults", "click bloomX", "run 10");
        Assert.Equal(1f, scene.bloom.threshold);
        Assert.Equal("0.7", Label("uiScale"));
        Assert.Equal(0f, scene.bloomPanel.alpha);
        Assert.Equal("threshold cannot be reached: its panel is closed", scene.Run("set threshold 2"));
        // The fountain panel keeps the cursor free until it closes too.
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Run("click fountainX");
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    // The bloom chain on a 16x8 source.
    private List<string> Draw(int iterations, int viewMode = 0)
    {
        scene.bloom.iterations = iterations;
        scene.bloom.ChangeViewMode(viewMode);
        scene.player.playerCamera.targetTexture = new RenderTexture(16, 8, 0);
        Engine.Frame();
        // Every temporary taken during the frame must be released by its end.
        Assert.Equal(0, RenderTexture.inUse);
        Assert.Equal(0.5f, Graphics.blits.Last().material.GetFloat("_Knee"));
        // Blits at the default pass -1 are left out; each entry reads source size, destination
        // size, pass.
        return Graphics.blits.Where(b => b.pass >= 0).Select(b => $"{b.source.width}x{b.source.height} {b.destination.width}x{b.destination.height} {b.pass}").ToList();
    }

    [Fact]
    public void BloomHalvesDownAndAddsBackUpWithinTheSourceSize()
    {
        // Two iterations halve 16x8 to 8x4 and 4x2 (passes 0, 1), come back up to 8x4 (pass 2) and
        // combine at full size (pass 3); 20 iterations draw the same, so for this source the
        // halving stops at 4x2.
        Assert.Equal(new[] { "16x8 8x4 0", "8x4 4x2 1", "4x2 8x4 2", "16x8 16x8 3" }, Draw(2));
        Assert.Equal(Draw(2), Draw(20));
        Assert.Equal(1f, Graphics.blits.Last().material.GetFloat("_Intensity"));
        Assert.Equal(new[] { "16x8 16x8 4" }, Draw(0, 1));
        Assert.Equal(0f, Graphics.blits.Last().material.GetFloat("_Intensity"));
        Assert.Equal("16x8 16x8 5", Draw(1, 2).Last());
        scene.bloom.attenuationDistanceScale = 0.5f;
        Engine.Frame();
        // A scale of 0.5 is expected to put the depth camera's far plane at 50.
        Assert.Equal(50f, scene.depthCamera.farClipPlane);
    }

    // Each new projectile, with the frame it was first seen in and its velocity then.
    private List<(int frame, GameObject projectile, Vector3 velocity)> Shots(int frames)
    {
        // Rigidbodies already present seed the set, and HashSet.Add is true only for a new one, so
        // each projectile is recorded once, in the frame it first appears.
        HashSet<Rigidbody> seen = new HashSet<Rigidbody>(UnityEngine.Object.FindObjectsOfType<Rigidbody>());
        List<(int, GameObject, Vector3)> shots = new List<(int, GameObject, Vector3)>();
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame();
            shots.AddRange(UnityEngine.Object.FindObjectsOfType<Rigidbody>().Where(seen.Add).Select(r => (i, r.gameObject, r.velocity)));
        }
        return shots;
    }

    [Fact]
    public void FountainPanelSetsTheShooterWhichFiresAlongTheAngle()
    {
        // Spread 0 keeps the direction fixed so the velocity can be checked against the 60 degree
        // angle.
        Run("run 31", "key E", "set shoot false", "set fireDelay 0.5", "set speed 12.34", "set spread 0", "set angle 60");
        Assert.Equal(12.3f, scene.shooter.speed);
        Assert.Equal("12.3", Label("speed"));
        Assert.Empty(Shots(50));
        Run("set shoot true");
        List<(int frame, GameObject projectile, Vector3 velocity)> shots = Shots(110);
        Assert.Equal(4, shots.Count);
        Assert.All(shots.Skip(1).Zip(shots, (b, a) => b.frame - a.frame), gap => Assert.InRange(gap, 25, 26));
        Vector3 velocity = shots[0].velocity;
        Assert.Equal(12.3f * MathF.Sin(60f * Mathf.Deg2Rad), velocity.y, 3);
        Assert.Equal(12.3f, velocity.magnitude, 3);
        Run("click fountainDefaults");
        Assert.Equal(0.2f, scene.shooter.fireDelay);
        Assert.Equal("5", Label("angle"));
        // The default 0.2 s delay is 10 frames, so 12 frames must hold a shot.
        Assert.NotEmpty(Shots(12));
    }

    [Fact]
    public void ProjectileLeavingTheBandFreezesSplashesOnceAndGoes()
    {
        // A negative angle aims downward, since 60 gives a positive y velocity.
        Run("run 31", "key E", "set shoot false", "run 150", "set spread 0", "set angle -60");
        int splashes() => UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.gameObject.name == "Splash(Clone)");
        int before = splashes();
        Run("set shoot true");
        GameObject projectile = null;
        while (projectile == null)
        {
            projectile = Shots(1).Select(shot => shot.projectile).FirstOrDefault();
        }
        Run("set shoot false");
        // The projectile counts as frozen once its body turns kinematic.
        while (!projectile.GetComponent<Rigidbody>().isKinematic)
        {
            Engine.Frame();
        }
        Assert.False(projectile.GetComponent<Light>().enabled);
        Assert.False(projectile.GetComponent<ParticleSystem>().isPlaying);
        // The splash comes within 23 more frames while the projectile still exists; 3 frames later
        // it is gone.
        Run("run 23");
        Assert.Equal(before + 1, splashes());
        Assert.True(projectile != null);
        Run("run 3");
        Assert.True(projectile == null);
    }

    [Fact]
    public void WalkingRunningJumpingLookingAndPushing()
    {
        Run("run 31", "key W 10");
        // Ten frames of W reach z = 1.5; ten more with LeftShift add 2.3 and push the box to a z
        // speed of 2.
        Assert.Equal(1.5f, scene.player.transform.position.z, 3);
        Run("key W+LeftShift 10");
        Assert.Equal(3.8f, scene.player.transform.position.z, 3);
        Assert.Equal(2f, scene.box.velocity.z, 2);
        Run("key Space", "run 25");
        float y = scene.player.transform.position.y;
        Assert.True(y > 1f);
        Run("key Space");
        // A second Space in the air gives no new lift: y is lower than before it.
        Assert.True(scene.player.transform.position.y < y);
        Run("run 50");
        Assert.Equal(0f, scene.player.transform.position.y);
        // A mouse move of 10 turns the body 20 degrees; -40 in y leaves the camera pitched at 45.
        Run("mouse 10 -40");
        Assert.Equal(20f, scene.player.transform.rotation.eulerAngles.y, 3);
        Assert.Equal(45f, scene.playerCamera.localRotation.eulerAngles.x, 3);
    }

    [Fact]
    public void EscapeMenuOpensClosesResumesAndQuits()
    {
        // Escape with the bloom panel open leaves the menu closed but the panel not interactable;
        // only the next Escape opens the menu.
        Run("run 31", "key Q", "key Escape");
        Assert.False(scene.menu.activeSelf);
        Assert.False(scene.bloomPanel.interactable);
        Run("key Escape");
        Assert.True(scene.menu.activeSelf);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.False(UIManager.b_enableHotkeys);
        Run("key Escape");
        Assert.False(scene.menu.activeSelf);
        Assert.True(UIManager.b_enableHotkeys);
        Run("key Escape", "click resume", "key Q");
        Assert.False(scene.menu.activeSelf);
        Assert.True(scene.bloomPanel.interactable);
        Run("key Escape", "key Escape", "click quit");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void CameraModeSwitchesToTheAnimatorAndBack()
    {
        // Camera mode resets the pitch to 0 despite the mouse move.
        Run("run 31", "mouse 10 -10", "key P");
        Assert.False(scene.player.enabled);
        Assert.True(scene.animator.enabled);
        Assert.Equal(0f, scene.playerCamera.localRotation.eulerAngles.x);
        Run("key P");
        Assert.True(scene.player.enabled);
        Assert.False(scene.animator.enabled);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void BackspaceReloadsTheScene()
    {
        Run("run 31", "key W 10");
        FPSController before = scene.player;
        Run("key Backspace");
        // The old controller should compare equal to null once the reload has destroyed it.
        Assert.True(before == null);
        Assert.Equal(0f, scene.player.transform.position.z);
        Assert.Equal(1f, scene.fadeMask.color.a);
    }

    [Fact]
    public void OrbitCirclesTheTargetAt80DegreesASecond()
    {
        // Fifty frames are one second, leaving the orbiter 2 units from (-5, 2, 5) at -80 degrees
        // in the x-z plane; no "run 31" is needed, since it moves during the fade.
        Run("run 50");
        Vector3 offset = scene.orbiter.position - new Vector3(-5f, 2f, 5f);
        Assert.Equal(2f, offset.magnitude, 3);
        Assert.Equal(-80f, MathF.Atan2(offset.z, offset.x) * Mathf.Rad2Deg, 2);
    }
}
