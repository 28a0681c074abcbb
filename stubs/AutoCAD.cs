// Stand-in for AutoCAD's .NET API: only the members that the plug-in and the host example call.
// It runs none of AutoCAD's commands: prompts are answered from standard input, queued commands
// are printed, and menu files are plain XML of this stand-in's own design.
namespace Autodesk.AutoCAD.Runtime
{
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public class CommandMethodAttribute : System.Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    using System;
    using System.Collections.Generic;
    using Autodesk.AutoCAD.EditorInput;

    public static class Application
    {
        // FILEDIA starts at 1, its default in AutoCAD.
        static readonly Dictionary<string, object> variables = new(StringComparer.OrdinalIgnoreCase) { ["FILEDIA"] = 1 };
        public static DocumentCollection DocumentManager { get; } = new();
        public static object GetSystemVariable(string name) => variables.GetValueOrDefault(name);
        public static void SetSystemVariable(string name, object value) => variables[name] = value;
    }

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; } = new();
    }

    public class Document
    {
        public Editor Editor { get; } = new();
        // A queued command is printed, a line each, in the order sent.
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
            => Console.WriteLine(command);
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    using System;

    public enum PromptStatus { OK, Cancel }

    public record PromptResult(PromptStatus Status, string StringResult);

    public class Editor
    {
        // The end of input cancels the prompt, as Esc would.
        public PromptResult GetString(string prompt)
        {
            Console.Write(prompt);
            string line = Console.ReadLine();
            return new PromptResult(line == null ? PromptStatus.Cancel : PromptStatus.OK, line);
        }
    }
}

namespace Autodesk.AutoCAD.Customization
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    public enum ToolbarOrient { top }
    public enum ToolbarVisible { hide }

    // A menu file: <Cui> holding <Partial> paths, <MacroGroup> of <Macro> and <Toolbar> of <Button>.
    public class CustomizationSection
    {
        readonly string path;
        readonly XDocument document;

        public CustomizationSection(string path)
        {
            this.path = path;
            document = XDocument.Load(path);
            document.Changed += (sender, e) => IsModified = true;
        }

        public bool IsModified { get; private set; }
        public string CUIFileBaseName => Path.GetFileNameWithoutExtension(path);
        public MenuGroup MenuGroup => new(document.Root);

        // A relative path is taken from the folder of this file.
        public List<string> PartialCuiFiles => document.Root.Elements("Partial")
            .Select(p => Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), p.Value)).ToList();

        public void Save()
        {
            document.Save(path);
            IsModified = false;
        }
    }

    // An element of a menu file, kept in its XML.
    public abstract class MenuElement
    {
        internal readonly XElement Xml;

        internal MenuElement(XElement xml) { Xml = xml; }

        // A new element joins its owner at index, or at the end when index is -1.
        internal MenuElement(MenuElement owner, string tag, string name, int index = -1)
        {
            Xml = new XElement(tag);
            Name = name;
            XElement next = owner.Xml.Elements(tag).ElementAtOrDefault(index);
            if (next == null) owner.Xml.Add(Xml); else next.AddBeforeSelf(Xml);
        }

        public string Name { get => (string)Xml.Attribute("Name"); set => Xml.SetAttributeValue("Name", value); }
    }

    public class MenuGroup : MenuElement
    {
        internal MenuGroup(XElement xml) : base(xml) { }
        public ToolbarCollection Toolbars => new(this);
        public IEnumerable<MacroGroup> MacroGroups => Xml.Elements("MacroGroup").Select(m => new MacroGroup(m));
    }

    public class ToolbarCollection
    {
        readonly MenuGroup group;
        internal ToolbarCollection(MenuGroup group) { this.group = group; }

        public Toolbar FindToolbarWithName(string name)
            => group.Xml.Elements("Toolbar").Select(t => new Toolbar(t)).FirstOrDefault(t => t.Name == name);
    }

    public class Toolbar : MenuElement
    {
        internal Toolbar(XElement xml) : base(xml) { }
        public Toolbar(string name, MenuGroup owner) : base(owner, "Toolbar", name) { }
        public ToolbarOrient ToolbarOrient { set => Xml.SetAttributeValue("Orient", value); }
        public ToolbarVisible ToolbarVisible { set => Xml.SetAttributeValue("Visible", value); }
    }

    public class MacroGroup : MenuElement
    {
        internal MacroGroup(XElement xml) : base(xml) { }
        public MacroGroup(string name, MenuGroup owner) : base(owner, "MacroGroup", name) { }
    }

    public class MenuMacro : MenuElement
    {
        public MenuMacro(MacroGroup owner, string name, string command, string tag) : base(owner, "Macro", name)
        {
            Xml.SetAttributeValue("Id", ElementID);
            Xml.SetAttributeValue("Command", command);
            Xml.SetAttributeValue("Tag", tag);
        }

        public string ElementID { get; } = Guid.NewGuid().ToString();
    }

    public class ToolbarButton : MenuElement
    {
        public ToolbarButton(Toolbar owner, int index) : base(owner, "Button", null, index) { }
        public string MacroID { set => Xml.SetAttributeValue("MacroID", value); }
    }
}
