namespace TELTANEX.VALRIBEX.Components
{
	partial class ControlPanelForm
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlPanelForm));
			this.panelContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.insertToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pastePanelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pasteAsPanelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.importFromClipboardAsPanelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.runPanelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpPanelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.controlsContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.insertControlsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pasteControlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pasteAsControlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.importFromClipboardControlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.importFromClipboardAsControlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exportToClipboardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.duplicateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.duplicateSpecialToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyVisualPropertoesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pasteVisualPropertiesStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.groupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ungroupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.layoutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.alignmentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.alignToGridMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.alignLeftsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.alignHorizontalCentersMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.alignRightsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.alignTopsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.alignVerticalCentersMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.alignBottomsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.sizeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.sizeToGridMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.makeSameWidthMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.makeSameHeightMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.makeSameSizeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.spacingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.makeHorizontalSpaceEqualMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.increaseHorizontalSpaceMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.decreaseHorizontalSpaceMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.removeHorizontalSpaceMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.makeVerticalSpaceEqualMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.increaseVerticalSpaceMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.decreaseVerticalSpaceMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.removeVerticalSpaceMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.orderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.bringToFrontMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.sendToBackMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.morphToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.readdressToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editParametersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.removeParametersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.attachAlertInfoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.collaborateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.customScaleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.makeLabelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.regionVertexToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.verbsToolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.lastToolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.helpControlsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.panelContextMenuStrip.SuspendLayout();
			this.controlsContextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelContextMenuStrip
			// 
			this.panelContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.insertToolStripMenuItem,
            this.pastePanelToolStripMenuItem,
            this.pasteAsPanelToolStripMenuItem,
            this.importFromClipboardAsPanelToolStripMenuItem,
            this.runPanelToolStripMenuItem,
            this.helpPanelToolStripMenuItem});
			this.panelContextMenuStrip.Name = "panelContextMenuStrip";
			this.panelContextMenuStrip.Size = new System.Drawing.Size(207, 136);
			// 
			// insertToolStripMenuItem
			// 
			this.insertToolStripMenuItem.Name = "insertToolStripMenuItem";
			this.insertToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
			this.insertToolStripMenuItem.Text = "Insert";
			// 
			// pastePanelToolStripMenuItem
			// 
			this.pastePanelToolStripMenuItem.Name = "pastePanelToolStripMenuItem";
			this.pastePanelToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
			this.pastePanelToolStripMenuItem.Text = "Paste";
			this.pastePanelToolStripMenuItem.Click += new System.EventHandler(this.OnPaste);
			// 
			// pasteAsPanelToolStripMenuItem
			// 
			this.pasteAsPanelToolStripMenuItem.Name = "pasteAsPanelToolStripMenuItem";
			this.pasteAsPanelToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
			this.pasteAsPanelToolStripMenuItem.Text = "Paste as";
			// 
			// importFromClipboardAsPanelToolStripMenuItem
			// 
			this.importFromClipboardAsPanelToolStripMenuItem.Name = "importFromClipboardAsPanelToolStripMenuItem";
			this.importFromClipboardAsPanelToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
			this.importFromClipboardAsPanelToolStripMenuItem.Text = "Import from clipboard as";
			// 
			// runPanelToolStripMenuItem
			// 
			this.runPanelToolStripMenuItem.Name = "runPanelToolStripMenuItem";
			this.runPanelToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
			this.runPanelToolStripMenuItem.Text = "Run Panel";
			this.runPanelToolStripMenuItem.Click += new System.EventHandler(this.OnRunPanel);
			// 
			// helpPanelToolStripMenuItem
			// 
			this.helpPanelToolStripMenuItem.Name = "helpPanelToolStripMenuItem";
			this.helpPanelToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
			this.helpPanelToolStripMenuItem.Text = "Help";
			this.helpPanelToolStripMenuItem.Click += new System.EventHandler(this.OnClickHelp);
			// 
			// controlsContextMenuStrip
			// 
			this.controlsContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.insertControlsToolStripMenuItem,
            this.cutToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.pasteControlToolStripMenuItem,
            this.pasteAsControlToolStripMenuItem,
            this.deleteToolStripMenuItem,
            this.importFromClipboardControlToolStripMenuItem,
            this.importFromClipboardAsControlToolStripMenuItem,
            this.exportToClipboardToolStripMenuItem,
            this.duplicateToolStripMenuItem,
            this.duplicateSpecialToolStripMenuItem,
            this.copyVisualPropertoesToolStripMenuItem,
            this.pasteVisualPropertiesStripMenuItem,
            this.groupToolStripMenuItem,
            this.ungroupToolStripMenuItem,
            this.layoutToolStripMenuItem,
            this.morphToolStripMenuItem,
            this.toolStripSeparator5,
            this.readdressToolStripMenuItem,
            this.editParametersToolStripMenuItem,
            this.removeParametersToolStripMenuItem,
            this.attachAlertInfoToolStripMenuItem,
            this.toolStripSeparator6,
            this.collaborateToolStripMenuItem,
            this.customScaleToolStripMenuItem,
            this.makeLabelToolStripMenuItem,
            this.regionVertexToolStripMenuItem,
            this.verbsToolStripSeparator,
            this.lastToolStripSeparator,
            this.helpControlsToolStripMenuItem});
			this.controlsContextMenuStrip.Name = "controlsContextMenuStrip";
			this.controlsContextMenuStrip.Size = new System.Drawing.Size(236, 666);
			// 
			// insertControlsToolStripMenuItem
			// 
			this.insertControlsToolStripMenuItem.Name = "insertControlsToolStripMenuItem";
			this.insertControlsToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.insertControlsToolStripMenuItem.Text = "Insert";
			// 
			// cutToolStripMenuItem
			// 
			this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
			this.cutToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.cutToolStripMenuItem.Text = "Cu&t";
			this.cutToolStripMenuItem.Click += new System.EventHandler(this.OnCut);
			// 
			// copyToolStripMenuItem
			// 
			this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			this.copyToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.copyToolStripMenuItem.Text = "&Copy";
			this.copyToolStripMenuItem.Click += new System.EventHandler(this.OnCopy);
			// 
			// pasteControlToolStripMenuItem
			// 
			this.pasteControlToolStripMenuItem.Name = "pasteControlToolStripMenuItem";
			this.pasteControlToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.pasteControlToolStripMenuItem.Text = "&Paste";
			this.pasteControlToolStripMenuItem.Click += new System.EventHandler(this.OnPaste);
			// 
			// pasteAsControlToolStripMenuItem
			// 
			this.pasteAsControlToolStripMenuItem.Name = "pasteAsControlToolStripMenuItem";
			this.pasteAsControlToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.pasteAsControlToolStripMenuItem.Text = "Paste as";
			// 
			// deleteToolStripMenuItem
			// 
			this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
			this.deleteToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.deleteToolStripMenuItem.Text = "&Delete";
			this.deleteToolStripMenuItem.Click += new System.EventHandler(this.OnDelete);
			// 
			// importFromClipboardControlToolStripMenuItem
			// 
			this.importFromClipboardControlToolStripMenuItem.Name = "importFromClipboardControlToolStripMenuItem";
			this.importFromClipboardControlToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.importFromClipboardControlToolStripMenuItem.Text = "Import from clipboard";
			this.importFromClipboardControlToolStripMenuItem.Click += new System.EventHandler(this.importFromClipboardToolStripMenuItem_Click);
			// 
			// importFromClipboardAsControlToolStripMenuItem
			// 
			this.importFromClipboardAsControlToolStripMenuItem.Name = "importFromClipboardAsControlToolStripMenuItem";
			this.importFromClipboardAsControlToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.importFromClipboardAsControlToolStripMenuItem.Text = "Import from clipboard as";
			// 
			// exportToClipboardToolStripMenuItem
			// 
			this.exportToClipboardToolStripMenuItem.Name = "exportToClipboardToolStripMenuItem";
			this.exportToClipboardToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.exportToClipboardToolStripMenuItem.Text = "Export to clipboard";
			this.exportToClipboardToolStripMenuItem.Click += new System.EventHandler(this.exportToClipboardToolStripMenuItem_Click);
			// 
			// duplicateToolStripMenuItem
			// 
			this.duplicateToolStripMenuItem.Name = "duplicateToolStripMenuItem";
			this.duplicateToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.duplicateToolStripMenuItem.Text = "Duplicate";
			this.duplicateToolStripMenuItem.Click += new System.EventHandler(this.OnDuplicate);
			// 
			// duplicateSpecialToolStripMenuItem
			// 
			this.duplicateSpecialToolStripMenuItem.Name = "duplicateSpecialToolStripMenuItem";
			this.duplicateSpecialToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.duplicateSpecialToolStripMenuItem.Text = "Duplicate special ...";
			this.duplicateSpecialToolStripMenuItem.Click += new System.EventHandler(this.OnCopyRepeat);
			// 
			// copyVisualPropertoesToolStripMenuItem
			// 
			this.copyVisualPropertoesToolStripMenuItem.Name = "copyVisualPropertoesToolStripMenuItem";
			this.copyVisualPropertoesToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.copyVisualPropertoesToolStripMenuItem.Text = "Copy visual properties ...";
			this.copyVisualPropertoesToolStripMenuItem.Click += new System.EventHandler(this.OnCopyProperties);
			// 
			// pasteVisualPropertiesStripMenuItem
			// 
			this.pasteVisualPropertiesStripMenuItem.Name = "pasteVisualPropertiesStripMenuItem";
			this.pasteVisualPropertiesStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.pasteVisualPropertiesStripMenuItem.Text = "Paste visual properties";
			this.pasteVisualPropertiesStripMenuItem.Click += new System.EventHandler(this.OnPasteProperties);
			// 
			// groupToolStripMenuItem
			// 
			this.groupToolStripMenuItem.Name = "groupToolStripMenuItem";
			this.groupToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.groupToolStripMenuItem.Text = "Group";
			this.groupToolStripMenuItem.Click += new System.EventHandler(this.OnGroupControls);
			// 
			// ungroupToolStripMenuItem
			// 
			this.ungroupToolStripMenuItem.Name = "ungroupToolStripMenuItem";
			this.ungroupToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.ungroupToolStripMenuItem.Text = "Ungroup";
			this.ungroupToolStripMenuItem.Click += new System.EventHandler(this.OnUngroupControl);
			// 
			// layoutToolStripMenuItem
			// 
			this.layoutToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.alignmentToolStripMenuItem,
            this.sizeToolStripMenuItem,
            this.spacingToolStripMenuItem,
            this.orderToolStripMenuItem});
			this.layoutToolStripMenuItem.Name = "layoutToolStripMenuItem";
			this.layoutToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.layoutToolStripMenuItem.Text = "Layout";
			// 
			// alignmentToolStripMenuItem
			// 
			this.alignmentToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.alignToGridMenuItem,
            this.toolStripSeparator1,
            this.alignLeftsMenuItem,
            this.alignHorizontalCentersMenuItem,
            this.alignRightsMenuItem,
            this.toolStripSeparator2,
            this.alignTopsMenuItem,
            this.alignVerticalCentersMenuItem,
            this.alignBottomsMenuItem});
			this.alignmentToolStripMenuItem.Name = "alignmentToolStripMenuItem";
			this.alignmentToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.alignmentToolStripMenuItem.Text = "Align";
			// 
			// alignToGridMenuItem
			// 
			this.alignToGridMenuItem.Name = "alignToGridMenuItem";
			this.alignToGridMenuItem.Size = new System.Drawing.Size(206, 22);
			this.alignToGridMenuItem.Text = "Align to Grid";
			this.alignToGridMenuItem.Click += new System.EventHandler(this.alignToGridMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(203, 6);
			// 
			// alignLeftsMenuItem
			// 
			this.alignLeftsMenuItem.Name = "alignLeftsMenuItem";
			this.alignLeftsMenuItem.Size = new System.Drawing.Size(206, 22);
			this.alignLeftsMenuItem.Text = "Align Lefts";
			this.alignLeftsMenuItem.Click += new System.EventHandler(this.alignLeftsMenuItem_Click);
			// 
			// alignHorizontalCentersMenuItem
			// 
			this.alignHorizontalCentersMenuItem.Name = "alignHorizontalCentersMenuItem";
			this.alignHorizontalCentersMenuItem.Size = new System.Drawing.Size(206, 22);
			this.alignHorizontalCentersMenuItem.Text = "Align Horizontal Centers ";
			this.alignHorizontalCentersMenuItem.Click += new System.EventHandler(this.alignHorizontalCentersMenuItem_Click);
			// 
			// alignRightsMenuItem
			// 
			this.alignRightsMenuItem.Name = "alignRightsMenuItem";
			this.alignRightsMenuItem.Size = new System.Drawing.Size(206, 22);
			this.alignRightsMenuItem.Text = "Align Rights";
			this.alignRightsMenuItem.Click += new System.EventHandler(this.alignRightsMenuItem_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(203, 6);
			// 
			// alignTopsMenuItem
			// 
			this.alignTopsMenuItem.Name = "alignTopsMenuItem";
			this.alignTopsMenuItem.Size = new System.Drawing.Size(206, 22);
			this.alignTopsMenuItem.Text = "Align Tops";
			this.alignTopsMenuItem.Click += new System.EventHandler(this.alignTopsMenuItem_Click);
			// 
			// alignVerticalCentersMenuItem
			// 
			this.alignVerticalCentersMenuItem.Name = "alignVerticalCentersMenuItem";
			this.alignVerticalCentersMenuItem.Size = new System.Drawing.Size(206, 22);
			this.alignVerticalCentersMenuItem.Text = "Align Vertical Centers";
			this.alignVerticalCentersMenuItem.Click += new System.EventHandler(this.alignVerticalCentersMenuItem_Click);
			// 
			// alignBottomsMenuItem
			// 
			this.alignBottomsMenuItem.Name = "alignBottomsMenuItem";
			this.alignBottomsMenuItem.Size = new System.Drawing.Size(206, 22);
			this.alignBottomsMenuItem.Text = "Align Bottoms";
			this.alignBottomsMenuItem.Click += new System.EventHandler(this.alignBottomsMenuItem_Click);
			// 
			// sizeToolStripMenuItem
			// 
			this.sizeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sizeToGridMenuItem,
            this.toolStripSeparator3,
            this.makeSameWidthMenuItem,
            this.makeSameHeightMenuItem,
            this.makeSameSizeMenuItem});
			this.sizeToolStripMenuItem.Name = "sizeToolStripMenuItem";
			this.sizeToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.sizeToolStripMenuItem.Text = "Size";
			// 
			// sizeToGridMenuItem
			// 
			this.sizeToGridMenuItem.Name = "sizeToGridMenuItem";
			this.sizeToGridMenuItem.Size = new System.Drawing.Size(174, 22);
			this.sizeToGridMenuItem.Text = "Size to Grid";
			this.sizeToGridMenuItem.Click += new System.EventHandler(this.sizeToGridMenuItem_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(171, 6);
			// 
			// makeSameWidthMenuItem
			// 
			this.makeSameWidthMenuItem.Name = "makeSameWidthMenuItem";
			this.makeSameWidthMenuItem.Size = new System.Drawing.Size(174, 22);
			this.makeSameWidthMenuItem.Text = "Make Same Width";
			this.makeSameWidthMenuItem.Click += new System.EventHandler(this.makeSameWidthMenuItem_Click);
			// 
			// makeSameHeightMenuItem
			// 
			this.makeSameHeightMenuItem.Name = "makeSameHeightMenuItem";
			this.makeSameHeightMenuItem.Size = new System.Drawing.Size(174, 22);
			this.makeSameHeightMenuItem.Text = "Make Same Height";
			this.makeSameHeightMenuItem.Click += new System.EventHandler(this.makeSameHeightMenuItem_Click);
			// 
			// makeSameSizeMenuItem
			// 
			this.makeSameSizeMenuItem.Name = "makeSameSizeMenuItem";
			this.makeSameSizeMenuItem.Size = new System.Drawing.Size(174, 22);
			this.makeSameSizeMenuItem.Text = "Make Same Size";
			this.makeSameSizeMenuItem.Click += new System.EventHandler(this.makeSameSizeMenuItem_Click);
			// 
			// spacingToolStripMenuItem
			// 
			this.spacingToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.makeHorizontalSpaceEqualMenuItem,
            this.increaseHorizontalSpaceMenuItem,
            this.decreaseHorizontalSpaceMenuItem,
            this.removeHorizontalSpaceMenuItem,
            this.toolStripSeparator4,
            this.makeVerticalSpaceEqualMenuItem,
            this.increaseVerticalSpaceMenuItem,
            this.decreaseVerticalSpaceMenuItem,
            this.removeVerticalSpaceMenuItem});
			this.spacingToolStripMenuItem.Name = "spacingToolStripMenuItem";
			this.spacingToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.spacingToolStripMenuItem.Text = "Space";
			// 
			// makeHorizontalSpaceEqualMenuItem
			// 
			this.makeHorizontalSpaceEqualMenuItem.Name = "makeHorizontalSpaceEqualMenuItem";
			this.makeHorizontalSpaceEqualMenuItem.Size = new System.Drawing.Size(238, 22);
			this.makeHorizontalSpaceEqualMenuItem.Text = "Make Horizontal Spacing Equal";
			this.makeHorizontalSpaceEqualMenuItem.Click += new System.EventHandler(this.makeHorizontalSpaceEqualMenuItem_Click);
			// 
			// increaseHorizontalSpaceMenuItem
			// 
			this.increaseHorizontalSpaceMenuItem.Name = "increaseHorizontalSpaceMenuItem";
			this.increaseHorizontalSpaceMenuItem.Size = new System.Drawing.Size(238, 22);
			this.increaseHorizontalSpaceMenuItem.Text = "Increase Horizontal Spacing";
			this.increaseHorizontalSpaceMenuItem.Click += new System.EventHandler(this.increaseHorizontalSpaceMenuItem_Click);
			// 
			// decreaseHorizontalSpaceMenuItem
			// 
			this.decreaseHorizontalSpaceMenuItem.Name = "decreaseHorizontalSpaceMenuItem";
			this.decreaseHorizontalSpaceMenuItem.Size = new System.Drawing.Size(238, 22);
			this.decreaseHorizontalSpaceMenuItem.Text = "Decrease Horizontal Spacing";
			this.decreaseHorizontalSpaceMenuItem.Click += new System.EventHandler(this.decreaseHorizontalSpaceMenuItem_Click);
			// 
			// removeHorizontalSpaceMenuItem
			// 
			this.removeHorizontalSpaceMenuItem.Name = "removeHorizontalSpaceMenuItem";
			this.removeHorizontalSpaceMenuItem.Size = new System.Drawing.Size(238, 22);
			this.removeHorizontalSpaceMenuItem.Text = "Remove Horizontal Spacing";
			this.removeHorizontalSpaceMenuItem.Click += new System.EventHandler(this.removeHorizontalSpaceMenuItem_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(235, 6);
			// 
			// makeVerticalSpaceEqualMenuItem
			// 
			this.makeVerticalSpaceEqualMenuItem.Name = "makeVerticalSpaceEqualMenuItem";
			this.makeVerticalSpaceEqualMenuItem.Size = new System.Drawing.Size(238, 22);
			this.makeVerticalSpaceEqualMenuItem.Text = "Make Vertical Spacing Equal";
			this.makeVerticalSpaceEqualMenuItem.Click += new System.EventHandler(this.makeVerticalSpaceEqualMenuItem_Click);
			// 
			// increaseVerticalSpaceMenuItem
			// 
			this.increaseVerticalSpaceMenuItem.Name = "increaseVerticalSpaceMenuItem";
			this.increaseVerticalSpaceMenuItem.Size = new System.Drawing.Size(238, 22);
			this.increaseVerticalSpaceMenuItem.Text = "Increase Vertical Spacing";
			this.increaseVerticalSpaceMenuItem.Click += new System.EventHandler(this.increaseVerticalSpaceMenuItem_Click);
			// 
			// decreaseVerticalSpaceMenuItem
			// 
			this.decreaseVerticalSpaceMenuItem.Name = "decreaseVerticalSpaceMenuItem";
			this.decreaseVerticalSpaceMenuItem.Size = new System.Drawing.Size(238, 22);
			this.decreaseVerticalSpaceMenuItem.Text = "Decrease Vertical Spacing";
			this.decreaseVerticalSpaceMenuItem.Click += new System.EventHandler(this.decreaseVerticalSpaceMenuItem_Click);
			// 
			// removeVerticalSpaceMenuItem
			// 
			this.removeVerticalSpaceMenuItem.Name = "removeVerticalSpaceMenuItem";
			this.removeVerticalSpaceMenuItem.Size = new System.Drawing.Size(238, 22);
			this.removeVerticalSpaceMenuItem.Text = "Remove Vertical Spacing";
			this.removeVerticalSpaceMenuItem.Click += new System.EventHandler(this.removeVerticalSpaceMenuItem_Click);
			// 
			// orderToolStripMenuItem
			// 
			this.orderToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bringToFrontMenuItem,
            this.sendToBackMenuItem});
			this.orderToolStripMenuItem.Name = "orderToolStripMenuItem";
			this.orderToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.orderToolStripMenuItem.Text = "Order";
			// 
			// bringToFrontMenuItem
			// 
			this.bringToFrontMenuItem.Name = "bringToFrontMenuItem";
			this.bringToFrontMenuItem.Size = new System.Drawing.Size(147, 22);
			this.bringToFrontMenuItem.Text = "Bring to Front";
			this.bringToFrontMenuItem.Click += new System.EventHandler(this.bringToFrontMenuItem_Click);
			// 
			// sendToBackMenuItem
			// 
			this.sendToBackMenuItem.Name = "sendToBackMenuItem";
			this.sendToBackMenuItem.Size = new System.Drawing.Size(147, 22);
			this.sendToBackMenuItem.Text = "Send to Back";
			this.sendToBackMenuItem.Click += new System.EventHandler(this.sendToBackMenuItem_Click);
			// 
			// morphToolStripMenuItem
			// 
			this.morphToolStripMenuItem.Name = "morphToolStripMenuItem";
			this.morphToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.morphToolStripMenuItem.Text = "Morph";
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new System.Drawing.Size(232, 6);
			// 
			// readdressToolStripMenuItem
			// 
			this.readdressToolStripMenuItem.Name = "readdressToolStripMenuItem";
			this.readdressToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.readdressToolStripMenuItem.Text = "Readdress ...";
			this.readdressToolStripMenuItem.Click += new System.EventHandler(this.OnReaddressControls);
			// 
			// editParametersToolStripMenuItem
			// 
			this.editParametersToolStripMenuItem.Name = "editParametersToolStripMenuItem";
			this.editParametersToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.editParametersToolStripMenuItem.Text = "Edit parameters ...";
			this.editParametersToolStripMenuItem.Click += new System.EventHandler(this.OnEditParameters);
			// 
			// removeParametersToolStripMenuItem
			// 
			this.removeParametersToolStripMenuItem.Name = "removeParametersToolStripMenuItem";
			this.removeParametersToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.removeParametersToolStripMenuItem.Text = "Remove parameters";
			this.removeParametersToolStripMenuItem.Click += new System.EventHandler(this.OnRemoveParameters);
			// 
			// attachAlertInfoToolStripMenuItem
			// 
			this.attachAlertInfoToolStripMenuItem.Name = "attachAlertInfoToolStripMenuItem";
			this.attachAlertInfoToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.attachAlertInfoToolStripMenuItem.Text = "Alert Information";
			this.attachAlertInfoToolStripMenuItem.Click += new System.EventHandler(this.OnAlertInfo);
			// 
			// toolStripSeparator6
			// 
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			this.toolStripSeparator6.Size = new System.Drawing.Size(232, 6);
			// 
			// collaborateToolStripMenuItem
			// 
			this.collaborateToolStripMenuItem.Name = "collaborateToolStripMenuItem";
			this.collaborateToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.collaborateToolStripMenuItem.Text = "Collaborate";
			this.collaborateToolStripMenuItem.Click += new System.EventHandler(this.OnCollaborationMenu);
			// 
			// customScaleToolStripMenuItem
			// 
			this.customScaleToolStripMenuItem.Name = "customScaleToolStripMenuItem";
			this.customScaleToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.customScaleToolStripMenuItem.Text = "Custom Scale";
			this.customScaleToolStripMenuItem.Click += new System.EventHandler(this.OnCustomScale);
			// 
			// makeLabelToolStripMenuItem
			// 
			this.makeLabelToolStripMenuItem.Name = "makeLabelToolStripMenuItem";
			this.makeLabelToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.makeLabelToolStripMenuItem.Text = "Make Label";
			this.makeLabelToolStripMenuItem.Click += new System.EventHandler(this.OnMakeLabel);
			// 
			// regionVertexToolStripMenuItem
			// 
			this.regionVertexToolStripMenuItem.Name = "regionVertexToolStripMenuItem";
			this.regionVertexToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.regionVertexToolStripMenuItem.Text = "Region vertex";
			this.regionVertexToolStripMenuItem.Click += new System.EventHandler(this.OnVertexOperation);
			// 
			// verbsToolStripSeparator
			// 
			this.verbsToolStripSeparator.Name = "verbsToolStripSeparator";
			this.verbsToolStripSeparator.Size = new System.Drawing.Size(232, 6);
			// 
			// lastToolStripSeparator
			// 
			this.lastToolStripSeparator.Name = "lastToolStripSeparator";
			this.lastToolStripSeparator.Size = new System.Drawing.Size(232, 6);
			// 
			// helpControlsToolStripMenuItem
			// 
			this.helpControlsToolStripMenuItem.Name = "helpControlsToolStripMenuItem";
			this.helpControlsToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.helpControlsToolStripMenuItem.Text = "Help";
			this.helpControlsToolStripMenuItem.Click += new System.EventHandler(this.OnClickHelp);
			// 
			// ControlPanelForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = new System.Drawing.Size(393, 311);
			this.DisplayName = "Control Panel";
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.Name = "ControlPanelForm";
			this.Text = "Control Panel";
			this.Closed += new System.EventHandler(this.ControlPanelForm_Closed);
			this.panelContextMenuStrip.ResumeLayout(false);
			this.controlsContextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
