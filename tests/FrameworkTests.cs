using Game;
using UnityEngine;
using Xunit;

public class FrameworkTests : GameTest
{
    [Fact]
    public void DelayDoActionRunsOnlyOnceItsDelayHasPassed()
    {
        int runs = 0;
        CoroutineController.Instance.DelayDoAction(0.5f, () => runs++);
        Host.Seconds(0.4f);
        Assert.Equal(0, runs);
        Host.Seconds(0.2f);
        Assert.Equal(1, runs);
        Host.Seconds(1f);
        Assert.Equal(1, runs);
    }
}
