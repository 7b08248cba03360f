using Telerik.WinControls.Themes;

namespace RalneRo
{
    partial class Main
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Main));
            Telerik.WinControls.UI.GridViewTextBoxColumn gridViewTextBoxColumn1 = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            Telerik.WinControls.UI.GridViewTextBoxColumn gridViewTextBoxColumn2 = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            Telerik.WinControls.UI.GridViewTextBoxColumn gridViewTextBoxColumn3 = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            Telerik.WinControls.UI.GridViewTextBoxColumn gridViewTextBoxColumn4 = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            Telerik.WinControls.UI.TableViewDefinition tableViewDefinition1 = new Telerik.WinControls.UI.TableViewDefinition();
            Telerik.WinControls.UI.GridViewTextBoxColumn gridViewTextBoxColumn5 = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            Telerik.WinControls.UI.GridViewTextBoxColumn gridViewTextBoxColumn6 = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            Telerik.WinControls.UI.GridViewTextBoxColumn gridViewTextBoxColumn7 = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            Telerik.WinControls.UI.GridViewTextBoxColumn gridViewTextBoxColumn8 = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            Telerik.WinControls.UI.GridViewTextBoxColumn gridViewTextBoxColumn9 = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            Telerik.WinControls.UI.TableViewDefinition tableViewDefinition2 = new Telerik.WinControls.UI.TableViewDefinition();
            Telerik.WinControls.UI.RadListDataItem radListDataItem1 = new Telerik.WinControls.UI.RadListDataItem();
            Telerik.WinControls.UI.RadListDataItem radListDataItem2 = new Telerik.WinControls.UI.RadListDataItem();
            Telerik.WinControls.UI.RadListDataItem radListDataItem3 = new Telerik.WinControls.UI.RadListDataItem();
            Telerik.WinControls.UI.RadListDataItem radListDataItem4 = new Telerik.WinControls.UI.RadListDataItem();
            Telerik.WinControls.UI.RadListDataItem radListDataItem5 = new Telerik.WinControls.UI.RadListDataItem();
            splitContainer = new Telerik.WinControls.UI.RadSplitContainer();
            navigationPanel = new Telerik.WinControls.UI.SplitPanel();
            treeView = new Telerik.WinControls.UI.RadTreeView();
            contentPanel = new Telerik.WinControls.UI.SplitPanel();
            pnlAbout = new Telerik.WinControls.UI.RadPanel();
            lblLogoBridge = new Telerik.WinControls.UI.RadLabel();
            lblVersion = new Telerik.WinControls.UI.RadLabel();
            lblVersionText = new Telerik.WinControls.UI.RadLabel();
            lblAboutDescription = new Telerik.WinControls.UI.RadLabel();
            imgLogo = new Telerik.WinControls.UI.RadPictureBox();
            pnlPrinters = new Telerik.WinControls.UI.RadPanel();
            dtaPrinterList = new Telerik.WinControls.UI.RadGridView();
            pnlJobs = new Telerik.WinControls.UI.RadPanel();
            dtaJobList = new Telerik.WinControls.UI.RadGridView();
            pnlService = new Telerik.WinControls.UI.RadPanel();
            grpService = new Telerik.WinControls.UI.RadGroupBox();
            lblServiceName = new Telerik.WinControls.UI.RadLabel();
            dtaServiceName = new Telerik.WinControls.UI.RadTextBox();
            dtaLogName = new Telerik.WinControls.UI.RadTextBox();
            lblLogName = new Telerik.WinControls.UI.RadLabel();
            dtaRunning = new Telerik.WinControls.UI.RadCheckBox();
            lblRunning = new Telerik.WinControls.UI.RadLabel();
            dtaInstalled = new Telerik.WinControls.UI.RadCheckBox();
            lblInstalled = new Telerik.WinControls.UI.RadLabel();
            dtaServiceCode = new Telerik.WinControls.UI.RadDropDownList();
            lblServiceCode = new Telerik.WinControls.UI.RadLabel();
            dtaCompany = new Telerik.WinControls.UI.RadDropDownList();
            lblCompany = new Telerik.WinControls.UI.RadLabel();
            grpConnection = new Telerik.WinControls.UI.RadGroupBox();
            lblTrustAllCertificates = new Telerik.WinControls.UI.RadLabel();
            dtaTrustAllCerts = new Telerik.WinControls.UI.RadCheckBox();
            dtaEnvironment = new Telerik.WinControls.UI.RadTextBox();
            lblEnvironment = new Telerik.WinControls.UI.RadLabel();
            dtaTenantID = new Telerik.WinControls.UI.RadTextBox();
            lblTenantID = new Telerik.WinControls.UI.RadLabel();
            dtaServer = new Telerik.WinControls.UI.RadTextBox();
            lblServer = new Telerik.WinControls.UI.RadLabel();
            dtaType = new Telerik.WinControls.UI.RadDropDownList();
            lblType = new Telerik.WinControls.UI.RadLabel();
            grpCredential = new Telerik.WinControls.UI.RadGroupBox();
            lblDomain = new Telerik.WinControls.UI.RadLabel();
            dtaDomain = new Telerik.WinControls.UI.RadTextBox();
            dtaPassword = new Telerik.WinControls.UI.RadTextBox();
            lblPassword = new Telerik.WinControls.UI.RadLabel();
            lblUserID = new Telerik.WinControls.UI.RadLabel();
            dtaUserID = new Telerik.WinControls.UI.RadTextBox();
            lblCredential = new Telerik.WinControls.UI.RadLabel();
            dtaCredential = new Telerik.WinControls.UI.RadDropDownList();
            lblPanelHeading = new Telerik.WinControls.UI.RadLabel();
            picStatusHelp = new Telerik.WinControls.UI.RadPictureBox();
            lblServiceStatus = new Telerik.WinControls.UI.RadLabel();
            ControlsContainer = new Telerik.WinControls.UI.CollapsiblePanelControlsContainer();
            mnuMain = new Telerik.WinControls.UI.RadMenu();
            imgList = new System.Windows.Forms.ImageList(components);
            mnuNewService = new Telerik.WinControls.UI.RadMenuItem();
            mnuEditService = new Telerik.WinControls.UI.RadMenuItem();
            mnuDeleteService = new Telerik.WinControls.UI.RadMenuItem();
            mnuSaveService = new Telerik.WinControls.UI.RadMenuItem();
            mnuCancelService = new Telerik.WinControls.UI.RadMenuItem();
            mnuTest = new Telerik.WinControls.UI.RadMenuItem();
            mnuService = new Telerik.WinControls.UI.RadMenuItem();
            mnuInstallService = new Telerik.WinControls.UI.RadMenuItem();
            mnuStartService = new Telerik.WinControls.UI.RadMenuItem();
            mnuStopService = new Telerik.WinControls.UI.RadMenuItem();
            mnuUnistallService = new Telerik.WinControls.UI.RadMenuItem();
            mnuPrinters = new Telerik.WinControls.UI.RadMenuItem();
            mnuJobs = new Telerik.WinControls.UI.RadMenuItem();
            mnuAbout = new Telerik.WinControls.UI.RadMenuItem();
            telerikMetroTheme1 = new Telerik.WinControls.Themes.TelerikMetroTheme();
            fluentTheme1 = new Telerik.WinControls.Themes.FluentTheme();
            ((System.ComponentModel.ISupportInitialize)splitContainer).BeginInit();
            splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)navigationPanel).BeginInit();
            navigationPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)treeView).BeginInit();
            ((System.ComponentModel.ISupportInitialize)contentPanel).BeginInit();
            contentPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pnlAbout).BeginInit();
            pnlAbout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)lblLogoBridge).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lblVersion).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lblVersionText).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lblAboutDescription).BeginInit();
            ((System.ComponentModel.ISupportInitialize)imgLogo).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pnlPrinters).BeginInit();
            pnlPrinters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dtaPrinterList).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dtaPrinterList.MasterTemplate).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pnlJobs).BeginInit();
            pnlJobs.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dtaJobList).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dtaJobList.MasterTemplate).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pnlService).BeginInit();
            pnlService.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)grpService).BeginInit();
            grpService.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)lblServiceName).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dtaServiceName).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dtaLogName).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lblLogName).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dtaRunning).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lblRunning).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dtaInstalled).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lblInstalled).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dtaServiceCode).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lblServiceCode).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dtaCompany).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lblCompany).BeginInit();
            ((System.ComponentModel.ISupportInitialize)grpConnection).BeginInit();
            grpConnection.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)lblTrustAllCertificates).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dtaTrustAllCerts).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dtaEnvironment).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lblEnvironment).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dtaTenantID).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lblTenantID).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dtaServer).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lblServer).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dtaType).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lblType).BeginInit();
            ((System.ComponentModel.ISupportInitialize)grpCredential).BeginInit();
            grpCredential.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)lblDomain).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dtaDomain).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dtaPassword).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lblPassword).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lblUserID).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dtaUserID).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lblCredential).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dtaCredential).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lblPanelHeading).BeginInit();
            lblPanelHeading.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)picStatusHelp).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lblServiceStatus).BeginInit();
            ((System.ComponentModel.ISupportInitialize)ControlsContainer).BeginInit();
            ((System.ComponentModel.ISupportInitialize)mnuMain).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this).BeginInit();
            SuspendLayout();
            // 
            // splitContainer
            // 
            splitContainer.Controls.Add(navigationPanel);
            splitContainer.Controls.Add(contentPanel);
            splitContainer.Location = new System.Drawing.Point(0, 39);
            splitContainer.Name = "splitContainer";
            // 
            // 
            // 
            splitContainer.RootElement.MinSize = new System.Drawing.Size(0, 0);
            splitContainer.Size = new System.Drawing.Size(1016, 488);
            splitContainer.SplitterWidth = 0;
            splitContainer.TabIndex = 0;
            splitContainer.TabStop = false;
            splitContainer.Text = "radSplitContainer1";
            splitContainer.ThemeName = "Fluent";
            // 
            // navigationPanel
            // 
            navigationPanel.Controls.Add(treeView);
            navigationPanel.Location = new System.Drawing.Point(0, 0);
            navigationPanel.Name = "navigationPanel";
            // 
            // 
            // 
            navigationPanel.RootElement.MinSize = new System.Drawing.Size(0, 0);
            navigationPanel.SizeInfo.AutoSizeScale = new System.Drawing.SizeF(-0.2289812F, 0F);
            navigationPanel.SizeInfo.SplitterCorrection = new System.Drawing.Size(-257, 0);
            navigationPanel.Size = new System.Drawing.Size(275, 488);
            navigationPanel.TabIndex = 0;
            navigationPanel.TabStop = false;
            navigationPanel.Text = "splitPanel1";
            navigationPanel.ThemeName = "Fluent";
            // 
            // treeView
            // 
            treeView.ItemHeight = 28;
            treeView.LineColor = System.Drawing.Color.FromArgb(204, 204, 204);
            treeView.LineStyle = Telerik.WinControls.UI.TreeLineStyle.Dot;
            treeView.Location = new System.Drawing.Point(0, 0);
            treeView.Name = "treeView";
            // 
            // 
            // 
            treeView.RootElement.BorderHighlightColor = System.Drawing.SystemColors.ActiveCaption;
            treeView.RootElement.MinSize = new System.Drawing.Size(15, 15);
            treeView.ShowLines = true;
            treeView.Size = new System.Drawing.Size(275, 488);
            treeView.SpacingBetweenNodes = -1;
            treeView.TabIndex = 2;
            treeView.Text = "telneRixTreeView";
            treeView.ThemeName = "Fluent";
            // 
            // contentPanel
            // 
            contentPanel.Controls.Add(pnlService);
            contentPanel.Controls.Add(pnlAbout);
            contentPanel.Controls.Add(pnlPrinters);
            contentPanel.Controls.Add(pnlJobs);
            contentPanel.Controls.Add(lblPanelHeading);
            contentPanel.Location = new System.Drawing.Point(275, 0);
            contentPanel.Name = "contentPanel";
            // 
            // 
            // 
            contentPanel.RootElement.MinSize = new System.Drawing.Size(0, 0);
            contentPanel.SizeInfo.AutoSizeScale = new System.Drawing.SizeF(0.2289812F, 0F);
            contentPanel.SizeInfo.SplitterCorrection = new System.Drawing.Size(257, 0);
            contentPanel.Size = new System.Drawing.Size(741, 488);
            contentPanel.TabIndex = 1;
            contentPanel.TabStop = false;
            contentPanel.Text = "radSplitPanel1";
            contentPanel.ThemeName = "Fluent";
            // 
            // pnlAbout
            // 
            pnlAbout.Controls.Add(lblLogoBridge);
            pnlAbout.Controls.Add(lblVersion);
            pnlAbout.Controls.Add(lblVersionText);
            pnlAbout.Controls.Add(lblAboutDescription);
            pnlAbout.Controls.Add(imgLogo);
            pnlAbout.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlAbout.Location = new System.Drawing.Point(0, 32);
            pnlAbout.Margin = new System.Windows.Forms.Padding(0);
            pnlAbout.Name = "pnlAbout";
            // 
            // 
            // 
            pnlAbout.RootElement.MinSize = new System.Drawing.Size(0, 0);
            pnlAbout.Size = new System.Drawing.Size(741, 456);
            pnlAbout.TabIndex = 2;
            pnlAbout.Text = "About";
            pnlAbout.ThemeName = "Fluent";
            pnlAbout.Visible = false;
            // 
            // lblLogoBridge
            // 
            lblLogoBridge.Font = new System.Drawing.Font("Segoe UI", 20F, System.Drawing.FontStyle.Bold);
            lblLogoBridge.Location = new System.Drawing.Point(503, 43);
            lblLogoBridge.Name = "lblLogoBridge";
            lblLogoBridge.Size = new System.Drawing.Size(97, 41);
            lblLogoBridge.TabIndex = 10;
            lblLogoBridge.Text = "Bridge";
            lblLogoBridge.ThemeName = "Fluent";
            // 
            // lblVersion
            // 
            lblVersion.Font = new System.Drawing.Font("Segoe UI", 10F);
            lblVersion.Location = new System.Drawing.Point(651, 423);
            lblVersion.Name = "lblVersion";
            lblVersion.Size = new System.Drawing.Size(53, 21);
            lblVersion.TabIndex = 8;
            lblVersion.Text = "28.0.0.0";
            lblVersion.ThemeName = "Fluent";
            // 
            // lblVersionText
            // 
            lblVersionText.Font = new System.Drawing.Font("Segoe UI", 10F);
            lblVersionText.Location = new System.Drawing.Point(595, 423);
            lblVersionText.Name = "lblVersionText";
            lblVersionText.Size = new System.Drawing.Size(55, 21);
            lblVersionText.TabIndex = 7;
            lblVersionText.Text = "Version:";
            lblVersionText.ThemeName = "Fluent";
            // 
            // lblAboutDescription
            // 
            lblAboutDescription.AutoSize = false;
            lblAboutDescription.Font = new System.Drawing.Font("Segoe UI", 10F);
            lblAboutDescription.Location = new System.Drawing.Point(49, 115);
            lblAboutDescription.Name = "lblAboutDescription";
            lblAboutDescription.Size = new System.Drawing.Size(646, 153);
            lblAboutDescription.TabIndex = 6;
            lblAboutDescription.Text = resources.GetString("lblAboutDescription.Text");
            lblAboutDescription.TextAlignment = System.Drawing.ContentAlignment.TopCenter;
            lblAboutDescription.ThemeName = "Fluent";
            // 
            // imgLogo
            // 
            imgLogo.Image = (System.Drawing.Image)resources.GetObject("imgLogo.Image");
            imgLogo.Location = new System.Drawing.Point(9, 3);
            imgLogo.Name = "imgLogo";
            // 
            // 
            // 
            imgLogo.RootElement.StretchHorizontally = false;
            imgLogo.RootElement.StretchVertically = false;
            imgLogo.ShowBorder = false;
            imgLogo.Size = new System.Drawing.Size(653, 110);
            imgLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            imgLogo.SourceSize = new System.Drawing.Size(653, 110);
            imgLogo.TabIndex = 4;
            imgLogo.ThemeName = "TelerikMetro";
            // 
            // pnlPrinters
            // 
            pnlPrinters.Controls.Add(dtaPrinterList);
            pnlPrinters.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlPrinters.Location = new System.Drawing.Point(0, 32);
            pnlPrinters.Name = "pnlPrinters";
            // 
            // 
            // 
            pnlPrinters.RootElement.MinSize = new System.Drawing.Size(0, 0);
            pnlPrinters.Size = new System.Drawing.Size(741, 456);
            pnlPrinters.TabIndex = 4;
            pnlPrinters.Text = "Printers";
            pnlPrinters.ThemeName = "Fluent";
            pnlPrinters.Visible = false;
            // 
            // dtaPrinterList
            // 
            dtaPrinterList.EnableAnalytics = false;
            dtaPrinterList.EnableGestures = false;
            dtaPrinterList.EnableHotTracking = false;
            dtaPrinterList.Font = new System.Drawing.Font("Segoe UI", 9F);
            dtaPrinterList.Location = new System.Drawing.Point(5, 7);
            // 
            // dtaPrinterList
            // 
            dtaPrinterList.MasterTemplate.AllowAddNewRow = false;
            dtaPrinterList.MasterTemplate.AllowCellContextMenu = false;
            dtaPrinterList.MasterTemplate.AllowColumnChooser = false;
            dtaPrinterList.MasterTemplate.AllowColumnHeaderContextMenu = false;
            dtaPrinterList.MasterTemplate.AllowColumnReorder = false;
            dtaPrinterList.MasterTemplate.AllowDeleteRow = false;
            dtaPrinterList.MasterTemplate.AllowDragToGroup = false;
            dtaPrinterList.MasterTemplate.AllowEditRow = false;
            dtaPrinterList.MasterTemplate.AllowRowHeaderContextMenu = false;
            dtaPrinterList.MasterTemplate.AllowRowResize = false;
            gridViewTextBoxColumn1.AllowResize = false;
            gridViewTextBoxColumn1.AllowSearching = false;
            gridViewTextBoxColumn1.DataType = typeof(bool);
            gridViewTextBoxColumn1.FieldName = "Enabled";
            gridViewTextBoxColumn1.HeaderText = "Enabled";
            gridViewTextBoxColumn1.HeaderTextAlignment = System.Drawing.ContentAlignment.TopCenter;
            gridViewTextBoxColumn1.Name = "clmEnabled";
            gridViewTextBoxColumn1.Width = 60;
            gridViewTextBoxColumn2.AllowCellMerging = false;
            gridViewTextBoxColumn2.AllowFiltering = false;
            gridViewTextBoxColumn2.AllowGroup = false;
            gridViewTextBoxColumn2.AllowHide = false;
            gridViewTextBoxColumn2.AllowNaturalSort = false;
            gridViewTextBoxColumn2.AllowReorder = false;
            gridViewTextBoxColumn2.FieldName = "Name";
            gridViewTextBoxColumn2.HeaderText = "Name";
            gridViewTextBoxColumn2.HeaderTextAlignment = System.Drawing.ContentAlignment.TopCenter;
            gridViewTextBoxColumn2.MinWidth = 50;
            gridViewTextBoxColumn2.Name = "clmName";
            gridViewTextBoxColumn2.ReadOnly = true;
            gridViewTextBoxColumn2.Width = 280;
            gridViewTextBoxColumn3.AllowCellMerging = false;
            gridViewTextBoxColumn3.AllowFiltering = false;
            gridViewTextBoxColumn3.AllowGroup = false;
            gridViewTextBoxColumn3.AllowHide = false;
            gridViewTextBoxColumn3.AllowNaturalSort = false;
            gridViewTextBoxColumn3.AllowReorder = false;
            gridViewTextBoxColumn3.FieldName = "Codebase";
            gridViewTextBoxColumn3.HeaderText = "Codebase";
            gridViewTextBoxColumn3.HeaderTextAlignment = System.Drawing.ContentAlignment.TopCenter;
            gridViewTextBoxColumn3.MinWidth = 50;
            gridViewTextBoxColumn3.Name = "clmCodebase";
            gridViewTextBoxColumn3.ReadOnly = true;
            gridViewTextBoxColumn3.Width = 70;
            gridViewTextBoxColumn4.AllowCellMerging = false;
            gridViewTextBoxColumn4.AllowFiltering = false;
            gridViewTextBoxColumn4.AllowGroup = false;
            gridViewTextBoxColumn4.AllowHide = false;
            gridViewTextBoxColumn4.AllowNaturalSort = false;
            gridViewTextBoxColumn4.AllowReorder = false;
            gridViewTextBoxColumn4.FieldName = "Description";
            gridViewTextBoxColumn4.HeaderText = "Description";
            gridViewTextBoxColumn4.HeaderTextAlignment = System.Drawing.ContentAlignment.TopCenter;
            gridViewTextBoxColumn4.MinWidth = 50;
            gridViewTextBoxColumn4.Name = "clmDescription";
            gridViewTextBoxColumn4.ReadOnly = true;
            gridViewTextBoxColumn4.Width = 320;
            dtaPrinterList.MasterTemplate.Columns.Add(gridViewTextBoxColumn1);
            dtaPrinterList.MasterTemplate.Columns.Add(gridViewTextBoxColumn2);
            dtaPrinterList.MasterTemplate.Columns.Add(gridViewTextBoxColumn3);
            dtaPrinterList.MasterTemplate.Columns.Add(gridViewTextBoxColumn4);
            dtaPrinterList.MasterTemplate.EnableAlternatingRowColor = true;
            dtaPrinterList.MasterTemplate.EnableGrouping = false;
            dtaPrinterList.MasterTemplate.ShowRowHeaderColumn = false;
            dtaPrinterList.MasterTemplate.ViewDefinition = tableViewDefinition1;
            dtaPrinterList.Name = "dtaPrinterList";
            dtaPrinterList.Padding = new System.Windows.Forms.Padding(1);
            dtaPrinterList.ReadOnly = true;
            dtaPrinterList.ShowCellErrors = false;
            dtaPrinterList.ShowGroupPanel = false;
            dtaPrinterList.ShowGroupPanelScrollbars = false;
            dtaPrinterList.ShowItemToolTips = false;
            dtaPrinterList.ShowNoDataText = false;
            dtaPrinterList.ShowRowErrors = false;
            dtaPrinterList.Size = new System.Drawing.Size(733, 440);
            dtaPrinterList.TabIndex = 4;
            dtaPrinterList.TabStop = false;
            dtaPrinterList.ThemeName = "Fluent";
            // 
            // pnlJobs
            // 
            pnlJobs.Controls.Add(dtaJobList);
            pnlJobs.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlJobs.Location = new System.Drawing.Point(0, 32);
            pnlJobs.Name = "pnlJobs";
            // 
            // 
            // 
            pnlJobs.RootElement.MinSize = new System.Drawing.Size(0, 0);
            pnlJobs.Size = new System.Drawing.Size(741, 456);
            pnlJobs.TabIndex = 5;
            pnlJobs.Text = "Jobs";
            pnlJobs.ThemeName = "Fluent";
            pnlJobs.Visible = false;
            // 
            // dtaJobList
            // 
            dtaJobList.EnableAnalytics = false;
            dtaJobList.EnableGestures = false;
            dtaJobList.EnableHotTracking = false;
            dtaJobList.Location = new System.Drawing.Point(5, 7);
            // 
            // dtaJobList
            // 
            dtaJobList.MasterTemplate.AllowAddNewRow = false;
            dtaJobList.MasterTemplate.AllowCellContextMenu = false;
            dtaJobList.MasterTemplate.AllowColumnChooser = false;
            dtaJobList.MasterTemplate.AllowColumnHeaderContextMenu = false;
            dtaJobList.MasterTemplate.AllowColumnReorder = false;
            dtaJobList.MasterTemplate.AllowDeleteRow = false;
            dtaJobList.MasterTemplate.AllowDragToGroup = false;
            dtaJobList.MasterTemplate.AllowEditRow = false;
            dtaJobList.MasterTemplate.AllowRowHeaderContextMenu = false;
            dtaJobList.MasterTemplate.AllowRowResize = false;
            gridViewTextBoxColumn5.AllowResize = false;
            gridViewTextBoxColumn5.DataType = typeof(bool);
            gridViewTextBoxColumn5.FieldName = "Enabled";
            gridViewTextBoxColumn5.HeaderText = "Enabled";
            gridViewTextBoxColumn5.HeaderTextAlignment = System.Drawing.ContentAlignment.TopCenter;
            gridViewTextBoxColumn5.Name = "clmEnabled";
            gridViewTextBoxColumn5.Width = 60;
            gridViewTextBoxColumn6.AllowCellMerging = false;
            gridViewTextBoxColumn6.AllowFiltering = false;
            gridViewTextBoxColumn6.AllowGroup = false;
            gridViewTextBoxColumn6.AllowHide = false;
            gridViewTextBoxColumn6.AllowNaturalSort = false;
            gridViewTextBoxColumn6.AllowReorder = false;
            gridViewTextBoxColumn6.FieldName = "Name";
            gridViewTextBoxColumn6.HeaderText = "Name";
            gridViewTextBoxColumn6.HeaderTextAlignment = System.Drawing.ContentAlignment.TopCenter;
            gridViewTextBoxColumn6.MinWidth = 50;
            gridViewTextBoxColumn6.Name = "clmName";
            gridViewTextBoxColumn6.ReadOnly = true;
            gridViewTextBoxColumn6.Width = 250;
            gridViewTextBoxColumn7.AllowCellMerging = false;
            gridViewTextBoxColumn7.AllowFiltering = false;
            gridViewTextBoxColumn7.AllowGroup = false;
            gridViewTextBoxColumn7.AllowHide = false;
            gridViewTextBoxColumn7.AllowNaturalSort = false;
            gridViewTextBoxColumn7.AllowReorder = false;
            gridViewTextBoxColumn7.FieldName = "Code";
            gridViewTextBoxColumn7.HeaderText = "Code";
            gridViewTextBoxColumn7.HeaderTextAlignment = System.Drawing.ContentAlignment.TopCenter;
            gridViewTextBoxColumn7.MinWidth = 50;
            gridViewTextBoxColumn7.Name = "clmCode";
            gridViewTextBoxColumn7.ReadOnly = true;
            gridViewTextBoxColumn7.Width = 100;
            gridViewTextBoxColumn8.AllowCellMerging = false;
            gridViewTextBoxColumn8.AllowFiltering = false;
            gridViewTextBoxColumn8.AllowGroup = false;
            gridViewTextBoxColumn8.AllowHide = false;
            gridViewTextBoxColumn8.AllowNaturalSort = false;
            gridViewTextBoxColumn8.AllowReorder = false;
            gridViewTextBoxColumn8.FieldName = "Direction";
            gridViewTextBoxColumn8.HeaderText = "Direction";
            gridViewTextBoxColumn8.HeaderTextAlignment = System.Drawing.ContentAlignment.TopCenter;
            gridViewTextBoxColumn8.MinWidth = 50;
            gridViewTextBoxColumn8.Name = "clmDirection";
            gridViewTextBoxColumn8.ReadOnly = true;
            gridViewTextBoxColumn8.Width = 65;
            gridViewTextBoxColumn9.AllowCellMerging = false;
            gridViewTextBoxColumn9.AllowFiltering = false;
            gridViewTextBoxColumn9.AllowGroup = false;
            gridViewTextBoxColumn9.AllowHide = false;
            gridViewTextBoxColumn9.AllowNaturalSort = false;
            gridViewTextBoxColumn9.AllowReorder = false;
            gridViewTextBoxColumn9.FieldName = "Filename";
            gridViewTextBoxColumn9.HeaderText = "Filename";
            gridViewTextBoxColumn9.HeaderTextAlignment = System.Drawing.ContentAlignment.TopCenter;
            gridViewTextBoxColumn9.MinWidth = 50;
            gridViewTextBoxColumn9.Name = "clmFilename";
            gridViewTextBoxColumn9.ReadOnly = true;
            gridViewTextBoxColumn9.Width = 255;
            dtaJobList.MasterTemplate.Columns.Add(gridViewTextBoxColumn5);
            dtaJobList.MasterTemplate.Columns.Add(gridViewTextBoxColumn6);
            dtaJobList.MasterTemplate.Columns.Add(gridViewTextBoxColumn7);
            dtaJobList.MasterTemplate.Columns.Add(gridViewTextBoxColumn8);
            dtaJobList.MasterTemplate.Columns.Add(gridViewTextBoxColumn9);
            dtaJobList.MasterTemplate.EnableAlternatingRowColor = true;
            dtaJobList.MasterTemplate.EnableGrouping = false;
            dtaJobList.MasterTemplate.ShowRowHeaderColumn = false;
            dtaJobList.MasterTemplate.ViewDefinition = tableViewDefinition2;
            dtaJobList.Name = "dtaJobList";
            dtaJobList.Padding = new System.Windows.Forms.Padding(1);
            dtaJobList.ReadOnly = true;
            dtaJobList.ShowCellErrors = false;
            dtaJobList.ShowGroupPanel = false;
            dtaJobList.ShowGroupPanelScrollbars = false;
            dtaJobList.ShowItemToolTips = false;
            dtaJobList.ShowNoDataText = false;
            dtaJobList.ShowRowErrors = false;
            dtaJobList.Size = new System.Drawing.Size(733, 440);
            dtaJobList.TabIndex = 6;
            dtaJobList.TabStop = false;
            dtaJobList.ThemeName = "Fluent";
            // 
            // pnlService
            // 
            pnlService.Controls.Add(grpService);
            pnlService.Controls.Add(grpConnection);
            pnlService.Controls.Add(grpCredential);
            pnlService.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlService.Location = new System.Drawing.Point(0, 32);
            pnlService.Margin = new System.Windows.Forms.Padding(0);
            pnlService.Name = "pnlService";
            // 
            // 
            // 
            pnlService.RootElement.MinSize = new System.Drawing.Size(0, 0);
            pnlService.Size = new System.Drawing.Size(741, 456);
            pnlService.TabIndex = 3;
            pnlService.Text = "Edit";
            pnlService.ThemeName = "Fluent";
            pnlService.Visible = false;
            // 
            // grpService
            // 
            grpService.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            grpService.Controls.Add(lblServiceName);
            grpService.Controls.Add(dtaServiceName);
            grpService.Controls.Add(dtaLogName);
            grpService.Controls.Add(lblLogName);
            grpService.Controls.Add(dtaRunning);
            grpService.Controls.Add(lblRunning);
            grpService.Controls.Add(dtaInstalled);
            grpService.Controls.Add(lblInstalled);
            grpService.Controls.Add(dtaServiceCode);
            grpService.Controls.Add(lblServiceCode);
            grpService.Controls.Add(dtaCompany);
            grpService.Controls.Add(lblCompany);
            grpService.HeaderMargin = new System.Windows.Forms.Padding(1);
            grpService.HeaderText = "Service";
            grpService.Location = new System.Drawing.Point(10, 304);
            grpService.Name = "grpService";
            // 
            // 
            // 
            grpService.RootElement.MinSize = new System.Drawing.Size(0, 0);
            grpService.Size = new System.Drawing.Size(722, 143);
            grpService.TabIndex = 21;
            grpService.Text = "Service";
            grpService.ThemeName = "Fluent";
            // 
            // lblServiceName
            // 
            lblServiceName.Location = new System.Drawing.Point(5, 108);
            lblServiceName.Name = "lblServiceName";
            lblServiceName.Size = new System.Drawing.Size(77, 18);
            lblServiceName.TabIndex = 37;
            lblServiceName.Text = "Service Name:";
            lblServiceName.ThemeName = "Fluent";
            // 
            // dtaServiceName
            // 
            dtaServiceName.Enabled = false;
            dtaServiceName.Location = new System.Drawing.Point(128, 107);
            dtaServiceName.Name = "dtaServiceName";
            dtaServiceName.Size = new System.Drawing.Size(584, 24);
            dtaServiceName.TabIndex = 36;
            dtaServiceName.TabStop = false;
            dtaServiceName.ThemeName = "Fluent";
            // 
            // dtaLogName
            // 
            dtaLogName.Enabled = false;
            dtaLogName.Location = new System.Drawing.Point(128, 81);
            dtaLogName.Name = "dtaLogName";
            dtaLogName.Size = new System.Drawing.Size(584, 24);
            dtaLogName.TabIndex = 35;
            dtaLogName.TabStop = false;
            dtaLogName.ThemeName = "Fluent";
            // 
            // lblLogName
            // 
            lblLogName.Location = new System.Drawing.Point(5, 82);
            lblLogName.Name = "lblLogName";
            lblLogName.Size = new System.Drawing.Size(60, 18);
            lblLogName.TabIndex = 34;
            lblLogName.Text = "Log Name:";
            lblLogName.ThemeName = "Fluent";
            // 
            // dtaRunning
            // 
            dtaRunning.Enabled = false;
            dtaRunning.Location = new System.Drawing.Point(694, 58);
            dtaRunning.Name = "dtaRunning";
            // 
            // 
            // 
            dtaRunning.RootElement.MinSize = new System.Drawing.Size(0, 0);
            dtaRunning.Size = new System.Drawing.Size(18, 18);
            dtaRunning.TabIndex = 30;
            dtaRunning.TabStop = false;
            dtaRunning.ThemeName = "Fluent";
            // 
            // lblRunning
            // 
            lblRunning.Location = new System.Drawing.Point(633, 57);
            lblRunning.Name = "lblRunning";
            lblRunning.Size = new System.Drawing.Size(50, 18);
            lblRunning.TabIndex = 29;
            lblRunning.Text = "Running:";
            lblRunning.ThemeName = "Fluent";
            // 
            // dtaInstalled
            // 
            dtaInstalled.Enabled = false;
            dtaInstalled.Location = new System.Drawing.Point(694, 32);
            dtaInstalled.Name = "dtaInstalled";
            // 
            // 
            // 
            dtaInstalled.RootElement.MinSize = new System.Drawing.Size(0, 0);
            dtaInstalled.Size = new System.Drawing.Size(18, 18);
            dtaInstalled.TabIndex = 28;
            dtaInstalled.TabStop = false;
            dtaInstalled.ThemeName = "Fluent";
            // 
            // lblInstalled
            // 
            lblInstalled.Location = new System.Drawing.Point(633, 31);
            lblInstalled.Name = "lblInstalled";
            lblInstalled.Size = new System.Drawing.Size(51, 18);
            lblInstalled.TabIndex = 23;
            lblInstalled.Text = "Installed:";
            lblInstalled.ThemeName = "Fluent";
            // 
            // dtaServiceCode
            // 
            dtaServiceCode.DropDownStyle = Telerik.WinControls.RadDropDownStyle.DropDownList;
            dtaServiceCode.Location = new System.Drawing.Point(128, 55);
            dtaServiceCode.Name = "dtaServiceCode";
            // 
            // 
            // 
            dtaServiceCode.RootElement.MinSize = new System.Drawing.Size(0, 0);
            dtaServiceCode.Size = new System.Drawing.Size(416, 24);
            dtaServiceCode.TabIndex = 22;
            dtaServiceCode.TabStop = false;
            dtaServiceCode.ThemeName = "Fluent";
            // 
            // lblServiceCode
            // 
            lblServiceCode.Location = new System.Drawing.Point(5, 57);
            lblServiceCode.Name = "lblServiceCode";
            lblServiceCode.Size = new System.Drawing.Size(44, 18);
            lblServiceCode.TabIndex = 21;
            lblServiceCode.Text = "Service:";
            lblServiceCode.ThemeName = "Fluent";
            // 
            // dtaCompany
            // 
            dtaCompany.DropDownStyle = Telerik.WinControls.RadDropDownStyle.DropDownList;
            dtaCompany.Location = new System.Drawing.Point(128, 29);
            dtaCompany.Name = "dtaCompany";
            // 
            // 
            // 
            dtaCompany.RootElement.MinSize = new System.Drawing.Size(0, 0);
            dtaCompany.Size = new System.Drawing.Size(416, 24);
            dtaCompany.TabIndex = 20;
            dtaCompany.TabStop = false;
            dtaCompany.ThemeName = "Fluent";
            // 
            // lblCompany
            // 
            lblCompany.Location = new System.Drawing.Point(5, 31);
            lblCompany.Name = "lblCompany";
            lblCompany.Size = new System.Drawing.Size(56, 18);
            lblCompany.TabIndex = 19;
            lblCompany.Text = "Company:";
            lblCompany.ThemeName = "Fluent";
            // 
            // grpConnection
            // 
            grpConnection.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            grpConnection.Controls.Add(lblTrustAllCertificates);
            grpConnection.Controls.Add(dtaTrustAllCerts);
            grpConnection.Controls.Add(dtaEnvironment);
            grpConnection.Controls.Add(lblEnvironment);
            grpConnection.Controls.Add(dtaTenantID);
            grpConnection.Controls.Add(lblTenantID);
            grpConnection.Controls.Add(dtaServer);
            grpConnection.Controls.Add(lblServer);
            grpConnection.Controls.Add(dtaType);
            grpConnection.Controls.Add(lblType);
            grpConnection.HeaderMargin = new System.Windows.Forms.Padding(1);
            grpConnection.HeaderText = "Connection";
            grpConnection.Location = new System.Drawing.Point(10, 8);
            grpConnection.Name = "grpConnection";
            // 
            // 
            // 
            grpConnection.RootElement.MinSize = new System.Drawing.Size(0, 0);
            grpConnection.Size = new System.Drawing.Size(722, 142);
            grpConnection.TabIndex = 20;
            grpConnection.Text = "Connection";
            grpConnection.ThemeName = "Fluent";
            // 
            // lblTrustAllCertificates
            // 
            lblTrustAllCertificates.Location = new System.Drawing.Point(571, 108);
            lblTrustAllCertificates.Name = "lblTrustAllCertificates";
            lblTrustAllCertificates.Size = new System.Drawing.Size(108, 18);
            lblTrustAllCertificates.TabIndex = 28;
            lblTrustAllCertificates.Text = "Trust All Certificates:";
            lblTrustAllCertificates.ThemeName = "Fluent";
            // 
            // dtaTrustAllCerts
            // 
            dtaTrustAllCerts.Location = new System.Drawing.Point(694, 109);
            dtaTrustAllCerts.Name = "dtaTrustAllCerts";
            // 
            // 
            // 
            dtaTrustAllCerts.RootElement.MinSize = new System.Drawing.Size(0, 0);
            dtaTrustAllCerts.Size = new System.Drawing.Size(18, 18);
            dtaTrustAllCerts.TabIndex = 27;
            dtaTrustAllCerts.ThemeName = "Fluent";
            // 
            // dtaEnvironment
            // 
            dtaEnvironment.Location = new System.Drawing.Point(128, 107);
            dtaEnvironment.Name = "dtaEnvironment";
            dtaEnvironment.Size = new System.Drawing.Size(416, 24);
            dtaEnvironment.TabIndex = 26;
            dtaEnvironment.TabStop = false;
            dtaEnvironment.ThemeName = "Fluent";
            // 
            // lblEnvironment
            // 
            lblEnvironment.Location = new System.Drawing.Point(5, 108);
            lblEnvironment.Name = "lblEnvironment";
            lblEnvironment.Size = new System.Drawing.Size(72, 18);
            lblEnvironment.TabIndex = 25;
            lblEnvironment.Text = "Environment:";
            lblEnvironment.ThemeName = "Fluent";
            // 
            // dtaTenantID
            // 
            dtaTenantID.Location = new System.Drawing.Point(128, 81);
            dtaTenantID.Name = "dtaTenantID";
            dtaTenantID.Size = new System.Drawing.Size(416, 24);
            dtaTenantID.TabIndex = 24;
            dtaTenantID.TabStop = false;
            dtaTenantID.ThemeName = "Fluent";
            // 
            // lblTenantID
            // 
            lblTenantID.Location = new System.Drawing.Point(5, 82);
            lblTenantID.Name = "lblTenantID";
            lblTenantID.Size = new System.Drawing.Size(57, 18);
            lblTenantID.TabIndex = 23;
            lblTenantID.Text = "Tenant ID:";
            lblTenantID.ThemeName = "Fluent";
            // 
            // dtaServer
            // 
            dtaServer.Location = new System.Drawing.Point(128, 55);
            dtaServer.Name = "dtaServer";
            dtaServer.Size = new System.Drawing.Size(584, 24);
            dtaServer.TabIndex = 22;
            dtaServer.TabStop = false;
            dtaServer.ThemeName = "Fluent";
            // 
            // lblServer
            // 
            lblServer.Location = new System.Drawing.Point(5, 56);
            lblServer.Name = "lblServer";
            lblServer.Size = new System.Drawing.Size(40, 18);
            lblServer.TabIndex = 21;
            lblServer.Text = "Server:";
            lblServer.ThemeName = "Fluent";
            // 
            // dtaType
            // 
            dtaType.DropDownStyle = Telerik.WinControls.RadDropDownStyle.DropDownList;
            radListDataItem1.Selected = true;
            radListDataItem1.Text = "Microsoft Cloud";
            radListDataItem2.Text = "On-Premise";
            dtaType.Items.Add(radListDataItem1);
            dtaType.Items.Add(radListDataItem2);
            dtaType.Location = new System.Drawing.Point(128, 29);
            dtaType.Name = "dtaType";
            // 
            // 
            // 
            dtaType.RootElement.MinSize = new System.Drawing.Size(0, 0);
            dtaType.Size = new System.Drawing.Size(125, 24);
            dtaType.TabIndex = 20;
            dtaType.TabStop = false;
            dtaType.Text = "Microsoft Cloud";
            dtaType.ThemeName = "Fluent";
            // 
            // lblType
            // 
            lblType.Location = new System.Drawing.Point(5, 31);
            lblType.Name = "lblType";
            lblType.Size = new System.Drawing.Size(33, 18);
            lblType.TabIndex = 19;
            lblType.Text = "Type:";
            lblType.ThemeName = "Fluent";
            // 
            // grpCredential
            // 
            grpCredential.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            grpCredential.Controls.Add(lblDomain);
            grpCredential.Controls.Add(dtaDomain);
            grpCredential.Controls.Add(dtaPassword);
            grpCredential.Controls.Add(lblPassword);
            grpCredential.Controls.Add(lblUserID);
            grpCredential.Controls.Add(dtaUserID);
            grpCredential.Controls.Add(lblCredential);
            grpCredential.Controls.Add(dtaCredential);
            grpCredential.Font = new System.Drawing.Font("Segoe UI", 9F);
            grpCredential.HeaderMargin = new System.Windows.Forms.Padding(1);
            grpCredential.HeaderText = "Credentials";
            grpCredential.Location = new System.Drawing.Point(10, 156);
            grpCredential.Name = "grpCredential";
            // 
            // 
            // 
            grpCredential.RootElement.MinSize = new System.Drawing.Size(0, 0);
            grpCredential.Size = new System.Drawing.Size(722, 142);
            grpCredential.TabIndex = 19;
            grpCredential.Text = "Credentials";
            grpCredential.ThemeName = "Fluent";
            // 
            // lblDomain
            // 
            lblDomain.Location = new System.Drawing.Point(5, 108);
            lblDomain.Name = "lblDomain";
            lblDomain.Size = new System.Drawing.Size(48, 18);
            lblDomain.TabIndex = 24;
            lblDomain.Text = "Domain:";
            lblDomain.ThemeName = "Fluent";
            // 
            // dtaDomain
            // 
            dtaDomain.Enabled = false;
            dtaDomain.Location = new System.Drawing.Point(128, 107);
            dtaDomain.Name = "dtaDomain";
            dtaDomain.Size = new System.Drawing.Size(416, 24);
            dtaDomain.TabIndex = 23;
            dtaDomain.TabStop = false;
            dtaDomain.ThemeName = "Fluent";
            // 
            // dtaPassword
            // 
            dtaPassword.Location = new System.Drawing.Point(128, 81);
            dtaPassword.Name = "dtaPassword";
            dtaPassword.PasswordChar = '*';
            dtaPassword.Size = new System.Drawing.Size(584, 24);
            dtaPassword.TabIndex = 21;
            dtaPassword.TabStop = false;
            dtaPassword.ThemeName = "Fluent";
            // 
            // lblPassword
            // 
            lblPassword.Location = new System.Drawing.Point(5, 82);
            lblPassword.Name = "lblPassword";
            lblPassword.Size = new System.Drawing.Size(56, 18);
            lblPassword.TabIndex = 22;
            lblPassword.Text = "Password:";
            lblPassword.ThemeName = "Fluent";
            // 
            // lblUserID
            // 
            lblUserID.Location = new System.Drawing.Point(5, 56);
            lblUserID.Name = "lblUserID";
            lblUserID.Size = new System.Drawing.Size(45, 18);
            lblUserID.TabIndex = 20;
            lblUserID.Text = "User ID:";
            lblUserID.ThemeName = "Fluent";
            // 
            // dtaUserID
            // 
            dtaUserID.Location = new System.Drawing.Point(128, 55);
            dtaUserID.Name = "dtaUserID";
            dtaUserID.Size = new System.Drawing.Size(416, 24);
            dtaUserID.TabIndex = 19;
            dtaUserID.TabStop = false;
            dtaUserID.ThemeName = "Fluent";
            // 
            // lblCredential
            // 
            lblCredential.Location = new System.Drawing.Point(5, 31);
            lblCredential.Name = "lblCredential";
            lblCredential.Size = new System.Drawing.Size(48, 18);
            lblCredential.TabIndex = 18;
            lblCredential.Text = "Method:";
            lblCredential.ThemeName = "Fluent";
            // 
            // dtaCredential
            // 
            dtaCredential.DropDownStyle = Telerik.WinControls.RadDropDownStyle.DropDownList;
            radListDataItem3.Selected = true;
            radListDataItem3.Text = "OAuth2";
            radListDataItem4.Text = "Basic";
            radListDataItem5.Text = "Windows";
            dtaCredential.Items.Add(radListDataItem3);
            dtaCredential.Items.Add(radListDataItem4);
            dtaCredential.Items.Add(radListDataItem5);
            dtaCredential.Location = new System.Drawing.Point(128, 29);
            dtaCredential.Name = "dtaCredential";
            // 
            // 
            // 
            dtaCredential.RootElement.MinSize = new System.Drawing.Size(0, 0);
            dtaCredential.Size = new System.Drawing.Size(125, 24);
            dtaCredential.TabIndex = 17;
            dtaCredential.TabStop = false;
            dtaCredential.Text = "OAuth2";
            dtaCredential.ThemeName = "Fluent";
            // 
            // lblPanelHeading
            // 
            lblPanelHeading.AutoSize = false;
            lblPanelHeading.BackColor = System.Drawing.Color.FromArgb(0, 153, 188);
            lblPanelHeading.Controls.Add(picStatusHelp);
            lblPanelHeading.Controls.Add(lblServiceStatus);
            lblPanelHeading.Dock = System.Windows.Forms.DockStyle.Top;
            lblPanelHeading.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold);
            lblPanelHeading.ForeColor = System.Drawing.Color.Black;
            lblPanelHeading.Location = new System.Drawing.Point(0, 0);
            lblPanelHeading.Name = "lblPanelHeading";
            // 
            // 
            // 
            lblPanelHeading.RootElement.MinSize = new System.Drawing.Size(0, 0);
            lblPanelHeading.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            lblPanelHeading.Size = new System.Drawing.Size(741, 32);
            lblPanelHeading.TabIndex = 5;
            lblPanelHeading.Text = "Supplier";
            lblPanelHeading.ThemeName = "Fluent";
            // 
            // picStatusHelp
            // 
            picStatusHelp.AutoSize = true;
            picStatusHelp.BackColor = System.Drawing.Color.Transparent;
            picStatusHelp.Image = (System.Drawing.Image)resources.GetObject("picStatusHelp.Image");
            picStatusHelp.ImageLayout = Telerik.WinControls.UI.RadImageLayout.Center;
            picStatusHelp.Location = new System.Drawing.Point(705, 4);
            picStatusHelp.Name = "picStatusHelp";
            // 
            // 
            // 
            picStatusHelp.RootElement.StretchHorizontally = false;
            picStatusHelp.RootElement.StretchVertically = false;
            picStatusHelp.ShowBorder = false;
            picStatusHelp.Size = new System.Drawing.Size(24, 24);
            picStatusHelp.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            picStatusHelp.TabIndex = 8;
            picStatusHelp.ThemeName = "Fluent";
            picStatusHelp.Visible = false;
            // 
            // lblServiceStatus
            // 
            lblServiceStatus.AutoSize = false;
            lblServiceStatus.BackColor = System.Drawing.Color.Transparent;
            lblServiceStatus.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            lblServiceStatus.ForeColor = System.Drawing.Color.White;
            lblServiceStatus.Location = new System.Drawing.Point(425, 6);
            lblServiceStatus.Name = "lblServiceStatus";
            lblServiceStatus.Size = new System.Drawing.Size(274, 21);
            lblServiceStatus.TabIndex = 7;
            lblServiceStatus.TextAlignment = System.Drawing.ContentAlignment.BottomRight;
            lblServiceStatus.ThemeName = "Fluent";
            // 
            // mnuMain
            // 
            mnuMain.ImageList = imgList;
            // 
            // 
            // 
            mnuMain.Items.AddRange(new Telerik.WinControls.RadItem[] { mnuNewService, mnuEditService, mnuDeleteService, mnuSaveService, mnuCancelService, mnuTest, mnuService, mnuPrinters, mnuJobs, mnuAbout });
            mnuMain.Location = new System.Drawing.Point(0, 0);
            mnuMain.Name = "mnuMain";
            mnuMain.Padding = new System.Windows.Forms.Padding(2, 2, 0, 0);
            mnuMain.Size = new System.Drawing.Size(1012, 36);
            mnuMain.TabIndex = 1;
            mnuMain.ThemeName = "Fluent";
            // 
            // imgList
            // 
            imgList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            imgList.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("imgList.ImageStream");
            imgList.TransparentColor = System.Drawing.Color.Transparent;
            imgList.Images.SetKeyName(0, "EditService.png");
            imgList.Images.SetKeyName(1, "View.png");
            // 
            // mnuNewService
            // 
            mnuNewService.Image = (System.Drawing.Image)resources.GetObject("mnuNewService.Image");
            mnuNewService.Name = "mnuNewService";
            mnuNewService.Text = "New";
            // 
            // mnuEditService
            // 
            mnuEditService.Image = (System.Drawing.Image)resources.GetObject("mnuEditService.Image");
            mnuEditService.ImageIndex = 0;
            mnuEditService.Name = "mnuEditService";
            mnuEditService.Text = "Edit";
            // 
            // mnuDeleteService
            // 
            mnuDeleteService.Image = (System.Drawing.Image)resources.GetObject("mnuDeleteService.Image");
            mnuDeleteService.Name = "mnuDeleteService";
            mnuDeleteService.Text = "Delete";
            // 
            // mnuSaveService
            // 
            mnuSaveService.Image = (System.Drawing.Image)resources.GetObject("mnuSaveService.Image");
            mnuSaveService.Name = "mnuSaveService";
            mnuSaveService.Text = "Save";
            // 
            // mnuCancelService
            // 
            mnuCancelService.Image = (System.Drawing.Image)resources.GetObject("mnuCancelService.Image");
            mnuCancelService.Name = "mnuCancelService";
            mnuCancelService.Text = "Cancel";
            // 
            // mnuTest
            // 
            mnuTest.Image = (System.Drawing.Image)resources.GetObject("mnuTest.Image");
            mnuTest.Name = "mnuTest";
            mnuTest.Text = "Test";
            // 
            // mnuService
            // 
            // 
            // 
            // 
            mnuService.Items.AddRange(new Telerik.WinControls.RadItem[] { mnuInstallService, mnuStartService, mnuStopService, mnuUnistallService });
            mnuService.Image = (System.Drawing.Image)resources.GetObject("mnuService.Image");
            mnuService.Name = "mnuService";
            mnuService.Text = "Service";
            // 
            // mnuInstallService
            // 
            mnuInstallService.Image = (System.Drawing.Image)resources.GetObject("mnuInstallService.Image");
            mnuInstallService.Name = "mnuInstallService";
            mnuInstallService.Text = "Install";
            // 
            // mnuStartService
            // 
            mnuStartService.Image = (System.Drawing.Image)resources.GetObject("mnuStartService.Image");
            mnuStartService.Name = "mnuStartService";
            mnuStartService.Text = "Start";
            // 
            // mnuStopService
            // 
            mnuStopService.Image = (System.Drawing.Image)resources.GetObject("mnuStopService.Image");
            mnuStopService.Name = "mnuStopService";
            mnuStopService.Text = "Stop";
            // 
            // mnuUnistallService
            // 
            mnuUnistallService.Image = (System.Drawing.Image)resources.GetObject("mnuUnistallService.Image");
            mnuUnistallService.Name = "mnuUnistallService";
            mnuUnistallService.Text = "Uninstall";
            // 
            // mnuPrinters
            // 
            mnuPrinters.Image = (System.Drawing.Image)resources.GetObject("mnuPrinters.Image");
            mnuPrinters.Name = "mnuPrinters";
            mnuPrinters.Text = "Printers";
            // 
            // mnuJobs
            // 
            mnuJobs.Image = (System.Drawing.Image)resources.GetObject("mnuJobs.Image");
            mnuJobs.Name = "mnuJobs";
            mnuJobs.Text = "Jobs";
            // 
            // mnuAbout
            // 
            mnuAbout.Image = (System.Drawing.Image)resources.GetObject("mnuAbout.Image");
            mnuAbout.Name = "mnuAbout";
            mnuAbout.Text = "About";
            // 
            // Main
            // 
            AutoScaleBaseSize = new System.Drawing.Size(7, 15);
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
            ClientSize = new System.Drawing.Size(1012, 521);
            Controls.Add(mnuMain);
            Controls.Add(splitContainer);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Main";
            // 
            // 
            // 
            RootElement.MinSize = new System.Drawing.Size(600, 100);
            Text = "BelteRix Bridge Manager";
            ThemeName = "Fluent";
            ((System.ComponentModel.ISupportInitialize)splitContainer).EndInit();
            splitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)navigationPanel).EndInit();
            navigationPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)treeView).EndInit();
            ((System.ComponentModel.ISupportInitialize)contentPanel).EndInit();
            contentPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)pnlAbout).EndInit();
            pnlAbout.ResumeLayout(false);
            pnlAbout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)lblLogoBridge).EndInit();
            ((System.ComponentModel.ISupportInitialize)lblVersion).EndInit();
            ((System.ComponentModel.ISupportInitialize)lblVersionText).EndInit();
            ((System.ComponentModel.ISupportInitialize)lblAboutDescription).EndInit();
            ((System.ComponentModel.ISupportInitialize)imgLogo).EndInit();
            ((System.ComponentModel.ISupportInitialize)pnlPrinters).EndInit();
            pnlPrinters.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)dtaPrinterList.MasterTemplate).EndInit();
            ((System.ComponentModel.ISupportInitialize)dtaPrinterList).EndInit();
            ((System.ComponentModel.ISupportInitialize)pnlJobs).EndInit();
            pnlJobs.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)dtaJobList.MasterTemplate).EndInit();
            ((System.ComponentModel.ISupportInitialize)dtaJobList).EndInit();
            ((System.ComponentModel.ISupportInitialize)pnlService).EndInit();
            pnlService.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)grpService).EndInit();
            grpService.ResumeLayout(false);
            grpService.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)lblServiceName).EndInit();
            ((System.ComponentModel.ISupportInitialize)dtaServiceName).EndInit();
            ((System.ComponentModel.ISupportInitialize)dtaLogName).EndInit();
            ((System.ComponentModel.ISupportInitialize)lblLogName).EndInit();
            ((System.ComponentModel.ISupportInitialize)dtaRunning).EndInit();
            ((System.ComponentModel.ISupportInitialize)lblRunning).EndInit();
            ((System.ComponentModel.ISupportInitialize)dtaInstalled).EndInit();
            ((System.ComponentModel.ISupportInitialize)lblInstalled).EndInit();
            ((System.ComponentModel.ISupportInitialize)dtaServiceCode).EndInit();
            ((System.ComponentModel.ISupportInitialize)lblServiceCode).EndInit();
            ((System.ComponentModel.ISupportInitialize)dtaCompany).EndInit();
            ((System.ComponentModel.ISupportInitialize)lblCompany).EndInit();
            ((System.ComponentModel.ISupportInitialize)grpConnection).EndInit();
            grpConnection.ResumeLayout(false);
            grpConnection.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)lblTrustAllCertificates).EndInit();
            ((System.ComponentModel.ISupportInitialize)dtaTrustAllCerts).EndInit();
            ((System.ComponentModel.ISupportInitialize)dtaEnvironment).EndInit();
            ((System.ComponentModel.ISupportInitialize)lblEnvironment).EndInit();
            ((System.ComponentModel.ISupportInitialize)dtaTenantID).EndInit();
            ((System.ComponentModel.ISupportInitialize)lblTenantID).EndInit();
            ((System.ComponentModel.ISupportInitialize)dtaServer).EndInit();
            ((System.ComponentModel.ISupportInitialize)lblServer).EndInit();
            ((System.ComponentModel.ISupportInitialize)dtaType).EndInit();
            ((System.ComponentModel.ISupportInitialize)lblType).EndInit();
            ((System.ComponentModel.ISupportInitialize)grpCredential).EndInit();
            grpCredential.ResumeLayout(false);
            grpCredential.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)lblDomain).EndInit();
            ((System.ComponentModel.ISupportInitialize)dtaDomain).EndInit();
            ((System.ComponentModel.ISupportInitialize)dtaPassword).EndInit();
            ((System.ComponentModel.ISupportInitialize)lblPassword).EndInit();
            ((System.ComponentModel.ISupportInitialize)lblUserID).EndInit();
            ((System.ComponentModel.ISupportInitialize)dtaUserID).EndInit();
            ((System.ComponentModel.ISupportInitialize)lblCredential).EndInit();
            ((System.ComponentModel.ISupportInitialize)dtaCredential).EndInit();
            ((System.ComponentModel.ISupportInitialize)lblPanelHeading).EndInit();
            lblPanelHeading.ResumeLayout(false);
            lblPanelHeading.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)picStatusHelp).EndInit();
            ((System.ComponentModel.ISupportInitialize)lblServiceStatus).EndInit();
            ((System.ComponentModel.ISupportInitialize)ControlsContainer).EndInit();
            ((System.ComponentModel.ISupportInitialize)mnuMain).EndInit();
            ((System.ComponentModel.ISupportInitialize)this).EndInit();
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion

        private Telerik.WinControls.UI.RadSplitContainer splitContainer;
        private Telerik.WinControls.UI.SplitPanel navigationPanel;
        private Telerik.WinControls.UI.SplitPanel contentPanel;
        private Telerik.WinControls.UI.CollapsiblePanelControlsContainer ControlsContainer;
        private Telerik.WinControls.UI.RadMenu mnuMain;
        private Telerik.WinControls.UI.RadMenuItem mnuNewService;
        private Telerik.WinControls.UI.RadMenuItem mnuEditService;
        private Telerik.WinControls.UI.RadMenuItem mnuDeleteService;
        private Telerik.WinControls.UI.RadMenuItem mnuService;
        private Telerik.WinControls.UI.RadMenuItem mnuSaveService;
        private Telerik.WinControls.UI.RadMenuItem mnuCancelService;
        private Telerik.WinControls.UI.RadMenuItem mnuInstallService;
        private Telerik.WinControls.UI.RadMenuItem mnuStartService;
        private Telerik.WinControls.UI.RadMenuItem mnuStopService;
        private Telerik.WinControls.UI.RadMenuItem mnuUnistallService;
        private Telerik.WinControls.UI.RadTreeView treeView;
        private Telerik.WinControls.UI.RadMenuItem mnuAbout;
        private Telerik.WinControls.UI.RadPanel pnlAbout;
        private Telerik.WinControls.UI.RadMenuItem mnuPrinters;
        private Telerik.WinControls.UI.RadMenuItem mnuJobs;
        private Telerik.WinControls.UI.RadPanel pnlService;
        private Telerik.WinControls.UI.RadGroupBox grpService;
        private Telerik.WinControls.UI.RadLabel lblServiceName;
        private Telerik.WinControls.UI.RadTextBox dtaServiceName;
        private Telerik.WinControls.UI.RadTextBox dtaLogName;
        private Telerik.WinControls.UI.RadLabel lblLogName;
        private Telerik.WinControls.UI.RadCheckBox dtaRunning;
        private Telerik.WinControls.UI.RadLabel lblRunning;
        private Telerik.WinControls.UI.RadCheckBox dtaInstalled;
        private Telerik.WinControls.UI.RadLabel lblInstalled;
        private Telerik.WinControls.UI.RadDropDownList dtaServiceCode;
        private Telerik.WinControls.UI.RadLabel lblServiceCode;
        private Telerik.WinControls.UI.RadDropDownList dtaCompany;
        private Telerik.WinControls.UI.RadLabel lblCompany;
        private Telerik.WinControls.UI.RadGroupBox grpConnection;
        private Telerik.WinControls.UI.RadLabel lblTrustAllCertificates;
        private Telerik.WinControls.UI.RadCheckBox dtaTrustAllCerts;
        private Telerik.WinControls.UI.RadTextBox dtaEnvironment;
        private Telerik.WinControls.UI.RadLabel lblEnvironment;
        private Telerik.WinControls.UI.RadTextBox dtaTenantID;
        private Telerik.WinControls.UI.RadLabel lblTenantID;
        private Telerik.WinControls.UI.RadTextBox dtaServer;
        private Telerik.WinControls.UI.RadLabel lblServer;
        private Telerik.WinControls.UI.RadDropDownList dtaType;
        private Telerik.WinControls.UI.RadLabel lblType;
        private Telerik.WinControls.UI.RadGroupBox grpCredential;
        private Telerik.WinControls.UI.RadLabel lblDomain;
        private Telerik.WinControls.UI.RadTextBox dtaDomain;
        private Telerik.WinControls.UI.RadTextBox dtaPassword;
        private Telerik.WinControls.UI.RadLabel lblPassword;
        private Telerik.WinControls.UI.RadLabel lblUserID;
        private Telerik.WinControls.UI.RadTextBox dtaUserID;
        private Telerik.WinControls.UI.RadLabel lblCredential;
        private Telerik.WinControls.UI.RadDropDownList dtaCredential;
        private Telerik.WinControls.UI.RadPanel pnlJobs;
        private Telerik.WinControls.UI.RadPanel pnlPrinters;
        private System.Windows.Forms.ImageList imgList;
        private Telerik.WinControls.UI.RadGridView dtaPrinterList;
        private Telerik.WinControls.UI.RadGridView dtaJobList;
        private Telerik.WinControls.UI.RadPictureBox imgLogo;
        private Telerik.WinControls.UI.RadLabel lblAboutDescription;
        private Telerik.WinControls.UI.RadLabel lblVersionText;
        private Telerik.WinControls.UI.RadLabel lblVersion;
        private Telerik.WinControls.UI.RadLabel lblPanelHeading;
        private Telerik.WinControls.UI.RadLabel lblServiceStatus;
        private Telerik.WinControls.UI.RadMenuItem mnuTest;
        private Telerik.WinControls.UI.RadPictureBox picStatusHelp;
        private TelerikMetroTheme telerikMetroTheme1;
        private Telerik.WinControls.UI.RadLabel lblLogoBridge;
        private FluentTheme fluentTheme1;
    }
}
