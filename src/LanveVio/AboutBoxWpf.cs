/*
 * Builds and shows a modal About window, and draws a small vector logo that the window also uses.
 * Show stacks text lines beside the logo, adds an OK button below, wraps both in a window sized to
 * its content, copies the owner's styling when an owner is given, and blocks in ShowDialog until
 * the window closes. CreateLogo draws on a fixed 32-unit canvas and returns it scaled to the
 * requested size, which Show asks for at 84.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LanveVio;

/// <summary>
/// Shared WPF About dialog: logo, name and version, tagline, maker line, clickable web link
/// and copyright. Takes the owner window's font and colours when there is one.
/// </summary>
internal static class AboutBoxWpf
{
    public static void Show(Window? owner, string appName, string tagline)
    {
        // If the entry assembly or its version is missing, ver is empty and the heading is the app
        // name followed by two spaces.
        string ver = Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "";

        var textPanel = new StackPanel { Margin = new Thickness(18, 0, 0, 0), MaxWidth = 320 };
        textPanel.Children.Add(new TextBlock
        {
            Text = appName + "  " + ver,
            FontSize = 20,
            FontWeight = FontWeights.SemiBold,
            Margin = new Thickness(0, 0, 0, 6),
        });
        textPanel.Children.Add(new TextBlock
        {
            Text = tagline,
            TextWrapping = TextWrapping.Wrap,
            Opacity = 0.8,
            Margin = new Thickness(0, 0, 0, 12),
        });
        textPanel.Children.Add(new TextBlock { Text = "LanveVio Software" });
        var link = new Hyperlink(new Run("https://lanvevio.example")) { NavigateUri = new Uri("https://lanvevio.example") };
        // The handler opens the link through shell execution, so the system's default handler
        // takes the URI; any exception from starting it is discarded, and the event is marked
        // handled either way.
        link.RequestNavigate += (_, e) =>
        {
            try { Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true }); } catch { }
            e.Handled = true;
        };
        textPanel.Children.Add(new TextBlock(link) { Margin = new Thickness(0, 2, 0, 2) });
        textPanel.Children.Add(new TextBlock { Text = "© 2026 LanveVio Software" });

        var row = new StackPanel { Orientation = Orientation.Horizontal };
        row.Children.Add(CreateLogo(84));
        row.Children.Add(textPanel);

        // IsDefault lets Enter click this button, and IsCancel lets Escape close the dialog.
        var ok = new Button
        {
            Content = "OK",
            IsDefault = true,
            IsCancel = true,
            MinWidth = 90,
            Padding = new Thickness(12, 5, 12, 5),
            HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new Thickness(0, 18, 0, 0),
        };

        var panel = new StackPanel { Margin = new Thickness(22) };
        panel.Children.Add(row);
        panel.Children.Add(ok);

        // Without an owner the window is centred on screen and falls back to the Segoe UI font.
        var win = new Window
        {
            Title = "About " + appName,
            Content = panel,
            SizeToContent = SizeToContent.WidthAndHeight,
            ResizeMode = ResizeMode.NoResize,
            ShowInTaskbar = false,
            WindowStyle = WindowStyle.ToolWindow,
            Owner = owner,
            WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
            FontFamily = owner?.FontFamily ?? new FontFamily("Segoe UI"),
            FontSize = 14,
        };
        // Only with an owner are background and foreground copied, and the link then gets a fixed
        // brush instead of the default hyperlink colour.
        if (owner != null) { win.Background = owner.Background; win.Foreground = owner.Foreground; link.Foreground = new SolidColorBrush(Color.FromRgb(0x7D, 0xB2, 0xF2)); }
        ok.Click += (_, _) => win.Close();
        // ShowDialog returns only after the window closes, through OK, Escape or the title bar.
        win.ShowDialog();
    }

    public static FrameworkElement CreateLogo(double size)
    {
        // Coordinates are in 32x32 canvas units; the Viewbox below scales them uniformly, so a
        // size of 84 scales everything by 2.625.
        var c = new Canvas { Width = 32, Height = 32 };
        var ink = Brushes.White;
        c.Children.Add(new Rectangle { Width = 32, Height = 32, RadiusX = 6, RadiusY = 6, Fill = new SolidColorBrush(Color.FromRgb(0x14, 0x19, 0x1C)) });
        // 18.2 wide placed at 6.9 spans 6.9 to 25.1, centred on 16 like the whole canvas.
        var core = new Rectangle { Width = 18.2, Height = 18.2, RadiusX = 3.1, RadiusY = 3.1, Stroke = ink, StrokeThickness = 2.2 };
        Canvas.SetLeft(core, 6.9); Canvas.SetTop(core, 6.9);
        c.Children.Add(core);
        // Each side gets three 4-unit strokes at 12, 16 and 20, lying in the bands 4 to 8 and 24
        // to 28 just outside the core square.
        foreach (double q in new[] { 12.0, 16.0, 20.0 })
        {
            c.Children.Add(new Line { X1 = q, Y1 = 4, X2 = q, Y2 = 8, Stroke = ink, StrokeThickness = 2.0 });
            c.Children.Add(new Line { X1 = q, Y1 = 24, X2 = q, Y2 = 28, Stroke = ink, StrokeThickness = 2.0 });
            c.Children.Add(new Line { X1 = 4, Y1 = q, X2 = 8, Y2 = q, Stroke = ink, StrokeThickness = 2.0 });
            c.Children.Add(new Line { X1 = 24, Y1 = q, X2 = 28, Y2 = q, Stroke = ink, StrokeThickness = 2.0 });
        }
        var dot = new Rectangle { Width = 7, Height = 7, Fill = new SolidColorBrush(Color.FromRgb(0xE5, 0x8A, 0x52)) };
        // The 7-unit square at 12.5 spans 12.5 to 19.5, also centred on 16.
        Canvas.SetLeft(dot, 12.5); Canvas.SetTop(dot, 12.5);
        c.Children.Add(dot);
        // Top alignment keeps the logo level with the first text line when the text column is
        // taller.
        return new Viewbox { Width = size, Height = size, Child = c, VerticalAlignment = VerticalAlignment.Top };
    }
}
