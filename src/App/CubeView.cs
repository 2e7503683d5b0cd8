/*
 * Renders a 54-sticker cube in a WPF Viewport3D from per-sticker brushes, and animates one face
 * turn at a time. Build groups sticker indices by their cubie position in Geo.Pos and draws a dark
 * body plus coloured stickers for each cubie. Given a face axis, it puts that face's cubies in a
 * separate layer group. Show swaps in a static scene; AnimateMove rotates the layer and keeps
 * IsAnimating true until the animation completes. The camera orbits the origin at a fixed
 * distance, set by yaw and pitch in degrees.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using RubiksSolver.Core;

namespace RubiksSolver.App;

public sealed class CubeView
{
    private readonly Viewport3D _viewport;
    private readonly ModelVisual3D _cubeVisual = new();
    private readonly PerspectiveCamera _camera = new() { FieldOfView = 38 };
    private double _yaw = 32, _pitch = 28;
    private bool _animating;
    public bool IsAnimating => _animating;
    private static readonly Brush BodyBrush = new SolidColorBrush(Color.FromRgb(18, 18, 20));

    public CubeView(Viewport3D viewport)
    {
        _viewport = viewport;
        _viewport.Camera = _camera;
        var lights = new Model3DGroup();
        lights.Children.Add(new AmbientLight(Color.FromRgb(170, 170, 170)));
        lights.Children.Add(new DirectionalLight(Color.FromRgb(110, 110, 110), new Vector3D(-0.4, -1, -0.7)));
        lights.Children.Add(new DirectionalLight(Color.FromRgb(50, 50, 50), new Vector3D(0.6, 0.3, -1)));
        _viewport.Children.Add(new ModelVisual3D { Content = lights });
        _viewport.Children.Add(_cubeVisual);
        UpdateCamera();
    }

    public void Orbit(double dYaw, double dPitch)
    {
        // Pitch is clamped to ±80 degrees, so the camera never reaches a pole, where the look
        // direction would run parallel to the (0,1,0) up vector.
        _yaw += dYaw; _pitch = Math.Max(-80, Math.Min(80, _pitch + dPitch));
        UpdateCamera();
    }

    public void ResetView() { _yaw = 32; _pitch = 28; UpdateCamera(); }

    private void UpdateCamera()
    {
        // Spherical coordinates: yaw 0 and pitch 0 put the camera at (0, 0, 9.5), on the +Z axis,
        // looking back at the origin.
        double yr = _yaw * Math.PI / 180, pr = _pitch * Math.PI / 180, d = 9.5;
        var pos = new Point3D(d * Math.Sin(yr) * Math.Cos(pr),
                              d * Math.Sin(pr),
                              d * Math.Cos(yr) * Math.Cos(pr));
        _camera.Position = pos;
        _camera.LookDirection = new Vector3D(-pos.X, -pos.Y, -pos.Z);
        _camera.UpDirection = Math.Abs(_pitch) > 89
            ? new Vector3D(0, 0, -1) : new Vector3D(0, 1, 0);
    }

    /// <summary>Render the cube with the given per-sticker colour.</summary>
    public void Show(Func<int, Brush> colorOf)
    {
        _cubeVisual.Content = Build(colorOf, null, out _);
    }

    /// <summary>Animate a face turn: pivot layer rotates while rest stays fixed.</summary>
    public void AnimateMove(Func<int, Brush> colorOf, int move, double ms, Action done)
    {
        // A move encodes face*3+power. For example, move 7 gives face 2 with power 1.
        int fi = move / 3, power = move % 3;
        (int x, int y, int z) fn = Geo.FaceNormal[fi];
        var root = Build(colorOf, fn, out var layer);
        var rot = new AxisAngleRotation3D(new Vector3D(fn.x, fn.y, fn.z), 0);
        var rt = new RotateTransform3D(rot);
        layer.Transform = rt;
        _cubeVisual.Content = root;

        // Power 0 turns the layer to -90 degrees, power 1 to -180 (a half turn), and power 2 to
        // +90.
        double target = power == 0 ? -90 : power == 1 ? -180 : 90;
        // Half turns run 1.5 times longer, so they keep roughly the same angular speed.
        var anim = new DoubleAnimation(0, target, TimeSpan.FromMilliseconds(ms * (power == 1 ? 1.5 : 1)))
        {
            EasingFunction = new CubicEase { EasingMode = EasingMode.EaseInOut }
        };
        _animating = true;
        // The flag is cleared before done runs. The turned layer's geometry stays rotated until
        // the next Show or AnimateMove replaces the content.
        anim.Completed += (_, _) => { _animating = false; done(); };
        rot.BeginAnimation(AxisAngleRotation3D.AngleProperty, anim);
    }

    private static Model3DGroup Build(Func<int, Brush> colorOf,
        (int x, int y, int z)? layerAxis, out Model3DGroup layer)
    {
        var root = new Model3DGroup();
        layer = new Model3DGroup();
        root.Children.Add(layer);
        var body = new DiffuseMaterial(BodyBrush);

        foreach (var cubie in Enumerable.Range(0, 54).GroupBy(i => Geo.Pos[i]))
        {
            (int x, int y, int z) p = cubie.Key;
            // A cubie goes into the layer when its position dotted with the turning axis equals 1,
            // which is the slice on that face's side; otherwise it goes into root.
            var g = new Model3DGroup();
            var center = new Point3D(p.x, p.y, p.z);
            var bodyMesh = new MeshGeometry3D();
            foreach (var n in Geo.FaceNormal)
                AddQuad(bodyMesh, center + 0.48 * V(n), V(n), 0.48);
            g.Children.Add(new GeometryModel3D(bodyMesh, body));
            foreach (var i in cubie)
            {
                var n = Geo.Nrm[i];
                var qv = V(n);
                var mesh = new MeshGeometry3D();
                AddQuad(mesh, center + 0.485 * qv, qv, 0.41);
                g.Children.Add(new GeometryModel3D(mesh, new DiffuseMaterial(colorOf(i))));
            }
            ((layerAxis is { } a && p.x * a.x + p.y * a.y + p.z * a.z == 1)
                ? layer : root).Children.Add(g);
        }
        return root;
    }

    private static Vector3D V((int x, int y, int z) v) => new(v.x, v.y, v.z);

    private static void AddQuad(MeshGeometry3D mesh, Point3D center, Vector3D n, double half)
    {
        // The helper axis must not be parallel to the normal, so X is used for Y-facing quads and
        // Y for all others.
        var u = Math.Abs(n.Y) > 0.5 ? new Vector3D(1, 0, 0) : new Vector3D(0, 1, 0);
        var w = Vector3D.CrossProduct(n, u);
        int b = mesh.Positions.Count;
        mesh.Positions.Add(center + half * (-u - w));
        mesh.Positions.Add(center + half * (u - w));
        mesh.Positions.Add(center + half * (u + w));
        mesh.Positions.Add(center + half * (-u + w));
        // Two triangles, 0-1-2 and 0-2-3, are offset by b, the index of this quad's first vertex
        // within the shared mesh.
        foreach (int k in new[] { 0, 1, 2, 0, 2, 3 }) mesh.TriangleIndices.Add(b + k);
    }
}
