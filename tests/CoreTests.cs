using UnityEngine;
using Xunit;

public class CoreTests : SceneTest
{
    [Fact]
    public void SmoothFollow2EasesBehindItsTarget()
    {
        Transform target = new GameObject("Target").transform;
        target.position = new Vector3(0, 0, 10);
        SmoothFollow2 follow = Add<SmoothFollow2>("Camera");
        follow.target = target;
        Engine.Run(3);
        Assert.True(Vector3.Distance(follow.transform.position, new Vector3(0, 3, 7)) < 0.01f);
        Assert.True(Vector3.Angle(follow.transform.forward, target.position - follow.transform.position) < 1f);
    }
}
