/*
 * Defines the WPF application class with an empty constructor.
 */
using System.Windows;

namespace RubiksSolver.App;

public partial class App : Application
{
    public App()
    {
    }
}
