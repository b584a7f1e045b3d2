/*
 * Drives the panorama player through text scripts and checks the text it prints back. Each test
 * passes a player mode ("vr" or "web") and newline-separated commands to PlayerProcess.Run or
 * Start. The commands step frames or seconds, aim the gaze with "look", touch or press keys, set
 * or call members, and print objects. The tests then assert on the output, reading named values
 * through PlayerProcess.Value or searching the raw text. Where a later state must follow an
 * earlier one, a test searches only the output after the first match.
 */
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>The panorama viewer: gaze buttons, views, the look-down menu, screenshots.</summary>
    public class ViewerTests
    {
        [Fact]
        public void GazeFocusesAButtonAndClicksItAfterItsDelay()
        {
            // Five frames of gaze on the button must already show FOCUS. The later two seconds let
            // the click fire and switch the view.
            string output = PlayerProcess.Run("vr", "frames 2\nlook 0 -45\nframes 5\nprint view_sphere/goStereo VRButton.vrButtonState\n"
                + "seconds 2\nprint localAPI localAPI.currentView\nprint sphereSphere/left\nprint sphereSphere/bird");
            Assert.Equal("FOCUS", PlayerProcess.Value(output, "view_sphere/goStereo VRButton.vrButtonState"));
            Assert.Equal("view_stereo", PlayerProcess.Value(output, "localAPI localAPI.currentView"));
            // The mono sphere was destroyed and reads as null, so a stereo copy was made; its bird was hidden in the copy.
            Assert.Contains("left active=True", output);
            Assert.Contains("bird active=False", output);
        }

        [Fact]
        public void LookingAwayReleasesTheButtonBeforeItClicks()
        {
            // The gaze is turned away after focus but before any click, so the state drops to
            // NONE. The view is still view_sphere even after the extra two seconds.
            string output = PlayerProcess.Run("vr", "frames 2\nlook 0 -45\nframes 5\nlook 0 180\nframes 2\n"
                + "print view_sphere/goStereo VRButton.vrButtonState\nseconds 2\nprint localAPI localAPI.currentView");
            Assert.Equal("NONE", PlayerProcess.Value(output, "view_sphere/goStereo VRButton.vrButtonState"));
            Assert.Equal("view_sphere", PlayerProcess.Value(output, "localAPI localAPI.currentView"));
        }

        [Fact]
        public void HitWithoutAColliderFocusesAndClicks()
        {
            // The gaze points elsewhere, so HandleHit is called directly. This shows that a hit
            // alone, with no collider under the gaze, starts focus and leads to a click within 1.5
            // seconds.
            string output = PlayerProcess.Run("vr", "frames 2\nlook 0 90\nframes 2\ncall view_sphere/goStereo VRButton.HandleHit\nframes 1\n"
                + "print view_sphere/goStereo VRButton.vrButtonState\nseconds 1.5\nprint localAPI localAPI.currentView");
            Assert.Equal("FOCUS", PlayerProcess.Value(output, "view_sphere/goStereo VRButton.vrButtonState"));
            Assert.Equal("view_stereo", PlayerProcess.Value(output, "localAPI localAPI.currentView"));
        }

        [Fact]
        public void TapOnAGoButtonChangesTheView()
        {
            // The first call passes "oops", which the player rejects as not a Vector2. The second
            // passes the screen point 540,960 and returns True. Since the gaze is moved away
            // before the wait, the new view must come from the tap.
            string output = PlayerProcess.Run("vr", "frames 2\nseconds 1\nlook 0 -45\nframes 1\ncall VRButtonController VRButtonController.ClickButton oops\n"
                + "call VRButtonController VRButtonController.ClickButton 540,960\nlook 0 90\nseconds 2\nprint localAPI localAPI.currentView");
            Assert.Contains("[player] 'oops' is no Vector2", output);
            Assert.Contains("VRButtonController VRButtonController.ClickButton -> True", output);
            Assert.Equal("view_stereo", PlayerProcess.Value(output, "localAPI localAPI.currentView"));
        }

        [Fact]
        public void GazingIntoTheOpenCubeBuildsItsTwelveFaces()
        {
            // Three seconds of gaze on the open cube switch the view and load its faces. Both the
            // face count and a built face's texture width are checked.
            string output = PlayerProcess.Run("vr", "frames 2\nlook 0 135\nseconds 3\nprint localAPI localAPI.currentView\n"
                + "print view_openCube vrView.cubeTextures.Count\nprint cubeSphere/left/12 MeshRenderer.material.mainTexture.width");
            Assert.Equal("view_openCube", PlayerProcess.Value(output, "localAPI localAPI.currentView"));
            Assert.Equal("12", PlayerProcess.Value(output, "view_openCube vrView.cubeTextures.Count"));
            // "cubeSphere/left/12" is a child named 12, and its texture must be 16 pixels wide.
            Assert.Equal("16", PlayerProcess.Value(output, "cubeSphere/left/12 MeshRenderer.material.mainTexture.width"));
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void ANewFadeStopsTheRunningOneAndGreyFadesFromItsSetValue()
        {
            // FadeOutB starts while FadeInA is still running. SetGrey 0.5 then gives FadeGreyOut
            // its starting value.
            string output = PlayerProcess.Run("vr", "frames 2\nlook 0 135\nseconds 3\ncall localAPI SphereBuilder.FadeInA\nframes 30\n"
                + "call localAPI SphereBuilder.FadeOutB\ncall localAPI SphereBuilder.SetGrey 0.5\ncall localAPI SphereBuilder.FadeGreyOut\nframes 15\n"
                + "print localAPI SphereBuilder.greyscale\nseconds 2\nprint localAPI SphereBuilder.visibility");
            // After 15 frames greyscale must have fallen from 0.5 to a value starting with "0.2".
            // This shows the grey fade began at the set value.
            Assert.StartsWith("0.2", PlayerProcess.Value(output, "localAPI SphereBuilder.greyscale"));
            // Two seconds later visibility must read exactly 0, so the fade-out was not undone by
            // the interrupted fade-in.
            Assert.Equal("0", PlayerProcess.Value(output, "localAPI SphereBuilder.visibility"));
        }

        [Fact]
        public void PinchScalesTheTextureWithinTheZoomRange()
        {
            // The scaler is set to the decor/leaves object. The two touches start 200 pixels apart
            // (400 and 600) and spread to 240 (380 and 620).
            string output = PlayerProcess.Run("vr", "frames 2\nset \"Main Camera\" PinchZoom.textureMode true\nset \"Main Camera\" PinchZoom.scaler @decor/leaves\n"
                + "touch Stationary 400 900 Stationary 600 900\nframes 1\ntouch Moved 380 900 Moved 620 900\nframes 1\nprint decor/leaves");
            Assert.Contains("leaves active=True inHierarchy=True layer=0 position=(0.0, 0.0, 8.0) localPosition=(0.0, 0.0, 8.0) euler=(0.0, 0.0, 0.0) scale=(1.4, 1.4, 1.4)", output);
        }

        [Fact]
        public void LockedViewShowsItsHintInstead()
        {
            string output = PlayerProcess.Run("vr", "frames 2\nprint view_sphere/goCube/lockedHint\nlook 0 45\nseconds 1.5\n"
                + "print view_sphere/goCube/lockedHint\nprint localAPI localAPI.currentView");
            // The hint is active but at scale 0. Its world position (3.5, 1, 3.5) minus its local
            // (0, 1, 0) puts its parent at (3.5, 0, 3.5).
            Assert.Contains("lockedHint active=True inHierarchy=True layer=0 position=(3.5, 1.0, 3.5) localPosition=(0.0, 1.0, 0.0) euler=(0.0, 0.0, 0.0) scale=(0.0, 0.0, 0.0)", output);
            Assert.Contains("[log] locked", output);
            // Only output after the "locked" log is searched, so the hint must reach scale 1 after
            // the locked message.
            Assert.Contains("scale=(1.0, 1.0, 1.0)", output.Substring(output.IndexOf("[log] locked")));
            Assert.Equal("view_sphere", PlayerProcess.Value(output, "localAPI localAPI.currentView"));
        }

        [Fact]
        public void LookingDownOpensTheMenuAndLookingAwayClosesIt()
        {
            // The first look value tilts the gaze down by 40 degrees with no turn. The second look
            // turns 90 degrees sideways.
            string output = PlayerProcess.Run("vr", "frames 2\nlook 40 0\nseconds 1\nprint vrUI/vrUIcenter/content\n"
                + "look 0 90\nseconds 1.5\nprint vrUI/vrUIcenter/content");
            // The closed state is searched only after the open one, which proves the menu opened
            // and then closed, in that order.
            int open = output.IndexOf("content active=True");
            Assert.True(open > 0, output);
            Assert.Contains("content active=False", output.Substring(open));
        }

        [Fact]
        public void GazeButtonPulsesBackAndForth()
        {
            string output = PlayerProcess.Run("vr", "frames 2\nseconds 1\nprint view_sphere/goStereo\nseconds 1\nprint view_sphere/goStereo");
            // After one second the button must be at 1.1. Searching after that match requires a
            // later return to 1.0.
            int grown = output.IndexOf("scale=(1.1, 1.1, 1.1)");
            Assert.True(grown > 0, output);
            Assert.Contains("scale=(1.0, 1.0, 1.0)", output.Substring(grown));
        }

        [Fact]
        public void ProgressPanelTurnsTheShortWayToTheGaze()
        {
            // This runs with no warm-up frames. After one frame the panel sits at (0, 0, 4) with a
            // yaw of 270, matching the gaze.
            string output = PlayerProcess.Run("vr", "look 0 270\nframes 1\nprint vrProgress");
            Assert.Contains("vrProgress active=True inHierarchy=True layer=0 position=(0.0, 0.0, 4.0) localPosition=(0.0, 0.0, 4.0) euler=(0.0, 270.0, 0.0)", output);
        }

        [Fact]
        public void CachingACubeLoadsItsTwelveFaces()
        {
            // One second after CacheTextures, all twelve faces must be loaded and cachingReady
            // must be True.
            string output = PlayerProcess.Run("vr", "frames 2\ncall view_cube vrView.CacheTextures\nseconds 1\n"
                + "print view_cube vrView.cubeTextures.Count\nprint view_cube vrView.cachingReady");
            Assert.Equal("12", PlayerProcess.Value(output, "view_cube vrView.cubeTextures.Count"));
            Assert.Equal("True", PlayerProcess.Value(output, "view_cube vrView.cachingReady"));
        }

        [Fact]
        public void F12WritesAScreenshotOfTheAskedSize()
        {
            PlayerProcess player = PlayerProcess.Start("vr");
            // The field of view is set to 60 before F12 and read back after it. The screenshot
            // must leave the camera's setting as it was.
            string output = player.Send("frames 2\nset \"Main Camera\" Camera.fieldOfView 60\nkey F12\nframes 1\nprint \"Main Camera\" Camera.fieldOfView").Finish();
            Assert.Equal("60", PlayerProcess.Value(output, "Main Camera Camera.fieldOfView"));
            // The screenshot is written to the player's data directory, and exactly one PNG must
            // be there.
            string[] shots = Directory.GetFiles(player.Data, "*.png");
            Assert.Single(shots);
            byte[] png = File.ReadAllBytes(shots[0]);
            Assert.Equal(0x89, png[0]);
            // In a PNG, bytes 16 to 19 hold the IHDR width as a big-endian number. For 640 they
            // are 0, 0, 2, 0x80, which gives 2<<8 | 0x80 = 640.
            Assert.Equal(640, png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19]);
            Assert.Equal(360, png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23]);
        }

        [Fact]
        public void WebPlayerShowsALoadedTexture()
        {
            PlayerProcess player = PlayerProcess.Start("web");
            // This builds a file URI to sphere.jpg in the player's StreamingAssets, so
            // changeTexture can load it. Replacing the name gives a URI that does not exist.
            string url = new System.Uri(Path.Combine(player.Data, "StreamingAssets", "sphere.jpg")).AbsoluteUri;
            string output = player.Send("frames 1\ncall getTexture getTexture.changeTexture " + url + "\nframes 5\n"
                + "call getTexture getTexture.changeTexture " + url.Replace("sphere.jpg", "missing.jpg") + "\nframes 5\n"
                + "print left MeshRenderer.material.mainTexture.width\ncall getTexture getTexture.requestThumbnail\nframes 2").Finish();
            // The web player must announce readiness through an external call.
            Assert.Contains("[ExternalCall] VRPlayerReady()", output);
            // The failed second load keeps the first texture and is not reported as loaded.
            Assert.Equal("16", PlayerProcess.Value(output, "left MeshRenderer.material.mainTexture.width"));
            // Only the first, successful load may report TextureLoaded, so exactly one match is
            // required.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(output, @"\[ExternalCall\] TextureLoaded\(\)"));
            Assert.Contains("[ExternalCall] UpdateThumbnail(iVBORw0KGgo", output);
        }
    }
}
