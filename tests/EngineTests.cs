/*
 * Checks timed behaviour of scene components by creating bare GameObjects and moving simulated
 * time forward with Engine.Advance, then reading colour, collider or object state between steps.
 * Each test builds its own objects; the disco test first points Engine.PrefabProvider at
 * placeholder prefabs.
 */
using UnityEngine;
using Xunit;

public class EngineTests : TestWorld
{
    [Fact]
    public void DiscoLayerStartsTintingTheLightThreeSecondsAfterStart()
    {
        var light = new GameObject("Light").AddComponent<Light>();
        light.color = Color.white;
        // The layer takes its ball from the host's placeholder prefabs.
        Engine.PrefabProvider = Placeholders.Make;
        new GameObject("DiscoLayer").AddComponent<DiscoLayer>();

        // The 2.5 and 1.5 second steps straddle the three-second start: the light is still white
        // at 2.5 s and changed by 4 s.
        Engine.Advance(2.5f);
        Assert.Equal(Color.white, light.color);

        Engine.Advance(1.5f);
        Assert.NotEqual(Color.white, light.color);
    }

    [Fact]
    public void ObjectDestroyerRemovesTheColliderBeforeTheObject()
    {
        var go = new GameObject("Crate");
        var box = go.AddComponent<BoxCollider>();
        go.AddComponent<ObjectDestroyer>();

        // At 3.2 s only the collider is gone. Unity's overloaded == reports a destroyed object as
        // null, which is how both checks tell destroyed from alive.
        Engine.Advance(3.2f);
        Assert.True(box == null);
        Assert.False(go == null);

        Engine.Advance(1f);
        Assert.True(go == null);
    }

    [Fact]
    public void AnActionThatSchedulesItselfAgainCanStillBeCancelled()
    {
        var handler = new GameObject("Handler").AddComponent<Handler>();
        int runs = 0;
        System.Action tick = null;
        tick = () => { runs++; handler.InvokeScaled(tick, 1f); };
        handler.InvokeScaled(tick, 1f);

        Engine.Advance(1.5f);
        Assert.Equal(1, runs);
        Assert.True(handler.IsInvoked(tick));

        handler.CancelInvoke(tick);
        Engine.Advance(2f);
        Assert.Equal(1, runs);
    }
}
