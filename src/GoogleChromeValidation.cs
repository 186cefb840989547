/*
 * Reports Google Chrome as installed when an App Paths key for chrome.exe exists in the machine or
 * user hive. It sets Detail and raises completion with Passed or Failed. The help action opens the
 * Chrome download page.
 */
using System.ComponentModel.Composition;
using Xeam.VisualInstaller.SystemValidation;
using Microsoft.Win32;
using System.Diagnostics;


namespace MigrationManager.VisualInstaller.SystemValidation
{
    /// <summary>
    /// The MEF export makes this item discoverable alongside the other validation items.
    /// </summary>
    [Export(typeof(ISystemValidationItem))]
    public class GoogleChromeValidation : SystemValidationBase
    {
        public override string ValidationItemNodeName
        {
            get { return "GoogleChromeValidation"; }
        }

        /// <summary>
        /// The setters ignore assigned values, so these help settings stay fixed.
        /// </summary>
        public override bool ShowHelpActionButton { get => true; set {} }
        public override bool ShowProgressOnHelpAction { get => false; set{} }
        public override bool ShowProgressRingOnHelpAction { get => true; set{} }
        public override string HelpActionExecuteText { get => "Executing.."; set{} }
        public override string HelpActionButtonText { get => "Google Chrome Download"; set{} }

        public override void Execute()
        {
            Detail = "";
            // The single | evaluates both probes even when the machine hive already matches.
            // Either key alone is enough to pass.
            if (KeyExists(Registry.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\App Paths\chrome.exe") | KeyExists(Registry.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\App Paths\chrome.exe"))
            {
                Detail = "Google Chrome has been found on your system.";
                RaiseCompleted(ValidationState.Passed);
            }
            else
            {
                Detail = "Google Chrome is required.";
                RaiseCompleted(ValidationState.Failed);
            }
            
        }

        // Disposes the opened key, so no registry handle is left to the finalizer.
        private static bool KeyExists(RegistryKey hive, string path)
        {
            // OpenSubKey returns null for a missing key, so a missing key gives false.
            using (RegistryKey key = hive.OpenSubKey(path)) { return key != null; }
        }

        public override void Initialize()
        {
            Text = "Google Chrome";
            Detail = "";
        }

        public override void ExecuteHelpAction()
        {
            // Completion is raised right after the browser is launched, without waiting for the
            // user.
            Process.Start("https://www.google.com/intl/en/chrome/browser/desktop/");
            RaiseHelpActionCompleted(HelpActionResult.Success, "Finish help");
        }

    }
}
