/*
 * A fresh launch reaches Title at 60 frames per second, clears a notification scheduled before it
 * and shows the Guest option.
 */
using NorriLix;
using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void BootSetsUpServicesAndLoadsTitle()
    {
        Device.LocalNotifications.Schedule("old", "t", "m", 60);
        Play.NewGame();
        Play.Scene("Title");
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Empty(Device.LocalNotifications.Pending);
        Assert.Contains("Guest", Host.Texts());
    }
}
