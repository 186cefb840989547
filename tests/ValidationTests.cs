/*
 * These tests run the two checks against real keys in the current user's registry hive, which they
 * create and which Dispose deletes again after each test. Run is the shared driver: it attaches a
 * config node, records the state raised by Completed, then calls Initialize and Execute in that
 * order, as the example host does. The tests expect the checks to find the keys they write under
 * HKCU.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Xml;
using Microsoft.Win32;
using MigrationManager.VisualInstaller.SystemValidation;
using Xeam.VisualInstaller.SystemValidation;
using Xunit;

public class ValidationTests : IDisposable
{
    const string Chrome = @"Software\Microsoft\Windows\CurrentVersion\App Paths\chrome.exe";

    public void Dispose()
    {
        // Passing false for throwOnMissingSubKey lets Dispose succeed whichever of the three keys
        // the test actually created.
        Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Adobe", false);
        Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Wow6432Node\Adobe", false);
        Registry.CurrentUser.DeleteSubKeyTree(Chrome, false);
    }

    static ValidationState? Run(ISystemValidationItem item, XmlNode node)
    {
        // The state stays null unless Completed fires during Execute, so a check that reports
        // later fails the assertions.
        ValidationState? state = null;
        item.ValidationItemNode = node;
        // Each call adds one more handler, so running the same item twice (as the Chrome test
        // does) fires both, and each handler writes to its own call's local.
        item.Completed += s => state = s;
        item.Initialize();
        item.Execute();
        return state;
    }

    [Fact]
    public void DiscoversBothChecks()
    {
        var catalog = new AssemblyCatalog(typeof(AdobeReaderValidation).Assembly);
        var items = new CompositionContainer(catalog).GetExportedValues<ISystemValidationItem>();
        // Sorting makes the comparison independent of export order, and it also requires exactly
        // these two exports.
        Assert.Equal(new[] { "AdobeReaderValidation", "GoogleChromeValidation" }, items.Select(i => i.ValidationItemNodeName).OrderBy(n => n));
    }

    [Fact]
    public void ChromeIsFoundByItsAppPathsKey()
    {
        var item = new GoogleChromeValidation();
        // A null node is passed because the Chrome check reads no config.
        Assert.Equal(ValidationState.Failed, Run(item, null));
        Assert.Equal("Google Chrome is required.", item.Detail);
        Registry.CurrentUser.CreateSubKey(Chrome).Close();
        Assert.Equal(ValidationState.Passed, Run(item, null));
        Assert.Equal("Google Chrome has been found on your system.", item.Detail);
    }

    [Fact]
    public void AdobeIsFoundForAVersionOfTheShippedConfig()
    {
        var config = new XmlDocument();
        config.Load(AppDomain.CurrentDomain.BaseDirectory + "/SystemValidation.xml");
        Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Adobe\Acrobat Reader\11.0\Installer").Close();
        var item = new AdobeReaderValidation();
        Assert.Equal(ValidationState.Passed, Run(item, config.DocumentElement["AdobeReaderValidation"]));
        Assert.StartsWith("At least one of the supported versions of Adobe Reader was found", item.Detail);
        Assert.Contains("  - Reader XI, Any" + Environment.NewLine, item.Detail);
        // Splitting on '\n' leaves '\r' at the line ends, which StartsWith ignores, so this counts
        // the five entries listed in the shipped config.
        Assert.Equal(5, item.Detail.Split('\n').Count(l => l.StartsWith("  - ")));
    }

    /// <summary>
    /// The rows expect a failure for Supported="false" even when the key exists, expect 64Bit to be
    /// found only under Wow6432Node and 32Bit only directly under SOFTWARE\Adobe.
    /// </summary>
    [Theory]
    [InlineData("false", "Any", @"SOFTWARE\Adobe", ValidationState.Failed)]
    [InlineData("true", "64Bit", @"SOFTWARE\Wow6432Node\Adobe", ValidationState.Passed)]
    [InlineData("true", "64Bit", @"SOFTWARE\Adobe", ValidationState.Failed)]
    [InlineData("true", "32Bit", @"SOFTWARE\Adobe", ValidationState.Passed)]
    [InlineData("true", "32Bit", @"SOFTWARE\Wow6432Node\Adobe", ValidationState.Failed)]
    public void AdobeFollowsSupportedAndPlattform(string supported, string plattform, string root, ValidationState expected)
    {
        var node = new XmlDocument();
        node.LoadXml(string.Format("<AdobeReaderValidation><V Supported=\"{0}\" Version=\"DC\" Plattform=\"{1}\" DisplayName=\"Reader DC\" /></AdobeReaderValidation>", supported, plattform));
        Registry.CurrentUser.CreateSubKey(root + @"\Adobe Acrobat\DC\Installer").Close();
        var item = new AdobeReaderValidation();
        Assert.Equal(expected, Run(item, node.DocumentElement));
        // The entry must be listed last in Detail whether the check passes or fails.
        Assert.EndsWith("  - Reader DC, " + plattform + Environment.NewLine, item.Detail);
    }
}
