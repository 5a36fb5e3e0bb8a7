/*
 * Turns a form's legacy MainMenu into a mergeable MenuStrip and adds Basic and Normal view-mode
 * entries under a View menu. It also grows or shrinks the form by one menu height as the strip is
 * shown or hidden. InitializeMergeMenu builds the strip, caches it in mainMenuStrip and then calls
 * AdjustProductMenu, which only resizes once that cache is set. The inherited heightOffset field
 * records whether the extra height is currently applied, so repeated show or hide calls change the
 * height only once.
 */
namespace TELTANEX.VALRIBEX.Controls
{
  using System;
  using System.ComponentModel.Design;
  using System.Windows.Forms;

  using Foundation;
  using Foundation.Interfaces;
  using global::Utilities;

  public class TeltaNexProductForm : TeltaNexFormBase, ILegacyProductForm
  {
    protected const int MERGEORDER_VIEW = 8;
    /// <summary>
    /// Number of pixels the form grows by, and its child controls move down by, while the menu
    /// strip is shown.
    /// </summary>
    protected const int MENU_HEIGHT = 26;
    
    private MainMenu mainMenu;
    private ToolStrip mainMenuStrip;
    private ToolStripMenuItem _viewMenu;
    private IDeviceFileHandler _deviceFileHandler;

    public TeltaNexProductForm()
      : base()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Releases the menu objects held by this form and nulls each field, so a repeated call skips
    /// them, before the base class finishes disposal.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (mainMenu != null)
      {
        mainMenu.Dispose();
        mainMenu = null;
      }
      if (mainMenuStrip != null)
      {
        mainMenuStrip.Dispose();
        mainMenuStrip = null;
      }
      if (_viewMenu != null)
      {
        _viewMenu.Dispose();
        _viewMenu = null;
      }

      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(292, 266);
      this.Name = "TeltaNexProductForm";
      AutoSize = true;
      AutoSizeMode = AutoSizeMode.GrowAndShrink;
    }

    #region Public (implementing/overriding) Members

    /// <summary>
    /// Recycling is allowed only when the incoming form is also a product form and this form is
    /// both floating and marked as a recycle point; a null form is never recycled.
    /// </summary>
    public override Boolean CanRecycle(TeltaNexFormBase newForm)
    {
      if (newForm == null)
        return false;

      if ((newForm is TeltaNexProductForm) && IsFloating && IsRecyclePoint)
        return true;

      return false;
    }

    /// <summary>
    /// When no preferences are loaded, IsRecyclePoint keeps its current value.
    /// </summary>
    protected override void SetRecyclePoint()
    {
      if (TeltaNexApplication.Preferences != null)
      {
        IsRecyclePoint = TeltaNexApplication.Preferences.RecycleDevicePanel;
      }
    }

    #endregion Public (implementing/overriding) Members

    #region Protected Methods

    /// <summary>
    /// The command is enabled, visible and supported from the start, so it can be invoked as soon
    /// as it is registered.
    /// </summary>
    protected MenuCommand CreateCommandHandler(EventHandler eh, CommandID command)
    {
      return new MenuCommand(eh, command)
      {
        Enabled = true,
        Visible = true,
        Supported = true
      };
    }

    /// <summary>
    /// Hook for derived forms to register commands; the base form registers none.
    /// </summary>
    protected virtual void AddMenuCommandHandlers(IMenuCommandService menuService)
    {
    }

    #endregion Protected Methods

    #region Public Methods

    /// <summary>
    /// If a legacy Menu is set, it is detached from the form and rebuilt item by item on a new
    /// MenuStrip, which is then added to the controls. If only a strip exists, it just gets the
    /// view entries.
    /// </summary>
    public void InitializeMergeMenu()
    {
      if (Menu != null)
      {
        this.mainMenu = Menu;
        this.Menu = null;
        this.MainMenuStrip = new MenuStrip();
        this.AddMenuItems(this.mainMenu.MenuItems, null);

        this.AddViewMenus();
        this.Controls.Add(MainMenuStrip);
      }
      else if (MainMenuStrip != null)
      {
        this.AddViewMenus();
      }

      // Cached because AdjustProductMenu tests this field; when the form has neither menu it stays
      // null and no resizing happens.
      mainMenuStrip = MainMenuStrip;

      AdjustProductMenu(this.IsFloating);
    }

    /// <summary>
    /// The floating state doubles as the menu's visibility. Layout is suspended so the height
    /// change and the control moves are laid out in one pass.
    /// </summary>
    public void AdjustProductMenu(Boolean showMenu)
    {
      IsFloating = showMenu;

      SuspendLayout();
      if (mainMenuStrip != null)
      {
        AdjustFormForMenu(showMenu);
      }
      ResumeLayout(false);
      Invalidate();
    }

