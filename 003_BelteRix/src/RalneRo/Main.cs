/*
 * Runs the manager form: a tree of service directories on the left, and on the right one of four
 * panels (about, service settings, printers, jobs) that the tree and menu switch between. All data
 * and operations go through one MainService instance. Its CurrentSettings hold the values loaded
 * for the selected service. Its ProposedSettings are refilled from the controls by
 * UpdateProposedSettings before saves, tests, service actions and status checks. Selecting a node
 * runs SelectService, which fills the controls, tests the connection, rebuilds the company and
 * service-code lists and then enables the menus. The _resetting and _skip flags mute event
 * handlers while the code itself changes a selection, so each such change must be wrapped in its
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.Data;
using Telerik.WinControls.UI;
using BelteRix.Bridge.Core;
using BelteRix.Bridge.Manager;

namespace RalneRo
{
    public partial class Main : RadForm
    {
        /// <summary>
        /// Single holder of settings, status, lists and service operations; every handler reads or
        /// writes through it, so its CurrentSettings and Status describe whatever SelectService
        /// loaded last.
        /// </summary>
        private readonly MainService _mainService = new();

        /// <summary>
        /// Root tree node, created on the first Reset and reused afterwards; later resets clear its
        /// children instead of replacing it.
        /// </summary>
        private RadTreeNode _mainServicesNode;
        /// <summary>
        /// Filled by MenuPrinters_Click and MenuJobs_Click from MainService; the grids bind to
        /// name-sorted copies, not to these lists.
        /// </summary>
        private List<Printer> _printerEntries = new();
        private List<Job> _jobEntries = new();
        /// <summary>
        /// Last node that CheckIsDirty allowed the tree to move to; used to put the selection back
        /// when the user keeps unsaved edits.
        /// </summary>
        private RadTreeNode _selectedTreeNode;
        /// <summary>
        /// True while code changes the tree selection, so TreeView_SelectedNodeChanged skips both
        /// the dirty check and SelectService for that change.
        /// </summary>
        private bool _resetting;
        /// <summary>
        /// Written inside each Waiting.Run lambda and read by the caller after Run returns; every
        /// operation shares this one field, so each caller reads it straight after its own Run.
        /// </summary>
        private bool _backgroundResult;
        /// <summary>
        /// Set while the company items are rebuilt or reselected by code, so
        /// DtaCompany_SelectedIndexChanged does not reset the service code and run a test.
        /// </summary>
        private bool _skipCompanyTrigger;
        /// <summary>
        /// Same guard for the service-code list, checked by DtaServiceCode_SelectedIndexChanged
        /// before it tests the configuration.
        /// </summary>
        private bool _skipServiceCodeTrigger;

        public Main()
        {
            // Designer setup must run first, because every following line uses the controls it
            // creates.
            InitializeComponent();

            // Navigation pane is set to 150 pixels and its splitter is locked, so the user cannot
            // drag the split.
            splitContainer.SplitPanels[0].Width = 150;
            splitContainer.Splitters[0].Fixed = true;

            FixDropDownArrowButtons();
            // Reset runs before any handler is attached, so building the tree and selecting the
            // root node trigger neither SelectService nor the credential and type handlers.
            Reset();

            // Tree selection is the main way to load a service; each menu item below gets exactly
            // one click handler.
            treeView.SelectedNodeChanged += TreeView_SelectedNodeChanged;
            mnuAbout.Click += MenuAbout_Click;
            mnuNewService.Click += MenuNewService_Click;
            mnuEditService.Click += MenuEditService_Click;
            mnuDeleteService.Click += MenuDeleteService_Click;
            mnuSaveService.Click += MenuSaveService_Click;
            mnuCancelService.Click += MenuCancelService_Click;
            mnuPrinters.Click += MenuPrinters_Click;
            // Printers and Jobs share one drop-down guard that tells them apart by item Name.
            mnuPrinters.DropDownOpening += Menu_DropDownOpening;
            mnuJobs.Click += MenuJobs_Click;
            mnuTest.Click += MenuTestConfiguration;
            mnuInstallService.Click += MenuInstallService_Click;
            mnuUnistallService.Click += MenuUninstallService_Click;
            mnuStartService.Click += MenuStartService_Click;
            mnuStopService.Click += MenuStopService_Click;
            mnuJobs.DropDownOpening += Menu_DropDownOpening;

            // These handlers fire both for user input and for values set by code, which is why
            // SelectService and SetServiceStatus set the _skip flags around list rebuilds.
            dtaCredential.SelectedIndexChanged += DtaCredential_SelectedIndexChanged;
            dtaType.SelectedIndexChanged += DtaType_SelectedIndexChanged;
            dtaPrinterList.CellFormatting += DtaPrinterList_CellFormatting;
            dtaJobList.CellFormatting += DtaJobList_CellFormatting;
            dtaServiceCode.PopupOpening += DtaServiceCode_PopupOpening;
            dtaServiceCode.SelectedIndexChanged += DtaServiceCode_SelectedIndexChanged;
            dtaCompany.SelectedIndexChanged += DtaCompany_SelectedIndexChanged;
            picStatusHelp.Click += PicStatusHelp_Click;

            // Version label shows the version of the assembly that holds Program and replaces the
            // designer text.
            lblVersion.Text = typeof(Program).Assembly.GetName().Version.ToString();
        }

        // --- UI Helpers ---

        private void FixDropDownArrowButtons()
        {
            // Applied to all four drop-down lists on the form before any of them is filled.
            DropDownDiagnostics.ForceArrowButtonToWork(dtaServiceCode);
            DropDownDiagnostics.ForceArrowButtonToWork(dtaCompany);
            DropDownDiagnostics.ForceArrowButtonToWork(dtaType);
            DropDownDiagnostics.ForceArrowButtonToWork(dtaCredential);
        }

        // --- Navigation & Reset ---

        private void Reset()
        {
            // Rebuilds everything from storage: clears both settings objects, reloads the service
            // list, adds one child per settings entry and returns the form to the about panel.
            // _resetting is held true until the end so that selecting the root does not prompt or
            // load a service.
            _resetting = true;
            _mainService.CurrentSettings.Clear();
            _mainService.ProposedSettings.Clear();
            treeView.Nodes.Clear();

            if (_mainServicesNode != null)
            {
                // Later calls keep the same root node and only drop its children, so callers
                // holding _mainServicesNode still see the live node.
                _mainServicesNode.Nodes.Clear();
            }
            else
            {
                _mainServicesNode = new RadTreeNode("Services");
            }

            treeView.Nodes.Add(_mainServicesNode);

            // LoadServices refills SettingsList, which is the only source of the child nodes added
            // next.
            _mainService.LoadServices();

            foreach (var settings in _mainService.SettingsList.Values)
            {
                // Node text and Name are both the directory name; the new-service and save
                // handlers find nodes again by comparing Name with that directory name.
                _mainServicesNode.Nodes.Add(new RadTreeNode(settings.DirectoryName) { Name = settings.DirectoryName });
            }

            // Root is selected while _resetting is still true, so the change handler returns at
            // once.
            treeView.SelectedNode = _mainServicesNode;
            treeView.ExpandAll();
            // ResetMenus runs before the flag is cleared, leaving only New enabled and the about
            // panel in front.
            ResetMenus();
            _resetting = false;
        }

        private void ResetMenus()
        {
            // Neutral state: the about panel in front, the heading and status text cleared, the
            // other three panels hidden and every menu except New disabled. Callers that show a
            // service call SetMenusForServiceSelection afterwards to enable the rest.
            treeView.Focus();

            pnlAbout.Visible = true;
            pnlAbout.BringToFront();
            lblPanelHeading.Visible = false;
            lblPanelHeading.Text = string.Empty;
            lblServiceStatus.Text = string.Empty;

            pnlJobs.Visible = false;
            pnlPrinters.Visible = false;
            pnlService.Visible = false;

            mnuNewService.Enabled = true;
            mnuEditService.Enabled = false;
            mnuDeleteService.Enabled = false;
            mnuSaveService.Enabled = false;
            mnuCancelService.Enabled = false;
            mnuService.Enabled = false;
            mnuTest.Enabled = false;
            mnuStartService.Enabled = false;
            mnuInstallService.Enabled = false;
            mnuUnistallService.Enabled = false;
            mnuStopService.Enabled = false;
            mnuPrinters.Enabled = false;
            mnuJobs.Enabled = false;
            treeView.Enabled = true;
            // Printers and Jobs views rename Edit to View with image 1, so the label and image are
            // put back here.
            mnuEditService.Text = "Edit";
            mnuEditService.ImageIndex = 0;
        }

        private void SetMenusForServiceSelection(bool showService, bool showPrinters, bool showJobs)
        {
            // Enables the menus for a loaded service and shows the panel picked by the flags.
            // Every caller passes exactly one true flag; the blocks run in order, so if several
            // were true the last one would decide what is visible.
            treeView.Focus();

            mnuNewService.Enabled = true;
            mnuEditService.Enabled = true;
            mnuDeleteService.Enabled = true;
            mnuSaveService.Enabled = false;
            mnuCancelService.Enabled = false;
            mnuService.Enabled = true;
            treeView.Enabled = true;
            mnuTest.Enabled = true;

            // Service view: the heading shows the directory name and the status text, and both
            // grids are unbound so their data is not kept while hidden.
            if (showService)
            {
                pnlPrinters.Visible = false;
                pnlJobs.Visible = false;
                pnlAbout.Visible = false;
                lblPanelHeading.Visible = true;
                lblPanelHeading.Text = _mainService.CurrentSettings.DirectoryName;
                lblServiceStatus.Text = _mainService.Status.ResultText;
                pnlService.BringToFront();
                pnlService.Visible = true;
                // Grids lose their data here; MenuPrinters_Click and MenuJobs_Click fetch a fresh
                // list each time they are opened.
                dtaPrinterList.DataSource = null;
                dtaJobList.DataSource = null;
                mnuEditService.Text = "Edit";
                mnuEditService.ImageIndex = 0;
            }

            // Printers view turns off Delete, Test and the Service submenu, and turns Edit into
            // View. With pnlService hidden, MenuEditService_Click then takes View as a request to
            // go back to the service panel.
            if (showPrinters)
            {
                pnlService.Visible = false;
                pnlJobs.Visible = false;
                pnlAbout.Visible = false;
                lblPanelHeading.Visible = true;
                pnlPrinters.BringToFront();
                pnlPrinters.Visible = true;
                dtaJobList.DataSource = null;
                mnuDeleteService.Enabled = false;
                mnuTest.Enabled = false;
                mnuService.Enabled = false;
                mnuEditService.Text = "View";
                mnuEditService.ImageIndex = 1;
            }

            // Jobs view follows the same rules as the printers view, only with the other panel and
            // grid.
            if (showJobs)
            {
                pnlService.Visible = false;
                pnlPrinters.Visible = false;
                pnlAbout.Visible = false;
                lblPanelHeading.Visible = true;
                pnlJobs.BringToFront();
                pnlJobs.Visible = true;
                dtaPrinterList.DataSource = null;
                mnuDeleteService.Enabled = false;
                mnuTest.Enabled = false;
                mnuService.Enabled = false;
                mnuEditService.Text = "View";
                mnuEditService.ImageIndex = 1;
            }

            // Called last because both helpers read mnuEditService.Enabled and pnlService.Visible
            // as they were set above. With Printers or Jobs showing, pnlService is hidden, so both
            // helpers leave their items as they are.
            SetPrinterAndJobsMenus();
            SetServiceSubMenus();
        }

        private void SetMenusForServiceEdit()
        {
            // Edit mode: the panel is made editable and the tree locked, so the selection cannot
            // change while edits are pending. Only Save and Cancel remain enabled.
            pnlService.Enabled = true;
            treeView.Enabled = false;
            pnlService.Focus();
            mnuNewService.Enabled = false;
            mnuEditService.Enabled = false;
            mnuDeleteService.Enabled = false;
            mnuSaveService.Enabled = true;
            mnuCancelService.Enabled = true;
            mnuPrinters.Enabled = false;
            mnuJobs.Enabled = false;
            mnuService.Enabled = false;

            // The service group is editable only for a service that is not installed, whose last
            // status is Connected or Configured, and whose settings report enhanced mode.
            if (!_mainService.ServiceIsInstalled &
                (_mainService.Status.Code == ResultCode.Connected ||
                 _mainService.Status.Code == ResultCode.Configured))
            {
                if (_mainService.ProposedSettings.EnhancedMode)
                {
                    grpService.Enabled = true;
                }
                else
                {
                    grpService.Enabled = false;
                }
            }
            else
            {
                grpService.Enabled = false;
            }
        }

        private void TreeView_SelectedNodeChanged(object sender, RadTreeViewEventArgs e)
        {
            // Code-driven selection changes wrapped in _resetting are ignored completely.
            if (_resetting)
            {
                return;
            }

            // When the user keeps unsaved edits, CheckIsDirty has already put the previous node
            // back, so the handler stops here.
            if (CheckIsDirty(false))
            {
                return;
            }

            ResetMenus();
            // Any node whose Name equals "services" in any letter case leaves the about panel that
            // ResetMenus has just shown; every other node is loaded as a service.
            if (e.Node.Name.ToLower() == "services")
            {
                return;
            }

            SelectService(e.Node.Name);
        }

        private void DtaCredential_SelectedIndexChanged(object? sender, EventArgs? e)
        {
            // Credential index 2 is the only one that keeps a domain. Indexes 0 and 1 clear and
            // lock the domain box, so switching away from index 2 drops any domain typed before.
            switch (dtaCredential.SelectedIndex)
            {
                case 0:
                    dtaDomain.Text = string.Empty;
                    dtaDomain.Enabled = false;
                    break;

                case 1:
                    dtaDomain.Text = string.Empty;
                    dtaDomain.Enabled = false;
                    break;

                case 2:
                    dtaDomain.Enabled = true;
                    break;
            }
        }

        private void DtaType_SelectedIndexChanged(object? sender, EventArgs? e)
        {
            // Index 0 fills the server box with a fixed cloud base address and index 1 clears it.
            // SelectService sets this index before it writes the saved server, so the saved value
            // replaces the default.
            switch (dtaType.SelectedIndex)
            {
                case 0:
                    dtaServer.Text = "https://api.businesscentral.dynamics.com/v2.0/";
                    break;

                case 1:
                    dtaServer.Text = "";
                    break;
            }
        }

        private void SelectService(string serviceName)
        {
            // On a load failure the error is shown and the form returns to the neutral state; none
            // of the controls are filled.
            if (!_mainService.SelectService(serviceName))
            {
                ShowMessageDialog(true, false, "Error", "Service settings could not be loaded.\n\nThe service may have been deleted or the settings file may be corrupted.");
                ResetMenus();
                pnlService.Visible = false;
                return;
            }

            lblPanelHeading.Text = serviceName;
            // Loaded values are shown read-only; only MenuEditService_Click, through
            // SetMenusForServiceEdit, makes the panel editable again.
            pnlService.Enabled = false;

            // Changing the index fires DtaType_SelectedIndexChanged, which writes a default server
            // that the next lines overwrite.
            if (_mainService.IsOnPremise())
            {
                dtaType.SelectedIndex = 1;
            }
            else
            {
                dtaType.SelectedIndex = 0;
            }

            dtaServer.Text = _mainService.CurrentSettings.Server;
            dtaTenantID.Text = _mainService.CurrentSettings.TenantID;
            dtaEnvironment.Text = _mainService.CurrentSettings.Environment;
            dtaTrustAllCerts.Checked = _mainService.CurrentSettings.TrustAllCertificates;

            // Each credential type maps to its combo index. Setting the index fires
            // DtaCredential_SelectedIndexChanged first, so for Windows the saved domain is written
            // after that handler has run and is not cleared by it.
            switch (_mainService.CurrentSettings.CredentialType)
            {
                case CredentialType.Basic:
                    dtaCredential.SelectedIndex = 1;
                    dtaUserID.Text = _mainService.CurrentSettings.Username;
                    dtaPassword.Text = _mainService.CurrentSettings.Password;
                    dtaDomain.Text = string.Empty;
                    dtaDomain.Enabled = false;
                    break;

                case CredentialType.OAuth2:
                    dtaCredential.SelectedIndex = 0;
                    dtaUserID.Text = _mainService.CurrentSettings.Username;
                    dtaPassword.Text = _mainService.CurrentSettings.Password;
                    dtaDomain.Text = string.Empty;
                    dtaDomain.Enabled = false;
                    break;

                case CredentialType.Windows:
                    dtaCredential.SelectedIndex = 2;
                    dtaUserID.Text = _mainService.CurrentSettings.Username;
                    dtaPassword.Text = _mainService.CurrentSettings.Password;
                    dtaDomain.Text = _mainService.CurrentSettings.Domain;
                    dtaDomain.Enabled = true;
                    break;
            }

            // No fetch happens here: the company list is just the blank entry plus the saved
            // company, if any. For example, a non-empty CompanyID gives the items [blank, saved
            // name] with index 1 selected. The skip flag keeps this selection from starting a
            // test.
            _skipCompanyTrigger = true;
            dtaCompany.Items.Clear();
            AddEmptyCompany();
            if (_mainService.CurrentSettings.CompanyID != null &&
                _mainService.CurrentSettings.CompanyID != string.Empty)
            {
                dtaCompany.Items.Add(new() { Text = _mainService.CurrentSettings.CompanyName, Value = _mainService.CurrentSettings.CompanyID });
                dtaCompany.Items[1].Selected = true; // Default to not empty
            }

            _skipCompanyTrigger = false;

            // Service codes are handled the same way, with the saved code used as both the text
            // and the value of the second item.
            _skipServiceCodeTrigger = true;
            dtaServiceCode.Items.Clear();
            AddEmptyServiceCode();
            if (_mainService.CurrentSettings.ServiceCode != null &&
                _mainService.CurrentSettings.ServiceCode != string.Empty)
            {
                dtaServiceCode.Items.Add(new() { Text = _mainService.CurrentSettings.ServiceCode, Value = _mainService.CurrentSettings.ServiceCode });
                dtaServiceCode.Items[1].Selected = true; // Default to not empty
            }

            _skipServiceCodeTrigger = false;

            // Log and service names come from MainService methods, and the installed and running
            // boxes come from its flags as of this load.
            dtaLogName.Text = _mainService.LogName();
            dtaServiceName.Text = _mainService.ServiceName();
            dtaInstalled.Checked = _mainService.ServiceIsInstalled;
            dtaRunning.Checked = _mainService.ServiceIsRunning;

            // Tests the connection, unless MainService reports it cannot be checked, then rebuilds
            // both lists from the new Status and the proposed IDs.
            SetServiceStatus();
            // SetServiceStatus leaves the Printers, Jobs and service sub-menus as they were unless
            // the status is Configured. SetMenusForServiceSelection recomputes them afterwards from
            // the final panel and menu state.
            SetMenusForServiceSelection(true, false, false);
        }

        private bool CheckIsDirty(bool checkOnly)
        {
            // With no settings loaded there is nothing to compare, so navigation is always
            // allowed.
            if (!_mainService.SettingIsSelected)
            {
                return false;
            }

            bool dirty = false;

            // Each field is compared as stored against the control. Any difference sets dirty, and
            // every comparison runs even after the first difference.
            dirty |= (_mainService.CurrentSettings.Server != dtaServer.Text);
            dirty |= (_mainService.CurrentSettings.TenantID != dtaTenantID.Text);
            dirty |= (_mainService.CurrentSettings.Environment != dtaEnvironment.Text);
            dirty |= (_mainService.CurrentSettings.TrustAllCertificates != dtaTrustAllCerts.Checked);

            // Selected combo index is checked against the saved credential type, so changing only
            // the method counts as an edit. The domain is compared only when the saved type is
            // Windows.
            switch (_mainService.CurrentSettings.CredentialType)
            {
                case CredentialType.Basic:
                    dirty |= dtaCredential.SelectedIndex != 1;
                    dirty |= (_mainService.CurrentSettings.Username != dtaUserID.Text);
                    dirty |= (_mainService.CurrentSettings.Password != dtaPassword.Text);
                    break;

                case CredentialType.OAuth2:
                    dirty |= dtaCredential.SelectedIndex != 0;
                    dirty |= (_mainService.CurrentSettings.Username != dtaUserID.Text);
                    dirty |= (_mainService.CurrentSettings.Password != dtaPassword.Text);
                    break;

                case CredentialType.Windows:
                    dirty |= dtaCredential.SelectedIndex != 2;
                    dirty |= (_mainService.CurrentSettings.Username != dtaUserID.Text);
                    dirty |= (_mainService.CurrentSettings.Password != dtaPassword.Text);
                    dirty |= (_mainService.CurrentSettings.Domain != dtaDomain.Text);
                    break;
            }

            // Company and service code are compared by the text shown in their drop-downs, not by
            // ID or value.
            dirty |= (_mainService.CurrentSettings.CompanyName != dtaCompany.Text);
            dirty |= (_mainService.CurrentSettings.ServiceCode != dtaServiceCode.Text);

            if (dirty)
            {
                // With checkOnly set the caller decides what to do with the answer, so no dialog
                // is shown here.
                if (checkOnly)
                {
                    return true;
                }

                if (!AskDiscardChangesQuestion())
                {
                    // Reselect current node
                    if (_selectedTreeNode != null)
                    {
                        // Stored node is put back under _resetting. Clearing the selection first
                        // makes the assignment a real change even if the tree already shows that
                        // node.
                        _resetting = true;
                        treeView.SelectedNode = null;
                        treeView.SelectedNode = _selectedTreeNode;
                        treeView.Refresh();
                        treeView.Focus();
                        _resetting = false;
                    }

                    return true;
                }
            }

            // Move accepted: the node now selected becomes the one restored next time. _resetting
            // is also cleared on this path.
            _selectedTreeNode = treeView.SelectedNode;
            _resetting = false;

            return false;
        }

        private void MenuAbout_Click(object sender, EventArgs e)
        {
            // Unsaved edits stop the switch to About unless the user agrees to discard them.
            if (CheckIsDirty(false))
            {
                return;
            }

            ResetMenus();
            // Root node is selected without _resetting, so the tree change handler runs as well
            // and, for the root, only resets the menus again.
            treeView.Nodes[0].Selected = true;
            treeView.Refresh();
            pnlAbout.Visible = true;
            pnlAbout.BringToFront();
            lblPanelHeading.Visible = false;
        }

        private void MenuEditService_Click(object sender, EventArgs e)
        {
            // Declining to discard unsaved edits leaves both the view and the edit state as they
            // are.
            if (CheckIsDirty(false))
            {
                return;
            }

            // Return to selector
            if (!pnlService.Visible)
            {
                SetMenusForServiceSelection(true, false, false);
                mnuEditService.Text = "Edit";
                mnuEditService.ImageIndex = 0;
                return;
            }

            SetMenusForServiceEdit();
        }

        private void MenuNewService_Click(object sender, EventArgs e)
        {
            // Unlike the other navigation, pending edits block New without any prompt, because
            // checkOnly is true.
            if (CheckIsDirty(true))
            {
                return;
            }

            // Root is selected under _resetting, so no service is loaded and no dirty check runs
            // before the input dialog.
            _resetting = true;
            treeView.SelectedNode = treeView.Nodes[0];
            _resetting = false;
            ResetMenus();
            treeView.Refresh();

            string newServiceName;

            using (var inputDialog = new InputDialog("New service", "Provide the name of the new service. This will become the directory name of the service when it is created.", true, false))
            {
                if (inputDialog.ShowDialog() == DialogResult.OK)
                {
                    newServiceName = inputDialog.InputValue;

                    // Return if no Name was provided
                    if (newServiceName.Length == 0)
                    {
                        ShowMessageDialog(true, false, "Missing Service Name", "You have not provided a valid Service Name.");
                        return;
                    }

                    // Return if the Service Name already exists
                    if (!_mainService.ValidateNewServiceName(newServiceName))
                    {
                        ShowMessageDialog(true, false, "Already Exists", "The Service Name you have provided already exists.");
                        return;
                    }

                    // Creation runs inside the waiting dialog; its result comes back through
                    // _backgroundResult and is checked once Run returns.
                    using (var waiting = new Waiting($"Creating Service: {newServiceName}"))
                    {
                        waiting.Run(token =>
                        {
                            _backgroundResult = _mainService.CreateNewService(newServiceName);
                        });

                        if (!_backgroundResult)
                        {
                            ShowMessageDialog(true, false, "Service Creation Failed", "The Service creation has failed. Please check that the service name is valid and that you have permissions to create services.");
                            return;
                        }
                    }

                    // Reset rebuilds the tree so that it includes the new directory. The new node
                    // is then selected by Name and loaded, and edit mode is entered so the user
                    // can fill in its settings at once.
                    Reset();
                    _mainServicesNode.Nodes.Where(x => x.Name.Equals(newServiceName)).FirstOrDefault().Selected = true;
                    SelectService(newServiceName);
                    SetMenusForServiceEdit();
                }
            }
        }

        private void MenuDeleteService_Click(object sender, EventArgs e)
        {
            // ServiceIsInstalled reflects the last load or status refresh, and deleting is refused
            // while it is true.
            if (_mainService.ServiceIsInstalled)
            {
                ShowMessageDialog(true, false, "Service Installed", "You must uninstall the service before it can be deleted.");
                return;
            }

            // Return/Exit if they do not accept deletion
            if (!AskQuestion("Confirm Service Deletion", $"Are you sure you want to delete the service '{_mainService.CurrentSettings.DirectoryName}'? This action cannot be undone."))
            {
                return;
            }

            // A successful delete rebuilds the tree without the entry; a failure leaves the form
            // as it was and shows an error.
            using var waiting = new Waiting($"Deleting Service: {_mainService.CurrentSettings.DirectoryName}");
            waiting.Run(token =>
            {
                _backgroundResult = _mainService.DeleteService();
            });
            if (_backgroundResult)
            {
                Reset();
            }
            else
            {
                ShowMessageDialog(true, false, "Service Deletion Failed", "The Service deletion has failed. Please check that the service is not installed and that you have permissions to delete services.");
            }

        }

        private void MenuSaveService_Click(object sender, EventArgs e)
        {
            // Are changes dirty?
            if (CheckIsDirty(true))
            {
                // Confirmation is asked only when something differs; saving an unchanged form
                // still calls SaveService.
                if (!AskQuestion("Confirm Changes", $"Are you sure you want to save the changes for the service '{_mainService.CurrentSettings.DirectoryName}'?\n\nThis action cannot be undone."))
                {
                    return;
                }
            }

            using var waiting = new Waiting($"Saving Service: {_mainService.CurrentSettings.DirectoryName}");
            waiting.Run(token =>
            {
                // Controls are copied into ProposedSettings inside the same lambda, right before
                // SaveService reads them.
                UpdateProposedSettings();
                _backgroundResult = _mainService.SaveService();
            });
            if (_backgroundResult)
            {
                // Directory name is read before Reset, because Reset clears CurrentSettings.
                string currentDirName = _mainService.CurrentSettings.DirectoryName;
                Reset();
                _resetting = true;
                // Selection is cleared under _resetting. The node assignment below then fires the
                // tree handler, which reloads the saved service through SelectService.
                treeView.ClearSelection();
                _resetting = false;

                var matchingNode = _mainServicesNode.Nodes.Where(x => x.Name.Equals(currentDirName)).FirstOrDefault();
                if (matchingNode != null)
                {
                    matchingNode.Selected = true;
                    treeView.SelectedNode = matchingNode;
                }
            }
            else
            {
                ShowMessageDialog(true, false, "Save Error", "Service settings could not be saved.\n\nPlease check that the settings are valid and that you have permissions to save services.");
            }

            // Edit mode ends whether the save worked or not, and the service view is shown again.
            pnlService.Enabled = false;
            Application.DoEvents();
            SetMenusForServiceSelection(true, false, false);
        }

        private void UpdateProposedSettings()
        {
            // Copies every control into ProposedSettings. Every save, test, service action and
            // status check calls this first, so ProposedSettings holds the current screen values
            // rather than the saved ones.
            _mainService.ProposedSettings.Server = dtaServer.Text;
            _mainService.ProposedSettings.TenantID = dtaTenantID.Text;
            _mainService.ProposedSettings.Environment = dtaEnvironment.Text;
            _mainService.ProposedSettings.TrustAllCertificates = dtaTrustAllCerts.Checked;

            // The combo index maps to CredentialType as 0 OAuth2, 1 Basic, 2 Windows. SelectService,
            // DtaCredential_SelectedIndexChanged and this switch must keep the same order. Only
            // Windows keeps a domain.
            switch (dtaCredential.SelectedIndex)
            {
                case 0:
                    _mainService.ProposedSettings.CredentialType = CredentialType.OAuth2;
                    _mainService.ProposedSettings.Username = dtaUserID.Text;
                    _mainService.ProposedSettings.Password = dtaPassword.Text;
                    _mainService.ProposedSettings.Domain = string.Empty;
                    break;

                case 1:
                    _mainService.ProposedSettings.CredentialType = CredentialType.Basic;
                    _mainService.ProposedSettings.Username = dtaUserID.Text;
                    _mainService.ProposedSettings.Password = dtaPassword.Text;
                    _mainService.ProposedSettings.Domain = string.Empty;
                    break;

                case 2:
                    _mainService.ProposedSettings.CredentialType = CredentialType.Windows;
                    _mainService.ProposedSettings.Username = dtaUserID.Text;
                    _mainService.ProposedSettings.Password = dtaPassword.Text;
                    _mainService.ProposedSettings.Domain = dtaDomain.Text;
                    break;
            }

            // Company ID comes from the item's Value and the name from its Text; with no selection
            // both are set to empty.
            if (dtaCompany.SelectedItem != null)
            {
                _mainService.ProposedSettings.CompanyID = dtaCompany.SelectedItem.Value.ToString();
                _mainService.ProposedSettings.CompanyName = dtaCompany.SelectedItem.Text;
            }
            else
            {
                _mainService.ProposedSettings.CompanyID = string.Empty;
                _mainService.ProposedSettings.CompanyName = string.Empty;
            }

            // Service code is taken from the selected item's Text, not from its Value.
            if (dtaServiceCode.SelectedItem != null)
            {
                _mainService.ProposedSettings.ServiceCode = dtaServiceCode.SelectedItem.Text;
            }
            else
            {
                _mainService.ProposedSettings.ServiceCode = string.Empty;
            }

            // Log and service names are copied back from their read-only boxes, which
            // SelectService filled from MainService.
            _mainService.ProposedSettings.LogName = dtaLogName.Text;
            _mainService.ProposedSettings.ServiceName = dtaServiceName.Text;
        }

        private void MenuCancelService_Click(object sender, EventArgs e)
        {
            // Are changes dirty?
            if (CheckIsDirty(true))
            {
                // Discarding reloads the saved values through SelectService; keeping the edits
                // returns early and stays in edit mode.
                if (AskDiscardChangesQuestion())
                {
                    ResetMenus();
                    SelectService(_mainService.CurrentSettings.DirectoryName);
                }
                else
                {
                    return;
                }
            }

            // Reached when nothing was changed or the edits were discarded; both paths leave edit
            // mode.
            pnlService.Enabled = false;
            Application.DoEvents();
            SetMenusForServiceSelection(true, false, false);
        }

        private void MenuPrinters_Click(object sender, EventArgs e)
        {
            // Clicking Printers while it is already showing does nothing, so no second fetch
            // happens.
            if (pnlPrinters.Visible)
            {
                return;
            }

            // Printers can be opened from the service view while edits are pending only if the
            // user agrees to discard them.
            if (CheckIsDirty(true))
            {
                if (!AskDiscardChangesQuestion())
                {
                    return;
                }
            }

            lblPanelHeading.Text = "Printers";

            using (var waiting = new Waiting("Interrogating Printers"))
            {
                waiting.Run(token =>
                {
                    // Fetched inside the waiting dialog; the field is replaced with the new list
                    // each time.
                    _printerEntries = _mainService.GetPrinterList();
                });
            }

            // DataSource is set to null first, so the grid rebinds even when the new list holds
            // the same items; rows are shown sorted by Name.
            dtaPrinterList.DataSource = null;
            dtaPrinterList.DataSource = _printerEntries.OrderBy(x => x.Name).ToList();

            SetMenusForServiceSelection(false, true, false);
        }

        private void MenuJobs_Click(object sender, EventArgs e)
        {
            // Same flow as MenuPrinters_Click, but for the jobs list, grid and panel.
            if (pnlJobs.Visible)
            {
                return;
            }

            if (CheckIsDirty(true))
            {
                if (!AskDiscardChangesQuestion())
                {
                    return;
                }
            }

            lblPanelHeading.Text = "Jobs";

            using (var waiting = new Waiting("Interrogating Jobs"))
            {
                waiting.Run(token =>
                {
                    _jobEntries = _mainService.GetJobList();
                });
            }

            dtaJobList.DataSource = null;
            dtaJobList.DataSource = _jobEntries.OrderBy(x => x.Name).ToList();

            SetMenusForServiceSelection(false, false, true);
        }

        private void MenuInstallService_Click(object sender, EventArgs e)
        {
            if (!AskQuestion("Confirm Service Installation", $"This will install the service '{_mainService.CurrentSettings.DirectoryName}'?\n\nAre you sure?"))
            {
                return;
            }

            // Filled through the out parameter inside the lambda and shown in the error dialog if
            // the install fails.
            string errorData = string.Empty;

            using (var waiting = new Waiting($"Installing Service: {_mainService.CurrentSettings.DirectoryName}"))
            {
                waiting.Run(token =>
                {
                    // ProposedSettings is refreshed from the controls before the install call
                    // runs.
                    UpdateProposedSettings();
                    _backgroundResult = _mainService.InstallService(out _, out errorData);
                });
            }
            if (_backgroundResult)
            {
                // ResetMenus clears all the menus first. GetWindowsServiceStatus then refreshes
                // the flags before SetMenusForServiceSelection calls SetServiceSubMenus. If Status
                // is not Configured, the submenu items stay disabled as ResetMenus left them.
                ResetMenus();
                _mainService.GetWindowsServiceStatus();
                dtaInstalled.Checked = _mainService.ServiceIsInstalled;
                dtaRunning.Checked = _mainService.ServiceIsRunning;
                SetMenusForServiceSelection(true, false, false);
                // Pending window messages are processed so the form repaints its new state before
                // the modal success dialog blocks it.
                Application.DoEvents();
                ShowMessageDialog(false, false, "Install Success", "Service has been installed.");
            }
            else
            {
                ShowMessageDialog(true, false, "Install Error", $"Service could not be installed.\n\nError: {errorData}");
            }
        }

        private void MenuUninstallService_Click(object sender, EventArgs e)
        {
            // Uninstall, start and stop follow the same pattern as install: confirm, run the call
            // inside Waiting, refresh the flags, rebuild the menus, then report.
            if (!AskQuestion("Confirm Service Uninstallation", $"This will uninstall the service '{_mainService.CurrentSettings.DirectoryName}'?\n\nAre you sure?"))
            {
                return;
            }

            string errorData = string.Empty;

            using (var waiting = new Waiting($"Uninstalling Service: {_mainService.CurrentSettings.DirectoryName}"))
            {
                waiting.Run(token =>
                {
                    UpdateProposedSettings();
                    _backgroundResult = _mainService.UninstallService(out _, out errorData);
                });
            }
            if (_backgroundResult)
            {
                ResetMenus();
                _mainService.GetWindowsServiceStatus();
                dtaInstalled.Checked = _mainService.ServiceIsInstalled;
                dtaRunning.Checked = _mainService.ServiceIsRunning;
                SetMenusForServiceSelection(true, false, false);
                Application.DoEvents();
                ShowMessageDialog(false, false, "Uninstall Success", "Service has been uninstalled.");
            }
            else
            {
                ShowMessageDialog(true, false, "Uninstall Error", $"Service could not be uninstalled.\n\nError: {errorData}");
            }
        }

        private void MenuStartService_Click(object sender, EventArgs e)
        {
            if (!AskQuestion("Confirm Service Start", $"This will start the service '{_mainService.CurrentSettings.DirectoryName}'?\n\nAre you sure?"))
            {
                return;
            }

            // Error text from StartService is shown in the error dialog if the start fails.
            string errorData = string.Empty;

            using (var waiting = new Waiting($"Starting Service: {_mainService.CurrentSettings.DirectoryName}"))
            {
                waiting.Run(token =>
                {
                    UpdateProposedSettings();
                    _backgroundResult = _mainService.StartService(out _, out errorData);
                });
            }

            if (_backgroundResult)
            {
                ResetMenus();
                _mainService.GetWindowsServiceStatus();
                dtaInstalled.Checked = _mainService.ServiceIsInstalled;
                dtaRunning.Checked = _mainService.ServiceIsRunning;

                SetMenusForServiceSelection(true, false, false);
                Application.DoEvents();
                ShowMessageDialog(false, false, "Start Success", "Service has been started.");
            }
            else
            {
                ShowMessageDialog(true, false, "Start Error", $"Service could not be started.\n\nError: {errorData}");
            }
        }

        private void MenuStopService_Click(object sender, EventArgs e)
        {
            if (!AskQuestion("Confirm Service Stop", $"This will stop the service '{_mainService.CurrentSettings.DirectoryName}'?\n\nAre you sure?"))
            {
                return;
            }

            // Error text from StopService is shown in the error dialog if the stop fails.
            string errorData = string.Empty;

            using (var waiting = new Waiting($"Stopping Service: {_mainService.CurrentSettings.DirectoryName}"))
            {
                waiting.Run(token =>
                {
                    UpdateProposedSettings();
                    _backgroundResult = _mainService.StopService(out _, out errorData);
                });
            }

            if (_backgroundResult)
            {
                ResetMenus();
                _mainService.GetWindowsServiceStatus();
                dtaInstalled.Checked = _mainService.ServiceIsInstalled;
                dtaRunning.Checked = _mainService.ServiceIsRunning;
                SetMenusForServiceSelection(true, false, false);
                Application.DoEvents();
                ShowMessageDialog(false, false, "Stop Success", "Service has been stopped.");
            }
            else
            {
                ShowMessageDialog(true, false, "Stop Error", $"Service could not be stopped.\n\nError: {errorData}");
            }
        }

        private void MenuTestConfiguration(object sender, EventArgs e)
        {
            // Menu-driven tests always show a result dialog; tests started by the company and
            // service-code handlers run without one.
            TestConfiguration(true);
        }

        private void TestConfiguration(bool showResult)
        {
            // Controls are copied first, so the test uses what is on screen, not what was saved.
            UpdateProposedSettings();

            using (var waiting = new Waiting("Testing Configuration"))
            {
                waiting.Run(token =>
                {
                    _backgroundResult = _mainService.TestConfiguration();
                });
            }

            // Passing alreadyTested reuses this test's Status, so no second test runs, while the
            // status label and both lists are still refreshed.
            SetServiceStatus(false, true);

            if (_backgroundResult)
            {
                // Outcomes: success with enhanced mode unlocks the service group; a failure whose
                // Status is Connected with enhanced mode also unlocks it and shows a warning;
                // every other result locks it and, when showResult is set, shows an error.
                if (_mainService.ProposedSettings.EnhancedMode)
                {
                    grpService.Enabled = true;
                }
                else
                {
                    grpService.Enabled = false;
                }

                if (showResult)
                {
                    ShowMessageDialog(false, false, "Configuration Test Succeeded", "The configuration test was successful.");
                }
            }
            else
            {
                // A Connected status still unlocks the service group when enhanced mode is on. The user
                // gets a warning dialog instead of an error.
                if (_mainService.Status.Code == ResultCode.Connected &&
                    _mainService.ProposedSettings.EnhancedMode)
                {
                    grpService.Enabled = true;
                }
                else
                {
                    grpService.Enabled = false;
                }

                if (showResult)
                {
                    if (_mainService.Status.Code == ResultCode.Connected &&
                        _mainService.ProposedSettings.EnhancedMode)
                    {
                        ShowMessageDialog(false, true, "Configuration Test Failed", "The configuration test has failed.\n\n" + _mainService.Status.Message);
                    }
                    else
                    {
                        ShowMessageDialog(true, false, "Configuration Test Failed", "The configuration test has failed.\n\n" + _mainService.Status.Message);
                    }
                }
            }
        }

        private void DtaPrinterList_CellFormatting(object sender, CellFormattingEventArgs e)
        {
            // Turns off the fill of the current cell in a selected row; every other cell keeps its
            // normal fill.
            if (e.CellElement.IsCurrent && e.CellElement.RowInfo.IsSelected)
            {
                e.CellElement.DrawFill = false;
            }
        }

        private void DtaJobList_CellFormatting(object sender, CellFormattingEventArgs e)
        {
            // Same formatting rule as for the printer grid.
            if (e.CellElement.IsCurrent && e.CellElement.RowInfo.IsSelected)
            {
                e.CellElement.DrawFill = false;
            }
        }

        private void DtaCompany_SelectedIndexChanged(object? sender, EventArgs? e)
        {
            // Selections made by code are ignored, as are reselections of the company already
            // saved.
            if (_skipCompanyTrigger)
            {
                return;
            }

            if (dtaCompany.SelectedItem != null &&
                dtaCompany.SelectedItem.Value.ToString() == _mainService.CurrentSettings.CompanyID)
            {
                return;
            }

            // Choosing a different company resets the service code to the blank entry under its
            // skip flag, so only one silent test runs. That test rebuilds both lists for the new
            // company.
            if (dtaServiceCode.Items.Count > 0)
            {
                _skipServiceCodeTrigger = true;
                dtaServiceCode.SelectedIndex = 0;
                TestConfiguration(false);
                _skipServiceCodeTrigger = false;
            }
        }

        private void DtaServiceCode_PopupOpening(object? sender, EventArgs? e)
        {
            // List is built lazily when it is opened, and only after a non-blank company is
            // chosen; with no company the popup keeps its current items.
            if (dtaCompany.SelectedItem == null ||
                dtaCompany.SelectedItem.Value.ToString() == string.Empty)
            {
                return;
            }

            // ProposedSettings is refreshed first; the fallback selection further down reads its
            // ServiceCode.
            UpdateProposedSettings();

            string selectedID = string.Empty;
            if (dtaServiceCode.SelectedItem != null)
            {
                selectedID = dtaServiceCode.SelectedItem.Value.ToString();
            }

            // Fetch happens only when MainService holds no codes or just one entry with an empty
            // Key. For example, a list of one blank entry triggers a fetch, while a list of three
            // codes is reused as is.
            if (_mainService.ServiceCodeList.Count() == 0 ||
                (_mainService.ServiceCodeList.Count() == 1 &&
                 _mainService.ServiceCodeList[0].Key == string.Empty))
            {
                using (var waiting = new Waiting("Retrieving Services"))
                {
                    waiting.Run(token =>
                    {
                        _backgroundResult = _mainService.LoadServiceCodeList();
                    });
                }

                if (!_backgroundResult)
                {
                    // On a failed fetch the status is forced to ConnectionFailure and the current items are
                    // left as they were.
                    SetServiceStatus(true, false);
                    return;
                }
            }

            // Rebuilt as the blank entry followed by one item per code, with Text taken from the
            // entry's Value and Value from its Key.
            dtaServiceCode.Items.Clear();
            dtaServiceCode.Items.Add(new() { Text = string.Empty, Value = string.Empty });
            foreach (var item in _mainService.ServiceCodeList)
            {
                dtaServiceCode.Items.Add(new() { Text = item.Value, Value = item.Key });
            }

            // Selection is restored first from the item chosen before the rebuild, and only then
            // from ProposedSettings.ServiceCode; if neither matches, nothing is selected.
            if (selectedID != string.Empty)
            {
                var selectedItem = dtaServiceCode.Items.Where(x => x.Value.ToString() == selectedID).FirstOrDefault();
                if (selectedItem != null)
                {
                    selectedItem.Selected = true;
                    return;
                }
            }

            if (_mainService.ProposedSettings.ServiceCode != null &&
                _mainService.ProposedSettings.ServiceCode != string.Empty)
            {
                var currentItem = dtaServiceCode.Items.Where(x => x.Value.ToString() == _mainService.ProposedSettings.ServiceCode).FirstOrDefault();
                if (currentItem != null)
                {
                    currentItem.Selected = true;
                }
            }
        }

        private void DtaServiceCode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Code-driven changes are ignored so that list rebuilds do not start tests.
            if (_skipServiceCodeTrigger)
            {
                return;
            }

            // Reselecting the saved non-empty code does nothing. Any other choice runs a silent
            // test, including the blank entry; when the saved code is also empty, picking blank
            // still tests, because the second condition fails.
            if (dtaServiceCode.SelectedItem == null ||
                (dtaServiceCode.SelectedItem.Value.ToString() == _mainService.CurrentSettings.ServiceCode &&
                 _mainService.CurrentSettings.ServiceCode != ""))
            {
                return;
            }

            TestConfiguration(false);
        }

        protected void Menu_DropDownOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Items other than Printers and Jobs fall through without any change.
            RadMenuItem submenu = sender as RadMenuItem;

            if (submenu == null)
            {
                return;
            }

            // Items are matched by the Name the designer gave them; the drop-down is cancelled
            // unless that item's panel is showing.
            if (submenu.Name == "mnuPrinters")
            {
                if (!pnlPrinters.Visible)
                {
                    e.Cancel = true;
                }

                return;
            }

            if (submenu.Name == "mnuJobs")
            {
                if (!pnlJobs.Visible)
                {
                    e.Cancel = true;
                }

                return;
            }
        }

        /// <summary>
        /// Any code that is not ConfigurationFailure, Connected or Configured is shown as an error.
        /// </summary>
        protected void PicStatusHelp_Click(object sender, EventArgs e)
        {
            // ConfigurationFailure shows an error dialog, Connected a warning and Configured a
            // plain information dialog, each with the status message.
            switch (_mainService.Status.Code)
            {
                case ResultCode.ConfigurationFailure:
                    ShowMessageDialog(true, false, "Status Information", _mainService.Status.Message);
                    break;

                case ResultCode.Connected:
                    ShowMessageDialog(false, true, "Status Information", _mainService.Status.Message);
                    break;

                case ResultCode.Configured:
                    ShowMessageDialog(false, false, "Status Information", _mainService.Status.Message);
                    break;

                default:
                    ShowMessageDialog(true, false, "Status Information", _mainService.Status.Message);
                    break;
            }
        }

        protected bool AskDiscardChangesQuestion()
        {
            // True means the user chose to continue and discard the edits; a cancelled dialog
            // keeps them.
            using (var dialog = new InputDialog("Unsaved Changed", "You have unsaved changes. Do you want to continue?", false, true))
            {
                dialog.ShowDialog();
                return !dialog.WasCancelled;
            }
        }

        private bool AskQuestion(string caption, string description)
        {
            // Same confirm dialog with a caller-supplied caption and text; returns true unless it
            // was cancelled.
            using (var dialog = new InputDialog(caption, description, false, true))
            {
                dialog.ShowDialog();
                return !dialog.WasCancelled;
            }
        }

        private void ShowMessageDialog(bool isError, bool isWarning, string caption, string description)
        {
            // Modal; the call returns only after the dialog is closed, and the dialog is disposed
            // then.
            using (var dialog = new MessageDialog(isError, isWarning, caption, description))
            {
                dialog.ShowDialog();
            }
        }

        private void SetServiceStatus()
        {
            // Default path: runs a fresh test unless MainService reports the connection cannot be
            // checked.
            SetServiceStatus(false, false);
        }

        /// <summary>
        /// forceFailure marks the status ConnectionFailure without testing and keeps the lists. alreadyTested
        /// skips the test when the caller has just run one.
        /// </summary>
        private void SetServiceStatus(bool forceFailure, bool alreadyTested)
        {
            // Help icon is hidden first, so it reappears only when the new Status carries a
            // message.
            picStatusHelp.Visible = false;

            // Update proposed settings
            UpdateProposedSettings();

            // Forced failure sets ConnectionFailure without a test and returns before the lists or
            // menus are touched.
            if (forceFailure)
            {
                _mainService.Status.Set(ResultCode.ConnectionFailure, false);
                lblServiceStatus.Text = _mainService.Status.ResultText;
                lblServiceStatus.ForeColor = _mainService.Status.ResultColor;
                lblServiceStatus.Visible = _mainService.Status.ResultVisible;
                return;
            }

            // When MainService reports it cannot check the connection, the existing Status is
            // shown as is and the lists and menus stay unchanged.
            if (!_mainService.CanCheckConnectionStatus())
            {
                lblServiceStatus.Text = _mainService.Status.ResultText;
                lblServiceStatus.ForeColor = _mainService.Status.ResultColor;
                lblServiceStatus.Visible = _mainService.Status.ResultVisible;
                picStatusHelp.Visible = _mainService.Status.Message != String.Empty;
                return;
            }

            if (!alreadyTested)
            {
                using (var waiting = new Waiting("Testing Configuration"))
                {
                    // Test result is not used here; the label below reads it from Status.
                    waiting.Run(token =>
                    {
                        _mainService.TestConfiguration();
                    });
                }
            }

            lblServiceStatus.Text = _mainService.Status.ResultText;
            lblServiceStatus.ForeColor = _mainService.Status.ResultColor;
            lblServiceStatus.Visible = _mainService.Status.ResultVisible;
            picStatusHelp.Visible = _mainService.Status.Message != String.Empty;

            // Lists are rebuilt for Configured, Connected and ConfigurationFailure but not for
            // ConnectionFailure. Selection is restored from the proposed IDs. If an ID is missing
            // from the new list, the blank entry stays selected.
            if (_mainService.Status.Code == ResultCode.Configured ||
                _mainService.Status.Code == ResultCode.Connected ||
                _mainService.Status.Code == ResultCode.ConfigurationFailure)
            {
                // Company list is rebuilt under its skip flag from the blank entry plus every
                // CompanyList entry, with Value as the text and Key as the value.
                _skipCompanyTrigger = true;
                dtaCompany.Items.Clear();
                AddEmptyCompany();
                foreach (var company in _mainService.CompanyList)
                {
                    dtaCompany.Items.Add(new() { Text = company.Value, Value = company.Key });
                }

                if (_mainService.ProposedSettings.CompanyID != null && _mainService.ProposedSettings.CompanyID != string.Empty)
                {
                    var currentCompany = dtaCompany.Items.Where(x => x.Value.ToString() == _mainService.ProposedSettings.CompanyID).FirstOrDefault();
                    if (currentCompany != null)
                    {
                        currentCompany.Selected = true;
                    }
                }

                _skipCompanyTrigger = false;
                // Service-code list is rebuilt the same way, and its skip flag keeps the restored
                // selection from starting another test.
                _skipServiceCodeTrigger = true;
                dtaServiceCode.Items.Clear();
                AddEmptyServiceCode();
                foreach (var serviceCode in _mainService.ServiceCodeList)
                {
                    dtaServiceCode.Items.Add(new() { Text = serviceCode.Value, Value = serviceCode.Key });
                }

                if (_mainService.ProposedSettings.ServiceCode != null && _mainService.ProposedSettings.ServiceCode != string.Empty)
                {
                    var currentServiceCode = dtaServiceCode.Items.Where(x => x.Value.ToString() == _mainService.ProposedSettings.ServiceCode).FirstOrDefault();
                    if (currentServiceCode != null)
                    {
                        currentServiceCode.Selected = true;
                    }
                }

                _skipServiceCodeTrigger = false;
            }

            // Menus are recomputed from the new Status. Both helpers act only while pnlService is
            // visible and Status is Configured.
            SetPrinterAndJobsMenus();
            SetServiceSubMenus();
        }

        /// <summary>
        /// Printers and Jobs are off whenever Edit is off, which covers edit mode and the reset
        /// state. On a Configured status, exactly one of them is enabled: Printers when the queue
        /// type is Print or enhanced mode is off, otherwise Jobs. In any other case the current
        /// state is kept.
        /// </summary>
        private void SetPrinterAndJobsMenus()
        {
            if (!mnuEditService.Enabled)
            {
                mnuPrinters.Enabled = false;
                mnuJobs.Enabled = false;
                return;
            }

            if (pnlService.Visible &&
                _mainService.Status.Code == ResultCode.Configured)
            {
                // Examples: Print queue type with enhanced mode on enables Printers; any other
                // queue type with enhanced mode off also enables Printers; any other queue type
                // with enhanced mode on enables Jobs.
                if (_mainService.ProposedSettings.QueueType == QueueType.Print ||
                    !_mainService.ProposedSettings.EnhancedMode)
                {
                    mnuPrinters.Enabled = true;
                    mnuJobs.Enabled = false;
                }
                else
                {
                    mnuPrinters.Enabled = false;
                    mnuJobs.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Only the action valid for the installed and running state is enabled. Running enables
        /// Stop only. Installed but stopped enables Start and Uninstall. Not installed enables
        /// Install. Without a Configured status the items keep their current state.
        /// </summary>
        private void SetServiceSubMenus()
        {
            if (!mnuEditService.Enabled)
            {
                mnuInstallService.Enabled = false;
                mnuUnistallService.Enabled = false;
                mnuStartService.Enabled = false;
                mnuStopService.Enabled = false;
                return;
            }

            if (pnlService.Visible &&
                _mainService.Status.Code == ResultCode.Configured)
            {
                // Cases are checked in order, running first, then stopped; a service that is not
                // installed but is reported as running falls into the third case and enables
                // Install.
                if (_mainService.ServiceIsInstalled && _mainService.ServiceIsRunning)
                {
                    mnuInstallService.Enabled = false;
                    mnuUnistallService.Enabled = false;
                    mnuStartService.Enabled = false;
                    mnuStopService.Enabled = true;
                }
                else if (_mainService.ServiceIsInstalled && !_mainService.ServiceIsRunning)
                {
                    mnuInstallService.Enabled = false;
                    mnuUnistallService.Enabled = true;
                    mnuStartService.Enabled = true;
                    mnuStopService.Enabled = false;
                }
                else if (!_mainService.ServiceIsInstalled)
                {
                    mnuInstallService.Enabled = true;
                    mnuUnistallService.Enabled = false;
                    mnuStartService.Enabled = false;
                    mnuStopService.Enabled = false;
                }
            }
        }

        private void AddEmptyCompany()
        {
            // Ensure empty value is first item
            if (dtaCompany.Items.Count == 0)
            {
                dtaCompany.Items.Add(new() { Text = string.Empty, Value = string.Empty });
            }
            else
            {
                // A list whose first item is already blank is left unchanged, so repeated calls
                // never add a second blank.
                if (dtaCompany.Items[0].Value.ToString() != string.Empty)
                {
                    dtaCompany.Items.Insert(0, new() { Text = string.Empty, Value = string.Empty });
                }
            }
        }

        private void AddEmptyServiceCode()
        {
            // Ensure empty value is first item
            if (dtaServiceCode.Items.Count == 0)
            {
                dtaServiceCode.Items.Add(new() { Text = string.Empty, Value = string.Empty });
            }
            else
            {
                if (dtaServiceCode.Items[0].Value.ToString() != string.Empty)
                {
                    dtaServiceCode.Items.Insert(0, new() { Text = string.Empty, Value = string.Empty });
                }
            }
        }
    }
}
