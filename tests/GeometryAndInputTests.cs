/*
 * Checks the geometry helpers against hand-worked values and checks that ear clipping covers an
 * outline with the expected triangles. It also tests two input paths: the controller mapper
 * reports a confirm press on its first frame only, and the input manager sums its enabled control
 * schemes under a clamp. The input tests drive a virtual pad that is attached through InControl's
 * device manager, on the fresh engine state that GameTest sets up.
 */
using System.Linq;
using InControl;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class GeometryAndInputTests : GameTest
    {
        [Fact]
        public void UtilWrapsIntersectsSnapsAndFollowsTheBezierEnds()
        {
            // Mod keeps the result in 0..3 for a divisor of 4, unlike C#'s % operator, which gives
            // -1 for -1 % 4.
            Assert.Equal(3, Util.Mod(-1, 4));
            Assert.Equal(0, Util.Mod(4, 4));
            Assert.Equal(new Vector2(1, 1), Util.Intersect(new Vector2(0, 1), new Vector2(1, 0), new Vector2(1, 0), new Vector2(0, 1)));
            Assert.Equal(new Vector2(1, 0), Util.Intersect(new Vector2(0, 0), new Vector2(1, 0), new Vector2(2, 0), new Vector2(1, 0)));
            Assert.Equal(0.25f, Util.SnapTo(0.37f, 0.25f));
            Vector2 s = new Vector2(0, 0), st = new Vector2(0, 1), et = new Vector2(1, 1), e = new Vector2(1, 0);
            Assert.Equal(s, Util.Bezier3(s, st, et, e, 0f));
            Assert.Equal(e, Util.Bezier3(s, st, et, e, 1f));
            // For a cubic Bezier at t = 0.5 the point is (s + 3·st + 3·et + e) / 8, so x = (0 + 0
            // + 3 + 1) / 8 = 0.5 and y = (0 + 3 + 3 + 0) / 8 = 0.75.
            Assert.Equal(new Vector2(0.5f, 0.75f), Util.Bezier3(s, st, et, e, 0.5f));
            Expandaball.Path path = new Expandaball.Path();
            Assert.Equal(0, path.InsertPoint(Vector3.one));
            Assert.Equal(1, path.Length);
        }

        [Fact]
        public void EarClippingCoversAConcaveOutlineExactly()
        {
            // An L shape: six corners, one of them reflex, area 3.
            Vector2[] outline = { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 1), new Vector2(1, 1), new Vector2(1, 2), new Vector2(0, 2) };
            Polygon.EarClipping(new Polygon(outline), out Vector2[] verts, out int[] tris);
            // A simple polygon with n corners is cut into n − 2 triangles, here 4, and each
            // triangle takes three indices.
            Assert.Equal(12, tris.Length);
            float area = 0f;
            for (int i = 0; i < tris.Length; i += 3)
            {
                Vector2 a = verts[tris[i]], b = verts[tris[i + 1]], c = verts[tris[i + 2]];
                area += Mathf.Abs(Util.Cross(b - a, c - a)) / 2f;
                Vector2 centre = (a + b + c) / 3f;
                // The notch is the square from (1,1) to (2,2), and a triangle lying in it would
                // have its centre there.
                Assert.False(centre.x > 1f && centre.y > 1f, "a triangle lies in the notch");
            }
            // The summed areas must equal 2·2 − 1·1 = 3 to three decimal places, so no region is
            // left out or covered twice.
            Assert.Equal(3f, area, 3);

            // A round outline of 150 points gives 148 triangles.
            Vector2[] circle = Enumerable.Range(0, 150).Select(i => new Vector2(Mathf.Cos(i * Mathf.PI / 75f), Mathf.Sin(i * Mathf.PI / 75f))).ToArray();
            Polygon.EarClipping(new Polygon(circle), out verts, out tris);
            Assert.Equal(148 * 3, tris.Length);
        }

        [Fact]
        public void ConfirmIsReportedOnTheFirstFrameOfAPressOnly()
        {
            InputDevice pad = new InputDevice("Pad");
            InControl.InputManager.AttachDevice(pad);
            InControl.InputManager.SetActiveDevice(pad);
            // The mapper keeps its last frame in statics: two frames make its reading fresh.
            Engine.Frame();
            // The result of this call is dropped, because the call only brings the mapper's stored
            // frame up to date.
            ControllerInputMapper.GetConfirmButtonDown();
            Engine.Frame();
            Assert.False(ControllerInputMapper.GetConfirmButtonDown());
            pad.Action1.SetValue(1f);
            Engine.Frame();
            Assert.True(ControllerInputMapper.GetConfirmButtonDown());
            Engine.Frame();
            Assert.False(ControllerInputMapper.GetConfirmButtonDown());
            pad.Action1.SetValue(0f);
            UnityEngine.Input.SetKey(KeyCode.Escape, true);
            Engine.Frame();
            Assert.True(ControllerInputMapper.GetCancelButtonDown());
        }

        [Fact]
        public void InputSumsOnlyEnabledSchemesAndClampsTheTorque()
        {
            // Two schemes reading the same pad: each gives the stick's value.
            GameObject go = new GameObject("Input");
            go.SetActive(false);
            StandardControlScheme a = go.AddComponent<StandardControlScheme>();
            go.AddComponent<StandardControlScheme>();
            iO.InputManager input = go.AddComponent<iO.InputManager>();
            go.SetActive(true);
            InputDevice pad = new InputDevice("Pad");
            InControl.InputManager.AttachDevice(pad);
            InControl.InputManager.SetActiveDevice(pad);
            pad.Direction.SetValue(-0.25f, 0f);
            // Both schemes read the stick's -0.25, which gives -0.5 in all; disabling one scheme
            // leaves only the other's share.
            Assert.Equal(-0.5f, input.GetTorqueAxis());
            a.enabled = false;
            Assert.Equal(-0.25f, input.GetTorqueAxis());
            a.enabled = true;
            pad.Direction.SetValue(-1f, 0f);
            // Two full pushes add up to -2, which the manager clamps to -1.
            Assert.Equal(-1f, input.GetTorqueAxis());
        }
    }
}
