namespace MicroViewer
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openPictureToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.blendToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveWithMarkupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cameraToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.connectCanonToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.connectNikonToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.disconnectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.liveViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.focusNearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.focusFarToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.takePhotoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bulbPhotoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.startVideoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stopVideoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.measureToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.distanceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.angleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.circleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rectangleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lineDistanceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.polygonToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.annotationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.registerCalibrationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearMeasurementsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panelPicture = new System.Windows.Forms.Panel();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.scalerV = new MicroViewer.TransparentPanel();
            this.scalerH = new MicroViewer.TransparentPanel();
            this.panelSettings = new System.Windows.Forms.Panel();
            this.labelISO = new System.Windows.Forms.Label();
            this.comboBoxISO = new System.Windows.Forms.ComboBox();
            this.labelShutterSpeed = new System.Windows.Forms.Label();
            this.comboBoxShutterSpeed = new System.Windows.Forms.ComboBox();
            this.labelWhiteBalance = new System.Windows.Forms.Label();
            this.comboBoxWhiteBalance = new System.Windows.Forms.ComboBox();
            this.labelExposureCompensation = new System.Windows.Forms.Label();
            this.comboBoxExposureCompensation = new System.Windows.Forms.ComboBox();
            this.labelMode = new System.Windows.Forms.Label();
            this.labelBulb = new System.Windows.Forms.Label();
            this.numericUpDownBulb = new System.Windows.Forms.NumericUpDown();
            this.labelCalibration = new System.Windows.Forms.Label();
            this.comboBoxCalibration = new System.Windows.Forms.ComboBox();
            this.checkBoxVScaler = new System.Windows.Forms.CheckBox();
            this.checkBoxHScaler = new System.Windows.Forms.CheckBox();
            this.labelImageInfo = new System.Windows.Forms.Label();
            this.listBoxHistory = new System.Windows.Forms.ListBox();
            this.liveViewTimerNikon = new System.Windows.Forms.Timer(this.components);
            this.menuStrip1.SuspendLayout();
            this.panelPicture.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.pictureBox.SuspendLayout();
            this.panelSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownBulb)).BeginInit();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.cameraToolStripMenuItem,
            this.measureToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1024, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openPictureToolStripMenuItem,
            this.blendToolStripMenuItem,
            this.saveWithMarkupToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // openPictureToolStripMenuItem
            // 
            this.openPictureToolStripMenuItem.Name = "openPictureToolStripMenuItem";
            this.openPictureToolStripMenuItem.Text = "&Open picture...";
            this.openPictureToolStripMenuItem.Click += new System.EventHandler(this.openPictureToolStripMenuItem_Click);
            // 
            // blendToolStripMenuItem
            // 
            this.blendToolStripMenuItem.Name = "blendToolStripMenuItem";
            this.blendToolStripMenuItem.Text = "&Blend (Screen) with...";
            this.blendToolStripMenuItem.Click += new System.EventHandler(this.blendToolStripMenuItem_Click);
            // 
            // saveWithMarkupToolStripMenuItem
            // 
            this.saveWithMarkupToolStripMenuItem.Name = "saveWithMarkupToolStripMenuItem";
            this.saveWithMarkupToolStripMenuItem.Text = "&Save with markup";
            this.saveWithMarkupToolStripMenuItem.Click += new System.EventHandler(this.saveWithMarkupToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // cameraToolStripMenuItem
            // 
            this.cameraToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.connectCanonToolStripMenuItem,
            this.connectNikonToolStripMenuItem,
            this.disconnectToolStripMenuItem,
            this.liveViewToolStripMenuItem,
            this.focusNearToolStripMenuItem,
            this.focusFarToolStripMenuItem,
            this.takePhotoToolStripMenuItem,
            this.bulbPhotoToolStripMenuItem,
            this.startVideoToolStripMenuItem,
            this.stopVideoToolStripMenuItem});
            this.cameraToolStripMenuItem.Name = "cameraToolStripMenuItem";
            this.cameraToolStripMenuItem.Text = "&Camera";
            // 
            // connectCanonToolStripMenuItem
            // 
            this.connectCanonToolStripMenuItem.Name = "connectCanonToolStripMenuItem";
            this.connectCanonToolStripMenuItem.Text = "Connect &Canon";
            this.connectCanonToolStripMenuItem.Click += new System.EventHandler(this.connectCanonToolStripMenuItem_Click);
            // 
            // connectNikonToolStripMenuItem
            // 
            this.connectNikonToolStripMenuItem.Name = "connectNikonToolStripMenuItem";
            this.connectNikonToolStripMenuItem.Text = "Connect &Nikon";
            this.connectNikonToolStripMenuItem.Click += new System.EventHandler(this.connectNikonToolStripMenuItem_Click);
            // 
            // disconnectToolStripMenuItem
            // 
            this.disconnectToolStripMenuItem.Name = "disconnectToolStripMenuItem";
            this.disconnectToolStripMenuItem.Text = "&Disconnect";
            this.disconnectToolStripMenuItem.Click += new System.EventHandler(this.disconnectToolStripMenuItem_Click);
            // 
            // liveViewToolStripMenuItem
            // 
            this.liveViewToolStripMenuItem.Name = "liveViewToolStripMenuItem";
            this.liveViewToolStripMenuItem.Text = "&Live view on/off";
            this.liveViewToolStripMenuItem.Click += new System.EventHandler(this.liveViewToolStripMenuItem_Click);
            // 
            // focusNearToolStripMenuItem
            // 
            this.focusNearToolStripMenuItem.Name = "focusNearToolStripMenuItem";
            this.focusNearToolStripMenuItem.Text = "Focus &near";
            this.focusNearToolStripMenuItem.Click += new System.EventHandler(this.focusNearToolStripMenuItem_Click);
            // 
            // focusFarToolStripMenuItem
            // 
            this.focusFarToolStripMenuItem.Name = "focusFarToolStripMenuItem";
            this.focusFarToolStripMenuItem.Text = "Focus &far";
            this.focusFarToolStripMenuItem.Click += new System.EventHandler(this.focusFarToolStripMenuItem_Click);
            // 
            // takePhotoToolStripMenuItem
            // 
            this.takePhotoToolStripMenuItem.Name = "takePhotoToolStripMenuItem";
            this.takePhotoToolStripMenuItem.Text = "&Take photo";
            this.takePhotoToolStripMenuItem.Click += new System.EventHandler(this.takePhotoToolStripMenuItem_Click);
            // 
            // bulbPhotoToolStripMenuItem
            // 
            this.bulbPhotoToolStripMenuItem.Name = "bulbPhotoToolStripMenuItem";
            this.bulbPhotoToolStripMenuItem.Text = "&Bulb photo";
            this.bulbPhotoToolStripMenuItem.Click += new System.EventHandler(this.bulbPhotoToolStripMenuItem_Click);
            // 
            // startVideoToolStripMenuItem
            // 
            this.startVideoToolStripMenuItem.Name = "startVideoToolStripMenuItem";
            this.startVideoToolStripMenuItem.Text = "&Start video";
            this.startVideoToolStripMenuItem.Click += new System.EventHandler(this.startVideoToolStripMenuItem_Click);
            // 
            // stopVideoToolStripMenuItem
            // 
            this.stopVideoToolStripMenuItem.Name = "stopVideoToolStripMenuItem";
            this.stopVideoToolStripMenuItem.Text = "St&op video";
            this.stopVideoToolStripMenuItem.Click += new System.EventHandler(this.stopVideoToolStripMenuItem_Click);
            // 
            // measureToolStripMenuItem
            // 
            this.measureToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.distanceToolStripMenuItem,
            this.angleToolStripMenuItem,
            this.circleToolStripMenuItem,
            this.rectangleToolStripMenuItem,
            this.lineDistanceToolStripMenuItem,
            this.polygonToolStripMenuItem,
            this.annotationToolStripMenuItem,
            this.registerCalibrationToolStripMenuItem,
            this.clearMeasurementsToolStripMenuItem});
            this.measureToolStripMenuItem.Name = "measureToolStripMenuItem";
            this.measureToolStripMenuItem.Text = "&Measure";
            // 
            // distanceToolStripMenuItem
            // 
            this.distanceToolStripMenuItem.Name = "distanceToolStripMenuItem";
            this.distanceToolStripMenuItem.Tag = "Distance";
            this.distanceToolStripMenuItem.Text = "&Distance";
            this.distanceToolStripMenuItem.Click += new System.EventHandler(this.toolToolStripMenuItem_Click);
            // 
            // angleToolStripMenuItem
            // 
            this.angleToolStripMenuItem.Name = "angleToolStripMenuItem";
            this.angleToolStripMenuItem.Tag = "Angle";
            this.angleToolStripMenuItem.Text = "&Angle";
            this.angleToolStripMenuItem.Click += new System.EventHandler(this.toolToolStripMenuItem_Click);
            // 
            // circleToolStripMenuItem
            // 
            this.circleToolStripMenuItem.Name = "circleToolStripMenuItem";
            this.circleToolStripMenuItem.Tag = "CircleArea";
            this.circleToolStripMenuItem.Text = "&Circle";
            this.circleToolStripMenuItem.Click += new System.EventHandler(this.toolToolStripMenuItem_Click);
            // 
            // rectangleToolStripMenuItem
            // 
            this.rectangleToolStripMenuItem.Name = "rectangleToolStripMenuItem";
            this.rectangleToolStripMenuItem.Tag = "RectArea";
            this.rectangleToolStripMenuItem.Text = "&Rectangle";
            this.rectangleToolStripMenuItem.Click += new System.EventHandler(this.toolToolStripMenuItem_Click);
            // 
            // lineDistanceToolStripMenuItem
            // 
            this.lineDistanceToolStripMenuItem.Name = "lineDistanceToolStripMenuItem";
            this.lineDistanceToolStripMenuItem.Tag = "LineDist";
            this.lineDistanceToolStripMenuItem.Text = "&Line distance";
            this.lineDistanceToolStripMenuItem.Click += new System.EventHandler(this.toolToolStripMenuItem_Click);
            // 
            // polygonToolStripMenuItem
            // 
            this.polygonToolStripMenuItem.Name = "polygonToolStripMenuItem";
            this.polygonToolStripMenuItem.Tag = "PolygonArea";
            this.polygonToolStripMenuItem.Text = "&Polygon";
            this.polygonToolStripMenuItem.Click += new System.EventHandler(this.toolToolStripMenuItem_Click);
            // 
            // annotationToolStripMenuItem
            // 
            this.annotationToolStripMenuItem.Name = "annotationToolStripMenuItem";
            this.annotationToolStripMenuItem.Tag = "Annotation";
            this.annotationToolStripMenuItem.Text = "A&nnotation";
            this.annotationToolStripMenuItem.Click += new System.EventHandler(this.toolToolStripMenuItem_Click);
            // 
            // registerCalibrationToolStripMenuItem
            // 
            this.registerCalibrationToolStripMenuItem.Name = "registerCalibrationToolStripMenuItem";
            this.registerCalibrationToolStripMenuItem.Tag = "Calibration";
            this.registerCalibrationToolStripMenuItem.Text = "Register cali&bration";
            this.registerCalibrationToolStripMenuItem.Click += new System.EventHandler(this.toolToolStripMenuItem_Click);
            // 
            // clearMeasurementsToolStripMenuItem
            // 
            this.clearMeasurementsToolStripMenuItem.Name = "clearMeasurementsToolStripMenuItem";
            this.clearMeasurementsToolStripMenuItem.Text = "C&lear measurements";
            this.clearMeasurementsToolStripMenuItem.Click += new System.EventHandler(this.clearMeasurementsToolStripMenuItem_Click);
            // 
            // panelPicture
            // 
            this.panelPicture.AutoScroll = true;
            this.panelPicture.BackColor = System.Drawing.Color.DimGray;
            this.panelPicture.Controls.Add(this.pictureBox);
            this.panelPicture.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelPicture.Location = new System.Drawing.Point(0, 24);
            this.panelPicture.Name = "panelPicture";
            this.panelPicture.Size = new System.Drawing.Size(784, 576);
            this.panelPicture.TabIndex = 1;
            // 
            // pictureBox
            // 
            this.pictureBox.Controls.Add(this.scalerV);
            this.pictureBox.Controls.Add(this.scalerH);
            this.pictureBox.Location = new System.Drawing.Point(0, 0);
            this.pictureBox.MinimumSize = new System.Drawing.Size(160, 120);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(160, 120);
            this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox.TabIndex = 0;
            this.pictureBox.TabStop = false;
            this.pictureBox.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox_Paint);
            this.pictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseDown);
            this.pictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseUp);
            // 
            // scalerV
            // 
            this.scalerV.BackColor = System.Drawing.Color.Transparent;
            this.scalerV.HasVScaler = true;
            this.scalerV.Location = new System.Drawing.Point(10, 40);
            this.scalerV.Name = "scalerV";
            this.scalerV.Size = new System.Drawing.Size(30, 100);
            this.scalerV.TabIndex = 0;
            this.scalerV.Visible = false;
            // 
            // scalerH
            // 
            this.scalerH.BackColor = System.Drawing.Color.Transparent;
            this.scalerH.HasHScaler = true;
            this.scalerH.Location = new System.Drawing.Point(40, 10);
            this.scalerH.Name = "scalerH";
            this.scalerH.Size = new System.Drawing.Size(100, 25);
            this.scalerH.TabIndex = 1;
            this.scalerH.Visible = false;
            // 
            // panelSettings
            // 
            this.panelSettings.Controls.Add(this.labelISO);
            this.panelSettings.Controls.Add(this.comboBoxISO);
            this.panelSettings.Controls.Add(this.labelShutterSpeed);
            this.panelSettings.Controls.Add(this.comboBoxShutterSpeed);
            this.panelSettings.Controls.Add(this.labelWhiteBalance);
            this.panelSettings.Controls.Add(this.comboBoxWhiteBalance);
            this.panelSettings.Controls.Add(this.labelExposureCompensation);
            this.panelSettings.Controls.Add(this.comboBoxExposureCompensation);
            this.panelSettings.Controls.Add(this.labelMode);
            this.panelSettings.Controls.Add(this.labelBulb);
            this.panelSettings.Controls.Add(this.numericUpDownBulb);
            this.panelSettings.Controls.Add(this.labelCalibration);
            this.panelSettings.Controls.Add(this.comboBoxCalibration);
            this.panelSettings.Controls.Add(this.checkBoxVScaler);
            this.panelSettings.Controls.Add(this.checkBoxHScaler);
            this.panelSettings.Controls.Add(this.labelImageInfo);
            this.panelSettings.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelSettings.Location = new System.Drawing.Point(784, 24);
            this.panelSettings.Name = "panelSettings";
            this.panelSettings.Size = new System.Drawing.Size(240, 576);
            this.panelSettings.TabIndex = 2;
            // 
            // labelISO
            // 
            this.labelISO.AutoSize = true;
            this.labelISO.Location = new System.Drawing.Point(8, 12);
            this.labelISO.Name = "labelISO";
            this.labelISO.Text = "ISO";
            // 
            // comboBoxISO
            // 
            this.comboBoxISO.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxISO.Location = new System.Drawing.Point(110, 8);
            this.comboBoxISO.Name = "comboBoxISO";
            this.comboBoxISO.Size = new System.Drawing.Size(120, 21);
            this.comboBoxISO.TabIndex = 0;
            this.comboBoxISO.SelectedIndexChanged += new System.EventHandler(this.comboBoxISO_SelectedIndexChanged);
            // 
            // labelShutterSpeed
            // 
            this.labelShutterSpeed.AutoSize = true;
            this.labelShutterSpeed.Location = new System.Drawing.Point(8, 42);
            this.labelShutterSpeed.Name = "labelShutterSpeed";
            this.labelShutterSpeed.Text = "Shutter speed";
            // 
            // comboBoxShutterSpeed
            // 
            this.comboBoxShutterSpeed.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxShutterSpeed.Location = new System.Drawing.Point(110, 38);
            this.comboBoxShutterSpeed.Name = "comboBoxShutterSpeed";
            this.comboBoxShutterSpeed.Size = new System.Drawing.Size(120, 21);
            this.comboBoxShutterSpeed.TabIndex = 1;
            this.comboBoxShutterSpeed.SelectedIndexChanged += new System.EventHandler(this.comboBoxShutterSpeed_SelectedIndexChanged);
            // 
            // labelWhiteBalance
            // 
            this.labelWhiteBalance.AutoSize = true;
            this.labelWhiteBalance.Location = new System.Drawing.Point(8, 72);
            this.labelWhiteBalance.Name = "labelWhiteBalance";
            this.labelWhiteBalance.Text = "White balance";
            // 
            // comboBoxWhiteBalance
            // 
            this.comboBoxWhiteBalance.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWhiteBalance.Location = new System.Drawing.Point(110, 68);
            this.comboBoxWhiteBalance.Name = "comboBoxWhiteBalance";
            this.comboBoxWhiteBalance.Size = new System.Drawing.Size(120, 21);
            this.comboBoxWhiteBalance.TabIndex = 2;
            this.comboBoxWhiteBalance.SelectedIndexChanged += new System.EventHandler(this.comboBoxWhiteBalance_SelectedIndexChanged);
            // 
            // labelExposureCompensation
            // 
            this.labelExposureCompensation.AutoSize = true;
            this.labelExposureCompensation.Location = new System.Drawing.Point(8, 102);
            this.labelExposureCompensation.Name = "labelExposureCompensation";
            this.labelExposureCompensation.Text = "Exposure comp.";
            // 
            // comboBoxExposureCompensation
            // 
            this.comboBoxExposureCompensation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxExposureCompensation.Location = new System.Drawing.Point(110, 98);
            this.comboBoxExposureCompensation.Name = "comboBoxExposureCompensation";
            this.comboBoxExposureCompensation.Size = new System.Drawing.Size(120, 21);
            this.comboBoxExposureCompensation.TabIndex = 3;
            this.comboBoxExposureCompensation.SelectedIndexChanged += new System.EventHandler(this.comboBoxExposureCompensation_SelectedIndexChanged);
            // 
            // labelMode
            // 
            this.labelMode.AutoSize = true;
            this.labelMode.Location = new System.Drawing.Point(8, 132);
            this.labelMode.Name = "labelMode";
            this.labelMode.Text = "Mode: -";
            // 
            // labelBulb
            // 
            this.labelBulb.AutoSize = true;
            this.labelBulb.Location = new System.Drawing.Point(8, 162);
            this.labelBulb.Name = "labelBulb";
            this.labelBulb.Text = "Bulb time (ms)";
            // 
            // numericUpDownBulb
            // 
            this.numericUpDownBulb.Location = new System.Drawing.Point(110, 158);
            this.numericUpDownBulb.Maximum = new decimal(new int[] {
            600000,
            0,
            0,
            0});
            this.numericUpDownBulb.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownBulb.Name = "numericUpDownBulb";
            this.numericUpDownBulb.Size = new System.Drawing.Size(120, 20);
            this.numericUpDownBulb.TabIndex = 4;
            this.numericUpDownBulb.Value = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            // 
            // labelCalibration
            // 
            this.labelCalibration.AutoSize = true;
            this.labelCalibration.Location = new System.Drawing.Point(8, 202);
            this.labelCalibration.Name = "labelCalibration";
            this.labelCalibration.Text = "Calibration";
            // 
            // comboBoxCalibration
            // 
            this.comboBoxCalibration.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCalibration.Location = new System.Drawing.Point(110, 198);
            this.comboBoxCalibration.Name = "comboBoxCalibration";
            this.comboBoxCalibration.Size = new System.Drawing.Size(120, 21);
            this.comboBoxCalibration.TabIndex = 5;
            this.comboBoxCalibration.SelectedIndexChanged += new System.EventHandler(this.comboBoxCalibration_SelectedIndexChanged);
            // 
            // checkBoxVScaler
            // 
            this.checkBoxVScaler.AutoSize = true;
            this.checkBoxVScaler.Checked = true;
            this.checkBoxVScaler.Location = new System.Drawing.Point(10, 228);
            this.checkBoxVScaler.Name = "checkBoxVScaler";
            this.checkBoxVScaler.TabIndex = 6;
            this.checkBoxVScaler.Text = "Vertical scale bar";
            this.checkBoxVScaler.CheckedChanged += new System.EventHandler(this.checkBoxScaler_CheckedChanged);
            // 
            // checkBoxHScaler
            // 
            this.checkBoxHScaler.AutoSize = true;
            this.checkBoxHScaler.Checked = true;
            this.checkBoxHScaler.Location = new System.Drawing.Point(10, 252);
            this.checkBoxHScaler.Name = "checkBoxHScaler";
            this.checkBoxHScaler.TabIndex = 7;
            this.checkBoxHScaler.Text = "Horizontal scale bar";
            this.checkBoxHScaler.CheckedChanged += new System.EventHandler(this.checkBoxScaler_CheckedChanged);
            // 
            // labelImageInfo
            // 
            this.labelImageInfo.Location = new System.Drawing.Point(8, 290);
            this.labelImageInfo.Name = "labelImageInfo";
            this.labelImageInfo.Size = new System.Drawing.Size(224, 90);
            // 
            // listBoxHistory
            // 
            this.listBoxHistory.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.listBoxHistory.IntegralHeight = false;
            this.listBoxHistory.Location = new System.Drawing.Point(0, 600);
            this.listBoxHistory.Name = "listBoxHistory";
            this.listBoxHistory.Size = new System.Drawing.Size(1024, 120);
            this.listBoxHistory.TabIndex = 3;
            // 
            // liveViewTimerNikon
            // 
            this.liveViewTimerNikon.Interval = 100;
            this.liveViewTimerNikon.Tick += new System.EventHandler(this.liveViewTimerNikon_Tick);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1024, 720);
            this.Controls.Add(this.panelPicture);
            this.Controls.Add(this.panelSettings);
            this.Controls.Add(this.listBoxHistory);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Form1";
            this.Text = "MicroViewer";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.panelPicture.ResumeLayout(false);
            this.panelPicture.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.pictureBox.ResumeLayout(false);
            this.panelSettings.ResumeLayout(false);
            this.panelSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownBulb)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        internal System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem openPictureToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem blendToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem saveWithMarkupToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem cameraToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem connectCanonToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem connectNikonToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem disconnectToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem liveViewToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem focusNearToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem focusFarToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem takePhotoToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem bulbPhotoToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem startVideoToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem stopVideoToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem measureToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem distanceToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem angleToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem circleToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem rectangleToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem lineDistanceToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem polygonToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem annotationToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem registerCalibrationToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem clearMeasurementsToolStripMenuItem;
        private System.Windows.Forms.Panel panelPicture;
        internal System.Windows.Forms.PictureBox pictureBox;
        internal MicroViewer.TransparentPanel scalerV;
        internal MicroViewer.TransparentPanel scalerH;
        private System.Windows.Forms.Panel panelSettings;
        private System.Windows.Forms.Label labelISO;
        internal System.Windows.Forms.ComboBox comboBoxISO;
        private System.Windows.Forms.Label labelShutterSpeed;
        internal System.Windows.Forms.ComboBox comboBoxShutterSpeed;
        private System.Windows.Forms.Label labelWhiteBalance;
        internal System.Windows.Forms.ComboBox comboBoxWhiteBalance;
        private System.Windows.Forms.Label labelExposureCompensation;
        internal System.Windows.Forms.ComboBox comboBoxExposureCompensation;
        internal System.Windows.Forms.Label labelMode;
        private System.Windows.Forms.Label labelBulb;
        internal System.Windows.Forms.NumericUpDown numericUpDownBulb;
        private System.Windows.Forms.Label labelCalibration;
        internal System.Windows.Forms.ComboBox comboBoxCalibration;
        internal System.Windows.Forms.CheckBox checkBoxVScaler;
        internal System.Windows.Forms.CheckBox checkBoxHScaler;
        internal System.Windows.Forms.Label labelImageInfo;
        internal System.Windows.Forms.ListBox listBoxHistory;
        internal System.Windows.Forms.Timer liveViewTimerNikon;
    }
}
