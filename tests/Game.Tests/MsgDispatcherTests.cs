/*
 * Checks the dispatcher behind RegisterEvent, SendEvent and DetachEvent. Handlers registered under
 * one module and event name run newest first. Registering the same handler again adds nothing.
 * Detaching removes only that handler.
 */
using System.Collections.Generic;
using Xunit;

public class MsgDispatcherTests
{
    private class Receiver : IMsgReceiver, IMsgSender { }

    [Fact]
    public void SendReachesRegisteredHandlersNewestFirstUntilDetached()
    {
        Receiver first = new Receiver(), second = new Receiver();
        List<string> calls = new List<string>();
        System.Action<object[]> a = p => calls.Add("a" + p[0]);
        System.Action<object[]> b = p => calls.Add("b" + p[0]);
        first.RegisterEvent("TestModule", "Hit", a);
        second.RegisterEvent("TestModule", "Hit", b);
        first.RegisterEvent("TestModule", "Hit", a); // a duplicate is refused

        first.SendEvent("TestModule", "Hit", 1);
        // a was registered before b, so b1 ahead of a1 shows the newest-first order. a1 appears
        // once, so the repeated registration of a added no second call.
        Assert.Equal(new[] { "b1", "a1" }, calls);

        second.DetachEvent("TestModule", "Hit", b);
        calls.Clear();
        first.SendEvent("TestModule", "Hit", 2);
        Assert.Equal(new[] { "a2" }, calls);

        first.DetachEvent("TestModule", "Hit", a);
        calls.Clear();
        first.SendEvent("TestModule", "Hit", 3); // no handler left: logged, nothing called
        first.SendEvent("OtherModule", "Hit", 3);
        Assert.Empty(calls);
    }
}
