/*
 * Runs the toolbar-button command against menu files in a fresh temporary folder per test,
 * answering its prompts from a string and capturing everything it writes. Each test then checks
 * the queued command lines and the menu files' XML. The stub's system variables are static and
 * shared across tests, so the constructor resets MENUNAME and FILEDIA each time.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using McCUIMan;
using Xunit;

// Runs the command as the host does, on menu files in a temporary folder.
public class AddToolbarButtonTests : IDisposable
{
    readonly string dir = Directory.CreateTempSubdirectory().FullName;

    public AddToolbarButtonTests()
    {
        Directory.CreateDirectory(Path.Combine(dir, "sub"));
        // missing.cui is listed but never created, and sub/mc_menu.cui shares the base name
        // mc_menu with the top-level file.
        File.WriteAllText(Path.Combine(dir, "main.cui"), "<Cui><Partial>mc_menu.cui</Partial><Partial>spds_menu.cui</Partial>"
            + "<Partial>missing.cui</Partial><Partial>sub/mc_menu.cui</Partial></Cui>");
        foreach (string partial in new[] { "mc_menu.cui", "spds_menu.cui", "sub/mc_menu.cui" })
            File.WriteAllText(Path.Combine(dir, partial), "<Cui />");
        Application.SetSystemVariable("MENUNAME", Path.Combine(dir, "main"));
        Application.SetSystemVariable("FILEDIA", 1);
    }

    public void Dispose() => Directory.Delete(dir, true);

    static string[] Run(string answers)
    {
        Console.SetIn(new StringReader(answers));
        var output = new StringWriter();
        Console.SetOut(output);
        new CUIMan().addToolbarButton();
        // The output ends with a newline, so Split leaves an empty last piece, which the range
        // drops; with no output at all, the result is an empty array.
        return output.ToString().Split(Environment.NewLine)[..^1];
    }

    string Read(string file) => File.ReadAllText(Path.Combine(dir, file));

    [Fact]
    public void AddsButtonToNewToolbarAndQueuesReload()
    {
        string[] queued = Run("Tools\nLine\n_line\nMC_MENU\n");

        // missing.cui never appears, and sub/mc_menu.cui is queued under its base name; partials
        // unload before main, and main loads before partials.
        Assert.Equal(new[] { "_cuiunload mc_menu ", "_cuiunload spds_menu ", "_cuiunload mc_menu ", "_cuiunload main ",
            "_cuiload main ", "_cuiload mc_menu ", "_cuiload spds_menu ", "_cuiload mc_menu ",
            "_filedia 1 mcToolbar \"Tools\" " }, queued);
        // The stub never runs queued commands, so the queued _filedia 1 does not restore FILEDIA
        // here.
        Assert.Equal(0, Application.GetSystemVariable("FILEDIA"));
        // MC_MENU matched mc_menu.cui only, leaving the same-named file in sub unchanged.
        Assert.Equal("<Cui />", Read("spds_menu.cui"));
        Assert.Equal("<Cui />", Read("sub/mc_menu.cui"));
        XElement menu = XElement.Parse(Read("mc_menu.cui"));
        XElement toolbar = menu.Element("Toolbar");
        Assert.Equal("Tools top hide", string.Join(" ", toolbar.Attributes().Select(a => a.Value)));
        XElement button = toolbar.Elements("Button").Single();
        XElement macro = menu.Elements("MacroGroup").Single(g => (string)g.Attribute("Name") == "Tools").Elements("Macro").Single();
        // Macro attributes come in the order Name, Id, Command, Tag, and Id must equal the
        // button's MacroID.
        Assert.Equal("Line " + button.Attribute("MacroID").Value + " _line Line",
            string.Join(" ", macro.Attributes().Select(a => a.Value)));
        Assert.Equal("Line", (string)button.Attribute("Name"));
    }

    [Fact]
    public void SecondButtonReusesToolbarAndMacroGroup()
    {
        Run("Tools\nLine\n_line\nspds_menu\n");
        Application.SetSystemVariable("FILEDIA", 1); // as the queued _filedia would have set it
        string[] queued = Run("Tools\nArc\n_arc\nspds_menu\n");

        Assert.Equal("_filedia 1 spToolbar \"Tools\" ", queued[^1]);
        XElement menu = XElement.Parse(Read("spds_menu.cui"));
        // The second button is appended after the first.
        Assert.Equal(new[] { "Line", "Arc" }, menu.Elements("Toolbar").Single().Elements("Button").Select(b => (string)b.Attribute("Name")));
        Assert.Equal(2, menu.Elements("MacroGroup").Single().Elements("Macro").Count());
    }

    [Theory]
    [InlineData("Tools\n\n_line\nmc_menu\n")]
    [InlineData("Tools\nLine\n")]
    [InlineData("Tools\nLine\n_line\nno_menu\n")]
    public void EmptyOrCancelledAnswerOrUnknownPartialChangesNothing(string answers)
    {
        string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
        // Snapshot every file so any write, even an identical one, is checked by content.
        string[] before = files.Select(File.ReadAllText).ToArray();

        Assert.Empty(Run(answers));
        Assert.Equal(before, files.Select(File.ReadAllText));
    }
}
