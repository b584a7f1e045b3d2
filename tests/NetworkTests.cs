/*
 * Starts host and viewer scenes as separate players, sometimes side by side, and sends each its
 * script in steps. WaitFor on a printed line holds the next step back until the other player has
 * reached the needed state. Checks run on the output that Finish returns.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>The LAN pair: a host announces itself, a viewer lists, joins and follows it.</summary>
    public class NetworkTests
    {
        const string Join = "frames 1\nsend refresh OnClick\nseconds 2\ntree vrServerListRoot\nsend vrServerListRoot/127.0.0.1 OnClick\nseconds 1\nprint clientHead_me\nprint networkMenue\n";

        [Fact]
        public void BroadcastsNeedThePrefixAndAPortAndListAHostOnce()
        {
            string output = PlayerProcess.Run("viewer", "frames 1\n"
                + "call network MyNetControl.OnReceivedBroadcast ::ffff:127.0.0.7 OTHER:7777:box\n"
                + "call network MyNetControl.OnReceivedBroadcast ::ffff:127.0.0.8 VRVIEWER::box\n"
                + "call network MyNetControl.OnReceivedBroadcast ::ffff:127.0.0.9 VRVIEWER:7777:box\n"
                + "call network MyNetControl.OnReceivedBroadcast ::ffff:127.0.0.9 VRVIEWER:7777:box\n"
                + "frames 1\ntree vrServerListRoot");
            string list = output.Substring(output.IndexOf("vrServerListRoot ("));
            // Lines indented by exactly two spaces after the tree header are counted, and there
            // must be one.
            Assert.Single(Regex.Matches(list, "^  \\S", RegexOptions.Multiline));
            Assert.Contains("  127.0.0.9 ", list);
            Assert.Contains("get no port", output);
        }

        [Fact]
        public void ViewerJoinsFollowsTheHostAndLeavesForGood()
        {
            PlayerProcess host = PlayerProcess.Start("host").Send("look 10 30\nseconds 6\nprint clientHead_other");
            Assert.True(host.WaitFor("StartHost"), host.Output);
            PlayerProcess viewer = PlayerProcess.Start("viewer").Send(Join + "seconds 1\nprint clientHead_me myNet.headVec\nprint localAPI localAPI.currentView\n");
            // The host prints clientHead_other only after its six seconds, so the ALIGN call is
            // sent once the viewer has joined.
            Assert.True(host.WaitFor("clientHead_other active=True"), host.Output + viewer.Output);
            host.Send("call clientHead_other myNet.RpcDoOnClient ALIGN:90\nseconds 4");
            viewer.Send("seconds 2\nprint API\ncall network MyNetControl.Disconnect\nseconds 1\n"
                + "print network MyDiscovery.running\nprint refresh UIButton.isEnabled");
            string output = viewer.Finish();
            host.Finish();
            Assert.Contains("  127.0.0.1 ", output);
            Assert.Contains("clientHead_me active=True", output);
            Assert.Equal("(0.06349, 0.19445, -0.01701, 0.97871)", PlayerProcess.Value(output, "clientHead_me myNet.headVec"));
            Assert.Equal("view_sphere", PlayerProcess.Value(output, "localAPI localAPI.currentView"));
            Assert.Contains("networkMenue active=True inHierarchy=True layer=0 position=(0.0, -1000.0, 0.0) localPosition=(0.0, 0.0, 0.0) euler=(0.0, 0.0, 0.0) scale=(0.0, 0.0, 0.0)", output);
            // The host's ALIGN:90 shows on the viewer as a 90-degree turn of API about y.
            Assert.Contains("API active=True inHierarchy=True layer=0 position=(0.0, 0.0, 0.0) localPosition=(0.0, 0.0, 0.0) euler=(0.0, 90.0, 0.0)", output);
            Assert.Contains("no need for action, because manuell disconnect", output);
            // After the manual disconnect, discovery must be off and the refresh button enabled
            // again.
            Assert.Equal("False", PlayerProcess.Value(output, "network MyDiscovery.running"));
            Assert.Equal("True", PlayerProcess.Value(output, "refresh UIButton.isEnabled"));
        }

        [Fact]
        public void LostHostIsSearchedForAndJoinedAgain()
        {
            PlayerProcess first = PlayerProcess.Start("host").Send("seconds 6\nquit");
            Assert.True(first.WaitFor("StartHost"), first.Output);
            PlayerProcess viewer = PlayerProcess.Start("viewer").Send(Join);
            Assert.True(viewer.WaitFor("clientHead_me active=True"), viewer.Output);
            first.Finish();
            viewer.Send("seconds 1\nprint network MyDiscovery.running");
            // Once the first host has quit, the viewer must be searching again before the second
            // host starts.
            Assert.True(viewer.WaitFor("network MyDiscovery.running = True"), viewer.Output);
            PlayerProcess second = PlayerProcess.Start("host").Send("seconds 4");
            Assert.True(second.WaitFor("StartHost"), second.Output);
            viewer.Send("seconds 3\nprint clientHead_me");
            string output = viewer.Finish();
            second.Finish();
            Assert.Contains("clientHead_me is dead", output);
            Assert.Contains("autoreconnect", output);
            // One active line comes from the join script and one from the final print after the
            // viewer rejoins.
            Assert.Equal(2, Regex.Matches(output, "clientHead_me active=True").Count);
        }
    }
}
