/*
 * Runs the solver's window in two modes: editing, where 54 stickers are colored on a flat net, and
 * solving, where the validated cube's solution is stepped through in a 3D view. Solve_Click turns
 * the edited colors into a Cube through Validator and Solver, copies the center colors and
 * switches _solving on. Edit_Click switches it off and keeps the entered colors. Every change ends
 * in RefreshAll, which repaints the net, the 3D view, the texts and the buttons from the fields. A
 * command-line snapshot mode drives the same handlers and saves a PNG of the window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Interop;
using RubiksSolver.Core;

namespace RubiksSolver.App;

public partial class MainWindow : Window
{
    /// <summary>
    /// One palette entry; its position in Palette is the color number kept in _colors and
    /// _faceColor, and Key selects it from the keyboard while editing.
    /// </summary>
    private sealed record PaletteColor(string Name, Color Color, Key Key);

    static readonly PaletteColor[] Palette =
    [
        new("White", Color.FromRgb(244, 244, 245), Key.W),
        new("Yellow", Color.FromRgb(250, 204, 21), Key.Y),
        new("Green", Color.FromRgb(22, 163, 74), Key.G),
        new("Blue", Color.FromRgb(37, 99, 235), Key.B),
        new("Red", Color.FromRgb(220, 38, 38), Key.R),
        new("Orange", Color.FromRgb(249, 115, 22), Key.O),
    ];
    /// <summary>
    /// Brushes are built once in palette order, so PaletteBrushes[c] paints color number c; frozen
    /// brushes can be shared by all 54 cells.
    /// </summary>
    static readonly Brush[] PaletteBrushes = Palette.Select(p => (Brush)Freeze(new SolidColorBrush(p.Color))).ToArray();
    static readonly Brush UnsetBrush = Freeze(new SolidColorBrush(Color.FromRgb(75, 77, 87)));
    // Default center colors in a newly created cube: up=yellow, right=orange, front=green, down=white, left=red, back=blue
    static readonly int[] DefaultCenters = [1, 5, 2, 0, 4, 3];
    /// <summary>
    /// Top-left corner of each face on the net, in cells, indexed by face number (UP, RIGHT, FRONT,
    /// DOWN, LEFT, BACK), laying the faces out as a cross 12 cells wide and 9 high.
    /// </summary>
    static readonly (int X, int Y)[] NetOffset = [(3, 0), (6, 3), (3, 3), (3, 6), (0, 3), (9, 3)];
    const double Cell = 37, FaceGap = 6;

    /// <summary>
    /// Sticker i sits on face i / 9 at row (i % 9) / 3, column i % 3, so i % 9 == 4 is a center; -1
    /// marks a sticker not yet entered.
    /// </summary>
    readonly int[] _colors = new int[54];
    readonly Border[] _cells = new Border[54];
    int _selected;
    bool _solving;
    readonly List<Border> _paletteSwatches = [];
    /// <summary>
    /// Palette color that was selected when the left button went down on the net; drag-painting
    /// continues only while the selection still equals it.
    /// </summary>
    int _dragColor = -1;
    /// <summary>
    /// Sticker indices the validator rejected, outlined in red while editing; a sticker leaves the
    /// set when it is repainted or erased.
    /// </summary>
    HashSet<int> _bad = [];
    List<SolutionMove> _solution = [];
    /// <summary>
    /// Center colors copied when a solution is made, so the 3D view and the color names keep using
    /// them while solving.
    /// </summary>
    int[] _faceColor = new int[6];
    /// <summary>
    /// _start is the validated cube and is left untouched; _current is a clone that the playback
    /// moves change, and JumpTo rebuilds it from _start.
    /// </summary>
    Cube _start, _current;
    /// <summary>
    /// Number of solution moves already applied to _current, from 0 to _solution.Count.
    /// </summary>
    int _pos;
    bool _playing;
    /// <summary>
    /// The pending one-shot gap timer of playback, if any.
    /// </summary>
    DispatcherTimer? _gap;
    readonly List<Border> _chips = [];
    readonly List<TextBlock> _swatchCounts = [];
    readonly CubeView _view;
    Point? _dragFrom;
    const int WM_SYSCOMMAND = 0x112;
    const int MF_STRING = 0x0;
    const int MF_SEPARATOR = 0x800;
    const int IDM_ABOUT = 0x1000;
    [DllImport("user32.dll")]
    static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);
    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    static extern bool AppendMenu(IntPtr hMenu, int uFlags, int uIDNewItem, string lpNewItem);

    /// <summary>
    /// The net must be built before RefreshAll, which writes into _cells. Every center starts with
    /// its default color and every other sticker starts unset, so each color begins with 8 stickers
    /// left.
    /// </summary>
    public MainWindow()
    {
        InitializeComponent();
        _view = new CubeView(Viewport);
        BuildPalette();
        BuildNet();
        for (int i = 0; i < 54; i++) _colors[i] = i % 9 == 4 ? DefaultCenters[i / 9] : -1;
        SelectColor(0);
        RefreshAll();
        // The snapshot runs after Loaded, so the window content has an ActualWidth and
        // ActualHeight to render.
        Loaded += (_, _) => RunSnapshotIfRequested();
        // The system menu needs the native window handle, which exists from SourceInitialized on.
        SourceInitialized += (_, _) => AddAboutToSystemMenu();
    }
    void AddAboutToSystemMenu() {
        var handle = new WindowInteropHelper(this).Handle;
        var hSysMenu = GetSystemMenu(handle, false);
        // Adds a separator and an About item whose command id is IDM_ABOUT; WndProc is hooked so
        // that choosing the item reaches ShowAbout.
        AppendMenu(hSysMenu, MF_SEPARATOR, 0, null!);
        AppendMenu(hSysMenu, MF_STRING, IDM_ABOUT, "About Rubik's Cube Solver...");
        HwndSource.FromHwnd(handle).AddHook(WndProc);
    }
    void ShowAbout() {
        LanveVio.AboutBoxWpf.Show(this, "Rubik's Cube Solver", "Enter your cube's colors and get an animated step-by-step solution");
    }

    /// <summary>
    /// Takes the arguments "--snapshot &lt;png path&gt; [mode]"; without a path after the flag
    /// nothing happens, and the mode defaults to "edit".
    /// </summary>
    async void RunSnapshotIfRequested() {
        var args = Environment.GetCommandLineArgs();
        var i = Array.IndexOf(args, "--snapshot");
        if (i < 0 || i + 1 >= args.Length) return;
        var mode = i + 2 < args.Length ? args[i + 2] : "edit";
        if (mode == "edit")
        {
            // Goes through the same click handler a user would, so palette limits and the switch
            // to the next color when one runs out all apply.
            for (int c = 0; c < 20; c++) Sticker_Click(c);
            SelectColor(4);
            Sticker_Click(30);
        }
        if (mode == "bad" || mode == "solve") Scramble_Click(this, new());
        if (mode == "bad")
        {
            // After the scramble, two stickers of one edge and two stickers of one corner are
            // exchanged before Solve_Click runs.
            var e = Geo.Edges[3]; (_colors[e[0]], _colors[e[1]]) = (_colors[e[1]], _colors[e[0]]);
            var c = Geo.Corners[2]; (_colors[c[1]], _colors[c[2]]) = (_colors[c[2]], _colors[c[1]]);
        }
        if (mode == "bad" || mode == "solve") Solve_Click(this, new());
        if (mode == "solve") { JumpTo(10); StepForward(); await Task.Delay(150); }
        // The delay gives layout and the animation time to show before the window content is
        // rendered at 96 dpi and saved, and then the application exits.
        await Task.Delay(300);
        var content = (FrameworkElement)Content;
        var bmp = new RenderTargetBitmap((int)content.ActualWidth, (int)content.ActualHeight, 96, 96, PixelFormats.Pbgra32);
        bmp.Render(content);
        var enc = new PngBitmapEncoder();
        enc.Frames.Add(BitmapFrame.Create(bmp));
        using (var fs = File.Create(args[i + 1]))
            enc.Save(fs);
        Application.Current.Shutdown();
    }

    static T Freeze<T>(T f) where T : Freezable { f.Freeze(); return f; }

    // --- Edit tab ---
    void BuildPalette()
    {
        for (int c = 0; c < Palette.Length; c++)
        {
            // A per-iteration copy of c, so each swatch's handler selects its own color.
            int idx = c;
            // White and yellow, the first two entries, get black text; the darker colors get white
            // text.
            var fg = c <= 1 ? Brushes.Black : Brushes.White;
            var count = new TextBlock { FontSize = 11, Foreground = fg, HorizontalAlignment = HorizontalAlignment.Center };
            var swatch = new Border
            {
                Width = 70, Height = 46, CornerRadius = new(6), Margin = new(0, 0, 8, 0),
                Background = PaletteBrushes[c], BorderThickness = new(3), Cursor = Cursors.Hand,
                Child = new StackPanel { VerticalAlignment = VerticalAlignment.Center, Children =
                {
                    new TextBlock { Text = Palette[c].Name, FontSize = 12, FontWeight = FontWeights.SemiBold, Foreground = fg, HorizontalAlignment = HorizontalAlignment.Center },
                    count
                } },
                ToolTip = $"{Palette[c].Name} (key {Palette[c].Key})"
            };
            swatch.MouseLeftButtonDown += (_, _) => SelectColor(idx);
            _paletteSwatches.Add(swatch);
            _swatchCounts.Add(count);
            PalettePanel.Children.Add(swatch);
        }
    }

    /// <summary>
    /// Counts the centers as well; for example a color with its center and 3 other stickers placed
    /// has 5 left.
    /// </summary>
    int Remaining(int c) => 9 - _colors.Count(x => x == c);

    void SelectColor(int c)
    {
        if (Remaining(c) <= 0) return; // can't select a color that's used up
        _selected = c;
        RefreshPalette();
    }

    void RefreshPalette()
    {
        // If every color is used up, as on a full net, no other color qualifies and the selection
        // stays where it is.
        if (Remaining(_selected) <= 0)
        {
            // The selected color just ran out, pick the next one that still has stickers left (wrapping around)
            for (int step = 1; step < Palette.Length; step++)
            {
                int c = (_selected + step) % Palette.Length;
                if (Remaining(c) > 0) { _selected = c; break; }
            }
        }
        for (int c = 0; c < _paletteSwatches.Count; c++)
        {
            int left = Remaining(c);
            bool empty = left <= 0;
            var s = _paletteSwatches[c];
            s.IsEnabled = !empty;
            s.Cursor = empty ? Cursors.No : Cursors.Hand;
            s.BorderBrush = empty || c != _selected ? Brushes.Transparent : Brushes.White;
            // Used-up swatches are faded and disabled, the selected one is fully opaque with a
            // white border, and the others are slightly dimmed.
            s.Opacity = empty ? 0.22 : c == _selected ? 1 : 0.75;
            _swatchCounts[c].Text = empty ? "used up" : $"{left} left";
        }
    }

    void BuildNet()
    {
        NetCanvas.Width = 12 * Cell + 3 * FaceGap;
        NetCanvas.Height = 9 * Cell + 2 * FaceGap + 4;
        var faces = new[] { "UP", "RIGHT", "FRONT", "DOWN", "LEFT", "BACK" };
        for (int f = 0; f < 6; f++)
        {
            var (gx, gy) = NetOffset[f];
            // One FaceGap is added for each face-width step across or down; for BACK at (9, 3)
            // this gives ox = 9 * 37 + 3 * 6 = 351 and oy = 3 * 37 + 1 * 6 = 117.
            double ox = gx * Cell + (gx / 3) * FaceGap, oy = gy * Cell + (gy / 3) * FaceGap;
            for (int row = 0; row < 3; row++)
            for (int col = 0; col < 3; col++)
            {
                int i = f * 9 + row * 3 + col;
                var cell = new Border
                {
                    Width = Cell - 3, Height = Cell - 3, CornerRadius = new(5), Cursor = Cursors.Hand,
                    BorderThickness = new(i % 9 == 4 ? 2 : 0), BorderBrush = CellBorderBrush,
                    ToolTip = i % 9 == 4 ? $"{faces[f]} center – sets this face's color" : null
                };
                // Pressing the left button records the selected color, then paints the sticker
                // under the pointer.
                cell.MouseLeftButtonDown += (_, _) => { _dragColor = _selected; Sticker_Click(i); };
                cell.MouseRightButtonDown += (_, _) =>
                {
                    // Right-click erases any entered sticker, centers included, except while a
                    // solution is shown.
                    if (_solving || _colors[i] < 0) return;
                    _colors[i] = -1; _bad.Remove(i); RefreshAll();
                };
                // If painting uses up the selected color, RefreshPalette moves the selection to
                // the next color; the selection then no longer equals _dragColor, so the rest of
                // the drag paints nothing.
                cell.MouseEnter += (_, e) => { if (e.LeftButton == MouseButtonState.Pressed && _dragColor == _selected) Sticker_Click(i); };
                Canvas.SetLeft(cell, ox + col * Cell);
                Canvas.SetTop(cell, oy + row * Cell);
                NetCanvas.Children.Add(cell);
                _cells[i] = cell;
            }
            _cells[f * 9 + 4].Child = new TextBlock
            {
                Text = faces[f], FontSize = 8.5, FontWeight = FontWeights.Bold,
                IsHitTestVisible = false, Foreground = new SolidColorBrush(Color.FromArgb(170, 0, 0, 0)),
                HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center
            };
        }
    }

    void Sticker_Click(int i)
    {
        if (_solving) { ShowMessage("You're viewing the solution. Press \"Back to editing\" to change colors.", error: false); return; }
        // Clicking a sticker that already has the selected color changes nothing and uses no
        // count.
        if (_colors[i] == _selected) return;
        if (Remaining(_selected) <= 0)
        {
            ShowMessage($"All 9 {ColorName(_selected)} stickers are already placed. If one is wrong, right-click it to erase it first.", error: false);
            return;
        }
        _colors[i] = _selected;
        _bad.Remove(i);
        // The message is hidden only after the last red-marked sticker has been repainted, so a
        // validation error stays visible while other stickers are still marked.
        if (_bad.Count == 0) HideMessage();
        RefreshAll();
    }

    string ColorName(int c) => c < 0 || c >= Palette.Length ? "?" : Palette[c].Name;

    void Scramble_Click(object sender, RoutedEventArgs e)
    {
        _bad.Clear();
        var rng = new Random();
        var cube = new Cube();
        var scramble = new List<int>();
        int last = -1;
        // Draws 25 of the 18 move numbers, redrawing whenever the face (m / 3) equals the previous
        // move's face, so no face is turned twice in a row.
        for (int i = 0; i < 25; i++) { int m; do m = rng.Next(18); while (m / 3 == last); last = m / 3; scramble.Add(m); }
        cube.Apply(scramble);
        // The 6 centers don't rotate with the stickers, so they keep their original colors.
        var centers = Enumerable.Range(0, 6).Select(f => _colors[f * 9 + 4]).ToArray();
        // cube.F[i] is the face whose center color belongs at sticker i, so the scramble is
        // painted in the colors of the current centers.
        for (int i = 0; i < 54; i++) _colors[i] = centers[cube.F[i]];
        RefreshAll();
        ShowMessage("Random scramble: " + Moves.ToString(scramble) + "\nPress \"Solve it!\" to see the solution.", error: false);
    }

    void Reset_Click(object sender, RoutedEventArgs e)
    {
        _bad.Clear();
        // Every sticker takes its own face's center color, which gives the solved cube.
        for (int i = 0; i < 54; i++) _colors[i] = _colors[i / 9 * 9 + 4];
        HideMessage();
        RefreshAll();
    }

    void Clear_Click(object sender, RoutedEventArgs e)
    {
        _bad.Clear();
        for (int i = 0; i < 54; i++) if (i % 9 != 4) _colors[i] = -1;
        HideMessage();
        RefreshAll();
    }

    void Solve_Click(object sender, RoutedEventArgs e)
    {
        // A non-null result is the message to show; the rejected sticker indices replace the
        // earlier set even when the check passes.
        var problem = Validator.TryBuild(_colors, ColorName, out var cube, out var bad);
        _bad = bad.ToHashSet();
        if (problem != null) { RefreshAll(); ShowMessage(problem, error: true); return; }
        if (cube.IsSolved())
        {
            ShowMessage("That cube is already solved! Enter your scrambled cube's colors first.", error: false);
            return;
        }
        List<SolutionMove> solution;
        try { solution = Solver.Solve(cube); }
        catch (Exception ex) { ShowMessage("Couldn't solve this cube: " + ex.Message, error: true); return; }
        // The center colors are copied before solving starts, so later color names and brushes
        // follow the cube as it was entered.
        _faceColor = Enumerable.Range(0, 6).Select(f => _colors[f * 9 + 4]).ToArray();
        _start = cube;
        _current = cube.Clone();
        _solution = solution;
        _pos = 0;
        _solving = true;
        BuildMoveList();
        ShowMessage($"Solved in {solution.Count} moves using the beginner layer-by-layer method. Follow along with \"Next ▶\" (or the → key).", error: false, success: true);
        RefreshAll();
    }

    void Edit_Click(object sender, RoutedEventArgs e)
    {
        // Only the solution state is dropped; _colors keeps the entered cube, so the user can
        // change it and solve again.
        _playing = false;
        _solving = false;
        _solution = [];
        MoveListPanel.Children.Clear();
        _chips.Clear();
        HideMessage();
        RefreshAll();
    }

    /// <summary>
    /// Move duration in milliseconds falls by 8 for each slider unit; for example a slider value of
    /// 50 gives 900 - 400 = 500 ms.
    /// </summary>
    double MoveMs => 900 - SpeedSlider.Value * 8;

    // --- Visualize tab ---
    void StepForward()
    {
        // A gap timer left from an earlier playback (paused and resumed during the gap) is dropped,
        // so it can't fire into this move's animation.
        _gap?.Stop();
        // A move is refused while another is still animating or when none is left, and autoplay
        // stops in that case.
        if (!_solving || _view.IsAnimating || _pos >= _solution.Count) { _playing = false; RefreshControls(); return; }
        int m = _solution[_pos].Move;
        _view.AnimateMove(CurrentBrush, m, MoveMs, () =>
        {
            // The cube and the position change only when the animation finishes, so the view and
            // _current never disagree about the move underway.
            _current.Move(m);
            _pos++;
            RefreshAll();
            if (_playing)
            {
                if (_pos >= _solution.Count) { _playing = false; RefreshControls(); return; }
                // The pause between autoplay moves grows with the move time; at 500 ms it is 500 *
                // 0.35 + 60 = 235 ms. The timer fires once and checks _playing again, so pausing
                // during the pause stops playback.
                var t = _gap = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(MoveMs * 0.35 + 60) };
                t.Tick += (_, _) => { t.Stop(); if (_playing) StepForward(); };
                t.Start();
            }
        });
    }

    void StepBack()
    {
        if (!_solving || _view.IsAnimating || _pos <= 0) return;
        _playing = false;
        // Going back plays the inverse of the last applied move and stops autoplay.
        int inverse = Moves.Inverse(_solution[_pos - 1].Move);
        _view.AnimateMove(CurrentBrush, inverse, MoveMs, () => { _current.Move(inverse); _pos--; RefreshAll(); });
    }

    void JumpTo(int k)
    {
        if (!_solving || _view.IsAnimating) return;
        _playing = false;
        // Rebuilds the cube by replaying the first k moves on a clone of _start without animation;
        // k ranges from 0 to _solution.Count.
        _current = _start.Clone();
        _current.Apply(_solution.Take(k).Select(s => s.Move));
        _pos = k;
        RefreshAll();
    }

    /// <summary>
    /// Stepping by hand cancels autoplay before the step.
    /// </summary>
    void Next_Click(object sender, RoutedEventArgs e) { _playing = false; StepForward(); }
    void Prev_Click(object sender, RoutedEventArgs e) => StepBack();
    void First_Click(object sender, RoutedEventArgs e) => JumpTo(0);
    void Last_Click(object sender, RoutedEventArgs e) => JumpTo(_solution.Count);
    void Play_Click(object sender, RoutedEventArgs e)
    {
        if (!_solving) return;
        _playing = !_playing;
        RefreshControls();
        if (_playing) StepForward();
    }

    void BuildMoveList()
    {
        MoveListPanel.Children.Clear();
        _chips.Clear();
        // Moves are grouped into one row per stage. _chips[i] matches move i only while each
        // stage's moves follow one another in _solution, and RefreshStepInfo relies on that match.
        foreach (var group in _solution.Select((s, idx) => (s, idx)).GroupBy(t => t.s.StageIndex))
        {
            var stage = Solver.Stages[group.Key];
            var row = new DockPanel { Margin = new(0, 2, 0, 4) };
            var title = new TextBlock
            {
                Text = stage.Title, Width = 150, FontWeight = FontWeights.SemiBold,
                Foreground = new SolidColorBrush(Color.FromRgb(184, 185, 194)), Margin = new(0, 4, 0, 0), Cursor = Cursors.Hand
            };
            int first = group.First().idx;
            // Clicking a stage title jumps to the position before that stage's first move.
            title.MouseLeftButtonDown += (_, _) => JumpTo(first);
            DockPanel.SetDock(title, Dock.Left);
            row.Children.Add(title);
            var wrap = new WrapPanel();
            foreach (var (m, idx) in group)
            {
                int target = idx;
                var chip = new Border
                {
                    CornerRadius = new(4), Padding = new(6, 2, 6, 2), Margin = new(0, 2, 4, 2),
                    Cursor = Cursors.Hand, MinWidth = 34, ToolTip = Fill(m.SubStep),
                    Child = new TextBlock
                    {
                        Text = Moves.Name(m.Move), FontFamily = new("Consolas"), FontSize = 15,
                        HorizontalAlignment = HorizontalAlignment.Center
                    }
                };
                chip.MouseLeftButtonDown += (_, _) => JumpTo(target);
                wrap.Children.Add(chip);
                _chips.Add(chip);
            }
            row.Children.Add(wrap);
            MoveListPanel.Children.Add(row);
        }
    }

    Brush EditBrush(int i) => _colors[i] < 0 ? UnsetBrush : PaletteBrushes[_colors[i]];
    /// <summary>
    /// The current cube tells which face a sticker's color came from, and the copied center colors
    /// turn that face into a brush.
    /// </summary>
    Brush CurrentBrush(int i) => PaletteBrushes[_faceColor[_current.F[i]]];
    Brush DisplayBrush(int i) => _solving ? CurrentBrush(i) : EditBrush(i);
    string FaceColorName(int f) => ColorName(_solving ? _faceColor[f] : _colors[f * 9 + 4]);
    string Fill(string s)
    {
        // Replaces each placeholder such as {F} with the color name of that face's center, taken
        // from the copied centers while solving and from the net while editing.
        for (int f = 0; f < 6; f++) s = s.Replace("{" + Geo.FaceChars[f] + "}", FaceColorName(f));
        return s;
    }

    static readonly Brush BadBrush = Freeze(new SolidColorBrush(Color.FromRgb(255, 45, 85)));
    static readonly Brush CellBorderBrush = Freeze(new SolidColorBrush(Color.FromArgb(120, 0, 0, 0)));

    // --- State refresh ---
    void RefreshAll()
    {
        for (int i = 0; i < 54; i++)
        {
            var cell = _cells[i];
            cell.Background = DisplayBrush(i);
            // Red outlines appear only while editing; otherwise centers get a thin border and
            // other stickers none.
            bool bad = !_solving && _bad.Contains(i);
            cell.BorderBrush = bad ? BadBrush : CellBorderBrush;
            cell.BorderThickness = new(bad ? 4 : i % 9 == 4 ? 2 : 0);
        }
        // The 3D view is not repainted during an animation; the animation's completion calls
        // RefreshAll, which shows the final state.
        if (!_view.IsAnimating) _view.Show(DisplayBrush);

        HowToText.Text = Fill(
            "Hold the cube with the {F} center facing you and the {U} center on top, and copy each face into the map below.\n" +
            "• Front, Right, Back, Left: turn the whole cube to the left one face at a time, keeping {U} on top.\n" +
            "• Up: look down at the top with the {F} face nearest you (closest row = bottom row on the map).\n" +
            "• Down: look at the bottom with the {F} face on top (the {F} side = top row on the map).\n" +
            "Your cube may use different colors — click a center to change it.");
        OrientationText.Text = Fill("Hold your cube with {F} facing you and {U} on top. Don't turn the whole cube while solving.");
        LeftHeader.Text = _solving ? "Your cube" : "1. Enter your cube's colors";
        SolveButton.Visibility = ScrambleButton.Visibility = ResetButton.Visibility = ClearButton.Visibility =
            _solving ? Visibility.Collapsed : Visibility.Visible;
        EditButton.Visibility = _solving ? Visibility.Visible : Visibility.Collapsed;
        RefreshPalette();
        PalettePanel.IsEnabled = !_solving;
        PalettePanel.Opacity = _solving ? 0.4 : 1;
        RefreshStepInfo();
        RefreshControls();
    }

    void RefreshStepInfo()
    {
        if (!_solving)
        {
            BigMoveText.Text = "–";
            StageText.Text = "No solution yet";
            StageDescText.Text = "Enter your cube's colors on the left and press \"Solve it!\". Not sure how? Try \"Random scramble\" first.";
            MoveDescText.Text = "";
            SubStepText.Text = "";
            ProgressText.Text = "";
            return;
        }
        if (_pos >= _solution.Count)
        {
            BigMoveText.Text = "✓";
            StageText.Text = "Solved!";
            StageDescText.Text = "Your cube is solved. Nice work!";
            MoveDescText.Text = "";
            SubStepText.Text = "";
        }
        else
        {
            var s = _solution[_pos];
            var stage = Solver.Stages[s.StageIndex];
            BigMoveText.Text = Moves.Name(s.Move);
            StageText.Text = stage.Title;
            StageDescText.Text = Fill(stage.Description);
            MoveDescText.Text = Describe(s.Move);
            SubStepText.Text = Fill(s.SubStep);
        }
        // The counter never goes past the total; with 20 moves and _pos at 20 it reads "Move 20 of
        // 20 – done".
        ProgressText.Text = $"Move {Math.Min(_pos + 1, _solution.Count)} of {_solution.Count}" + (_pos >= _solution.Count ? " – done" : "");
        for (int i = 0; i < _chips.Count; i++)
        {
            var chip = _chips[i];
            var tb = (TextBlock)chip.Child;
            // The next move's chip is yellow and bold, moves already done are dimmed, and the rest
            // are grey.
            if (i == _pos)
            {
                chip.Background = new SolidColorBrush(Color.FromRgb(250, 204, 21));
                tb.Foreground = Brushes.Black;
                tb.FontWeight = FontWeights.Bold;
            }
            else if (i < _pos)
            {
                chip.Background = Brushes.Transparent;
                tb.Foreground = new SolidColorBrush(Color.FromRgb(94, 96, 107));
                tb.FontWeight = FontWeights.Normal;
            }
            else
            {
                chip.Background = new SolidColorBrush(Color.FromRgb(51, 53, 61));
                tb.Foreground = Brushes.White;
                tb.FontWeight = FontWeights.Normal;
            }
        }
        if (_pos < _chips.Count) _chips[_pos].BringIntoView();
    }

    string Describe(int m)
    {
        // A move number is face * 3 + variant: variant 0 is a clockwise quarter turn, 1 a half
        // turn, and 2 a counter-clockwise quarter turn. For example move 7 is a FRONT half turn.
        int f = m / 3, v = m % 3;
        string face = new[] { "TOP", "RIGHT", "FRONT", "BOTTOM", "LEFT", "BACK" }[f] + " face (" + FaceColorName(f) + " center)";
        if (v == 1) return $"Turn the {face} twice (180°).";
        bool cw = v == 0;
        // Each direction is described as the user sees it from the front, with the UP face on top.
        string dir = f switch
        {
            0 => cw ? "the front row moves to the LEFT" : "the front row moves to the RIGHT",
            3 => cw ? "the front row moves to the RIGHT" : "the front row moves to the LEFT",
            1 => cw ? "the front column moves UP" : "the front column moves DOWN",
            4 => cw ? "the front column moves DOWN" : "the front column moves UP",
            2 => cw ? "clockwise as you look at it; the top row moves to the RIGHT" : "counter-clockwise as you look at it; the top row moves to the LEFT",
            _ => cw ? "the top row of the back moves to the LEFT (seen from the front)" : "the top row of the back moves to the RIGHT (seen from the front)"
        };
        return $"Turn the {face} {(cw ? "clockwise" : "counter-clockwise")} a quarter turn: {dir}.";
    }

    void RefreshControls()
    {
        FirstButton.IsEnabled = PrevButton.IsEnabled = _solving && _pos > 0;
        NextButton.IsEnabled = LastButton.IsEnabled = PlayButton.IsEnabled = _solving && _pos < _solution.Count;
        PlayButton.Content = _playing ? "⏸ Pause" : "▶ Play";
    }

    void ShowMessage(string text, bool error, bool success = false)
    {
        MessageText.Text = text;
        // Error takes precedence over success, and anything else gets the neutral background.
        MessageBorder.Background = new SolidColorBrush(error ? Color.FromRgb(91, 29, 29) : success ? Color.FromRgb(20, 69, 47) : Color.FromRgb(43, 51, 72));
        MessageBorder.Visibility = Visibility.Visible;
    }

    void HideMessage() => MessageBorder.Visibility = Visibility.Collapsed;

    // --- 3D view mouse ---
    void View_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // A double-click resets the camera instead of starting a drag.
        if (e.ClickCount == 2) { _view.ResetView(); return; }
        _dragFrom = e.GetPosition(ViewHost);
        // Capturing the mouse keeps move and up events coming when the pointer leaves the view
        // during a drag.
        ViewHost.CaptureMouse();
    }

    void View_MouseMove(object sender, MouseEventArgs e)
    {
        if (_dragFrom is not {} p) return;
        var q = e.GetPosition(ViewHost);
        // Orbits by half the pointer movement since the last event, with the horizontal sign
        // reversed, and then makes this point the new origin so each event adds only its own
        // change.
        _view.Orbit(-(q.X - p.X) * 0.5, (q.Y - p.Y) * 0.5);
        _dragFrom = q;
    }

    void View_MouseUp(object sender, MouseButtonEventArgs e)
    {
        _dragFrom = null;
        ViewHost.ReleaseMouseCapture();
    }

    // --- Keyboard ---
    void Window_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (_solving)
        {
            switch (e.Key)
            {
                // Space and the right arrow step once and cancel autoplay, like the Next button.
                case Key.Space or Key.Right: _playing = false; StepForward(); e.Handled = true; break;
                case Key.Left: StepBack(); e.Handled = true; break;
                case Key.Home: JumpTo(0); e.Handled = true; break;
                case Key.End: JumpTo(_solution.Count); e.Handled = true; break;
                case Key.P: Play_Click(this, new()); e.Handled = true; break;
            }
        }
        else
        {
            int idx = Array.FindIndex(Palette, p => p.Key == e.Key);
            if (idx >= 0) { SelectColor(idx); e.Handled = true; }
        }
    }
    nint WndProc(nint h, int msg, nint wParam, nint lParam, ref bool handled)
    {
        // The low four bits of a system-command wParam are used by Windows itself, so they are
        // masked off before the command id is compared.
        if (msg == WM_SYSCOMMAND && (((int)wParam) & 0xFFF0) == IDM_ABOUT)
        {
            ShowAbout();
            handled = true;
        }
        return IntPtr.Zero;
    }
}
