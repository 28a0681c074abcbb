/*
 * Adds a button to a named toolbar in a partial customization file of the current main menu, then
 * reloads the menus so the change takes effect. The single command prompts for four strings in
 * order: toolbar name, button name, macro text and partial file base name. It stops with no change
 * if any prompt is cancelled or left empty. It finds the partial among those listed by the main
 * menu, reuses or creates a toolbar and a macro group with the same name, and links a new button
 * to a new macro. It then saves and queues unload and load commands for the main file and each
 * partial found on disk.
 */
namespace McCUIMan
{
    using System;
    using System.IO;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.Customization;
    using Autodesk.AutoCAD.EditorInput;
    using Autodesk.AutoCAD.Runtime;
    
    public class CUIMan
    {
        [CommandMethod("csAddToolbarButton")]
        public void addToolbarButton()
        {
            string toolbarName;
            string buttonName;
            string macroCommand;

            PromptResult pr;
            // Every prompt passes an empty message, so the user sees no prompt text and must
            // answer in the fixed order toolbar, button, macro, file.
            pr = Application.DocumentManager.MdiActiveDocument.Editor.GetString("");
            if (pr.Status != PromptStatus.OK || pr.StringResult.Length == 0)
                return;

            toolbarName = pr.StringResult;
            
            pr = Application.DocumentManager.MdiActiveDocument.Editor.GetString("");
            if (pr.Status != PromptStatus.OK || pr.StringResult.Length == 0)
                return;

            buttonName = pr.StringResult;

            pr = Application.DocumentManager.MdiActiveDocument.Editor.GetString("");
            if (pr.Status != PromptStatus.OK || pr.StringResult.Length == 0)
                return;

            macroCommand = pr.StringResult;

            pr = Application.DocumentManager.MdiActiveDocument.Editor.GetString("");
            if (pr.Status != PromptStatus.OK || pr.StringResult.Length == 0)
                return;

            string cuiFile = pr.StringResult;
            // Open the main menu file named by MENUNAME.
            string menuFile = Application.GetSystemVariable("MENUNAME") as string;

            // For a MENUNAME value of acad, the section is opened from acad.cui.
            menuFile += ".cui";


            CustomizationSection menuFilecs = new CustomizationSection(menuFile);
            // Let's get its partial CUI files
            CustomizationSection pcs = null;
            // Listed partials that are missing on disk are skipped, and the base-name match
            // ignores case.
            foreach (string pcui in menuFilecs.PartialCuiFiles)
            {
                if (File.Exists(pcui))
                {
                    CustomizationSection partcs = new CustomizationSection(pcui);
                    if (partcs.CUIFileBaseName.Equals(cuiFile, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // We have found the CUI file
                        pcs = partcs;
                        break;
                    }
                }
            }

            // If no partial matches, nothing is changed or saved.
            if (pcs == null)
                return;

            Toolbar pToolBar = pcs.MenuGroup.Toolbars.FindToolbarWithName(toolbarName);
            if (pToolBar == null)
            {
                // A new toolbar is created docked at the top but hidden.
                pToolBar = new Toolbar(toolbarName, pcs.MenuGroup);
                pToolBar.ToolbarOrient = ToolbarOrient.top;
                pToolBar.ToolbarVisible = ToolbarVisible.hide;
            }
            
            MacroGroup mg = null;
            // The macro group is looked up by the toolbar's name with an exact, case-sensitive
            // comparison, unlike the file match above.
            foreach (MacroGroup m in pcs.MenuGroup.MacroGroups)
            {
                if (m.Name == toolbarName)
                {
                    mg = m;
                    break;
                }
            }

            if (mg == null)
            {
                mg = new MacroGroup(toolbarName, pcs.MenuGroup);
            }

            // Add a toolbar button to the toolbar,
            // backed by a macro in the toolbar's macro group.
            MenuMacro mm = new MenuMacro(mg, buttonName,
                macroCommand, buttonName);

            ToolbarButton tbutt =
                new ToolbarButton(pToolBar, -1);
            // The button is tied to the macro by the macro's ElementID, not by name.
            tbutt.Name = buttonName;
                
            // We use the unique Guid id for our macro
            tbutt.MacroID = mm.ElementID;

            // Save our custom customization file
            pcs.Save();
            

            // Now let's handle the partial CUI files (if any)
            CustomizationSection[] pcsNew = new CustomizationSection[menuFilecs.PartialCuiFiles.Count];
            // i counts only the partials that exist on disk, so pcsNew is filled from index 0 and
            // the later loops stop at i. Any slots past i stay null.
            int i = 0;
            foreach (string cuiF in menuFilecs.PartialCuiFiles)
            {
                if (File.Exists(cuiF))
                {
                    pcsNew[i] = new CustomizationSection(cuiF);
                    i++;
                }
            }
            // The main file is saved first, then each reopened partial only if it reports
            // IsModified.
            menuFilecs.Save();

            for (int ii = 0; ii < i; ii++)
            {
                if (pcsNew[ii].IsModified)
                    pcsNew[ii].Save();
            }
            
            // Unload the menu files, then load them again
            Object filedia = Application.GetSystemVariable("FILEDIA");
            // With FILEDIA at 0, the queued cuiunload and cuiload commands read file names from
            // the command line instead of opening dialogs.
            Application.SetSystemVariable("FILEDIA", 0);
            // Partials are unloaded before the main file and loaded again after it.
            for (int ii = 0; ii < i; ii++)
            {
                Application.DocumentManager.MdiActiveDocument.SendStringToExecute(
                    "_cuiunload " + pcsNew[ii].CUIFileBaseName + " ", false, false, false);
            }
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(
                "_cuiunload " + menuFilecs.CUIFileBaseName + " ", false, false, false);
            // Load CUI file
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(
                "_cuiload " + menuFilecs.CUIFileBaseName + " ", false, false, false);
            for (int ii = 0; ii < i; ii++)
            {
                Application.DocumentManager.MdiActiveDocument.SendStringToExecute(
                    "_cuiload " + pcsNew[ii].CUIFileBaseName + " ", false, false, false);
            }
            
            // Restore FILEDIA and show the toolbar with the matching toolbar command
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(
                "_filedia " + filedia + " "+
                ((cuiFile.Equals("spds_menu",StringComparison.CurrentCultureIgnoreCase))?"sp":"mc")+
                "Toolbar \"" + toolbarName + "\" ", false, false, false);
        }
    }
}
