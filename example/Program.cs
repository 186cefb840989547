using System;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Xml;
using Xeam.VisualInstaller.SystemValidation;

namespace Example
{
    /// <summary>
    /// Does the installer host's part: finds the checks through MEF, hands each its node of the
    /// config and runs it. An item named on the command line has its help button pressed.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            var config = new XmlDocument();
            config.Load(System.IO.Path.Combine(folder, "SystemValidation.xml"));
            var container = new CompositionContainer(new DirectoryCatalog(folder));
            foreach (var item in container.GetExportedValues<ISystemValidationItem>())
            {
                item.ValidationItemNode = config.DocumentElement[item.ValidationItemNodeName];
                item.Completed += state => Console.WriteLine("{0}: {1}{2}{3}", item.Text, state, Environment.NewLine, item.Detail);
                item.Initialize();
                item.Execute();
                if (args.Contains(item.ValidationItemNodeName) && item.ShowHelpActionButton)
                {
                    item.HelpActionCompleted += (result, message) => Console.WriteLine("{0}: {1}, {2}", item.HelpActionButtonText, result, message);
                    try { item.ExecuteHelpAction(); }
                    catch (Exception e) { Console.WriteLine("{0}: {1}", item.HelpActionButtonText, e.Message); }
                }
            }
        }
    }
}
