/*
 * Places skill devices on stages and drops single water drops at chosen points, then checks what
 * heaters, coolers, obstacles, holes, floors and switches do to the water.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DeviceTests
{
    /// <summary>
    /// Creates a drop through the cloud generator via Host.Invoke, then returns the Water closest
    /// to the point, taken to be the new one.
    /// </summary>
    static Water Drop(float x, float y)
    {
        Host.Invoke(() => GameManager.Instance.cloudGenerator.InstantiateWater(new Vector3(x, y, 0)));
        return Object.FindObjectsOfType<Water>().OrderBy(w => Vector2.Distance(w.transform.position, new Vector2(x, y))).First();
    }

    [Fact]
    public void HeaterMeltsIceEvaporatesWaterCoolerCondensesGasAndPipeShootsWater()
    {
        Play.GuestAt("Level1-4");
        Play.Do("drag HeaterButton -6,-1");
        Play.Do("drag CoolerButton -6,2");
        Play.Do("drag ChangeDirectionButton -3,1");
        var ice = Play.Find<IceBlockView>();
        Host.Run(1.2);
        Assert.Equal(10, ice.RemainingWater); // nothing works before the rain
        Play.Do("tap Cloud");
        Play.Until(() => ice.RemainingWater == 7, 5);
        Assert.True(GameObject.Find("IceModel2"));
        // The gas present before the drop is recorded, so Except below isolates the gas the heater
        // makes from this drop.
        var gas = Object.FindObjectsOfType<Gas>().ToList();
        var drop = Drop(-6, -1);
        Play.Until(() => !drop.gameObject.activeSelf && Object.FindObjectsOfType<Gas>().Length > gas.Count, 3);
        var rising = Object.FindObjectsOfType<Gas>().Except(gas).First();
        var y = rising.transform.position.y;
        Host.Run(1);
        Assert.True(rising.transform.position.y > y);
        Play.Until(() => !rising.gameObject.activeSelf, 6);
        // Passes once a drop just right of the direction changer placed at x = -3 moves right
        // faster than 1 unit per second.
        Play.Until(() => Object.FindObjectsOfType<Water>().Any(w => w.transform.position.x > -2.5f && w.transform.position.x < 0 && w.rgbd2D.velocity.x > 1), 5);
    }

    [Fact]
    public void ObstacleHoldsTheStreamUntilDraggedAway()
    {
        Play.GuestAt("Level1-3");
        Play.Do("drag ObstacleButton 3,0");
        Play.Do("tap Cloud");
        Play.Until(() => !GameObject.Find("Gear1"), 10);
        Assert.True(GameObject.Find("Gear2"));
        // Active drops resting on the obstacle at x = 3: near it and between heights 0 and 0.4.
        var resting = Object.FindObjectsOfType<Water>().Where(w => w.gameObject.activeSelf &&
            Mathf.Abs(w.transform.position.x - 3) < 0.8f && w.transform.position.y > 0 && w.transform.position.y < 0.4f).ToList();
        Assert.NotEmpty(resting);
        Play.Do("drag ObstacleSkill(Clone) 6,0");
        Play.Until(() => resting.All(w => !w.gameObject.activeSelf || w.transform.position.y < -1), 5);
    }

    [Fact]
    public void CirculatingWaterHoleFloorAndSwitchGate()
    {
        Play.GuestAt("Level2-1"); // no rain: the stage is not won while the drops fall
        var floating = Drop(6, 3);
        Play.Until(() => floating.gameObject.layer == LayerMask.NameToLayer("FloatWater"), 3);
        var inHole = Drop(7.5f, 0);
        var onFloor = Drop(5, 0);
        Play.Until(() => !inHole.gameObject.activeSelf && !onFloor.gameObject.activeSelf, 3);
        // The hole drop vanished before it fell below -4.3.
        Assert.True(inHole.transform.position.y > -4.3f);
        var sw = Play.Find<SwitchView>();
        var bar = GameObject.Find("GateBar").transform;
        Drop(-7.5f, -2.5f);
        // A drop on the switch turns it ON and the gate bar rises above 1.9; then the switch goes
        // OFF and the bar returns below 0.1.
        Play.Until(() => sw.status == SwitchView.Status.ON, 2);
        Play.Until(() => bar.localPosition.y > 1.9f, 2);
        Play.Until(() => sw.status == SwitchView.Status.OFF, 2);
        Play.Until(() => bar.localPosition.y < 0.1f, 2);
    }
}
