/*
 * Checks the map's timed decorations after a guest login, then the key-driven browsing of the 52
 * effects in the Effects scene, then the wheel that the up arrow spins and whose motion is shown
 * on a renderer.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DecorTests
{
    static Vector3 At(string name) => Host.Find(name).transform.position;

    [Fact]
    public void MapDecorationsBlinkFlySwayAndFollowAndTheEffectsSceneBrowsesEffectsAndSpinsTheWheel()
    {
        Guest.Login(Guest.Passed(1));
        Host.Frame();
        var trees = Enumerable.Range(1, 3).Select(i => Host.Find("Tree" + i).GetComponent<Animator>()).ToList();
        var sparkle = Host.Get<GameObject>(Play.Find<ActiveObjectLoop>(), "targetObj");
        var star = Host.Find("WhiteStar").GetComponent<Animator>();
        // Right after login the tree animators are off and the sparkle object is hidden; both
        // switch on within two seconds.
        Assert.True(!trees.Any(t => t.enabled) && !sparkle.activeSelf);
        Assert.Contains(star.GetInteger("random"), new[] { 0, 1, 2, 3 });
        Assert.True(star.GetCurrentAnimatorStateInfo(0).IsName("Star" + star.GetInteger("random")));
        // The Vector2 casts compare only x and y, so the beam may sit at another depth than the
        // locator.
        Assert.Equal((Vector2)At("Locator"), (Vector2)At("LocatorBeam"));
        Play.Until(() => sparkle.activeSelf, 2);
        Play.Until(() => trees.All(t => t.enabled), 2);
        Play.Until(() => At("Bird").x < 8 && At("Bird").x > -8, 3);
        // The shadow follows the bird within half a unit and keeps its z at 1.
        Assert.True(Vector2.Distance(At("Bird"), At("BirdShadow")) < 0.5f && At("BirdShadow").z == 1);
        Play.Until(() => !sparkle.activeSelf, 2);

        // Z and X browse the 52 effects (one shown at a time), C plays the shown one again.
        Play.Do("scene Effects");
        Play.Scene("Effects");
        Play.Until(() => Guest.Shows("1:Spin") && Host.Find("Spin(Clone)").GetComponent<Animation>().playing != null, 1);
        Play.Do("key X");
        var drift = Host.Find("Drift(Clone)").transform;
        Assert.True(Guest.Shows("2:Drift") && !Host.Find("Spin(Clone)") && drift.position.z < 0);
        Play.Do("key Z");
        // Browsing wraps: from effect 2, two presses of Z give 1 and then 52.
        Play.Do("key Z");
        Assert.True(Guest.Shows("52:Liquid") && Host.Find("Liquid(Clone)").transform.childCount == 10);
        Play.Do("key Z");
        Play.Do("key C");
        var swirl = Host.Find("Swirl(Clone)").transform;
        // Replaying with C still leaves a single effect alive, not a second one beside the first.
        Assert.Single(Object.FindObjectsOfType<csDestroyEffect>());
        Play.Until(() => swirl.localEulerAngles.z > 10, 1);

        // Up spins the wheel, its motion shown on the renderer that the sorter put in front.
        var wheel = Host.Find("Wheel").GetComponent<Rigidbody>();
        var motion = Host.Find("MotionVectors").GetComponent<Renderer>();
        Host.Key(KeyCode.UpArrow, true);
        Play.Until(() => wheel.angularVelocity.x < -5, 2);
        Host.Key(KeyCode.UpArrow, false);
        Host.Frame();
        Assert.True(motion.material.GetFloat(Shader.PropertyToID("_MotionAmount")) > 0.05f && motion.sortingOrder == 1 && wheel.transform.eulerAngles != Vector3.zero);
    }
}
