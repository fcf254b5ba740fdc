/*
 * Runs a Windows Forms window that loads a 16-bit voxel volume into native memory, hands it to a
 * VolumeRenderControl, and lets the user edit a transfer function through control points drawn
 * over a density histogram. The form owns three native blocks: the transfer function, a 256-bin
 * histogram and the volume. Module1 calls reach them, and they are freed in Dispose or when a
 * volume is closed. Opening a file reads and checks it first, then runs the close path to free the
 * old volume and reset the histogram and transfer function, then builds the new volume, its
 * gradients and its histogram. Each control point edit rebuilds the rgba table, passes it to the
 * render control again and repaints both labels. Slider and radio button handlers forward their
 * values to the render control, and mode changes refresh the slice slider.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using System.IO;

namespace VolVis
{
    public partial class VolumeVisualisationForm : Form
    {
        /// <summary>
        /// Null until a volume is open; set at the end of OpenVolume and freed by the close handler
        /// and by Dispose.
        /// </summary>
        protected unsafe VolumeData* pVolumeData = null;
        protected unsafe TransferFunction* pTransferFunction = null;
        /// <summary>
        /// Index into the transfer function's points of the handle being dragged, or -1 when no
        /// drag is active.
        /// </summary>
        protected int nTransferControlPoint = (-1);
        /// <summary>
        /// Set by every drag step so that the Click raised after the release is ignored; reset on
        /// each MouseDown.
        /// </summary>
        protected bool bTransferControlPointMoved = false;
        /// <summary>
        /// 256 floats, one bin per 16 densities of the 0..4095 range.
        /// </summary>
        protected unsafe float* fvDensityHistogram = null;

        public unsafe VolumeVisualisationForm()
        {
            // Creat empty transfer function
            TransferFunction* tf = (TransferFunction*)Module1.NewObject((uint)sizeof(TransferFunction));
            // The transfer function is constructed in the raw block that NewObject returned.
            pTransferFunction = (tf != null) ? Module1.ConstructTransferFunction(tf) : null;
            Module1.InitializeTransferFunction(pTransferFunction);
            
            // Create empty histogram
            fvDensityHistogram = (float*)Module1.AllocateMemory(1024u);
            // 1024 bytes hold 256 floats of 4 bytes each, and every bin starts at zero.
            for (int i = 0; i < 256; ++i)
                fvDensityHistogram[i] = 0.0f;

            // Must run before the render control is created, because it creates panelOpenGL, which
            // receives the control.
            InitializeComponent();

            // create the volume render control
            volumeRenderControl = new VolumeRenderControl();
            // The control receives a raw pointer to the first float of the native rgba table, not
            // a copy made here; the same call is repeated after every rebuild or reset of the
            // table.
            volumeRenderControl.setTransferFunction(&pTransferFunction->rgba[0]);
            panelOpenGL.Controls.Add(volumeRenderControl); // add the render control to the panel
        }

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // base.Dispose sits in finally, so the form's own disposal still runs if a native
                // free throws.
                try
                {
                    if (components != null)
                        components.Dispose();

                    // free the volume visualisation stuff
                    unsafe
                    {
                        Module1.FreeMemory(fvDensityHistogram);
                        fvDensityHistogram = null;
                        if (pTransferFunction != null)
                        {
                            // The vector inside the transfer function is released before the
                            // object itself is deleted, and the pointer is nulled so a later pass
                            // skips this block.
                            Module1.ReleaseNativeVector((std.NativeVector*)pTransferFunction);
                            Module1.delete(pTransferFunction);
                            pTransferFunction = null;
                        }
                        if (pVolumeData != null)
                        {
                            VolumeData* v = pVolumeData; // local copy
                            // Each buffer is deleted only when it is non-null, since null marks
                            // one that was never allocated.
                            if (v->pVoxels != null) Module1.delete(v->pVoxels);
                            if (v->pResampled != null) Module1.delete(v->pResampled);
                            if (v->pGradients != null) Module1.delete(v->pGradients);
                            Module1.delete(v);
                            pVolumeData = null;
                        }
                    }
                }
                finally
                {
                    // free all the components
                    base.Dispose(true);
                }
            }
            else
            {
                // On the finalizer path the native blocks are left alone and only the base class
                // is disposed.
                base.Dispose(false);
            }
        }

        #endregion

        #region Methods

        private void InitializeComponent()
        {
            this.mainMenuStrip = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeVolumeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.panelOpenGL = new System.Windows.Forms.Panel();
            this.navigationGroupBox = new System.Windows.Forms.GroupBox();
            this.bottomFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.slicesSplitContainer = new System.Windows.Forms.SplitContainer();
            this.slicesLabel = new System.Windows.Forms.Label();
            this.trackBar1 = new System.Windows.Forms.TrackBar();
            this.groupBoxView = new System.Windows.Forms.GroupBox();
            this.radioButtonYZ = new System.Windows.Forms.RadioButton();
            this.radioButtonXZ = new System.Windows.Forms.RadioButton();
            this.radioButtonXY = new System.Windows.Forms.RadioButton();
            this.radioButtonFree = new System.Windows.Forms.RadioButton();
            this.radioButtonYZ2D = new System.Windows.Forms.RadioButton();
            this.radioButtonXY2D = new System.Windows.Forms.RadioButton();
            this.radioButtonXZ2D = new System.Windows.Forms.RadioButton();
            this.rightFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.transferGroupBox = new System.Windows.Forms.GroupBox();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.histrogramTextLabel = new System.Windows.Forms.Label();
            this.histogramLabel = new System.Windows.Forms.Label();
            this.transferPreviewTextLabel = new System.Windows.Forms.Label();
            this.transferPreviewLabel = new System.Windows.Forms.Label();
            this.shaderGroupBox = new System.Windows.Forms.GroupBox();
            this.stepFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.stepLabel = new System.Windows.Forms.Label();
            this.stepTrackBar = new System.Windows.Forms.TrackBar();
            this.thresholdLabel = new System.Windows.Forms.Label();
            this.thresholdTrackBar = new System.Windows.Forms.TrackBar();
            this.specularLabel = new System.Windows.Forms.Label();
            this.specularTrackBar = new System.Windows.Forms.TrackBar();
            this.interleaveCheckBox = new System.Windows.Forms.CheckBox();
            this.use32BitFBOcheckBox = new System.Windows.Forms.CheckBox();
            this.openVolumeDialog = new System.Windows.Forms.OpenFileDialog();
            this.cpColorDialog = new System.Windows.Forms.ColorDialog();
            this.mainMenuStrip.SuspendLayout();
            this.tableLayoutPanel.SuspendLayout();
            this.navigationGroupBox.SuspendLayout();
            this.bottomFlowLayoutPanel.SuspendLayout();
            this.slicesSplitContainer.Panel1.SuspendLayout();
            this.slicesSplitContainer.Panel2.SuspendLayout();
            this.slicesSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).BeginInit();
            this.groupBoxView.SuspendLayout();
            this.rightFlowLayoutPanel.SuspendLayout();
            this.transferGroupBox.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.shaderGroupBox.SuspendLayout();
            this.stepFlowLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.stepTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.thresholdTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.specularTrackBar)).BeginInit();
            this.SuspendLayout();
            // 
            // mainMenuStrip
            // 
            this.mainMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem});
            this.mainMenuStrip.Location = new System.Drawing.Point(0, 0);
            this.mainMenuStrip.Name = "mainMenuStrip";
            this.mainMenuStrip.Size = new System.Drawing.Size(762, 24);
            this.mainMenuStrip.TabIndex = 0;
            this.mainMenuStrip.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.closeVolumeToolStripMenuItem,
            this.toolStripSeparator1,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.openToolStripMenuItem.Text = "Open Volume";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            // 
            // closeVolumeToolStripMenuItem
            // 
            this.closeVolumeToolStripMenuItem.Enabled = false;
            this.closeVolumeToolStripMenuItem.Name = "closeVolumeToolStripMenuItem";
            this.closeVolumeToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.closeVolumeToolStripMenuItem.Text = "Close Volume";
            this.closeVolumeToolStripMenuItem.Click += new System.EventHandler(this.closeVolumeToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(145, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel.Controls.Add(this.panelOpenGL, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.navigationGroupBox, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.groupBoxView, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.rightFlowLayoutPanel, 1, 0);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 24);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 2;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 89F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(762, 485);
            this.tableLayoutPanel.TabIndex = 1;
            // 
            // panelOpenGL
            // 
            this.panelOpenGL.BackColor = System.Drawing.Color.Black;
            this.panelOpenGL.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelOpenGL.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelOpenGL.Location = new System.Drawing.Point(3, 3);
            this.panelOpenGL.Name = "panelOpenGL";
            this.panelOpenGL.Size = new System.Drawing.Size(477, 390);
            this.panelOpenGL.TabIndex = 0;
            // 
            // navigationGroupBox
            // 
            this.navigationGroupBox.Controls.Add(this.bottomFlowLayoutPanel);
            this.navigationGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.navigationGroupBox.Location = new System.Drawing.Point(3, 396);
            this.navigationGroupBox.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.navigationGroupBox.Name = "navigationGroupBox";
            this.navigationGroupBox.Size = new System.Drawing.Size(477, 86);
            this.navigationGroupBox.TabIndex = 4;
            this.navigationGroupBox.TabStop = false;
            this.navigationGroupBox.Text = "Navigation";
            // 
            // bottomFlowLayoutPanel
            // 
            this.bottomFlowLayoutPanel.Controls.Add(this.slicesSplitContainer);
            this.bottomFlowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.bottomFlowLayoutPanel.Location = new System.Drawing.Point(3, 16);
            this.bottomFlowLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.bottomFlowLayoutPanel.Name = "bottomFlowLayoutPanel";
            this.bottomFlowLayoutPanel.Size = new System.Drawing.Size(471, 67);
            this.bottomFlowLayoutPanel.TabIndex = 4;
            this.bottomFlowLayoutPanel.ClientSizeChanged += new System.EventHandler(this.bottomFlowLayoutPanel_ClientSizeChanged);
            // 
            // slicesSplitContainer
            // 
            this.slicesSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.slicesSplitContainer.IsSplitterFixed = true;
            this.slicesSplitContainer.Location = new System.Drawing.Point(0, 0);
            this.slicesSplitContainer.Margin = new System.Windows.Forms.Padding(0);
            this.slicesSplitContainer.Name = "slicesSplitContainer";
            // 
            // slicesSplitContainer.Panel1
            // 
            this.slicesSplitContainer.Panel1.Controls.Add(this.slicesLabel);
            // 
            // slicesSplitContainer.Panel2
            // 
            this.slicesSplitContainer.Panel2.Controls.Add(this.trackBar1);
            this.slicesSplitContainer.Panel2.ClientSizeChanged += new System.EventHandler(this.slicesSplitContainer_Panel2_ClientSizeChanged);
            this.slicesSplitContainer.Size = new System.Drawing.Size(465, 25);
            this.slicesSplitContainer.SplitterDistance = 57;
            this.slicesSplitContainer.TabIndex = 0;
            // 
            // slicesLabel
            // 
            this.slicesLabel.AutoSize = true;
            this.slicesLabel.Location = new System.Drawing.Point(4, 6);
            this.slicesLabel.Margin = new System.Windows.Forms.Padding(0);
            this.slicesLabel.Name = "slicesLabel";
            this.slicesLabel.Size = new System.Drawing.Size(33, 13);
            this.slicesLabel.TabIndex = 0;
            this.slicesLabel.Text = "Slice:";
            // 
            // trackBar1
            // 
            this.trackBar1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.trackBar1.Enabled = false;
            this.trackBar1.Location = new System.Drawing.Point(0, 0);
            this.trackBar1.Maximum = 1;
            this.trackBar1.Name = "trackBar1";
            this.trackBar1.Size = new System.Drawing.Size(404, 25);
            this.trackBar1.TabIndex = 3;
            this.trackBar1.TickStyle = System.Windows.Forms.TickStyle.None;
            this.trackBar1.Scroll += new System.EventHandler(this.trackBar1_Scroll);
            // 
            // groupBoxView
            // 
            this.groupBoxView.Controls.Add(this.radioButtonYZ);
            this.groupBoxView.Controls.Add(this.radioButtonXZ);
            this.groupBoxView.Controls.Add(this.radioButtonXY);
            this.groupBoxView.Controls.Add(this.radioButtonFree);
            this.groupBoxView.Controls.Add(this.radioButtonYZ2D);
            this.groupBoxView.Controls.Add(this.radioButtonXY2D);
            this.groupBoxView.Controls.Add(this.radioButtonXZ2D);
            this.groupBoxView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxView.Location = new System.Drawing.Point(486, 396);
            this.groupBoxView.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.groupBoxView.Name = "groupBoxView";
            this.groupBoxView.Size = new System.Drawing.Size(273, 86);
            this.groupBoxView.TabIndex = 2;
            this.groupBoxView.TabStop = false;
            this.groupBoxView.Text = "View";
            // 
            // radioButtonYZ
            // 
            this.radioButtonYZ.AutoSize = true;
            this.radioButtonYZ.Location = new System.Drawing.Point(81, 65);
            this.radioButtonYZ.Name = "radioButtonYZ";
            this.radioButtonYZ.Size = new System.Drawing.Size(45, 17);
            this.radioButtonYZ.TabIndex = 5;
            this.radioButtonYZ.TabStop = true;
            this.radioButtonYZ.Text = "(3D)";
            this.radioButtonYZ.UseVisualStyleBackColor = true;
            this.radioButtonYZ.CheckedChanged += new System.EventHandler(this.radioButtonYZ_CheckedChanged);
            // 
            // radioButtonXZ
            // 
            this.radioButtonXZ.AutoSize = true;
            this.radioButtonXZ.Location = new System.Drawing.Point(81, 42);
            this.radioButtonXZ.Name = "radioButtonXZ";
            this.radioButtonXZ.Size = new System.Drawing.Size(45, 17);
            this.radioButtonXZ.TabIndex = 4;
            this.radioButtonXZ.TabStop = true;
            this.radioButtonXZ.Text = "(3D)";
            this.radioButtonXZ.UseVisualStyleBackColor = true;
            this.radioButtonXZ.CheckedChanged += new System.EventHandler(this.radioButtonXZ_CheckedChanged);
            // 
            // radioButtonXY
            // 
            this.radioButtonXY.AutoSize = true;
            this.radioButtonXY.Location = new System.Drawing.Point(81, 19);
            this.radioButtonXY.Name = "radioButtonXY";
            this.radioButtonXY.Size = new System.Drawing.Size(45, 17);
            this.radioButtonXY.TabIndex = 3;
            this.radioButtonXY.TabStop = true;
            this.radioButtonXY.Text = "(3D)";
            this.radioButtonXY.UseVisualStyleBackColor = true;
            this.radioButtonXY.CheckedChanged += new System.EventHandler(this.radioButtonXY_CheckedChanged);
            // 
            // radioButtonFree
            // 
            this.radioButtonFree.AutoSize = true;
            this.radioButtonFree.Checked = true;
            this.radioButtonFree.Location = new System.Drawing.Point(132, 19);
            this.radioButtonFree.Name = "radioButtonFree";
            this.radioButtonFree.Size = new System.Drawing.Size(46, 17);
            this.radioButtonFree.TabIndex = 6;
            this.radioButtonFree.TabStop = true;
            this.radioButtonFree.Text = "Free";
            this.radioButtonFree.UseVisualStyleBackColor = true;
            this.radioButtonFree.CheckedChanged += new System.EventHandler(this.radioButtonFree_CheckedChanged);
            // 
            // radioButtonYZ2D
            // 
            this.radioButtonYZ2D.AutoSize = true;
            this.radioButtonYZ2D.Location = new System.Drawing.Point(6, 65);
            this.radioButtonYZ2D.Name = "radioButtonYZ2D";
            this.radioButtonYZ2D.Size = new System.Drawing.Size(69, 17);
            this.radioButtonYZ2D.TabIndex = 2;
            this.radioButtonYZ2D.Text = "YZ Plane";
            this.radioButtonYZ2D.UseVisualStyleBackColor = true;
            this.radioButtonYZ2D.CheckedChanged += new System.EventHandler(this.radioButtonYZ2D_CheckedChanged);
            // 
            // radioButtonXY2D
            // 
            this.radioButtonXY2D.AutoSize = true;
            this.radioButtonXY2D.Location = new System.Drawing.Point(6, 19);
            this.radioButtonXY2D.Name = "radioButtonXY2D";
            this.radioButtonXY2D.Size = new System.Drawing.Size(69, 17);
            this.radioButtonXY2D.TabIndex = 0;
            this.radioButtonXY2D.Text = "XY Plane";
            this.radioButtonXY2D.UseVisualStyleBackColor = true;
            this.radioButtonXY2D.CheckedChanged += new System.EventHandler(this.radioButtonXY2D_CheckedChanged);
            // 
            // radioButtonXZ2D
            // 
            this.radioButtonXZ2D.AutoSize = true;
            this.radioButtonXZ2D.Location = new System.Drawing.Point(6, 42);
            this.radioButtonXZ2D.Name = "radioButtonXZ2D";
            this.radioButtonXZ2D.Size = new System.Drawing.Size(69, 17);
            this.radioButtonXZ2D.TabIndex = 1;
            this.radioButtonXZ2D.Text = "XZ Plane";
            this.radioButtonXZ2D.UseVisualStyleBackColor = true;
            this.radioButtonXZ2D.CheckedChanged += new System.EventHandler(this.radioButtonXZ2D_CheckedChanged);
            // 
            // rightFlowLayoutPanel
            // 
            this.rightFlowLayoutPanel.Controls.Add(this.transferGroupBox);
            this.rightFlowLayoutPanel.Controls.Add(this.shaderGroupBox);
            this.rightFlowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rightFlowLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.rightFlowLayoutPanel.Location = new System.Drawing.Point(483, 0);
            this.rightFlowLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.rightFlowLayoutPanel.Name = "rightFlowLayoutPanel";
            this.rightFlowLayoutPanel.Size = new System.Drawing.Size(279, 396);
            this.rightFlowLayoutPanel.TabIndex = 5;
            // 
            // transferGroupBox
            // 
            this.transferGroupBox.Controls.Add(this.flowLayoutPanel1);
            this.transferGroupBox.Location = new System.Drawing.Point(3, 3);
            this.transferGroupBox.Name = "transferGroupBox";
            this.transferGroupBox.Size = new System.Drawing.Size(273, 178);
            this.transferGroupBox.TabIndex = 3;
            this.transferGroupBox.TabStop = false;
            this.transferGroupBox.Text = "Transfer Function";
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.histrogramTextLabel);
            this.flowLayoutPanel1.Controls.Add(this.histogramLabel);
            this.flowLayoutPanel1.Controls.Add(this.transferPreviewTextLabel);
            this.flowLayoutPanel1.Controls.Add(this.transferPreviewLabel);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(3, 16);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(267, 159);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // histrogramTextLabel
            // 
            this.histrogramTextLabel.AutoSize = true;
            this.histrogramTextLabel.Location = new System.Drawing.Point(3, 0);
            this.histrogramTextLabel.Name = "histrogramTextLabel";
            this.histrogramTextLabel.Size = new System.Drawing.Size(108, 13);
            this.histrogramTextLabel.TabIndex = 3;
            this.histrogramTextLabel.Text = "Histogram and Alpha:";
            // 
            // histogramLabel
            // 
            this.histogramLabel.BackColor = System.Drawing.Color.Black;
            this.histogramLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.histogramLabel.Location = new System.Drawing.Point(5, 18);
            this.histogramLabel.Margin = new System.Windows.Forms.Padding(5);
            this.histogramLabel.Name = "histogramLabel";
            this.histogramLabel.Size = new System.Drawing.Size(258, 98);
            this.histogramLabel.TabIndex = 1;
            this.histogramLabel.MouseLeave += new System.EventHandler(this.histogramLabel_MouseLeave);
            this.histogramLabel.Click += new System.EventHandler(this.histogramLabel_Click);
            this.histogramLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.histogramLabel_MouseDown);
            this.histogramLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.histogramLabel_MouseMove);
            this.histogramLabel.Paint += new System.Windows.Forms.PaintEventHandler(this.histogramLabel_Paint);
            this.histogramLabel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.histogramLabel_MouseUp);
            // 
            // transferPreviewTextLabel
            // 
            this.transferPreviewTextLabel.AutoSize = true;
            this.transferPreviewTextLabel.Location = new System.Drawing.Point(3, 121);
            this.transferPreviewTextLabel.Name = "transferPreviewTextLabel";
            this.transferPreviewTextLabel.Size = new System.Drawing.Size(134, 13);
            this.transferPreviewTextLabel.TabIndex = 4;
            this.transferPreviewTextLabel.Text = "Transfer Function Preview:";
            // 
            // transferPreviewLabel
            // 
            this.transferPreviewLabel.BackColor = System.Drawing.Color.Black;
            this.transferPreviewLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.transferPreviewLabel.Location = new System.Drawing.Point(5, 139);
            this.transferPreviewLabel.Margin = new System.Windows.Forms.Padding(5);
            this.transferPreviewLabel.Name = "transferPreviewLabel";
            this.transferPreviewLabel.Size = new System.Drawing.Size(258, 16);
            this.transferPreviewLabel.TabIndex = 2;
            this.transferPreviewLabel.Paint += new System.Windows.Forms.PaintEventHandler(this.transferPreviewLabel_Paint);
            // 
            // shaderGroupBox
            // 
            this.shaderGroupBox.Controls.Add(this.stepFlowLayoutPanel);
            this.shaderGroupBox.Location = new System.Drawing.Point(3, 187);
            this.shaderGroupBox.Name = "shaderGroupBox";
            this.shaderGroupBox.Size = new System.Drawing.Size(273, 132);
            this.shaderGroupBox.TabIndex = 6;
            this.shaderGroupBox.TabStop = false;
            this.shaderGroupBox.Text = "Shader Parameters";
            // 
            // stepFlowLayoutPanel
            // 
            this.stepFlowLayoutPanel.Controls.Add(this.stepLabel);
            this.stepFlowLayoutPanel.Controls.Add(this.stepTrackBar);
            this.stepFlowLayoutPanel.Controls.Add(this.thresholdLabel);
            this.stepFlowLayoutPanel.Controls.Add(this.thresholdTrackBar);
            this.stepFlowLayoutPanel.Controls.Add(this.specularLabel);
            this.stepFlowLayoutPanel.Controls.Add(this.specularTrackBar);
            this.stepFlowLayoutPanel.Controls.Add(this.interleaveCheckBox);
            this.stepFlowLayoutPanel.Controls.Add(this.use32BitFBOcheckBox);
            this.stepFlowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.stepFlowLayoutPanel.Location = new System.Drawing.Point(3, 16);
            this.stepFlowLayoutPanel.Name = "stepFlowLayoutPanel";
            this.stepFlowLayoutPanel.Size = new System.Drawing.Size(267, 113);
            this.stepFlowLayoutPanel.TabIndex = 5;
            // 
            // stepLabel
            // 
            this.stepLabel.Location = new System.Drawing.Point(3, 0);
            this.stepLabel.Name = "stepLabel";
            this.stepLabel.Padding = new System.Windows.Forms.Padding(0, 6, 0, 0);
            this.stepLabel.Size = new System.Drawing.Size(45, 19);
            this.stepLabel.TabIndex = 5;
            this.stepLabel.Text = "Step:";
            // 
            // stepTrackBar
            // 
            this.stepTrackBar.AutoSize = false;
            this.stepTrackBar.Location = new System.Drawing.Point(54, 3);
            this.stepTrackBar.Maximum = 400;
            this.stepTrackBar.Minimum = 2;
            this.stepTrackBar.Name = "stepTrackBar";
            this.stepTrackBar.Size = new System.Drawing.Size(210, 25);
            this.stepTrackBar.TabIndex = 7;
            this.stepTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.stepTrackBar.Value = 100;
            this.stepTrackBar.Scroll += new System.EventHandler(this.stepTrackBar_Scroll);
            // 
            // thresholdLabel
            // 
            this.thresholdLabel.Location = new System.Drawing.Point(3, 31);
            this.thresholdLabel.Name = "thresholdLabel";
            this.thresholdLabel.Padding = new System.Windows.Forms.Padding(0, 6, 0, 0);
            this.thresholdLabel.Size = new System.Drawing.Size(45, 19);
            this.thresholdLabel.TabIndex = 8;
            this.thresholdLabel.Text = "Thresh:";
            // 
            // thresholdTrackBar
            // 
            this.thresholdTrackBar.AutoSize = false;
            this.thresholdTrackBar.Location = new System.Drawing.Point(54, 34);
            this.thresholdTrackBar.Maximum = 1000;
            this.thresholdTrackBar.Minimum = 1;
            this.thresholdTrackBar.Name = "thresholdTrackBar";
            this.thresholdTrackBar.Size = new System.Drawing.Size(210, 25);
            this.thresholdTrackBar.TabIndex = 9;
            this.thresholdTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.thresholdTrackBar.Value = 125;
            this.thresholdTrackBar.Scroll += new System.EventHandler(this.thresholdTrackBar_Scroll);
            // 
            // specularLabel
            // 
            this.specularLabel.Location = new System.Drawing.Point(3, 62);
            this.specularLabel.Name = "specularLabel";
            this.specularLabel.Padding = new System.Windows.Forms.Padding(0, 6, 0, 0);
            this.specularLabel.Size = new System.Drawing.Size(45, 19);
            this.specularLabel.TabIndex = 12;
            this.specularLabel.Text = "Spec:";
            // 
            // specularTrackBar
            // 
            this.specularTrackBar.AutoSize = false;
            this.specularTrackBar.Location = new System.Drawing.Point(54, 65);
            this.specularTrackBar.Maximum = 1000;
            this.specularTrackBar.Minimum = 10;
            this.specularTrackBar.Name = "specularTrackBar";
            this.specularTrackBar.Size = new System.Drawing.Size(210, 25);
            this.specularTrackBar.TabIndex = 13;
            this.specularTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.specularTrackBar.Value = 500;
            this.specularTrackBar.Scroll += new System.EventHandler(this.specularTrackBar_Scroll);
            // 
            // interleaveCheckBox
            // 
            this.interleaveCheckBox.AutoSize = true;
            this.interleaveCheckBox.Checked = true;
            this.interleaveCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.interleaveCheckBox.Location = new System.Drawing.Point(3, 96);
            this.interleaveCheckBox.Name = "interleaveCheckBox";
            this.interleaveCheckBox.Size = new System.Drawing.Size(101, 17);
            this.interleaveCheckBox.TabIndex = 10;
            this.interleaveCheckBox.Text = "use Interleaving";
            this.interleaveCheckBox.UseVisualStyleBackColor = true;
            this.interleaveCheckBox.CheckedChanged += new System.EventHandler(this.InterleaveCheckBox_CheckedChanged);
            // 
            // use32BitFBOcheckBox
            // 
            this.use32BitFBOcheckBox.AutoSize = true;
            this.use32BitFBOcheckBox.Location = new System.Drawing.Point(110, 96);
            this.use32BitFBOcheckBox.Name = "use32BitFBOcheckBox";
            this.use32BitFBOcheckBox.Size = new System.Drawing.Size(137, 17);
            this.use32BitFBOcheckBox.TabIndex = 11;
            this.use32BitFBOcheckBox.Text = "use 32bit FBO Textures";
            this.use32BitFBOcheckBox.UseVisualStyleBackColor = true;
            this.use32BitFBOcheckBox.CheckedChanged += new System.EventHandler(this.use32BitFBOcheckBox_CheckedChanged);
            // 
            // openVolumeDialog
            // 
            this.openVolumeDialog.DefaultExt = "*.dat";
            this.openVolumeDialog.Filter = "Volume Sets|*.dat|All Files|*";
            // 
            // cpColorDialog
            // 
            this.cpColorDialog.AnyColor = true;
            this.cpColorDialog.FullOpen = true;
            // 
            // VolumeVisualisationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(762, 509);
            this.Controls.Add(this.tableLayoutPanel);
            this.Controls.Add(this.mainMenuStrip);
            this.MainMenuStrip = this.mainMenuStrip;
            this.Name = "VolumeVisualisationForm";
            this.Text = "Volume Visualisation";
            this.mainMenuStrip.ResumeLayout(false);
            this.mainMenuStrip.PerformLayout();
            this.tableLayoutPanel.ResumeLayout(false);
            this.navigationGroupBox.ResumeLayout(false);
            this.bottomFlowLayoutPanel.ResumeLayout(false);
            this.slicesSplitContainer.Panel1.ResumeLayout(false);
            this.slicesSplitContainer.Panel1.PerformLayout();
            this.slicesSplitContainer.Panel2.ResumeLayout(false);
            this.slicesSplitContainer.Panel2.PerformLayout();
            this.slicesSplitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).EndInit();
            this.groupBoxView.ResumeLayout(false);
            this.groupBoxView.PerformLayout();
            this.rightFlowLayoutPanel.ResumeLayout(false);
            this.transferGroupBox.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.shaderGroupBox.ResumeLayout(false);
            this.stepFlowLayoutPanel.ResumeLayout(false);
            this.stepFlowLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.stepTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.thresholdTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.specularTrackBar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Callback for exit event
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // close the form, and so the program...
            Close();
        }

        /// <summary>
        /// Callback for File > Open Volume
        /// </summary>
        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Cancelling the dialog leaves the open volume and the editor unchanged.
            if (openVolumeDialog.ShowDialog(this) != DialogResult.OK)
                return;

            // OpenVolume raises its own IOException for bad sizes and EndOfStreamException, an
            // IOException, for short files, and it does so before any native state changes, so
            // showing the message is enough.
            try
            {
                OpenVolume(openVolumeDialog.FileName);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // the volume that is open stays as it was
                MessageBox.Show(this, ex.Message, "Open Volume", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Reads a volume file: three 16-bit sizes, then the 16-bit voxels, x fastest, then y,
        /// then z. The volume that was open is closed only once the new one has been read.
        /// </summary>
        unsafe
        internal void OpenVolume(string fileName)
        {
            ushort sizeX, sizeY, sizeZ;
            byte[] voxels;
            // The file is read completely and closed before the old volume is touched.
            using (BinaryReader reader = new BinaryReader(File.OpenRead(fileName)))
            {
                sizeX = reader.ReadUInt16();
                sizeY = reader.ReadUInt16();
                sizeZ = reader.ReadUInt16();
                // The sampler and the gradients blend two voxels along each axis.
                if (sizeX < 2 || sizeY < 2 || sizeZ < 2)
                    throw new IOException(fileName + " is not a volume: each size must be at least 2.");
                // Computed as long. For example, 256 x 256 x 113 voxels need 2 * 256 * 256 * 113 =
                // 14,811,136 bytes after the 6-byte header.
                long length = 2L * sizeX * sizeY * sizeZ;
                // The 6 header bytes are subtracted first; trailing bytes past the voxels are
                // allowed and not read.
                if (reader.BaseStream.Length - 6 < length)
                    throw new EndOfStreamException(fileName + " is shorter than its " + sizeX + " x " + sizeY + " x " + sizeZ + " voxels.");
                voxels = reader.ReadBytes((int)length);
            }

            // Reuses the close handler to free the old volume, zero the histogram and reset the
            // transfer function. With nothing open, only the reset steps run.
            closeVolumeToolStripMenuItem_Click(this, EventArgs.Empty);

            VolumeData* v = Module1.InitVolumeData((VolumeData*)Module1.NewObject((uint)sizeof(VolumeData)), sizeX, sizeY, sizeZ);
            // The raw file bytes are copied unchanged into the native voxel buffer, voxels.Length
            // bytes starting at voxel 0.
            System.Runtime.InteropServices.Marshal.Copy(voxels, 0, (IntPtr)Module1.GetVoxelPointer(v, 0), voxels.Length);
            // Gradients are computed from the voxels, so this must follow the copy.
            Module1.BuildGradientVolume(v);

            // Density d, 12 bits, counts in bin d / 16.
            ushort* voxel = Module1.GetVoxelPointer(v, 0);
            // One pass per 16-bit voxel, voxels.Length / 2 in all. Density 1000 goes to bin 1000
            // >> 4 = 62, and 5000 is clamped to 4095 and goes to bin 255.
            for (int i = voxels.Length / 2; i > 0; i--)
                fvDensityHistogram[Math.Min((int)*voxel++, 4095) >> 4] += 1.0f;

            // The form's pointer is set only once the volume is complete, then shared with the
            // render control.
            pVolumeData = v;
            volumeRenderControl.setVolumeData(pVolumeData);

            histogramLabel.Invalidate();

            closeVolumeToolStripMenuItem.Enabled = true;

            // The slice count follows the new volume, so the slider is refreshed last.
            trackBar1_Update();
        }

        unsafe
        private void closeVolumeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // remove the volume 
            VolumeData* v = pVolumeData; // other copy (to not destroy the original)
            // Each buffer is freed only when non-null; the struct itself is freed last because the
            // buffer pointers are read from it.
            if (v != null)
            {
                if (v->pVoxels != null)
                    Module1.delete(v->pVoxels);
                if (v->pResampled != null)
                    Module1.delete(v->pResampled);
                if (v->pGradients != null)
                    Module1.delete(v->pGradients);
                Module1.delete(v);

            }
            // The histogram is zeroed so that the next volume's counts start from nothing.
            pVolumeData = null;
            float* hist = fvDensityHistogram;

            for (int i = 0; i < 256; i++)
                *hist++ = 0.0f;

            // reset transfer function:
            Module1.ClearTransferFunction(pTransferFunction);
            // Clearing and then initializing puts the function back in the state the constructor
            // gave it.
            Module1.InitializeTransferFunction(pTransferFunction);

            // The render control gets null here, and the rgba pointer is handed over again after
            // the reset.
            volumeRenderControl.setVolumeData(pVolumeData);
            volumeRenderControl.setTransferFunction(&pTransferFunction->rgba[0]);

            histogramLabel.Invalidate();

            transferPreviewLabel.Invalidate();

            trackBar1_Update();

            closeVolumeToolStripMenuItem.Enabled = false;
        }

        /// <summary>
        /// The value runs from 0 to Maximum, which trackBar1_Update sets to the slice count minus
        /// one.
        /// </summary>
        private void trackBar1_Scroll(object sender, EventArgs e)
        {
            // set this as current z slice
            volumeRenderControl.setSlice((ushort)trackBar1.Value);
        }

        private void trackBar1_Update()
        {
            // Runs after opening, after closing and after every render mode change.
            ushort sliceCount = volumeRenderControl.getSliceCount();

            
            trackBar1.Enabled = (sliceCount != 0);

            // Value is pulled down to the new Maximum when it shrinks (Mono's TrackBar keeps it), so
            // the setSlice call below always gets an index within range. For example, 64 slices
            // give indices 0..63.
            if (sliceCount != 0)
            {
                trackBar1.Maximum = sliceCount - 1;
                trackBar1.Value = Math.Min(trackBar1.Value, trackBar1.Maximum);
            }

            // make sure the current slice index is okay
            volumeRenderControl.setSlice((ushort)trackBar1.Value);
        }

        private void stepTrackBar_Scroll(object sender, EventArgs e)
        {
            // The default 100 gives 0.005, and the range 2..400 maps to 0.0001..0.02.
            volumeRenderControl.setStep(stepTrackBar.Value / 20000.0f);
        }

        private void thresholdTrackBar_Scroll(object sender, EventArgs e)
        {
            // The default 125 gives 0.00125, and the range 1..1000 maps to 0.00001..0.01.
            volumeRenderControl.setThreshold(thresholdTrackBar.Value / 100000.0f);
        }

        private void specularTrackBar_Scroll(object sender, EventArgs e)
        {
            // The default 500 gives 100, and the range 10..1000 maps to 2..200.
            volumeRenderControl.setSpecular(specularTrackBar.Value / 5.0f);
        }

        private void InterleaveCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            volumeRenderControl.setInterleave(interleaveCheckBox.Checked);
        }

        private void use32BitFBOcheckBox_CheckedChanged(object sender, EventArgs e)
        {
            volumeRenderControl.set32BitFBO(use32BitFBOcheckBox.Checked);
        }

        /// <summary>
        /// Each mode handler refreshes the slice slider after setting the mode, so getSliceCount is
        /// read for the new mode.
        /// </summary>
        private void radioButtonFree_CheckedChanged(object sender, EventArgs e)
        {
            volumeRenderControl.setRenderMode(VolumeRenderControl.RenderMode.Free);
            trackBar1_Update();
        }

        private void radioButtonXY2D_CheckedChanged(object sender, EventArgs e)
        {
            volumeRenderControl.setRenderMode(VolumeRenderControl.RenderMode.XY2D);
            trackBar1_Update();
        }

        private void radioButtonXZ2D_CheckedChanged(object sender, EventArgs e)
        {
            volumeRenderControl.setRenderMode(VolumeRenderControl.RenderMode.XZ2D);
            trackBar1_Update();
        }

        private void radioButtonYZ2D_CheckedChanged(object sender, EventArgs e)
        {
            volumeRenderControl.setRenderMode(VolumeRenderControl.RenderMode.YZ2D);
            trackBar1_Update();
        }

        private void radioButtonXY_CheckedChanged(object sender, EventArgs e)
        {
            volumeRenderControl.setRenderMode(VolumeRenderControl.RenderMode.XY);
            trackBar1_Update();
        }

        private void radioButtonXZ_CheckedChanged(object sender, EventArgs e)
        {
            volumeRenderControl.setRenderMode(VolumeRenderControl.RenderMode.XZ);
            trackBar1_Update();
        }

        private void radioButtonYZ_CheckedChanged(object sender, EventArgs e)
        {
            volumeRenderControl.setRenderMode(VolumeRenderControl.RenderMode.YZ);
            trackBar1_Update();
        }


        /// <summary>
        /// A flow layout does not stretch its children, so the split container is given the panel's
        /// client width here.
        /// </summary>
        private void bottomFlowLayoutPanel_ClientSizeChanged(object sender, EventArgs e)
        {
            Size sz = bottomFlowLayoutPanel.ClientSize;

            slicesSplitContainer.Width = sz.Width;
        }

        /// <summary>
        /// Keeps the slice slider as wide as the split container's right pane.
        /// </summary>
        private void slicesSplitContainer_Panel2_ClientSizeChanged(object sender, EventArgs e)
        {
            Size p2sz = slicesSplitContainer.Panel2.ClientSize;

            trackBar1.Width = p2sz.Width;
        }

        unsafe
        private void transferPreviewLabel_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;

           Pen tfPen = new Pen(System.Drawing.Color.Black);
            
            // get the transfer function 
            float* tfRGBA = &pTransferFunction->rgba[0];

            // The table holds 4096 entries of 4 floats. Each column consumes 16 entries (64
            // floats), and tfRGBA keeps advancing across columns, so 256 columns cover all 4096
            // densities.
            for (int i = 0; i < 256; i++)
            {
               // sum these values
                float r = 0.0f;
                // Sixteen channel values of at most 1 sum to at most 16, and 16 * 15.9378 + 0.5
                // rounds to 255.
                float gr = 0.0f;
                float b = 0.0f;
                for (float *tfEnd = tfRGBA + 64; tfRGBA < tfEnd;)
                { // each iteration deals with one value of desnity
                    r += *tfRGBA++;
                    gr += *tfRGBA++;
                    b += *tfRGBA++;
                    tfRGBA++; // avoid alpha
                }
                
                // create the resulting colour
                System.Drawing.Color c =  System.Drawing.Color.FromArgb((int)((r * 15.9378f) + 0.5f), 
                                                                          (int)((gr * 15.9378f) + 0.5f), 
                                                                              (int)((b * 15.9378f) + 0.5f));
               // draw that
                tfPen.Color = c;
                g.DrawLine(tfPen, i, 0, i, 15);
            }
            tfPen.Dispose();

        }

        private void histogramLabel_MouseUp(object sender, MouseEventArgs e)
        {
            // Ends a drag. bTransferControlPointMoved stays set, so the Click that follows this
            // release does nothing.
            if (nTransferControlPoint >= 0)
            {
                nTransferControlPoint = -1;
 
                histogramLabel.Invalidate();
            }

        }

        private void histogramLabel_MouseLeave(object sender, EventArgs e)
        {

           // MouseMove may have left the hand cursor on.
           Cursor = Cursors.Default;
        }

        // A control point's handle reaches this many pixels to each side of the point.
        private const int HandleSize = 4;

        // Density 0..4095 runs across the histogram label, alpha 0..1 up it.
        private float densityToX(int density)
        {
            // With a client width of 256, density 4095 maps to x 255 and density 2048 maps to
            // about 127.5.
            return density * (histogramLabel.ClientSize.Width - 1) / 4095.0f;
        }

        private float alphaToY(float alpha)
        {
            // Alpha 1 maps to the top row and alpha 0 to row Height - 1.
            return (1.0f - alpha) * (histogramLabel.ClientSize.Height - 1);
        }

        private int xToDensity(int x)
        {
            // Inverse of densityToX, rounded to nearest and clamped to 0..4095. With a width of
            // 256, x 4 gives 4 * 4095 / 255 + 0.5 = 64.7, which truncates to 64.
            return Math.Max(0, Math.Min(4095, (int)(x * 4095.0f / (histogramLabel.ClientSize.Width - 1) + 0.5f)));
        }

        private float yToAlpha(int y)
        {
            // Inverse of alphaToY: y 0 gives 1, and y Height - 1 gives 0.
            return 1.0f - y / (float)(histogramLabel.ClientSize.Height - 1);
        }

        unsafe
        private static System.Drawing.Color toColor(Colour* colour)
        {
            // Channels in 0..1 are scaled to 0..255 and rounded, so 0.5 becomes 128.
            return System.Drawing.Color.FromArgb((int)(Module1.GetColourRed(colour) * 255.0f + 0.5f),
                                                 (int)(Module1.GetColourGreen(colour) * 255.0f + 0.5f),
                                                 (int)(Module1.GetColourBlue(colour) * 255.0f + 0.5f));
        }

        /// <summary>
        /// The index of the control point whose handle is under p, or -1.
        /// </summary>
        unsafe
        private int findControlPoint(Point p)
        {
            std.ColourMap.iterator it;
            // The handle's half-width, HandleSize pixels, converted to density units; 64 at width
            // 256.
            int tolerance = xToDensity(HandleSize);
            Module1.FindTransferEntry(pTransferFunction, &it, xToDensity(p.X), tolerance);
            // The iterator equals points.last when no entry lies within the tolerance. A found
            // entry also needs its drawn alpha within HandleSize pixels of the pointer vertically.
            if (it.ptr == pTransferFunction->points.last
                || Math.Abs(alphaToY(Module1.GetColourAlpha(&it.ptr->second)) - p.Y) > HandleSize)
                return -1;
            // The offset from points.first, which MouseMove and Click add back to points.first.
            return (int)(it.ptr - pTransferFunction->points.first);
        }

        /// <summary>
        /// Rebuilds the table after the control points changed, and shows it everywhere.
        /// </summary>
        unsafe
        private void transferFunctionChanged()
        {
            // Rebuilds the rgba table from the control points. The render control then gets the
            // table pointer again, and both labels repaint.
            Module1.UpdateTransferFunction(pTransferFunction);
            volumeRenderControl.setTransferFunction(&pTransferFunction->rgba[0]);
            histogramLabel.Invalidate();
            transferPreviewLabel.Invalidate();
        }

        unsafe
        private void histogramLabel_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            int height = histogramLabel.ClientSize.Height;

            // the 256 bins, log-scaled so that small counts still show
            float max = 0.0f;
            // When every bin is zero, as with no volume open, the bars are skipped.
            for (int i = 0; i < 256; i++)
                max = Math.Max(max, fvDensityHistogram[i]);
            if (max > 0.0f)
            {
                // Counts pass through ln(count + 1), so the largest bin reaches Height - 1 pixels
                // and an empty bin draws nothing. With max 1,000,000 and height 95, scale = 94 /
                // 13.8 ≈ 6.8, and a bin of 1000 draws ln(1001) * 6.8 ≈ 47 pixels.
                float scale = (height - 1) / Module1.NaturalLogFloat(max + 1.0f);
                for (int i = 0; i < 256; i++)
                {
                    // Bin i covers densities 16i..16i+15, and its bar sits at the middle, 16i + 8.
                    float x = densityToX(i * 16 + 8);
                    g.DrawLine(Pens.DimGray, x, height - 1, x, height - 1 - Module1.NaturalLogFloat(fvDensityHistogram[i] + 1.0f) * scale);
                }
            }

            // the alpha curve, straight between the control points and level beyond them
            std.ColourMap.iterator it;
            std.ColourMap.value_type* last = pTransferFunction->points.last;
            List<PointF> curve = new List<PointF>();
            // One curve vertex per control point, in iteration order.
            for (Module1.GetTransferBeginIterator(pTransferFunction, &it); it.ptr != last; Module1.AdvanceConstIterator((std.ColourMap.const_iterator*)&it))
                curve.Add(new PointF(densityToX(it.ptr->first), alphaToY(Module1.GetColourAlpha(&it.ptr->second))));
            // With no control points, neither the curve nor the handles are drawn.
            if (curve.Count == 0)
                return;
            // Flat end segments carry the first and last alpha to the label's edges. This inserts
            // one vertex at the front, so control point k becomes curve[k + 1].
            curve.Insert(0, new PointF(0.0f, curve[0].Y));
            curve.Add(new PointF(histogramLabel.ClientSize.Width - 1, curve[curve.Count - 1].Y));
            g.DrawLines(Pens.White, curve.ToArray());

            // a handle for each control point, in its colour
            int index = 1;
            // index starts at 1 to skip the inserted left-edge vertex.
            for (Module1.GetTransferBeginIterator(pTransferFunction, &it); it.ptr != last; Module1.AdvanceConstIterator((std.ColourMap.const_iterator*)&it), index++)
            {
                Colour* c = &it.ptr->second;
                // A square 2 * HandleSize wide, centred on the vertex, matching the tolerance that
                // findControlPoint uses.
                RectangleF handle = new RectangleF(curve[index].X - HandleSize, curve[index].Y - HandleSize, 2 * HandleSize, 2 * HandleSize);
                using (SolidBrush brush = new SolidBrush(toColor(c)))
                    g.FillRectangle(brush, handle);
                g.DrawRectangle(Pens.White, handle.X, handle.Y, handle.Width, handle.Height);
            }
        }

        private void histogramLabel_MouseDown(object sender, MouseEventArgs e)
        {
            // the handle under the pointer, if any, is the one that a drag moves
            nTransferControlPoint = findControlPoint(e.Location);
            // The following Click counts as a click unless a drag step happens in between.
            bTransferControlPointMoved = false;
        }

        unsafe
        private void histogramLabel_MouseMove(object sender, MouseEventArgs e)
        {
            // Without a left-button drag on a hit handle, only the cursor changes: a hand over a
            // handle, the default elsewhere.
            if (e.Button != MouseButtons.Left || nTransferControlPoint < 0)
            {
                Cursor = findControlPoint(e.Location) >= 0 ? Cursors.Hand : Cursors.Default;
                return;
            }

            std.NativeVector* points = &pTransferFunction->points;
            std.ColourMap.value_type* point = points->first + nTransferControlPoint;
            // The point stays between its neighbours, so the points stay in order.
            int lowest = point == points->first ? 0 : point[-1].first + 1;
            int highest = point + 1 == points->last ? 4095 : point[1].first - 1;
            // Neighbours at 100 and 200 allow 101..199; the first point can reach 0 and the last
            // can reach 4095.
            point->first = Math.Max(lowest, Math.Min(highest, xToDensity(e.X)));
            // Alpha follows the pointer's height directly.
            Module1.SetColourAlpha(&point->second, yToAlpha(e.Y));
            bTransferControlPointMoved = true;

            transferFunctionChanged();
        }

        unsafe
        private void histogramLabel_Click(object sender, EventArgs e)
        {
            // the end of a drag is no click
            if (bTransferControlPointMoved)
                return;

            // Click carries no position, so the current mouse position is converted to label
            // coordinates.
            Point p = histogramLabel.PointToClient(Control.MousePosition);
            int index = findControlPoint(p);
            if (index >= 0)
            {
                // For an existing point only its RGB changes; density and alpha stay. Cancelling
                // the dialog changes nothing.
                Colour* colour = &(pTransferFunction->points.first + index)->second;
                cpColorDialog.Color = toColor(colour);
                if (cpColorDialog.ShowDialog(this) != DialogResult.OK)
                    return;
                Module1.SetColourRgb(colour, cpColorDialog.Color.R / 255.0f, cpColorDialog.Color.G / 255.0f, cpColorDialog.Color.B / 255.0f);
            }
            else
            {
                // a new point, in the colour that the function has there now
                int density = xToDensity(p.X);
                // The table has 4 floats per density, so density d starts at d * 4. The new point
                // keeps the colour found there and takes its alpha from the click height.
                float* entry = &pTransferFunction->rgba[density * 4];
                Colour colour;
                Module1.SetColourRgba(&colour, entry[0], entry[1], entry[2], yToAlpha(p.Y));
                Module1.AddTransferEntry(pTransferFunction, density, &colour);
            }

            // Both branches end by rebuilding the table and repainting.
            transferFunctionChanged();
        }
        #endregion
    }

    partial class VolumeVisualisationForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private Label specularLabel;
        private TrackBar specularTrackBar;
        private CheckBox interleaveCheckBox;
        private CheckBox use32BitFBOcheckBox;
        private GroupBox shaderGroupBox;

        private Label thresholdLabel;
        private TrackBar thresholdTrackBar;
        private FlowLayoutPanel stepFlowLayoutPanel;
        private Label stepLabel;
        private Panel panelOpenGL;
        /// <summary>
        /// Created in the constructor rather than in InitializeComponent, and added to panelOpenGL
        /// there.
        /// </summary>
        private VolumeRenderControl volumeRenderControl;
        private TrackBar stepTrackBar;
        private GroupBox navigationGroupBox;
        private ToolStripMenuItem closeVolumeToolStripMenuItem;
        private GroupBox transferGroupBox;
        private FlowLayoutPanel flowLayoutPanel1;
        private Label histrogramTextLabel;
        private Label transferPreviewTextLabel;
        private ColorDialog cpColorDialog;
        private Label transferPreviewLabel;
        private FlowLayoutPanel rightFlowLayoutPanel;

        private Label histogramLabel;
        private MenuStrip mainMenuStrip;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem exitToolStripMenuItem;
        private TableLayoutPanel tableLayoutPanel;
        private OpenFileDialog openVolumeDialog;
        private GroupBox groupBoxView;
        private RadioButton radioButtonYZ2D;
        private RadioButton radioButtonXY2D;
        private RadioButton radioButtonXZ2D;
        private RadioButton radioButtonFree;
        private Label slicesLabel;
        private TrackBar trackBar1;
        private FlowLayoutPanel bottomFlowLayoutPanel;
        private SplitContainer slicesSplitContainer;
        private RadioButton radioButtonXY;
        private RadioButton radioButtonYZ;
        private RadioButton radioButtonXZ;
    }
}
