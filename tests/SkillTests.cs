/*
 * Places, refunds and selects skills on stage 3 through drag commands. Amount reads a skill's
 * counter text, and DragSkill drags that skill's button to a world point. Placed lists every
 * SkillSelector in the scene, so placed skills are found by component, not by name.
 */
using System.Collections.Generic;
using System.Linq;
using NorriLix;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SkillTests
{
    static string Amount(string skill) => GameObject.Find(skill + "Amount").GetComponent<Text>().text;
    static void DragSkill(string skill, float x, float y) => Play.Do($"drag {skill}Button {x},{y}");
    static List<SkillSelector> Placed => Object.FindObjectsOfType<SkillSelector>().ToList();

    [Fact]
    public void SkillsArePlacedRefundedAndSelected()
    {
        Play.GuestAt("Level1-3");
        Assert.Equal(new[] { "1", "1", "1", "0" }, new[] { "Obstacle", "ChangeDirection", "Heater", "Cooler" }.Select(Amount));
        DragSkill("Heater", 3, -2); // onto a gear: refused
        // A refused drop keeps the count at 1 and creates no SkillSelector.
        Assert.Equal("1", Amount("Heater"));
        Assert.Empty(Placed);
        var bar = GameObject.Find("StarBar").GetComponent<Slider>().value;
        DragSkill("Obstacle", -2, 1); // empty space
        DragSkill("Heater", 0, 3.5f); // onto the cloud, an allowed tag
        Assert.Equal(new[] { "0", "0" }, new[] { "Heater", "Obstacle" }.Select(Amount));
        Assert.Equal(2, Placed.Count);
        // The two placements cost star score: the bar ends 0.09 to 0.13 below its value before the
        // first one.
        Assert.InRange(GameObject.Find("StarBar").GetComponent<Slider>().value, bar - 0.13f, bar - 0.09f);
        var heater = Placed.Single(p => p.GetComponent<Heater>());
        var obstacle = Placed.Single(p => p.GetComponent<Obstacle>());
        // The most recently placed skill, the heater, is the active one.
        Assert.True(heater.IsActive);
        Assert.False(obstacle.IsActive);
        Play.Do("drag ObstacleSkill(Clone) 2,1"); // dragging selects it and moves it by velocity
        Host.Run(0.3);
        Assert.InRange(obstacle.transform.position.x, 1.4f, 2.5f);
        Assert.True(obstacle.IsActive);
        Assert.False(heater.IsActive);
        // While the obstacle is selected its body is kinematic with every constraint frozen. After
        // more time, its ghost body settles within 0.3 of it.
        Assert.Equal(RigidbodyType2D.Kinematic, obstacle.GetComponent<Rigidbody2D>().bodyType);
        Assert.Equal(RigidbodyConstraints2D.FreezeAll, obstacle.GetComponent<Rigidbody2D>().constraints);
        Host.Run(0.5);
        Assert.InRange(Vector2.Distance(obstacle.GetComponent<ObstacleView>().GhostRigidbody.transform.position, obstacle.transform.position), 0, 0.3f);
    }
}
