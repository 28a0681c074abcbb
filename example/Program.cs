// Does the host's part for the plug-in: MENUNAME from the first argument, then each line of
// standard input runs the command of that name; its prompts take the lines that follow.
using System;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;

Application.SetSystemVariable("MENUNAME", args[0]);
var commands = typeof(McCUIMan.CUIMan).Assembly.GetTypes().SelectMany(t => t.GetMethods())
    .Where(m => m.GetCustomAttribute<CommandMethodAttribute>() != null)
    .ToDictionary(m => m.GetCustomAttribute<CommandMethodAttribute>().GlobalName, StringComparer.OrdinalIgnoreCase);
string line;
while ((line = Console.ReadLine()) != null)
{
    if (commands.TryGetValue(line, out MethodInfo command))
        command.Invoke(Activator.CreateInstance(command.DeclaringType), null);
    else
        Console.WriteLine("Unknown command: " + line);
}
