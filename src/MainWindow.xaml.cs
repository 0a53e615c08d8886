/*
 * Defines a WPF window whose constructor only loads its XAML-declared content.
 */
using System.Windows;

namespace Lornerio.Consumer;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
    }
}
