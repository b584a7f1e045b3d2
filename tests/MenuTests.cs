/*
 * Runs the menu scene as a separate player process, feeds each test's script on standard input and
 * checks what it prints. A print with only a path gives a status line with active flags and pose,
 * which is matched with Contains. A print with Component.member gives a "path Component.member =
 * value" line, which PlayerProcess.Value reads. Tests that take a folder from NewData reuse it
 * across runs or read its PlayerPrefs.json afterwards.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>The 2D menu: swipes, device choice, entering the viewer, deep links.</summary>
    public class MenuTests
    {
        /// <summary>
        /// Four touch phases with one frame after each. The first coordinate goes 900, 700, 500, a
        /// 400-pixel drag to the left; the snap-back test ends at 700 after only 200.
        /// </summary>
        const string Swipe = "touch Began 900 1000\nframes 1\ntouch Moved 700 1000\nframes 1\ntouch Moved 500 1000\nframes 1\ntouch Ended 500 1000\nframes 1\n";
        /// <summary>
        /// The post's JSON follows this prefix URL-escaped, and the theory rows pass it already
        /// escaped.
        /// </summary>
        const string DeepLinkPrefix = "lordato://com.teldafen.lordato?post=";

        [Fact]
        public void SwipeLeftSlidesToTheNextPanel()
        {
            string output = PlayerProcess.Run("menu", "frames 30\n" + Swipe + "seconds 1\n"
                + "print 2D_UI MenuSystem.currentPanel\nprint panels/panel_Gallery\n"
                + "print 2D_UI/bubbleRoot/bubble1 UISprite.color\nprint 2D_UI/bubbleRoot/bubble0 UISprite.color");
            Assert.Equal("panel_About", PlayerProcess.Value(output, "2D_UI MenuSystem.currentPanel"));
            Assert.Contains("panel_Gallery active=False", output);
            // The page dots follow the panel: bubble1 must turn pure green and bubble0 go back to
            // white, printed as RGBA with three decimals.
            Assert.Equal("RGBA(0.000, 1.000, 0.000, 1.000)", PlayerProcess.Value(output, "2D_UI/bubbleRoot/bubble1 UISprite.color"));
            Assert.Equal("RGBA(1.000, 1.000, 1.000, 1.000)", PlayerProcess.Value(output, "2D_UI/bubbleRoot/bubble0 UISprite.color"));
        }

        [Theory]
        [InlineData("Ended")]
        [InlineData("Canceled")]
        public void ShortDragSnapsBack(string phase)
        {
            // panel_Gallery is printed after the Moved phase and before the touch ends, so its x
            // of -200 shows it follows the 200-pixel drag; a second after release it must be back
            // at 0.
            string output = PlayerProcess.Run("menu", "frames 30\ntouch Began 900 1000\nframes 1\ntouch Moved 700 1000\nframes 1\n"
                + "print panels/panel_Gallery\ntouch " + phase + " 700 1000\nframes 1\nseconds 1\n"
                + "print 2D_UI MenuSystem.currentPanel\nprint panels/panel_Gallery");
            Assert.Contains("panel_Gallery active=True inHierarchy=True layer=0 position=(-200.0", output);
            Assert.Equal("panel_Gallery", PlayerProcess.Value(output, "2D_UI MenuSystem.currentPanel"));
            Assert.Contains("panel_Gallery active=True inHierarchy=True layer=0 position=(0.0", output);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void ChosenDeviceIsKeptForTheNextStart()
        {
            // Both runs share this folder, so the second start reads what the first one saved; the
            // first run's output is not checked.
            string data = PlayerProcess.NewData();
            PlayerProcess.Run("menu", "frames 2\nset 2D_UI/devices/singlecam UIToggle.value true\nframes 1", data);
            string output = PlayerProcess.Run("menu", "frames 2\nprint 2D_UI/devices/singlecam UIToggle.value\nprint 2D_UI MyDeviceSettings.device", data);
            Assert.Equal("True", PlayerProcess.Value(output, "2D_UI/devices/singlecam UIToggle.value"));
            Assert.Equal("singlecam", PlayerProcess.Value(output, "2D_UI MyDeviceSettings.device"));
        }

        [Theory]
        [InlineData("cardboard", "True")]
        [InlineData("singlecam", "False")]
        public void TurningToLandscapeOpensTheViewer(string device, string vr)
        {
            string output = PlayerProcess.Run("menu", "frames 2\nset 2D_UI/devices/" + device + " UIToggle.value true\n"
                + "call 2D_UI MyCardboard.openViewer\nframes 30\norientation LandscapeLeft\nseconds 1\n"
                + "print API API.vrState\nprint localAPI localAPI.currentView");
            // Both devices must reach view_sphere, but VR is on only for cardboard.
            Assert.Equal(vr, PlayerProcess.Value(output, "API API.vrState"));
            Assert.Equal("view_sphere", PlayerProcess.Value(output, "localAPI localAPI.currentView"));
        }

        [Theory]
        [InlineData("2", "%7B%22id%22%3A2%2C%22meta%22%3A%7B%22tags%22%3A%5B%22a%22%5D%7D%7D", "2")]
        [InlineData("3", "%7B%22id%22%3A3%7D", "1")]
        public void DeepLinkOpensThePostsViewOnceUnlessItIsLocked(string post, string json, string shown)
        {
            string link = DeepLinkPrefix + json;
            // The same link is sent twice one frame apart: the second must log same hash, and the
            // single regex match means the post is explored once.
            string output = PlayerProcess.Run("menu", "frames 2\nsend 2D_UI/FullscreenMessage/ok OnClick\n"
                + "deeplink " + link + "\nframes 1\ndeeplink " + link + "\nseconds 6\nprint localAPI localAPI.currentView.id");
            Assert.Contains("[log] same hash", output);
            Assert.Equal(shown, PlayerProcess.Value(output, "localAPI localAPI.currentView.id"));
            Assert.Single(Regex.Matches(output, "explore post: " + post));
            // A locked log is expected exactly when the view id differs from the post: row 3 stays
            // at view 1 and logs locked, while row 2 reaches view 2 without it.
            Assert.Equal(post != shown, output.Contains("[log] locked"));
        }

        [Fact]
        public void MalformedDeepLinkIsLoggedAndBuildsNoPost()
        {
            string output = PlayerProcess.Run("menu", "frames 2\nsend 2D_UI/FullscreenMessage/ok OnClick\n"
                + "deeplink " + DeepLinkPrefix + "%7Bid%3A\nseconds 6\nprint localAPI localAPI.currentView.id");
            Assert.Contains("[error] no valid json", output);
            // Escaped text that is not valid JSON must log an error and leave the view id at 1.
            Assert.Equal("1", PlayerProcess.Value(output, "localAPI localAPI.currentView.id"));
        }

        [Fact]
        public void EntryOpensThePopUpAndADropEntersTheViewer()
        {
            string data = PlayerProcess.NewData();
            // The folder is passed so that PlayerPrefs.json can be read after the run to find the
            // device saved by the drop on checkSinglecam.
            string output = PlayerProcess.Run("menu", "frames 2\nsend panels/panel_Gallery/entry OnClick\nseconds 1\n"
                + "print panels/panel_PopUp\nprint panels/panel_PopUp panelConfiguration.onAir\n"
                + "send panels/panel_PopUp/checkSinglecam OnDrop\nseconds 4\nprint API API.vrState\nprint localAPI localAPI.currentView", data);
            Assert.Contains("panel_PopUp active=True inHierarchy=True layer=0 position=(0.0, 0.0, 0.0) localPosition=(0.0, 0.0, 0.0) euler=(0.0, 0.0, 0.0) scale=(1.0, 1.0, 1.0)", output);
            Assert.Equal("True", PlayerProcess.Value(output, "panels/panel_PopUp panelConfiguration.onAir"));
            Assert.Equal("False", PlayerProcess.Value(output, "API API.vrState"));
            Assert.Equal("view_sphere", PlayerProcess.Value(output, "localAPI localAPI.currentView"));
            Assert.Contains("\"myDevice\":\"singlecam\"", File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")));
        }

        [Fact]
        public void LinkOpensAfterItsDelay()
        {
            string output = PlayerProcess.Run("menu", "frames 2\nsend 2D_UI/studioLink OnClick\nframes 29\nprint 2D_UI/studioLink wwwClick.clickDelay\nframes 2\n");
            int printed = output.IndexOf("wwwClick.clickDelay");
            int opened = output.IndexOf("[OpenURL] http://www.studio.example");
            // The URL line must come after the delay print, which follows 29 frames. A missing
            // delay line makes printed -1 and fails, and a missing URL line makes opened -1 and
            // fails.
            Assert.True(opened > printed && printed > 0, output);
        }

        [Fact]
        public void ServerToggleStartsHostingAndIsRemembered()
        {
            string data = PlayerProcess.NewData();
            PlayerProcess menu = PlayerProcess.Start("menu", data).Send("frames 2\nsend 2D_UI/serverToggle OnClick\nframes 2\nprint SimNetworkManager(Clone) SimNetworkManager.running\nseconds 5");
            Assert.True(menu.WaitFor("StartHost"), menu.Output);
            string list = PlayerProcess.Run("viewer", "frames 1\nsend refresh OnClick\nseconds 2\ntree vrServerListRoot");
            string first = menu.Finish();
            Assert.Contains("  127.0.0.1 ", list);
            Assert.Equal("True", PlayerProcess.Value(first, "SimNetworkManager(Clone) SimNetworkManager.running"));
            // A second run on the same data must show the toggle green from saved state, and its
            // click must leave the saved server value at 0.
            string second = PlayerProcess.Run("menu", "frames 2\nprint 2D_UI/serverToggle UIButton.defaultColor\nsend 2D_UI/serverToggle OnClick\nframes 1", data);
            Assert.Equal("RGBA(0.000, 1.000, 0.000, 1.000)", PlayerProcess.Value(second, "2D_UI/serverToggle UIButton.defaultColor"));
            Assert.Contains("\"server\":0", File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")));
        }
    }
}
