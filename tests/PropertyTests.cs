/*
 * Checks that Property<int> calls its listeners on every set, repeated values included, until each
 * is removed by its owner or by its handler.
 */
using System.Collections.Generic;
using Xunit;

public class PropertyTests
{
    [Fact]
    public void ListenersHearEachSetUntilRemovedByOwnerOrHandler()
    {
        Property<int> property = new Property<int>();
        List<string> heard = new List<string>();
        object owner = new object();
        System.Action<int> byHandler = v => heard.Add("h" + v);
        property.AddEvent(v => heard.Add("o" + v), owner);
        // AddEventAndFire also calls the handler at once with the current value 0, which gives
        // "h0".
        property.AddEventAndFire(byHandler);

        property.Value = 1;
        property.Value = 1;
        property.RemoveEvent(owner);
        property.Value = 2;
        property.RemoveEvent(byHandler);
        property.Value = 3;

        Assert.Equal(new[] { "h0", "o1", "h1", "o1", "h1", "h2" }, heard);
    }
}
