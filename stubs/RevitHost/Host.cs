// Stand-in for the host program (Revit): does what Revit does for an add-in. It reads the .addin manifests,
// starts each external application and prints the ribbon it built and the manifests' commands (Add-Ins > External
// Tools), opens the model with a preset selection and preset picks, runs the external commands by class name one
// after another in the same session, prints each one's result, message, the selection (when the command changed it)
// and the document's changes, saves the model and shuts the applications down.
// Command line: RevitHost.exe <manifest.addin or folder of them>... [--model model.xml] [--select 5,7] [--pick 12] [--pick 12@1,2,0]
//   [--pick 5,7] [--pick 3.0,4.0,0] [--command Full.Class.Name or ClassName] [--save out.xml]
// --command may be given more than once: the commands run in that order and share the picks, as a user runs them
// one after another in Revit. Each --pick answers the next picking prompt: an element id (optionally @ the clicked point), ids for PickObjects
// or a rectangle, or a point x,y,z (feet). Exit code 0; 1 when something threw or the command failed; 2 for bad args.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace RevitHost
{
    public static class Host
    {
        public const string Usage = "RevitHost.exe <manifest.addin>... [--model model.xml] [--select 5,7] [--pick 12] [--pick 3.0,4.0,0] [--command Full.Class.Name]... [--save out.xml]";

        /// <summary>
        /// One &lt;AddIn&gt; entry of a manifest.
        /// </summary>
        private class AddIn
        {
            public string Type;
            public string Name;
            public string Text;
            public string FullClassName;
            public AddInId AddInId;
            public Assembly Assembly;
        }

        private class Options
        {
            public readonly List<string> Manifests = new List<string>();
            public readonly List<string> Picks = new List<string>();
            public string Model;
            public string Select;
            public readonly List<string> Commands = new List<string>();
            public string Save;
        }

        /// <summary>
        /// Runs one session; everything the session and the add-ins print goes to output. Returns the exit code:
        /// 0, or 1 when something threw or the command failed, 2 for a wrong command line.
        /// </summary>
        public static int Run(string[] args, TextWriter output)
        {
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                Options options = Parse(args);
                if (options == null)
                {
                    output.WriteLine("Usage: " + Usage);
                    return 2;
                }
                return Run(options, output);
            }
            catch (Exception ex)
            {
                output.WriteLine("Host error: " + ex);
                return 1;
            }
            finally
            {
                output.Flush();
                Console.SetOut(console);
            }
        }

        private static Options Parse(string[] args)
        {
            Options options = new Options();
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                if (!arg.StartsWith("--"))
                {
                    // A folder stands for the manifests in it, as Revit's add-in folder does.
                    if (Directory.Exists(arg))
                        options.Manifests.AddRange(Directory.GetFiles(arg, "*.addin").OrderBy(f => f));
                    else
                        options.Manifests.Add(arg);
                    continue;
                }
                if (i + 1 >= args.Length)
                    return null;
                string value = args[++i];
                switch (arg)
                {
                    case "--model": options.Model = value; break;
                    case "--select": options.Select = value; break;
                    case "--pick": options.Picks.Add(value); break;
                    case "--command": options.Commands.Add(value); break;
                    case "--save": options.Save = value; break;
                    default: return null;
                }
            }
            return options;
        }

        private static int Run(Options options, TextWriter output)
        {
            // Each run is a new session: no updaters or schemas are left from an earlier one in this process.
            UpdaterRegistry.Clear();
            Autodesk.Revit.DB.ExtensibleStorage.Schema.Clear();
            UIApplication.ClearPostedRequests();
            AppDomain.CurrentDomain.AssemblyResolve -= ResolveFromAddInFolders;
            AppDomain.CurrentDomain.AssemblyResolve += ResolveFromAddInFolders;
            List<AddIn> addIns = new List<AddIn>();
            foreach (string manifest in options.Manifests)
                addIns.AddRange(ReadManifest(manifest));

            Autodesk.Revit.ApplicationServices.Application application = new Autodesk.Revit.ApplicationServices.Application();
            UIControlledApplication controlledApplication = new UIControlledApplication(new ControlledApplication());
            int exitCode = 0;

            // Start-up, in the order of the manifests.
            List<KeyValuePair<AddIn, IExternalApplication>> started = new List<KeyValuePair<AddIn, IExternalApplication>>();
            foreach (AddIn addIn in addIns.Where(a => a.Type == "Application"))
            {
                IExternalApplication externalApplication = (IExternalApplication)Activator.CreateInstance(FindType(addIn.Assembly, addIn.FullClassName));
                controlledApplication.ActiveAddInId = addIn.AddInId;
                Result result = externalApplication.OnStartup(controlledApplication);
                output.WriteLine("OnStartup " + addIn.Name + ": " + result);
                if (result == Result.Failed)
                    exitCode = 1;
                started.Add(new KeyValuePair<AddIn, IExternalApplication>(addIn, externalApplication));
            }
            PrintRibbon(controlledApplication, output);
            PrintExternalTools(addIns, output);

            // The model, its selection and the picks to come.
            Document document = options.Model != null ? application.OpenDocumentFile(options.Model) : application.NewProjectDocument(null);
            // Revit opens the model's links with it, as documents of the session.
            foreach (Document link in document.LinkedDocuments)
                application.AddDocument(link);
            UIApplication uiApplication = new UIApplication(application);
            uiApplication.SetActiveDocument(document);
            if (options.Select != null)
                uiApplication.ActiveUIDocument.Selection.SetElementIds(ParseIds(options.Select));
            Selection.ClearPicks();
            foreach (string pick in options.Picks)
                Selection.QueuePick(pick);

            foreach (string name in options.Commands)
            {
                AddIn owner;
                Type commandType = FindCommand(addIns, name, out owner);
                if (options.Commands.Count > 1)
                    output.WriteLine("Command: " + commandType.FullName);
                uiApplication.ActiveAddInId = owner.AddInId;
                if (!RunCommand(commandType, uiApplication, output))
                    exitCode = 1;
            }

            if (options.Save != null)
            {
                application.SaveDocumentAs(document, options.Save);
                output.WriteLine("Saved: " + options.Save);
            }
            application.CloseDocument(document);
            foreach (Document link in document.LinkedDocuments)
                application.CloseDocument(link);

            foreach (KeyValuePair<AddIn, IExternalApplication> pair in started)
            {
                controlledApplication.ActiveAddInId = pair.Key.AddInId;
                Result result = pair.Value.OnShutdown(controlledApplication);
                output.WriteLine("OnShutdown " + pair.Key.Name + ": " + result);
            }
            return exitCode;
        }

        private static readonly List<string> _addInFolders = new List<string>();

        /// <summary>
        /// An assembly an add-in asks for by name (any version) is looked for among those loaded, then in the add-ins' folders.
        /// </summary>
        private static Assembly ResolveFromAddInFolders(object sender, ResolveEventArgs args)
        {
            string name = new AssemblyName(args.Name).Name;
            Assembly loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
            if (loaded != null)
                return loaded;
            string path = _addInFolders.Select(f => Path.Combine(f, name + ".dll")).FirstOrDefault(File.Exists);
            return path != null ? Assembly.LoadFrom(path) : null;
        }

        private static IEnumerable<AddIn> ReadManifest(string manifestPath)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(manifestPath));
            if (!_addInFolders.Contains(folder))
                _addInFolders.Add(folder);
            XDocument manifest = XDocument.Load(manifestPath);
            foreach (XElement entry in manifest.Root.Elements("AddIn"))
            {
                string assemblyPath = (string)entry.Element("Assembly");
                if (!Path.IsPathRooted(assemblyPath))
                    assemblyPath = Path.Combine(folder, assemblyPath);
                string id = (string)entry.Element("AddInId") ?? (string)entry.Element("ClientId");
                AddIn addIn = new AddIn
                {
                    Type = (string)entry.Attribute("Type"),
                    FullClassName = (string)entry.Element("FullClassName"),
                    AddInId = new AddInId(id != null ? new Guid(id) : Guid.Empty),
                    Assembly = Assembly.LoadFrom(assemblyPath)
                };
                addIn.Text = (string)entry.Element("Text");
                addIn.Name = (string)entry.Element("Name") ?? addIn.Text ?? addIn.FullClassName;
                yield return addIn;
            }
        }

        private static void PrintRibbon(UIControlledApplication application, TextWriter output)
        {
            foreach (string tab in application.Panels.Select(p => p.TabName).Distinct())
            {
                output.WriteLine("Tab: " + tab);
                foreach (RibbonPanel panel in application.Panels.Where(p => p.TabName == tab))
                {
                    output.WriteLine("  Panel: " + panel.Name);
                    foreach (RibbonItem item in panel.ItemsWithSeparators)
                        PrintItem(item, "    ", output);
                }
            }
        }

        /// <summary>
        /// Revit lists the manifests' commands under Add-Ins > External Tools, by their Text.
        /// </summary>
        private static void PrintExternalTools(List<AddIn> addIns, TextWriter output)
        {
            List<AddIn> commands = addIns.Where(a => a.Type == "Command").ToList();
            if (commands.Count == 0)
                return;
            output.WriteLine("External Tools:");
            foreach (AddIn command in commands)
                output.WriteLine("  " + (command.Text ?? command.FullClassName) + " -> " + command.FullClassName);
        }

        private static void PrintItem(RibbonItem item, string indent, TextWriter output)
        {
            PushButton button = item as PushButton;
            PulldownButton pulldown = item as PulldownButton;
            if (item == null)
                output.WriteLine(indent + "---");
            else if (button != null)
                output.WriteLine(indent + "Button: " + button.ItemText + " -> " + button.ClassName);
            else if (pulldown != null)
            {
                output.WriteLine(indent + "Pulldown: " + pulldown.ItemText);
                foreach (PushButton child in pulldown.ItemsWithSeparators)
                    PrintItem(child, indent + "  ", output);
            }
        }

        /// <summary>
        /// The command's class by full or short name, in the add-ins' assemblies; owner is the manifest entry whose AddInId it runs under.
        /// </summary>
        private static Type FindCommand(List<AddIn> addIns, string name, out AddIn owner)
        {
            List<KeyValuePair<AddIn, Type>> found = new List<KeyValuePair<AddIn, Type>>();
            foreach (IGrouping<Assembly, AddIn> group in addIns.GroupBy(a => a.Assembly))
            {
                // A Command manifest for the class gives its own AddInId; else the assembly's first entry does.
                foreach (Type type in LoadableTypes(group.Key))
                {
                    if (!typeof(IExternalCommand).IsAssignableFrom(type) || type.IsAbstract || (type.FullName != name && type.Name != name))
                        continue;
                    AddIn entry = group.FirstOrDefault(a => a.Type == "Command" && a.FullClassName == type.FullName) ?? group.First();
                    found.Add(new KeyValuePair<AddIn, Type>(entry, type));
                }
            }
            if (found.Count == 0)
                throw new ArgumentException("No external command named " + name + " in the add-ins.");
            if (found.Count > 1)
                throw new ArgumentException("The name " + name + " stands for several commands: " + string.Join(", ", found.Select(f => f.Value.FullName).ToArray()));
            owner = found[0].Key;
            return found[0].Value;
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
        }

        private static Type FindType(Assembly assembly, string fullName)
        {
            Type type = assembly.GetType(fullName, false);
            if (type == null)
                throw new ArgumentException("No class " + fullName + " in " + assembly.Location + ".");
            return type;
        }

        /// <summary>
        /// Runs the command on an STA thread, as Revit's UI thread is, so its forms can show: the calling thread when it
        /// is one (Main is), else a new one. While modeless forms stay open the thread goes on pumping messages and
        /// raising Idling, until the last one closes.
        /// </summary>
        private static bool RunCommand(Type commandType, UIApplication uiApplication, TextWriter output)
        {
            bool ok = true;
            ThreadStart run = () =>
            {
                Document document = uiApplication.ActiveUIDocument.Document;
                int changesBefore = document.ChangeLog.Count;
                string selectionBefore = SelectionText(uiApplication);
                string message = "";
                ElementSet elements = new ElementSet();
                // A command in automatic mode runs inside one transaction, kept only when it succeeds.
                TransactionAttribute attribute = (TransactionAttribute)Attribute.GetCustomAttribute(commandType, typeof(TransactionAttribute));
                Transaction transaction = null;
                try
                {
                    IExternalCommand command = (IExternalCommand)Activator.CreateInstance(commandType);
                    if (attribute != null && attribute.Mode == TransactionMode.Automatic)
                    {
                        transaction = new Transaction(document, commandType.Name);
                        transaction.Start();
                    }
                    Result result = command.Execute(new ExternalCommandData(uiApplication), ref message, elements);
                    if (transaction != null && result == Result.Succeeded)
                        transaction.Commit();
                    else if (transaction != null)
                        transaction.RollBack();
                    output.WriteLine("Result: " + result);
                    if (result == Result.Failed)
                        ok = false;
                }
                catch (Exception ex)
                {
                    if (transaction != null && transaction.GetStatus() == TransactionStatus.Started)
                        transaction.RollBack();
                    output.WriteLine("Result: Failed (the command threw " + ex + ")");
                    ok = false;
                }
                output.WriteLine("Message: " + message);
                UIApplication.RunPostedRequests();
                if (elements.Size > 0)
                    output.WriteLine("Elements: " + string.Join(",", elements.Cast<Element>().Select(e => e.Id.IntegerValue.ToString(CultureInfo.InvariantCulture)).ToArray()));
                WaitForModelessForms(uiApplication);
                string selectionAfter = SelectionText(uiApplication);
                if (selectionAfter != selectionBefore)
                    output.WriteLine("Selection: " + selectionAfter);
                foreach (string change in document.ChangeLog.Skip(changesBefore))
                    output.WriteLine(change);
            };
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
                run();
            else
            {
                Thread thread = new Thread(run);
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                thread.Join();
            }
            return ok;
        }

        /// <summary>The selected ids in ascending order, comma-separated.</summary>
        private static string SelectionText(UIApplication uiApplication)
        {
            return string.Join(",", uiApplication.ActiveUIDocument.Selection.GetElementIds().Select(id => id.IntegerValue).OrderBy(i => i)
                .Select(i => i.ToString(CultureInfo.InvariantCulture)).ToArray());
        }

        private static void WaitForModelessForms(UIApplication uiApplication)
        {
            // Revit raises Idling after a command too: add-ins show their modeless windows from it.
            for (int i = 0; i < 10 && System.Windows.Forms.Application.OpenForms.Count == 0 && uiApplication.HasIdlingHandlers; i++)
            {
                uiApplication.RaiseIdling();
                UIApplication.RunPostedRequests();
            }
            if (System.Windows.Forms.Application.OpenForms.Count == 0)
                return;
            System.Windows.Forms.Timer idle = new System.Windows.Forms.Timer { Interval = 100 };
            idle.Tick += (sender, e) =>
            {
                UIApplication.RunPostedRequests();
                if (System.Windows.Forms.Application.OpenForms.Count == 0)
                    System.Windows.Forms.Application.ExitThread();
                else
                    uiApplication.RaiseIdling();
            };
            idle.Start();
            System.Windows.Forms.Application.Run();
            idle.Dispose();
        }

        private static List<ElementId> ParseIds(string text)
        {
            return text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => new ElementId(int.Parse(s.Trim(), CultureInfo.InvariantCulture)))
                .ToList();
        }
    }
}