    /// <summary>
    /// A strip hosted in a ToolStripPanel takes no space in the form's client area, so only its
    /// visibility changes. Otherwise showing adds MENU_HEIGHT once, and hiding removes it only if
    /// it was added.
    /// </summary>
    protected void AdjustFormForMenu(Boolean showMenu)
    {
      if (MainMenuStrip == null)
      {
        return;
      }
      mainMenuStrip.Visible = showMenu;
      if (MainMenuStrip.Parent is ToolStripPanel)
      {
        return;
      }

      int adjustment = 0;
      if (showMenu)
      {
        // For a node with this class ID and class name, showing the menu leaves the form height
        // and control positions unchanged.
        if ((Node.ClassID == 200) && (Node.ClassName == "VELROVEL Hub4000Q"))
        {
          return;
        }

        if (heightOffset > 0)
        {
          return;
        }

        adjustment = MENU_HEIGHT;
        heightOffset = MENU_HEIGHT;

        this.Height += MENU_HEIGHT;
      }
      else
      {
        // Hiding shrinks by MENU_HEIGHT only when the height was increased for the menu.
        if (heightOffset <= 0)
        {
          return;
        }
        heightOffset = 0;
        this.Height -= MENU_HEIGHT;
        adjustment = -MENU_HEIGHT;
      }

      // Each child control moves by the adjustment, clamped at zero; for example, Y=10 becomes 36
      // on show, and on hide 10-26=-16 is clamped to 0.
      foreach (Control c in this.Controls)
      {
        Int32 y = (c.Location.Y + adjustment);
        if (y < 0)
        {
          y = 0;
        }
        c.Location = new System.Drawing.Point(c.Location.X, y);
      }
    }

    /// <summary>
    /// The original MenuItem is kept in Tag so OnMenuClick can forward clicks to it. Each legacy
    /// merge type maps to a ToolStripItem merge action; MergeItems becomes MatchOnly.
    /// </summary>
    private ToolStripMenuItem CreateToolStripMenu(MenuItem item)
    {
      ToolStripMenuItem tsm = new ToolStripMenuItem();

      tsm.Text = item.Text;
      tsm.MergeIndex = item.MergeOrder;
      tsm.Tag = item;
      tsm.Visible = item.Visible;
      switch (item.MergeType)
      {
        case MenuMerge.Add:
          tsm.MergeAction = MergeAction.Append;
          break;
        case MenuMerge.MergeItems:
          tsm.MergeAction = MergeAction.MatchOnly;
          break;
        case MenuMerge.Remove:
          tsm.MergeAction = MergeAction.Remove;
          break;
        case MenuMerge.Replace:
          tsm.MergeAction = MergeAction.Replace;
          break;
      }

      return tsm;
    }

    /// <summary>
    /// Recursive walk: "-" becomes a separator, top-level items go on the strip, and nested items
    /// go on their parent's drop-down. Leaf items forward clicks, and parent items recurse into
    /// their children.
    /// </summary>
    private void AddMenuItems(Menu.MenuItemCollection items, ToolStripMenuItem parentMenu)
    {
      foreach(MenuItem item in items)
      {
        if (item.Text == "-")
        {
          ToolStripSeparator seperator = new ToolStripSeparator();
          seperator.Size = new System.Drawing.Size(177, 6);
          if (item.MergeType == MenuMerge.Remove)
          {
            seperator.MergeAction = MergeAction.Remove;
          }
          parentMenu.DropDownItems.Add(seperator);
        }
        else
        {
          ToolStripMenuItem tsm = CreateToolStripMenu(item);
          if (parentMenu == null)
          {
            MainMenuStrip.Items.Add(tsm);
          }
          else
          {
            parentMenu.DropDownItems.Add(tsm);
          }

          if (!item.IsParent)
          {
            tsm.Click += OnMenuClick;
          }
          else if (item.IsParent)
          {
            AddMenuItems(item.MenuItems, tsm);
          }
        }
      }
    }

    /// <summary>
    /// Runs only when both simple and normal forms are available. Because every entry is inserted
    /// at position 0, the final order is Basic, Normal, then the separator above any existing View
    /// entries.
    /// </summary>
    private void AddViewMenus()
    {
      if (FormsAvailable != null && FormsAvailable.IsSimple && FormsAvailable.IsNormal)
      {
        ToolStripMenuItem basicMenu = null, normalMenu = null;

        // Worked example: a View menu with three entries yields 2, so Basic and Normal get merge
        // index 2 and the separator gets 3.
        int insertIndex = FindOrCreateViewMenu();

        // no view menu, since no menu in the XML file; just get out of here
        if (_viewMenu == null)
        {
          return;
        }

        // The entry for the form type already in use starts disabled.
        basicMenu = CreateMenuEntry("&Basic", insertIndex, OnClickSimple);
        if (FormType == FormTypes.SIMPLE)
        {
          basicMenu.Enabled = false;
        }

        normalMenu = CreateMenuEntry("&Normal", insertIndex++, OnClickNormal);
        if (FormType == FormTypes.NORMAL)
        {
          normalMenu.Enabled = false;
        }

        if (_viewMenu.DropDownItems.Count > 0)
        {
          ToolStripSeparator separator = new ToolStripSeparator();
          separator.MergeIndex = insertIndex;
          separator.MergeAction = MergeAction.Insert;
          _viewMenu.DropDownItems.Insert(0, separator);
        }

        if (normalMenu != null)
        {
          _viewMenu.DropDownItems.Insert(0, normalMenu);
        }

        if (basicMenu != null)
        {
          _viewMenu.DropDownItems.Insert(0, basicMenu);
        }
      } // end inserting of view menus into the list
    }

