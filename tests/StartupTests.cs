using System.Collections;
using System.Reflection;
using System.Resources;
using Xunit;

namespace Lornerio.Consumer.Tests;

public class StartupTests
{
    [Fact]
    public void AssemblyHoldsTheWindowThatStartupUriNames()
    {
        // App.xaml's StartupUri="MainWindow.xaml" loads mainwindow.baml from the assembly's
        // Consumer.g.resources; WPF itself can't start here, so the resource is read directly.
        var assembly = Assembly.Load("Consumer");
        using var stream = assembly.GetManifestResourceStream("Consumer.g.resources");
        Assert.NotNull(stream);

        using var reader = new ResourceReader(stream);
        var names = reader.Cast<DictionaryEntry>().Select(entry => (string)entry.Key);

        Assert.Contains("mainwindow.baml", names);
    }
}
