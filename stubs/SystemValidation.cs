// Stand-in for the installer host's library, which is not to be had: only the members that the
// checks in src/ and the example host call.
using System;
using System.Xml;

namespace Xeam.VisualInstaller.SystemValidation
{
    public enum ValidationState { Passed, Failed }

    public enum HelpActionResult { Success }

    public interface ISystemValidationItem
    {
        string ValidationItemNodeName { get; }
        XmlNode ValidationItemNode { get; set; }
        string Text { get; }
        string Detail { get; }
        bool ShowHelpActionButton { get; }
        string HelpActionButtonText { get; }
        event Action<ValidationState> Completed;
        event Action<HelpActionResult, string> HelpActionCompleted;
        void Initialize();
        void Execute();
        void ExecuteHelpAction();
    }

    public abstract class SystemValidationBase : ISystemValidationItem
    {
        public abstract string ValidationItemNodeName { get; }
        public XmlNode ValidationItemNode { get; set; }
        public string Text { get; set; }
        public string Detail { get; set; }
        public virtual bool ShowHelpActionButton { get; set; }
        public virtual bool ShowProgressOnHelpAction { get; set; }
        public virtual bool ShowProgressRingOnHelpAction { get; set; }
        public virtual string HelpActionExecuteText { get; set; }
        public virtual string HelpActionButtonText { get; set; }
        public event Action<ValidationState> Completed;
        public event Action<HelpActionResult, string> HelpActionCompleted;

        public abstract void Initialize();
        public abstract void Execute();
        public abstract void ExecuteHelpAction();

        protected void RaiseCompleted(ValidationState state)
        {
            Completed?.Invoke(state);
        }

        protected void RaiseHelpActionCompleted(HelpActionResult result, string message)
        {
            HelpActionCompleted?.Invoke(result, message);
        }
    }
}
