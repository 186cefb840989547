/*
 * Checks whether any Adobe Reader or Acrobat release marked as supported in this item's XML node
 * is installed, by looking for its registry Installer key, and reports Passed or Failed. Execute
 * walks the child elements, turns each Version into a registry folder name, probes the machine and
 * user hives for the given Plattform, and stops at the first hit. It then fills Detail with every
 * listed version and raises completion. The help action opens the download page.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Xml;
using Xeam.VisualInstaller.SystemValidation;

namespace MigrationManager.VisualInstaller.SystemValidation
{

    /// <summary>
    /// The MEF export lets this class be discovered as an ISystemValidationItem without being
    /// registered by hand.
    /// </summary>
    [Export(typeof(ISystemValidationItem))]
    public class AdobeReaderValidation : SystemValidationBase
    {
        public override string ValidationItemNodeName
        {
            get { return "AdobeReaderValidation"; }
        }

        /// <summary>
        /// These setters throw away any assigned value, so the help button settings stay fixed.
        /// </summary>
        public override bool ShowHelpActionButton { get => true; set {} }
        public override bool ShowProgressOnHelpAction { get => false; set{} }
        public override bool ShowProgressRingOnHelpAction { get => true; set{} }
        public override string HelpActionExecuteText { get => "Executing.."; set{} }
        public override string HelpActionButtonText { get => "Adobe Reader Download"; set{} }

        public override void Execute()
        {
            ValidationState systemState = ValidationState.Failed;

            // Every child node must be an element that has Supported, Version and Plattform
            // attributes. A comment node or a missing attribute throws, and RaiseCompleted is then
            // never reached.
            foreach (XmlElement cNode in ValidationItemNode.ChildNodes)
            {
                if (cNode.Attributes["Supported"].Value == "true")
                {
                    string version = cNode.Attributes["Version"].Value;
                    string regVersion = "";

                    // The versions X and XI map to the folders 10.0 and 11.0. DC, 2015 and 2017
                    // pass through unchanged. An unlisted value leaves regVersion empty.
                    switch (version)
                    {
                        case "X":
                            regVersion = "10.0";
                            break;
                        case "XI":
                            regVersion = "11.0";
                            break;
                        case "DC":
                            regVersion = "DC";
                            break;
                        case "2015":
                            regVersion = "2015";
                            break;
                        case "2017":
                            regVersion = "2017";
                            break;
                    }

                    string plattform = cNode.Attributes["Plattform"].Value;

                    // Any runs both blocks, so it probes the plain paths and the Wow6432Node
                    // paths. For example, Version XI with Plattform Any checks Acrobat
                    // Reader\11.0\Installer in both layouts.
                    if (plattform == "32Bit" | plattform == "Any")
                    {
                        // Each path is tried under both product names and both hives. The break
                        // leaves the loop at the first match, so later entries are not probed.
                        if (KeyExists(Registry.LocalMachine, string.Format(@"SOFTWARE\Adobe\Acrobat Reader\{0}\Installer", regVersion)) || KeyExists(Registry.CurrentUser, string.Format(@"SOFTWARE\Adobe\Acrobat Reader\{0}\Installer", regVersion)) || KeyExists(Registry.LocalMachine, string.Format(@"SOFTWARE\Adobe\Adobe Acrobat\{0}\Installer", regVersion)) || KeyExists(Registry.CurrentUser, string.Format(@"SOFTWARE\Adobe\Adobe Acrobat\{0}\Installer", regVersion)))
                        { systemState = ValidationState.Passed; break; }
                    }
                    if (plattform == "64Bit" | plattform == "Any")
                    {
                        if (KeyExists(Registry.LocalMachine, string.Format(@"SOFTWARE\Wow6432Node\Adobe\Acrobat Reader\{0}\Installer", regVersion)) || KeyExists(Registry.CurrentUser, string.Format(@"SOFTWARE\Wow6432Node\Adobe\Acrobat Reader\{0}\Installer", regVersion)) || KeyExists(Registry.LocalMachine, string.Format(@"SOFTWARE\Wow6432Node\Adobe\Adobe Acrobat\{0}\Installer", regVersion)) || KeyExists(Registry.CurrentUser, string.Format(@"SOFTWARE\Wow6432Node\Adobe\Adobe Acrobat\{0}\Installer", regVersion)))
                        { systemState = ValidationState.Passed; break; }
                    }
                }
            }

            // The heading depends on the result, but the list that follows is the same for both
            // outcomes.
            if (systemState == ValidationState.Passed) { Detail = "At least one of the supported versions of Adobe Reader was found on your system. Supported Versions:" + Environment.NewLine + Environment.NewLine; }
            else if (systemState == ValidationState.Failed) { Detail = "Adobe Reader is required. Supported Versions:" + Environment.NewLine + Environment.NewLine; }

            else { Detail = ""; }

            if (Detail != "")
            {
                // This loop lists every child element, including those whose Supported flag is not
                // true.
                foreach (XmlElement cNode in ValidationItemNode.ChildNodes)
                {
                    string supportedVersion = cNode.Attributes["DisplayName"].Value;
                    string plattform = cNode.Attributes["Plattform"].Value;
                    Detail += string.Format("  - {0}, {1}{2}", supportedVersion, plattform, Environment.NewLine);
                }
            }
            // Completion is raised only after Detail is complete, so listeners see the full text.
            RaiseCompleted(systemState);
        }

        // Disposes the opened key, so no registry handle is left to the finalizer.
        private static bool KeyExists(RegistryKey hive, string path)
        {
            // OpenSubKey opens the key read-only and returns null for a missing path, which gives
            // false.
            using (RegistryKey key = hive.OpenSubKey(path)) { return key != null; }
        }

        /// <summary>
        /// Sets the display name and clears any Detail left from an earlier run.
        /// </summary>
        public override void Initialize()
        {
            Text = "Adobe Acrobat Reader";
            Detail = "";
        }

        public override void ExecuteHelpAction()
        {
            // Success is reported as soon as the page is launched, without waiting for any
            // download.
            Process.Start("https://get.adobe.com/reader/");
            RaiseHelpActionCompleted(HelpActionResult.Success, "Finish");
        }
    }
}
