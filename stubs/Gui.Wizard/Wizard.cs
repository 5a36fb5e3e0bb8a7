// Stand-in for Gui.Wizard, the outside WinForms wizard control: a control that shows one page at a
// time with Back, Next (Finish on a finish page), Cancel and Help buttons, and tells the pages and
// the host when a page is left or shown.
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Gui.Wizard
{
    public delegate void PageEventHandler(object sender, PageEventArgs e);

    /// <summary>Raised when a page is left by Next; a handler may change Page to go elsewhere.</summary>
    public class PageEventArgs : EventArgs
    {
        public PageEventArgs(WizardPage page, int pageIndex)
        {
            Page = page;
            PageIndex = pageIndex;
        }

        /// <summary>The page that is shown next; null leaves the wizard where it is.</summary>
        public WizardPage Page { get; set; }

        public int PageIndex { get; private set; }
    }

    public class WizardPage : Panel
    {
        public bool IsFinishPage { get; set; }

        public event PageEventHandler CloseFromNext;
        public event EventHandler ShowFromNext;

        internal void OnCloseFromNext(PageEventArgs e)
        {
            CloseFromNext?.Invoke(this, e);
        }

        internal void OnShowFromNext()
        {
            ShowFromNext?.Invoke(this, EventArgs.Empty);
        }
    }

    public class PageCollection : List<WizardPage>
    {
    }

    public class Wizard : UserControl
    {
        private readonly Panel _buttonPanel = new Panel { Dock = DockStyle.Bottom, Height = 40 };
        private readonly Button _back = new Button { Text = "< Back" };
        private readonly Button _next = new Button { Text = "Next >" };
        private readonly Button _cancel = new Button { Text = "Cancel" };
        private readonly Button _help = new Button { Text = "Help" };
        private WizardPage _page;

        public Wizard()
        {
            Pages = new PageCollection();
            int x = 8;
            foreach (Button button in new[] { _help, _back, _next, _cancel })
            {
                button.Top = 8;
                button.Left = x;
                x += button.Width + 8;
                _buttonPanel.Controls.Add(button);
            }
            Controls.Add(_buttonPanel);
            _back.Click += (s, e) => Back();
            _next.Click += (s, e) => Next();
            _cancel.Click += (s, e) => Cancel();
            _help.Click += (s, e) => WizardHelp?.Invoke(this, new HelpEventArgs(MousePosition));
        }

        public event CancelEventHandler CloseFromCancel;
        public event HelpEventHandler WizardHelp;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PageCollection Pages { get; private set; }

        public bool NextEnabled
        {
            get { return _next.Enabled; }
            set { _next.Enabled = value; }
        }

        /// <summary>The page shown; null until the wizard is loaded.</summary>
        [Browsable(false)]
        public WizardPage Page
        {
            get { return _page; }
        }

        protected override void OnLoad(EventArgs e)
        {
            if (_page == null && Pages.Count > 0)
                ActivatePage(Pages[0]);
            base.OnLoad(e);
        }

        public void Next()
        {
            if (_page == null)
                return;
            int index = Pages.IndexOf(_page);
            var args = new PageEventArgs(index + 1 < Pages.Count ? Pages[index + 1] : null, index + 1);
            _page.OnCloseFromNext(args);
            if (args.Page != null && !IsDisposed)
            {
                ActivatePage(args.Page);
                args.Page.OnShowFromNext();
            }
        }

        public void Back()
        {
            int index = _page == null ? -1 : Pages.IndexOf(_page);
            if (index > 0)
                ActivatePage(Pages[index - 1]);
        }

        private void Cancel()
        {
            var args = new CancelEventArgs();
            CloseFromCancel?.Invoke(this, args);
            if (!args.Cancel && ParentForm != null)
            {
                ParentForm.DialogResult = DialogResult.Cancel;
                ParentForm.Close();
            }
        }

        private void ActivatePage(WizardPage page)
        {
            _page = page;
            foreach (WizardPage p in Pages)
                p.Visible = p == page;
            page.BringToFront();
            _back.Enabled = Pages.IndexOf(page) > 0;
            _next.Text = page.IsFinishPage ? "Finish" : "Next >";
        }
    }
}