    private ToolStripMenuItem CreateMenuEntry(string name, int mergeIndex, EventHandler handler)
    {
      return new ToolStripMenuItem(name, null, new EventHandler(handler))
      {
        MergeIndex = mergeIndex,
        MergeAction = MergeAction.Insert,
        Visible = true,
        Enabled = true
      };
    }

    /// <summary>
    /// Looks for "&amp;View" among the top-level items. Along the way it counts File menus, and
    /// Edit menus while fewer than two have been seen, to choose where a new View menu goes. For
    /// example, with File and Edit seen, View is created at index 2. If neither is seen and no View
    /// exists, _viewMenu stays null.
    /// </summary>
    private int FindOrCreateViewMenu()
    {
      int viewSubMenusCount = 0, aSeenMenu = 0;

      foreach (ToolStripMenuItem item in MainMenuStrip.Items)
      {
        if (item.Text == "&View")
        {
          _viewMenu = item;
          viewSubMenusCount = _viewMenu.DropDownItems.Count - 1;
          break;
        }
        // found a menu that typically is before the "View" menu (if not before Edit)
        else if (item.Text.Contains("File") || (item.Text.Contains("Edit") && (aSeenMenu < 2)))
        {
          aSeenMenu++;
        }
      }

      // no XML file defined, so create the "default menu" and insert it above
      // the "Edit" menu -- which was defined by the control designer.
      if ((_viewMenu == null) && (aSeenMenu != 0))
      {
        _viewMenu = new ToolStripMenuItem("&View");
        _viewMenu.MergeIndex = 2;
        _viewMenu.MergeAction = MergeAction.MatchOnly;

        MainMenuStrip.Items.Insert(aSeenMenu, _viewMenu);
      }

      // Returns one less than the existing View entry count when a View menu was found, or 0 when
      // one was created.
      return viewSubMenusCount;
    }

    /// <summary>
    /// Enables the entry for the mode being left and disables the target mode's entry; for example,
    /// goingBasic true disables Basic and enables Normal. Other entries are untouched.
    /// </summary>
    public void UpdateModeMenu(Boolean goingBasic)
    {
      if (_viewMenu == null)
        return;

      int count = 0;
      ToolStripItem menu = null;

      foreach (ToolStripItem item in _viewMenu.DropDownItems)
      {
        if (item.Text == "&Basic")
        {
          menu = item;
          if (!goingBasic)
          {
            menu.Enabled = true;
          }
          else
          {
            menu.Enabled = false;
          }
        }
        else if (item.Text == "&Normal")
        {
          menu = item;
          if (goingBasic)
          {
            menu.Enabled = true;
          }
          else
          {
            menu.Enabled = false;
          }
        }
        else
        {
          count++;
        }
      }
    }

    /// <summary>
    /// Clicking the mode already shown does nothing; otherwise the menu is updated before the base
    /// class switches the form.
    /// </summary>
    protected override void OnClickSimple(object sender, System.EventArgs e)
    {
      if (FormType != FormTypes.SIMPLE)
      {
        UpdateModeMenu(true);
        base.OnClickSimple(sender, e);
      }
    }

    protected override void OnClickNormal(object sender, System.EventArgs e)
    {
      if (FormType != FormTypes.NORMAL)
      {
        UpdateModeMenu(false);
        base.OnClickNormal(sender, e);
      }
    }

    /// <summary>
    /// Subscribed only on converted legacy items, so sender is a ToolStripMenuItem. PerformClick
    /// runs the legacy item's own Click handlers.
    /// </summary>
    protected virtual void OnMenuClick(object sender, EventArgs e)
    {
      ToolStripMenuItem tsi = (ToolStripMenuItem)sender;

      if (tsi.Tag is MenuItem)
      {
        MenuItem item = (MenuItem)tsi.Tag;
        item.PerformClick();
      }
    }

    #endregion Public Methods

    #region Public Properties

    public IDeviceFileHandler DeviceFileHandler
    {
      get { return _deviceFileHandler; }
      set { _deviceFileHandler = value; }
    }
    #endregion Public Properties
  } // end class TeltaNexProductForm
} // end namespace TELTANEX.VALRIBEX.Controls
