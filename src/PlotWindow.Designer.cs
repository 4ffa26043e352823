namespace TView
{
    partial class PlotWindow
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlotWindow));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.FileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.NewChartMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.OpenChartMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SaveChartMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportChartToXLSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.printChartToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CloseChartMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.runInSystemTrayToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.ExitMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SetupMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.manageTV2DevicesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.scheduleUploadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.changeUserInformationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.emailAlertsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.manageThermaViewerDevicesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.registerTViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.communicationSetupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ViewMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.alarmSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.alarmLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.emailAlertsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.legendToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bottomToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rightToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.noneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.currentReadingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.HelpMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.usersGuideToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.emailAlertSetupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tViewDiagnosticsWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.communicationDiagnosticsWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.diagFileStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.displayInFCheckBox = new System.Windows.Forms.CheckBox();
            this.minTemperatureTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.maxTemperatureTextBox = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.allDataRadioButton = new System.Windows.Forms.RadioButton();
            this.lastMonthRadioButton = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.customRadioButton = new System.Windows.Forms.RadioButton();
            this.lastWeekRadioButton = new System.Windows.Forms.RadioButton();
            this.start_label = new System.Windows.Forms.Label();
            this.end_label = new System.Windows.Forms.Label();
            this.start_date_picker = new System.Windows.Forms.DateTimePicker();
            this.end_date_picker = new System.Windows.Forms.DateTimePicker();
            this.start_time_picker = new System.Windows.Forms.DateTimePicker();
            this.end_time_picker = new System.Windows.Forms.DateTimePicker();
            this.downloadButton = new System.Windows.Forms.Button();
            this.autoScaleTemperatureButton = new System.Windows.Forms.Button();
            this.autoScaleRHButton = new System.Windows.Forms.Button();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusText = new System.Windows.Forms.ToolStripStatusLabel();
            this.maxRHText = new System.Windows.Forms.Label();
            this.maxRHTextBox = new System.Windows.Forms.TextBox();
            this.minRHText = new System.Windows.Forms.Label();
            this.minRHTextBox = new System.Windows.Forms.TextBox();
            this.fileSavedText = new System.Windows.Forms.Label();
            this.dataEncryptedText = new System.Windows.Forms.Label();
            this.dataSignedText = new System.Windows.Forms.Label();
            this.openDataFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.TXVSaveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.label9 = new System.Windows.Forms.Label();
            this.lastUpdateLabel = new System.Windows.Forms.Label();
            this.lastUpdate = new System.Windows.Forms.Label();
            this.deviceComboBox = new System.Windows.Forms.ComboBox();
            this.statusButton = new System.Windows.Forms.Button();
            this.XLSSaveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.panel5 = new System.Windows.Forms.Panel();
            this.portComboBox = new System.Windows.Forms.ComboBox();
            this.lock_closed_picture_box = new System.Windows.Forms.PictureBox();
            this.pen_picture_box = new System.Windows.Forms.PictureBox();
            this.no_pen_picture_box = new System.Windows.Forms.PictureBox();
            this.lock_open_picture_box = new System.Windows.Forms.PictureBox();
            this.debugSaveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.openFirmwareFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.panel2 = new System.Windows.Forms.Panel();
            this.autoScalePressureButton = new System.Windows.Forms.Button();
            this.minWgLabel = new System.Windows.Forms.Label();
            this.maxWgLabel = new System.Windows.Forms.Label();
            this.minPressureTextBox = new System.Windows.Forms.TextBox();
            this.maxPressureTextBox = new System.Windows.Forms.TextBox();
            this.displayInhPaCheckBox = new System.Windows.Forms.CheckBox();
            this.menuStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lock_closed_picture_box)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pen_picture_box)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.no_pen_picture_box)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lock_open_picture_box)).BeginInit();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Location = new System.Drawing.Point(12, 27);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(753, 538);
            this.tabControl1.TabIndex = 2;
            this.tabControl1.TabStop = false;
            this.tabControl1.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.tabControl1_DrawItem);
            this.tabControl1.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControl1_Click);
            this.tabControl1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.tabControl1_MouseClick);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.FileMenuItem,
            this.SetupMenuItem,
            this.ViewMenuItem,
            this.currentReadingToolStripMenuItem,
            this.HelpMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1077, 24);
            this.menuStrip1.TabIndex = 1;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // FileMenuItem
            // 
            this.FileMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.NewChartMenuItem,
            this.OpenChartMenuItem,
            this.SaveChartMenuItem,
            this.exportChartToXLSToolStripMenuItem,
            this.printChartToolStripMenuItem,
            this.CloseChartMenuItem,
            this.runInSystemTrayToolStripMenuItem1,
            this.ExitMenuItem});
            this.FileMenuItem.Name = "FileMenuItem";
            this.FileMenuItem.Size = new System.Drawing.Size(37, 20);
            this.FileMenuItem.Text = "File";
            // 
            // NewChartMenuItem
            // 
            this.NewChartMenuItem.Name = "NewChartMenuItem";
            this.NewChartMenuItem.Size = new System.Drawing.Size(176, 22);
            this.NewChartMenuItem.Text = "New Chart";
            this.NewChartMenuItem.Click += new System.EventHandler(this.NewChartMenuItem_Click);
            // 
            // OpenChartMenuItem
            // 
            this.OpenChartMenuItem.Name = "OpenChartMenuItem";
            this.OpenChartMenuItem.Size = new System.Drawing.Size(176, 22);
            this.OpenChartMenuItem.Text = "Open Chart";
            this.OpenChartMenuItem.Click += new System.EventHandler(this.OpenChartMenuItem_Click);
            // 
            // SaveChartMenuItem
            // 
            this.SaveChartMenuItem.Name = "SaveChartMenuItem";
            this.SaveChartMenuItem.Size = new System.Drawing.Size(176, 22);
            this.SaveChartMenuItem.Text = "Save Chart";
            this.SaveChartMenuItem.Click += new System.EventHandler(this.SaveChartMenuItem_Click);
            // 
            // exportChartToXLSToolStripMenuItem
            // 
            this.exportChartToXLSToolStripMenuItem.Name = "exportChartToXLSToolStripMenuItem";
            this.exportChartToXLSToolStripMenuItem.Size = new System.Drawing.Size(176, 22);
            this.exportChartToXLSToolStripMenuItem.Text = "Export Chart to XLS";
            this.exportChartToXLSToolStripMenuItem.Click += new System.EventHandler(this.exportChartToXLSToolStripMenuItem_Click);
            // 
            // printChartToolStripMenuItem
            // 
            this.printChartToolStripMenuItem.ForeColor = System.Drawing.SystemColors.ControlText;
            this.printChartToolStripMenuItem.Name = "printChartToolStripMenuItem";
            this.printChartToolStripMenuItem.Size = new System.Drawing.Size(176, 22);
            this.printChartToolStripMenuItem.Text = "Print Chart";
            this.printChartToolStripMenuItem.Click += new System.EventHandler(this.printChartToolStripMenuItem_Click);
            // 
            // CloseChartMenuItem
            // 
            this.CloseChartMenuItem.Name = "CloseChartMenuItem";
            this.CloseChartMenuItem.Size = new System.Drawing.Size(176, 22);
            this.CloseChartMenuItem.Text = "Close Chart";
            this.CloseChartMenuItem.Click += new System.EventHandler(this.CloseChartMenuItem_Click);
            // 
            // runInSystemTrayToolStripMenuItem1
            // 
            this.runInSystemTrayToolStripMenuItem1.Name = "runInSystemTrayToolStripMenuItem1";
            this.runInSystemTrayToolStripMenuItem1.Size = new System.Drawing.Size(176, 22);
            this.runInSystemTrayToolStripMenuItem1.Text = "Run in System Tray";
            this.runInSystemTrayToolStripMenuItem1.Click += new System.EventHandler(this.runInSystemTrayToolStripMenuItem1_Click);
            // 
            // ExitMenuItem
            // 
            this.ExitMenuItem.Name = "ExitMenuItem";
            this.ExitMenuItem.Size = new System.Drawing.Size(176, 22);
            this.ExitMenuItem.Text = "Exit";
            this.ExitMenuItem.Click += new System.EventHandler(this.ExitMenuItem_Click);
            // 
            // SetupMenuItem
            // 
            this.SetupMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.manageTV2DevicesToolStripMenuItem,
            this.scheduleUploadToolStripMenuItem,
            this.changeUserInformationToolStripMenuItem,
            this.emailAlertsToolStripMenuItem,
            this.manageThermaViewerDevicesToolStripMenuItem,
            this.registerTViewToolStripMenuItem,
            this.communicationSetupToolStripMenuItem});
            this.SetupMenuItem.Name = "SetupMenuItem";
            this.SetupMenuItem.Size = new System.Drawing.Size(49, 20);
            this.SetupMenuItem.Text = "Setup";
            // 
            // manageTV2DevicesToolStripMenuItem
            // 
            this.manageTV2DevicesToolStripMenuItem.Name = "manageTV2DevicesToolStripMenuItem";
            this.manageTV2DevicesToolStripMenuItem.Size = new System.Drawing.Size(228, 22);
            this.manageTV2DevicesToolStripMenuItem.Text = "Manage TV2 Devices";
            this.manageTV2DevicesToolStripMenuItem.Click += new System.EventHandler(this.manageTV2DevicesToolStripMenuItem_Click);
            // 
            // scheduleUploadToolStripMenuItem
            // 
            this.scheduleUploadToolStripMenuItem.Name = "scheduleUploadToolStripMenuItem";
            this.scheduleUploadToolStripMenuItem.Size = new System.Drawing.Size(228, 22);
            this.scheduleUploadToolStripMenuItem.Text = "Schedule Automatic Backups";
            this.scheduleUploadToolStripMenuItem.Click += new System.EventHandler(this.ScheduleUploadToolStripMenuItem_Click);
            // 
            // changeUserInformationToolStripMenuItem
            // 
            this.changeUserInformationToolStripMenuItem.Name = "changeUserInformationToolStripMenuItem";
            this.changeUserInformationToolStripMenuItem.Size = new System.Drawing.Size(228, 22);
            this.changeUserInformationToolStripMenuItem.Text = "Change User Information";
            this.changeUserInformationToolStripMenuItem.Click += new System.EventHandler(this.ChangeUserInformationToolStripMenuItem_Click);
            // 
            // emailAlertsToolStripMenuItem
            // 
            this.emailAlertsToolStripMenuItem.Name = "emailAlertsToolStripMenuItem";
            this.emailAlertsToolStripMenuItem.Size = new System.Drawing.Size(228, 22);
            this.emailAlertsToolStripMenuItem.Text = "Email Alerts";
            this.emailAlertsToolStripMenuItem.Click += new System.EventHandler(this.emailAlertsToolStripMenuItem_Click);
            // 
            // manageThermaViewerDevicesToolStripMenuItem
            // 
            this.manageThermaViewerDevicesToolStripMenuItem.Enabled = false;
            this.manageThermaViewerDevicesToolStripMenuItem.Name = "manageThermaViewerDevicesToolStripMenuItem";
            this.manageThermaViewerDevicesToolStripMenuItem.Size = new System.Drawing.Size(228, 22);
            this.manageThermaViewerDevicesToolStripMenuItem.Text = "Manage ThermaViewers";
            this.manageThermaViewerDevicesToolStripMenuItem.Visible = false;
            this.manageThermaViewerDevicesToolStripMenuItem.Click += new System.EventHandler(this.manageThermaViewerDevicesToolStripMenuItem_Click);
            // 
            // registerTViewToolStripMenuItem
            // 
            this.registerTViewToolStripMenuItem.Enabled = false;
            this.registerTViewToolStripMenuItem.Name = "registerTViewToolStripMenuItem";
            this.registerTViewToolStripMenuItem.Size = new System.Drawing.Size(228, 22);
            this.registerTViewToolStripMenuItem.Text = "Add ThermaViewer";
            this.registerTViewToolStripMenuItem.Visible = false;
            this.registerTViewToolStripMenuItem.Click += new System.EventHandler(this.registerTViewToolStripMenuItem_Click);
            // 
            // communicationSetupToolStripMenuItem
            // 
            this.communicationSetupToolStripMenuItem.Enabled = false;
            this.communicationSetupToolStripMenuItem.Name = "communicationSetupToolStripMenuItem";
            this.communicationSetupToolStripMenuItem.Size = new System.Drawing.Size(228, 22);
            this.communicationSetupToolStripMenuItem.Text = "Communication Setup";
            this.communicationSetupToolStripMenuItem.Visible = false;
            this.communicationSetupToolStripMenuItem.Click += new System.EventHandler(this.communicationSetupToolStripMenuItem_Click);
            // 
            // ViewMenuItem
            // 
            this.ViewMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.alarmSettingsToolStripMenuItem,
            this.alarmLogToolStripMenuItem,
            this.emailAlertsToolStripMenuItem1,
            this.legendToolStripMenuItem});
            this.ViewMenuItem.Name = "ViewMenuItem";
            this.ViewMenuItem.Size = new System.Drawing.Size(44, 20);
            this.ViewMenuItem.Text = "View";
            // 
            // alarmSettingsToolStripMenuItem
            // 
            this.alarmSettingsToolStripMenuItem.Name = "alarmSettingsToolStripMenuItem";
            this.alarmSettingsToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
            this.alarmSettingsToolStripMenuItem.Text = "Alarm Settings";
            this.alarmSettingsToolStripMenuItem.Click += new System.EventHandler(this.alarmSettingsToolStripMenuItem_Click);
            // 
            // alarmLogToolStripMenuItem
            // 
            this.alarmLogToolStripMenuItem.Name = "alarmLogToolStripMenuItem";
            this.alarmLogToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
            this.alarmLogToolStripMenuItem.Text = "Alarm Log";
            this.alarmLogToolStripMenuItem.Click += new System.EventHandler(this.alarmLogToolStripMenuItem_Click);
            // 
            // emailAlertsToolStripMenuItem1
            // 
            this.emailAlertsToolStripMenuItem1.Name = "emailAlertsToolStripMenuItem1";
            this.emailAlertsToolStripMenuItem1.Size = new System.Drawing.Size(151, 22);
            this.emailAlertsToolStripMenuItem1.Text = "Email Alerts";
            this.emailAlertsToolStripMenuItem1.Click += new System.EventHandler(this.emailAlertsToolStripMenuItem1_Click);
            // 
            // legendToolStripMenuItem
            // 
            this.legendToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bottomToolStripMenuItem,
            this.rightToolStripMenuItem,
            this.noneToolStripMenuItem});
            this.legendToolStripMenuItem.Name = "legendToolStripMenuItem";
            this.legendToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
            this.legendToolStripMenuItem.Text = "Legend";
            // 
            // bottomToolStripMenuItem
            // 
            this.bottomToolStripMenuItem.Checked = true;
            this.bottomToolStripMenuItem.CheckOnClick = true;
            this.bottomToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.bottomToolStripMenuItem.Name = "bottomToolStripMenuItem";
            this.bottomToolStripMenuItem.Size = new System.Drawing.Size(114, 22);
            this.bottomToolStripMenuItem.Text = "Bottom";
            this.bottomToolStripMenuItem.Click += new System.EventHandler(this.bottomToolStripMenuItem_Click);
            // 
            // rightToolStripMenuItem
            // 
            this.rightToolStripMenuItem.CheckOnClick = true;
            this.rightToolStripMenuItem.Name = "rightToolStripMenuItem";
            this.rightToolStripMenuItem.Size = new System.Drawing.Size(114, 22);
            this.rightToolStripMenuItem.Text = "Right";
            this.rightToolStripMenuItem.Click += new System.EventHandler(this.rightToolStripMenuItem_Click);
            // 
            // noneToolStripMenuItem
            // 
            this.noneToolStripMenuItem.CheckOnClick = true;
            this.noneToolStripMenuItem.Name = "noneToolStripMenuItem";
            this.noneToolStripMenuItem.Size = new System.Drawing.Size(114, 22);
            this.noneToolStripMenuItem.Text = "None";
            this.noneToolStripMenuItem.Click += new System.EventHandler(this.noneToolStripMenuItem_Click);
            // 
            // currentReadingToolStripMenuItem
            // 
            this.currentReadingToolStripMenuItem.Name = "currentReadingToolStripMenuItem";
            this.currentReadingToolStripMenuItem.Size = new System.Drawing.Size(110, 20);
            this.currentReadingToolStripMenuItem.Text = "Current Readings";
            this.currentReadingToolStripMenuItem.Click += new System.EventHandler(this.currentReadingToolStripMenuItem_Click);
            // 
            // HelpMenuItem
            // 
            this.HelpMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.usersGuideToolStripMenuItem,
            this.emailAlertSetupToolStripMenuItem,
            this.tViewDiagnosticsWindowToolStripMenuItem,
            this.communicationDiagnosticsWindowToolStripMenuItem,
            this.diagFileStripMenuItem,
            this.aboutToolStripMenuItem});
            this.HelpMenuItem.Name = "HelpMenuItem";
            this.HelpMenuItem.Size = new System.Drawing.Size(44, 20);
            this.HelpMenuItem.Text = "Help";
            // 
            // usersGuideToolStripMenuItem
            // 
            this.usersGuideToolStripMenuItem.Name = "usersGuideToolStripMenuItem";
            this.usersGuideToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.usersGuideToolStripMenuItem.Text = "Users Guide";
            this.usersGuideToolStripMenuItem.Click += new System.EventHandler(this.usersGuideToolStripMenuItem_Click);
            // 
            // emailAlertSetupToolStripMenuItem
            // 
            this.emailAlertSetupToolStripMenuItem.Name = "emailAlertSetupToolStripMenuItem";
            this.emailAlertSetupToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.emailAlertSetupToolStripMenuItem.Text = "Email Alert Setup";
            this.emailAlertSetupToolStripMenuItem.Click += new System.EventHandler(this.emailAlertSetupToolStripMenuItem_Click);
            // 
            // tViewDiagnosticsWindowToolStripMenuItem
            // 
            this.tViewDiagnosticsWindowToolStripMenuItem.Name = "tViewDiagnosticsWindowToolStripMenuItem";
            this.tViewDiagnosticsWindowToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.tViewDiagnosticsWindowToolStripMenuItem.Text = "TView Diagnostics Window";
            this.tViewDiagnosticsWindowToolStripMenuItem.Click += new System.EventHandler(this.tViewDiagnosticsWindowToolStripMenuItem_Click);
            // 
            // communicationDiagnosticsWindowToolStripMenuItem
            // 
            this.communicationDiagnosticsWindowToolStripMenuItem.Name = "communicationDiagnosticsWindowToolStripMenuItem";
            this.communicationDiagnosticsWindowToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.communicationDiagnosticsWindowToolStripMenuItem.Text = "Communication Diagnostics Window";
            this.communicationDiagnosticsWindowToolStripMenuItem.Click += new System.EventHandler(this.communicationDiagnosticsWindowToolStripMenuItem_Click);
            // 
            // diagFileStripMenuItem
            // 
            this.diagFileStripMenuItem.Name = "diagFileStripMenuItem";
            this.diagFileStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.diagFileStripMenuItem.Text = "Save diagnostics file to send to ELVORA";
            this.diagFileStripMenuItem.Click += new System.EventHandler(this.diagFileStripMenuItem_Click);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(872, 32);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(199, 60);
            this.label1.TabIndex = 3;
            this.label1.Text = "Zoom: left mouse & drag\r\nPan: middle mouse & drag\r\nContext Menu: right mouse";
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(890, 107);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(111, 20);
            this.label2.TabIndex = 4;
            this.label2.Text = "Preferences:";
            // 
            // displayInFCheckBox
            // 
            this.displayInFCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.displayInFCheckBox.AutoSize = true;
            this.displayInFCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.displayInFCheckBox.Location = new System.Drawing.Point(892, 130);
            this.displayInFCheckBox.Name = "displayInFCheckBox";
            this.displayInFCheckBox.Size = new System.Drawing.Size(109, 24);
            this.displayInFCheckBox.TabIndex = 3;
            this.displayInFCheckBox.Text = "Display in F";
            this.displayInFCheckBox.UseVisualStyleBackColor = true;
            this.displayInFCheckBox.CheckedChanged += new System.EventHandler(this.displayInFCheckBox_CheckedChanged);
            // 
            // minTemperatureTextBox
            // 
            this.minTemperatureTextBox.Location = new System.Drawing.Point(106, 43);
            this.minTemperatureTextBox.Name = "minTemperatureTextBox";
            this.minTemperatureTextBox.Size = new System.Drawing.Size(66, 20);
            this.minTemperatureTextBox.TabIndex = 5;
            this.minTemperatureTextBox.TextChanged += new System.EventHandler(this.minTemperatureTextBox_TextChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(18, 43);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(86, 20);
            this.label3.TabIndex = 8;
            this.label3.Text = "Min Temp";
            // 
            // label4
            // 
            this.label4.AccessibleDescription = "";
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(18, 9);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(90, 20);
            this.label4.TabIndex = 10;
            this.label4.Tag = "";
            this.label4.Text = "Max Temp";
            // 
            // maxTemperatureTextBox
            // 
            this.maxTemperatureTextBox.Location = new System.Drawing.Point(106, 9);
            this.maxTemperatureTextBox.Name = "maxTemperatureTextBox";
            this.maxTemperatureTextBox.Size = new System.Drawing.Size(66, 20);
            this.maxTemperatureTextBox.TabIndex = 4;
            this.maxTemperatureTextBox.Tag = "";
            this.maxTemperatureTextBox.TextChanged += new System.EventHandler(this.maxTemperatureTextBox_TextChanged);
            // 
            // label6
            // 
            this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(34, 699);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(199, 20);
            this.label6.TabIndex = 12;
            this.label6.Text = "Select Device to Download";
            // 
            // allDataRadioButton
            // 
            this.allDataRadioButton.AutoSize = true;
            this.allDataRadioButton.Checked = true;
            this.allDataRadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.allDataRadioButton.Location = new System.Drawing.Point(12, 12);
            this.allDataRadioButton.Name = "allDataRadioButton";
            this.allDataRadioButton.Size = new System.Drawing.Size(83, 24);
            this.allDataRadioButton.TabIndex = 12;
            this.allDataRadioButton.TabStop = true;
            this.allDataRadioButton.Text = "All Data";
            this.allDataRadioButton.UseVisualStyleBackColor = true;
            this.allDataRadioButton.CheckedChanged += new System.EventHandler(this.allDataRadioButton_CheckedChanged);
            // 
            // lastMonthRadioButton
            // 
            this.lastMonthRadioButton.AutoSize = true;
            this.lastMonthRadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lastMonthRadioButton.Location = new System.Drawing.Point(12, 40);
            this.lastMonthRadioButton.Name = "lastMonthRadioButton";
            this.lastMonthRadioButton.Size = new System.Drawing.Size(107, 24);
            this.lastMonthRadioButton.TabIndex = 13;
            this.lastMonthRadioButton.TabStop = true;
            this.lastMonthRadioButton.Text = "Last Month";
            this.lastMonthRadioButton.UseVisualStyleBackColor = true;
            this.lastMonthRadioButton.CheckedChanged += new System.EventHandler(this.lastMonthRadioButton_CheckedChanged);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.panel1.Controls.Add(this.customRadioButton);
            this.panel1.Controls.Add(this.lastWeekRadioButton);
            this.panel1.Controls.Add(this.lastMonthRadioButton);
            this.panel1.Controls.Add(this.allDataRadioButton);
            this.panel1.Location = new System.Drawing.Point(38, 733);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(121, 131);
            this.panel1.TabIndex = 12;
            // 
            // customRadioButton
            // 
            this.customRadioButton.AutoSize = true;
            this.customRadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.customRadioButton.Location = new System.Drawing.Point(12, 100);
            this.customRadioButton.Name = "customRadioButton";
            this.customRadioButton.Size = new System.Drawing.Size(82, 24);
            this.customRadioButton.TabIndex = 15;
            this.customRadioButton.TabStop = true;
            this.customRadioButton.Text = "Custom";
            this.customRadioButton.UseVisualStyleBackColor = true;
            this.customRadioButton.CheckedChanged += new System.EventHandler(this.customRadioButton_CheckedChanged);
            // 
            // lastWeekRadioButton
            // 
            this.lastWeekRadioButton.AutoSize = true;
            this.lastWeekRadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lastWeekRadioButton.Location = new System.Drawing.Point(12, 70);
            this.lastWeekRadioButton.Name = "lastWeekRadioButton";
            this.lastWeekRadioButton.Size = new System.Drawing.Size(103, 24);
            this.lastWeekRadioButton.TabIndex = 14;
            this.lastWeekRadioButton.TabStop = true;
            this.lastWeekRadioButton.Text = "Last Week";
            this.lastWeekRadioButton.UseVisualStyleBackColor = true;
            this.lastWeekRadioButton.CheckedChanged += new System.EventHandler(this.lastWeekRadioButton_CheckedChanged);
            // 
            // start_label
            // 
            this.start_label.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.start_label.AutoSize = true;
            this.start_label.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.start_label.Location = new System.Drawing.Point(250, 735);
            this.start_label.Name = "start_label";
            this.start_label.Size = new System.Drawing.Size(121, 20);
            this.start_label.TabIndex = 18;
            this.start_label.Text = "Start Date/Time";
            this.start_label.Visible = false;
            // 
            // end_label
            // 
            this.end_label.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.end_label.AutoSize = true;
            this.end_label.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.end_label.Location = new System.Drawing.Point(525, 735);
            this.end_label.Name = "end_label";
            this.end_label.Size = new System.Drawing.Size(115, 20);
            this.end_label.TabIndex = 19;
            this.end_label.Text = "End Date/Time";
            this.end_label.Visible = false;
            // 
            // start_date_picker
            // 
            this.start_date_picker.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.start_date_picker.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.start_date_picker.Location = new System.Drawing.Point(165, 758);
            this.start_date_picker.Name = "start_date_picker";
            this.start_date_picker.Size = new System.Drawing.Size(287, 26);
            this.start_date_picker.TabIndex = 16;
            this.start_date_picker.Visible = false;
            this.start_date_picker.ValueChanged += new System.EventHandler(this.start_date_picker_ValueChanged);
            // 
            // end_date_picker
            // 
            this.end_date_picker.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.end_date_picker.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.end_date_picker.Location = new System.Drawing.Point(466, 758);
            this.end_date_picker.Name = "end_date_picker";
            this.end_date_picker.Size = new System.Drawing.Size(287, 26);
            this.end_date_picker.TabIndex = 18;
            this.end_date_picker.Visible = false;
            this.end_date_picker.ValueChanged += new System.EventHandler(this.end_date_picker_ValueChanged);
            // 
            // start_time_picker
            // 
            this.start_time_picker.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.start_time_picker.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.start_time_picker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.start_time_picker.Location = new System.Drawing.Point(165, 791);
            this.start_time_picker.Name = "start_time_picker";
            this.start_time_picker.ShowUpDown = true;
            this.start_time_picker.Size = new System.Drawing.Size(287, 26);
            this.start_time_picker.TabIndex = 17;
            this.start_time_picker.Visible = false;
            this.start_time_picker.ValueChanged += new System.EventHandler(this.start_time_picker_ValueChanged);
            // 
            // end_time_picker
            // 
            this.end_time_picker.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.end_time_picker.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.end_time_picker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.end_time_picker.Location = new System.Drawing.Point(466, 790);
            this.end_time_picker.Name = "end_time_picker";
            this.end_time_picker.ShowUpDown = true;
            this.end_time_picker.Size = new System.Drawing.Size(287, 26);
            this.end_time_picker.TabIndex = 19;
            this.end_time_picker.Visible = false;
            this.end_time_picker.ValueChanged += new System.EventHandler(this.end_time_picker_ValueChanged);
            // 
            // downloadButton
            // 
            this.downloadButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.downloadButton.BackColor = System.Drawing.Color.Green;
            this.downloadButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.downloadButton.Location = new System.Drawing.Point(321, 833);
            this.downloadButton.Name = "downloadButton";
            this.downloadButton.Size = new System.Drawing.Size(208, 42);
            this.downloadButton.TabIndex = 20;
            this.downloadButton.Text = "Click to Download";
            this.downloadButton.UseVisualStyleBackColor = false;
            this.downloadButton.Click += new System.EventHandler(this.downloadButton_Click);
            // 
            // autoScaleTemperatureButton
            // 
            this.autoScaleTemperatureButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.autoScaleTemperatureButton.Location = new System.Drawing.Point(5, 66);
            this.autoScaleTemperatureButton.Name = "autoScaleTemperatureButton";
            this.autoScaleTemperatureButton.Size = new System.Drawing.Size(192, 31);
            this.autoScaleTemperatureButton.TabIndex = 6;
            this.autoScaleTemperatureButton.Text = "Auto Scale Temperature";
            this.autoScaleTemperatureButton.UseVisualStyleBackColor = true;
            this.autoScaleTemperatureButton.Click += new System.EventHandler(this.autoScaleTemperatureButton_Click);
            // 
            // autoScaleRHButton
            // 
            this.autoScaleRHButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.autoScaleRHButton.Location = new System.Drawing.Point(5, 66);
            this.autoScaleRHButton.Name = "autoScaleRHButton";
            this.autoScaleRHButton.Size = new System.Drawing.Size(192, 31);
            this.autoScaleRHButton.TabIndex = 9;
            this.autoScaleRHButton.Text = "Auto Scale RH";
            this.autoScaleRHButton.UseVisualStyleBackColor = true;
            this.autoScaleRHButton.Click += new System.EventHandler(this.autoScaleRHButton_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.toolStripStatusText});
            this.statusStrip1.Location = new System.Drawing.Point(0, 871);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(1077, 24);
            this.statusStrip1.TabIndex = 30;
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.BackColor = System.Drawing.SystemColors.Control;
            this.toolStripStatusLabel1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(58, 19);
            this.toolStripStatusLabel1.Text = "Status:";
            // 
            // toolStripStatusText
            // 
            this.toolStripStatusText.BackColor = System.Drawing.SystemColors.Control;
            this.toolStripStatusText.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripStatusText.Name = "toolStripStatusText";
            this.toolStripStatusText.Size = new System.Drawing.Size(175, 19);
            this.toolStripStatusText.Text = "Status text shown here.";
            // 
            // maxRHText
            // 
            this.maxRHText.AutoSize = true;
            this.maxRHText.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.maxRHText.Location = new System.Drawing.Point(30, 13);
            this.maxRHText.Name = "maxRHText";
            this.maxRHText.Size = new System.Drawing.Size(72, 20);
            this.maxRHText.TabIndex = 34;
            this.maxRHText.Text = "Max RH";
            // 
            // maxRHTextBox
            // 
            this.maxRHTextBox.Location = new System.Drawing.Point(101, 14);
            this.maxRHTextBox.Name = "maxRHTextBox";
            this.maxRHTextBox.Size = new System.Drawing.Size(66, 20);
            this.maxRHTextBox.TabIndex = 7;
            this.maxRHTextBox.TextChanged += new System.EventHandler(this.maxRHTextBox_TextChanged);
            // 
            // minRHText
            // 
            this.minRHText.AutoSize = true;
            this.minRHText.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.minRHText.Location = new System.Drawing.Point(29, 43);
            this.minRHText.Name = "minRHText";
            this.minRHText.Size = new System.Drawing.Size(68, 20);
            this.minRHText.TabIndex = 32;
            this.minRHText.Text = "Min RH";
            // 
            // minRHTextBox
            // 
            this.minRHTextBox.Location = new System.Drawing.Point(101, 40);
            this.minRHTextBox.Name = "minRHTextBox";
            this.minRHTextBox.Size = new System.Drawing.Size(66, 20);
            this.minRHTextBox.TabIndex = 8;
            this.minRHTextBox.TextChanged += new System.EventHandler(this.minRHTextBox_TextChanged);
            // 
            // fileSavedText
            // 
            this.fileSavedText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.fileSavedText.AutoSize = true;
            this.fileSavedText.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fileSavedText.ForeColor = System.Drawing.Color.Red;
            this.fileSavedText.Location = new System.Drawing.Point(920, 530);
            this.fileSavedText.Name = "fileSavedText";
            this.fileSavedText.Size = new System.Drawing.Size(83, 20);
            this.fileSavedText.TabIndex = 35;
            this.fileSavedText.Text = "File Saved";
            this.fileSavedText.Visible = false;
            // 
            // dataEncryptedText
            // 
            this.dataEncryptedText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.dataEncryptedText.AutoSize = true;
            this.dataEncryptedText.ForeColor = System.Drawing.Color.Red;
            this.dataEncryptedText.Location = new System.Drawing.Point(875, 597);
            this.dataEncryptedText.Name = "dataEncryptedText";
            this.dataEncryptedText.Size = new System.Drawing.Size(75, 13);
            this.dataEncryptedText.TabIndex = 37;
            this.dataEncryptedText.Text = "Not Encrypted";
            this.dataEncryptedText.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.dataEncryptedText.Visible = false;
            // 
            // dataSignedText
            // 
            this.dataSignedText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.dataSignedText.AutoSize = true;
            this.dataSignedText.ForeColor = System.Drawing.Color.Red;
            this.dataSignedText.Location = new System.Drawing.Point(949, 597);
            this.dataSignedText.Name = "dataSignedText";
            this.dataSignedText.Size = new System.Drawing.Size(110, 13);
            this.dataSignedText.TabIndex = 39;
            this.dataSignedText.Text = "Signature Not Verified";
            this.dataSignedText.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.dataSignedText.Visible = false;
            // 
            // openDataFileDialog
            // 
            this.openDataFileDialog.Filter = "TView data files (*.txv)|*.txv|All files (*.*)|*.*";
            this.openDataFileDialog.RestoreDirectory = true;
            // 
            // TXVSaveFileDialog
            // 
            this.TXVSaveFileDialog.Filter = "TView File (*.txv)|*.txv";
            this.TXVSaveFileDialog.RestoreDirectory = true;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.Location = new System.Drawing.Point(47, 19);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(62, 20);
            this.label9.TabIndex = 40;
            this.label9.Text = "Status";
            // 
            // lastUpdateLabel
            // 
            this.lastUpdateLabel.AutoSize = true;
            this.lastUpdateLabel.Location = new System.Drawing.Point(48, 98);
            this.lastUpdateLabel.Name = "lastUpdateLabel";
            this.lastUpdateLabel.Size = new System.Drawing.Size(68, 13);
            this.lastUpdateLabel.TabIndex = 42;
            this.lastUpdateLabel.Text = "Last Update:";
            // 
            // lastUpdate
            // 
            this.lastUpdate.AutoSize = true;
            this.lastUpdate.Location = new System.Drawing.Point(19, 117);
            this.lastUpdate.Name = "lastUpdate";
            this.lastUpdate.Size = new System.Drawing.Size(72, 13);
            this.lastUpdate.TabIndex = 43;
            this.lastUpdate.Text = "               N/A";
            // 
            // deviceComboBox
            // 
            this.deviceComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.deviceComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.deviceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.deviceComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.deviceComboBox.FormattingEnabled = true;
            this.deviceComboBox.Location = new System.Drawing.Point(239, 696);
            this.deviceComboBox.Name = "deviceComboBox";
            this.deviceComboBox.Size = new System.Drawing.Size(387, 27);
            this.deviceComboBox.TabIndex = 10;
            this.deviceComboBox.SelectedIndexChanged += new System.EventHandler(this.deviceComboBoxSelectedChanged);
            // 
            // statusButton
            // 
            this.statusButton.BackColor = System.Drawing.Color.Green;
            this.statusButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.statusButton.ForeColor = System.Drawing.Color.White;
            this.statusButton.Location = new System.Drawing.Point(22, 51);
            this.statusButton.Name = "statusButton";
            this.statusButton.Size = new System.Drawing.Size(115, 44);
            this.statusButton.TabIndex = 21;
            this.statusButton.Text = "OK";
            this.statusButton.UseVisualStyleBackColor = false;
            this.statusButton.Click += new System.EventHandler(this.statusButton_Click);
            // 
            // XLSSaveFileDialog
            // 
            this.XLSSaveFileDialog.Filter = "XLS file (*.xls)|*.xls";
            // 
            // panel3
            // 
            this.panel3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.panel3.BackColor = System.Drawing.Color.Yellow;
            this.panel3.Controls.Add(this.label9);
            this.panel3.Controls.Add(this.statusButton);
            this.panel3.Controls.Add(this.lastUpdateLabel);
            this.panel3.Controls.Add(this.lastUpdate);
            this.panel3.Location = new System.Drawing.Point(887, 733);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(157, 141);
            this.panel3.TabIndex = 47;
            // 
            // panel4
            // 
            this.panel4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.panel4.BackColor = System.Drawing.Color.Red;
            this.panel4.Controls.Add(this.autoScaleTemperatureButton);
            this.panel4.Controls.Add(this.label3);
            this.panel4.Controls.Add(this.minTemperatureTextBox);
            this.panel4.Controls.Add(this.label4);
            this.panel4.Controls.Add(this.maxTemperatureTextBox);
            this.panel4.Location = new System.Drawing.Point(859, 160);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(200, 100);
            this.panel4.TabIndex = 48;
            // 
            // panel5
            // 
            this.panel5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.panel5.BackColor = System.Drawing.Color.Blue;
            this.panel5.Controls.Add(this.autoScaleRHButton);
            this.panel5.Controls.Add(this.minRHText);
            this.panel5.Controls.Add(this.maxRHText);
            this.panel5.Controls.Add(this.minRHTextBox);
            this.panel5.Controls.Add(this.maxRHTextBox);
            this.panel5.Location = new System.Drawing.Point(859, 266);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(200, 100);
            this.panel5.TabIndex = 49;
            // 
            // portComboBox
            // 
            this.portComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.portComboBox.Enabled = false;
            this.portComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.portComboBox.FormattingEnabled = true;
            this.portComboBox.Items.AddRange(new object[] {
            "All Sensors"});
            this.portComboBox.Location = new System.Drawing.Point(632, 696);
            this.portComboBox.Name = "portComboBox";
            this.portComboBox.Size = new System.Drawing.Size(121, 28);
            this.portComboBox.TabIndex = 11;
            this.portComboBox.Visible = false;
            this.portComboBox.SelectedIndexChanged += new System.EventHandler(this.portComboBox_Click);
            this.portComboBox.Click += new System.EventHandler(this.portComboBox_Click);
            // 
            // lock_closed_picture_box
            // 
            this.lock_closed_picture_box.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lock_closed_picture_box.Image = ((System.Drawing.Image)(resources.GetObject("lock_closed_picture_box.Image")));
            this.lock_closed_picture_box.Location = new System.Drawing.Point(887, 551);
            this.lock_closed_picture_box.Name = "lock_closed_picture_box";
            this.lock_closed_picture_box.Size = new System.Drawing.Size(45, 43);
            this.lock_closed_picture_box.TabIndex = 51;
            this.lock_closed_picture_box.TabStop = false;
            this.lock_closed_picture_box.Visible = false;
            // 
            // pen_picture_box
            // 
            this.pen_picture_box.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pen_picture_box.Image = ((System.Drawing.Image)(resources.GetObject("pen_picture_box.Image")));
            this.pen_picture_box.Location = new System.Drawing.Point(985, 564);
            this.pen_picture_box.Name = "pen_picture_box";
            this.pen_picture_box.Size = new System.Drawing.Size(37, 30);
            this.pen_picture_box.TabIndex = 52;
            this.pen_picture_box.TabStop = false;
            this.pen_picture_box.Visible = false;
            // 
            // no_pen_picture_box
            // 
            this.no_pen_picture_box.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.no_pen_picture_box.Image = ((System.Drawing.Image)(resources.GetObject("no_pen_picture_box.Image")));
            this.no_pen_picture_box.Location = new System.Drawing.Point(985, 564);
            this.no_pen_picture_box.Name = "no_pen_picture_box";
            this.no_pen_picture_box.Size = new System.Drawing.Size(37, 30);
            this.no_pen_picture_box.TabIndex = 53;
            this.no_pen_picture_box.TabStop = false;
            this.no_pen_picture_box.Visible = false;
            // 
            // lock_open_picture_box
            // 
            this.lock_open_picture_box.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lock_open_picture_box.Image = ((System.Drawing.Image)(resources.GetObject("lock_open_picture_box.Image")));
            this.lock_open_picture_box.Location = new System.Drawing.Point(886, 551);
            this.lock_open_picture_box.Name = "lock_open_picture_box";
            this.lock_open_picture_box.Size = new System.Drawing.Size(46, 43);
            this.lock_open_picture_box.TabIndex = 54;
            this.lock_open_picture_box.TabStop = false;
            this.lock_open_picture_box.Visible = false;
            // 
            // debugSaveFileDialog
            // 
            this.debugSaveFileDialog.Filter = "Text file (*.zip)|*.zip";
            // 
            // openFirmwareFileDialog
            // 
            this.openFirmwareFileDialog.Filter = "Firmware files (*.hex)|*.hex|All files (*.*)|*.*";
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.panel2.BackColor = System.Drawing.Color.DarkMagenta;
            this.panel2.Controls.Add(this.autoScalePressureButton);
            this.panel2.Controls.Add(this.minWgLabel);
            this.panel2.Controls.Add(this.maxWgLabel);
            this.panel2.Controls.Add(this.minPressureTextBox);
            this.panel2.Controls.Add(this.maxPressureTextBox);
            this.panel2.Location = new System.Drawing.Point(859, 402);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(200, 100);
            this.panel2.TabIndex = 55;
            // 
            // autoScalePressureButton
            // 
            this.autoScalePressureButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.autoScalePressureButton.Location = new System.Drawing.Point(5, 66);
            this.autoScalePressureButton.Name = "autoScalePressureButton";
            this.autoScalePressureButton.Size = new System.Drawing.Size(192, 31);
            this.autoScalePressureButton.TabIndex = 9;
            this.autoScalePressureButton.Text = "Auto Scale Pressure";
            this.autoScalePressureButton.UseVisualStyleBackColor = true;
            this.autoScalePressureButton.Click += new System.EventHandler(this.autoScalePressureButton_Click);
            // 
            // minWgLabel
            // 
            this.minWgLabel.AutoSize = true;
            this.minWgLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.minWgLabel.Location = new System.Drawing.Point(13, 38);
            this.minWgLabel.Name = "minWgLabel";
            this.minWgLabel.Size = new System.Drawing.Size(64, 20);
            this.minWgLabel.TabIndex = 32;
            this.minWgLabel.Text = "Min Pr.";
            // 
            // maxWgLabel
            // 
            this.maxWgLabel.AutoSize = true;
            this.maxWgLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.maxWgLabel.Location = new System.Drawing.Point(13, 14);
            this.maxWgLabel.Name = "maxWgLabel";
            this.maxWgLabel.Size = new System.Drawing.Size(68, 20);
            this.maxWgLabel.TabIndex = 34;
            this.maxWgLabel.Text = "Max Pr.";
            // 
            // minPressureTextBox
            // 
            this.minPressureTextBox.Location = new System.Drawing.Point(101, 40);
            this.minPressureTextBox.Name = "minPressureTextBox";
            this.minPressureTextBox.Size = new System.Drawing.Size(66, 20);
            this.minPressureTextBox.TabIndex = 8;
            this.minPressureTextBox.TextChanged += new System.EventHandler(this.minPressureTextBox_TextChanged);
            // 
            // maxPressureTextBox
            // 
            this.maxPressureTextBox.Location = new System.Drawing.Point(101, 14);
            this.maxPressureTextBox.Name = "maxPressureTextBox";
            this.maxPressureTextBox.Size = new System.Drawing.Size(66, 20);
            this.maxPressureTextBox.TabIndex = 7;
            this.maxPressureTextBox.TextChanged += new System.EventHandler(this.maxPressureTextBox_TextChanged);
            // 
            // displayInhPaCheckBox
            // 
            this.displayInhPaCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.displayInhPaCheckBox.AutoSize = true;
            this.displayInhPaCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.displayInhPaCheckBox.Location = new System.Drawing.Point(892, 372);
            this.displayInhPaCheckBox.Name = "displayInhPaCheckBox";
            this.displayInhPaCheckBox.Size = new System.Drawing.Size(127, 24);
            this.displayInhPaCheckBox.TabIndex = 56;
            this.displayInhPaCheckBox.Text = "Display in hPa";
            this.displayInhPaCheckBox.UseVisualStyleBackColor = true;
            this.displayInhPaCheckBox.CheckedChanged += new System.EventHandler(this.displayInhPaCheckBox_CheckedChanged);
            // 
            // PlotWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoScrollMinSize = new System.Drawing.Size(990, 745);
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(1077, 895);
            this.Controls.Add(this.displayInhPaCheckBox);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.portComboBox);
            this.Controls.Add(this.panel5);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.deviceComboBox);
            this.Controls.Add(this.fileSavedText);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.downloadButton);
            this.Controls.Add(this.end_time_picker);
            this.Controls.Add(this.start_time_picker);
            this.Controls.Add(this.end_date_picker);
            this.Controls.Add(this.start_date_picker);
            this.Controls.Add(this.end_label);
            this.Controls.Add(this.start_label);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.displayInFCheckBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.lock_open_picture_box);
            this.Controls.Add(this.no_pen_picture_box);
            this.Controls.Add(this.lock_closed_picture_box);
            this.Controls.Add(this.pen_picture_box);
            this.Controls.Add(this.dataEncryptedText);
            this.Controls.Add(this.dataSignedText);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "PlotWindow";
            this.Text = "TView";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PlotWindow_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Resize += new System.EventHandler(this.Form1_Resize);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lock_closed_picture_box)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pen_picture_box)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.no_pen_picture_box)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lock_open_picture_box)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem FileMenuItem;
        private System.Windows.Forms.ToolStripMenuItem NewChartMenuItem;
        private System.Windows.Forms.ToolStripMenuItem SetupMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ViewMenuItem;
        private System.Windows.Forms.ToolStripMenuItem HelpMenuItem;
        private System.Windows.Forms.ToolStripMenuItem SaveChartMenuItem;
        private System.Windows.Forms.ToolStripMenuItem OpenChartMenuItem;
        private System.Windows.Forms.ToolStripMenuItem CloseChartMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ExitMenuItem;
        private System.Windows.Forms.ToolStripMenuItem printChartToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem manageThermaViewerDevicesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem scheduleUploadToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem alarmSettingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem alarmLogToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem usersGuideToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tViewDiagnosticsWindowToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem communicationDiagnosticsWindowToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox displayInFCheckBox;
        private System.Windows.Forms.TextBox minTemperatureTextBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox maxTemperatureTextBox;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.RadioButton allDataRadioButton;
        private System.Windows.Forms.RadioButton lastMonthRadioButton;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.RadioButton customRadioButton;
        private System.Windows.Forms.RadioButton lastWeekRadioButton;
        private System.Windows.Forms.Label start_label;
        private System.Windows.Forms.Label end_label;
        private System.Windows.Forms.DateTimePicker start_date_picker;
        private System.Windows.Forms.DateTimePicker end_date_picker;
        private System.Windows.Forms.DateTimePicker start_time_picker;
        private System.Windows.Forms.DateTimePicker end_time_picker;
        private System.Windows.Forms.Button downloadButton;
        private System.Windows.Forms.Button autoScaleTemperatureButton;
        private System.Windows.Forms.Button autoScaleRHButton;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusText;
        private System.Windows.Forms.Label maxRHText;
        private System.Windows.Forms.TextBox maxRHTextBox;
        private System.Windows.Forms.Label minRHText;
        private System.Windows.Forms.TextBox minRHTextBox;
        private System.Windows.Forms.Label fileSavedText;
        private System.Windows.Forms.Label dataEncryptedText;
        private System.Windows.Forms.Label dataSignedText;
        private System.Windows.Forms.OpenFileDialog openDataFileDialog;
        private System.Windows.Forms.SaveFileDialog TXVSaveFileDialog;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label lastUpdateLabel;
        private System.Windows.Forms.Label lastUpdate;
        private System.Windows.Forms.ComboBox deviceComboBox;
        private System.Windows.Forms.Button statusButton;
        private System.Windows.Forms.ToolStripMenuItem diagFileStripMenuItem;
        private System.Windows.Forms.SaveFileDialog XLSSaveFileDialog;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.ComboBox portComboBox;
        private System.Windows.Forms.ToolStripMenuItem runInSystemTrayToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem changeUserInformationToolStripMenuItem;
        private System.Windows.Forms.PictureBox lock_closed_picture_box;
        private System.Windows.Forms.PictureBox pen_picture_box;
        private System.Windows.Forms.PictureBox no_pen_picture_box;
        private System.Windows.Forms.PictureBox lock_open_picture_box;
        private System.Windows.Forms.ToolStripMenuItem currentReadingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportChartToXLSToolStripMenuItem;
        private System.Windows.Forms.SaveFileDialog debugSaveFileDialog;
        private System.Windows.Forms.ToolStripMenuItem communicationSetupToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem emailAlertsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem emailAlertSetupToolStripMenuItem;
        private System.Windows.Forms.OpenFileDialog openFirmwareFileDialog;
        private System.Windows.Forms.ToolStripMenuItem emailAlertsToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem legendToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem bottomToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rightToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem noneToolStripMenuItem;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button autoScalePressureButton;
        private System.Windows.Forms.Label minWgLabel;
        private System.Windows.Forms.Label maxWgLabel;
        private System.Windows.Forms.TextBox minPressureTextBox;
        private System.Windows.Forms.TextBox maxPressureTextBox;
        private System.Windows.Forms.ToolStripMenuItem registerTViewToolStripMenuItem;
        private System.Windows.Forms.CheckBox displayInhPaCheckBox;
        private System.Windows.Forms.ToolStripMenuItem manageTV2DevicesToolStripMenuItem;
    }
}
