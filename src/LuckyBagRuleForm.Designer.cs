namespace Torvoza.Eip
{
    partial class LuckyBagRuleForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LuckyBagRuleForm));
            this.txtLuckyBagRuleID = new DevExpress.XtraEditors.TextEdit();
            this.deDate = new DevExpress.XtraEditors.DateEdit();
            this.txtManual_ID = new DevExpress.XtraEditors.TextEdit();
            this.chkPosted = new DevExpress.XtraEditors.CheckEdit();
            this.btnFind = new DevExpress.XtraEditors.SimpleButton();
            this.LuckyBagRuleFilter1 = new Torvoza.Eip.LuckyBagRuleFilter();
            this.panelControl2 = new DevExpress.XtraEditors.PanelControl();
            this.panelControl3 = new DevExpress.XtraEditors.PanelControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.checkCancel = new DevExpress.XtraEditors.CheckEdit();
            this.dateLapseDate = new DevExpress.XtraEditors.DateEdit();
            this.label5 = new System.Windows.Forms.Label();
            this.dateTakeEffectDate = new DevExpress.XtraEditors.DateEdit();
            this.label4 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.txtRemark = new DevExpress.XtraEditors.MemoEdit();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnQuery = new DevExpress.XtraEditors.SimpleButton();
            this.reportControl1 = new Torvoza.Report.Core.ReportControl();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.btnAdd = new DevExpress.XtraEditors.SimpleButton();
            this.btnDelete = new DevExpress.XtraEditors.SimpleButton();
            this.dgLuckyGoods = new Torvoza.Controls.DevGridControl();
            this.gvLuckyGoods = new Torvoza.Controls.DevGridView();
            this.dgGoodsDetail = new Torvoza.Controls.DevGridControl();
            this.gvGoodsDetail = new Torvoza.Controls.DevGridView();
            this.xtraTabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).BeginInit();
            this.xtraTabControl1.SuspendLayout();
            this.xtraTabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuContext)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtLuckyBagRuleID.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deDate.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtManual_ID.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPosted.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).BeginInit();
            this.panelControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl3)).BeginInit();
            this.panelControl3.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkCancel.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateLapseDate.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateLapseDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateTakeEffectDate.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateTakeEffectDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRemark.Properties)).BeginInit();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgLuckyGoods)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvLuckyGoods)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgGoodsDetail)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvGoodsDetail)).BeginInit();
            this.SuspendLayout();
            // 
            // xtraTabPage2
            // 
            this.xtraTabPage2.Controls.Add(this.tableLayoutPanel2);
            this.xtraTabPage2.Controls.Add(this.panelControl3);
            this.xtraTabPage2.Size = new System.Drawing.Size(857, 433);
            // 
            // xtraTabControl1
            // 
            this.xtraTabControl1.Size = new System.Drawing.Size(863, 462);
            // 
            // xtraTabPage1
            // 
            this.xtraTabPage1.Controls.Add(this.reportControl1);
            this.xtraTabPage1.Controls.Add(this.LuckyBagRuleFilter1);
            this.xtraTabPage1.Controls.Add(this.panel1);
            this.xtraTabPage1.Size = new System.Drawing.Size(857, 433);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.Images.SetKeyName(0, "First");
            this.imageList1.Images.SetKeyName(1, "Previous");
            this.imageList1.Images.SetKeyName(2, "Next");
            this.imageList1.Images.SetKeyName(3, "Last");
            this.imageList1.Images.SetKeyName(4, "New");
            this.imageList1.Images.SetKeyName(5, "Modify");
            this.imageList1.Images.SetKeyName(6, "Delete");
            this.imageList1.Images.SetKeyName(7, "Save");
            this.imageList1.Images.SetKeyName(8, "Cancel");
            this.imageList1.Images.SetKeyName(9, "Find");
            this.imageList1.Images.SetKeyName(10, "Print");
            this.imageList1.Images.SetKeyName(11, "Post");
            this.imageList1.Images.SetKeyName(12, "Exit");
            this.imageList1.Images.SetKeyName(13, "GoodsSize");
            this.imageList1.Images.SetKeyName(14, "Info");
            this.imageList1.Images.SetKeyName(15, "Barcode");
            this.imageList1.Images.SetKeyName(16, "Copy");
            this.imageList1.Images.SetKeyName(17, "Export");
            this.imageList1.Images.SetKeyName(18, "Import");
            this.imageList1.Images.SetKeyName(19, "AssignSize");
            this.imageList1.Images.SetKeyName(20, "Disabled");
            this.imageList1.Images.SetKeyName(21, "Charge");
            // 
            // txtLuckyBagRuleID
            // 
            this.txtLuckyBagRuleID.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtLuckyBagRuleID.EnterMoveNextControl = true;
            this.txtLuckyBagRuleID.Location = new System.Drawing.Point(64, 3);
            this.txtLuckyBagRuleID.Name = "txtLuckyBagRuleID";
            this.txtLuckyBagRuleID.Properties.ReadOnly = true;
            this.txtLuckyBagRuleID.Size = new System.Drawing.Size(199, 20);
            this.txtLuckyBagRuleID.TabIndex = 0;
            // 
            // deDate
            // 
            this.deDate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.deDate.EditValue = null;
            this.deDate.EnterMoveNextControl = true;
            this.deDate.Location = new System.Drawing.Point(330, 3);
            this.deDate.Name = "deDate";
            this.deDate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.deDate.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.deDate.Size = new System.Drawing.Size(199, 20);
            this.deDate.TabIndex = 1;
            // 
            // txtManual_ID
            // 
            this.txtManual_ID.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtManual_ID.EnterMoveNextControl = true;
            this.txtManual_ID.Location = new System.Drawing.Point(596, 3);
            this.txtManual_ID.Name = "txtManual_ID";
            this.txtManual_ID.Size = new System.Drawing.Size(199, 20);
            this.txtManual_ID.TabIndex = 2;
            // 
            // chkPosted
            // 
            this.chkPosted.AutoSizeInLayoutControl = true;
            this.chkPosted.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkPosted.Location = new System.Drawing.Point(801, 3);
            this.chkPosted.Name = "chkPosted";
            this.chkPosted.Properties.Caption = "审核";
            this.chkPosted.Properties.ReadOnly = true;
            this.chkPosted.Size = new System.Drawing.Size(49, 22);
            this.chkPosted.TabIndex = 4;
            this.chkPosted.TabStop = false;
            // 
            // btnFind
            // 
            this.btnFind.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnFind.Location = new System.Drawing.Point(2, 2);
            this.btnFind.Name = "btnFind";
            this.btnFind.Size = new System.Drawing.Size(75, 26);
            this.btnFind.TabIndex = 42;
            this.btnFind.Text = "查找(&F)";
            this.btnFind.Click += new System.EventHandler(this.btnFind_Click);
            // 
            // LuckyBagRuleFilter1
            // 
            this.LuckyBagRuleFilter1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.LuckyBagRuleFilter1.dtFilter = null;
            this.LuckyBagRuleFilter1.EnableIXtraResizeableControlInterfaceProxy = false;
            this.LuckyBagRuleFilter1.FilterData = null;
            this.LuckyBagRuleFilter1.Location = new System.Drawing.Point(0, 278);
            this.LuckyBagRuleFilter1.ModuleID = null;
            this.LuckyBagRuleFilter1.Name = "LuckyBagRuleFilter1";
            this.LuckyBagRuleFilter1.Size = new System.Drawing.Size(857, 123);
            this.LuckyBagRuleFilter1.TabIndex = 46;
            this.LuckyBagRuleFilter1.UserID = null;
            // 
            // panelControl2
            // 
            this.panelControl2.Controls.Add(this.btnFind);
            this.panelControl2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControl2.Location = new System.Drawing.Point(2, 159);
            this.panelControl2.Name = "panelControl2";
            this.panelControl2.Size = new System.Drawing.Size(853, 30);
            this.panelControl2.TabIndex = 0;
            // 
            // panelControl3
            // 
            this.panelControl3.Controls.Add(this.tableLayoutPanel1);
            this.panelControl3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControl3.Location = new System.Drawing.Point(0, 0);
            this.panelControl3.Name = "panelControl3";
            this.panelControl3.Size = new System.Drawing.Size(857, 119);
            this.panelControl3.TabIndex = 0;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 7;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.checkCancel, 6, 1);
            this.tableLayoutPanel1.Controls.Add(this.dateLapseDate, 3, 2);
            this.tableLayoutPanel1.Controls.Add(this.label5, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.dateTakeEffectDate, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.label4, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.txtLuckyBagRuleID, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.deDate, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.txtManual_ID, 5, 0);
            this.tableLayoutPanel1.Controls.Add(this.chkPosted, 6, 0);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label2, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.label3, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this.label6, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.txtRemark, 1, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(2, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 29F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 58F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 19F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(853, 115);
            this.tableLayoutPanel1.TabIndex = 0;
            this.tableLayoutPanel1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tableLayoutPanel1_MouseUp);
            // 
            // checkCancel
            // 
            this.checkCancel.AutoSizeInLayoutControl = true;
            this.checkCancel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkCancel.Location = new System.Drawing.Point(801, 32);
            this.checkCancel.Name = "checkCancel";
            this.checkCancel.Properties.Caption = "取消";
            this.checkCancel.Properties.ReadOnly = true;
            this.checkCancel.Size = new System.Drawing.Size(49, 22);
            this.checkCancel.TabIndex = 57;
            this.checkCancel.TabStop = false;
            // 
            // dateLapseDate
            // 
            this.dateLapseDate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dateLapseDate.EditValue = null;
            this.dateLapseDate.EnterMoveNextControl = true;
            this.dateLapseDate.Location = new System.Drawing.Point(330, 90);
            this.dateLapseDate.Name = "dateLapseDate";
            this.dateLapseDate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dateLapseDate.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.dateLapseDate.Size = new System.Drawing.Size(199, 20);
            this.dateLapseDate.TabIndex = 56;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Dock = System.Windows.Forms.DockStyle.Right;
            this.label5.Location = new System.Drawing.Point(269, 87);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(55, 28);
            this.label5.TabIndex = 55;
            this.label5.Text = "失效日期";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // dateTakeEffectDate
            // 
            this.dateTakeEffectDate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dateTakeEffectDate.EditValue = null;
            this.dateTakeEffectDate.EnterMoveNextControl = true;
            this.dateTakeEffectDate.Location = new System.Drawing.Point(64, 90);
            this.dateTakeEffectDate.Name = "dateTakeEffectDate";
            this.dateTakeEffectDate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dateTakeEffectDate.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.dateTakeEffectDate.Size = new System.Drawing.Size(199, 20);
            this.dateTakeEffectDate.TabIndex = 54;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Dock = System.Windows.Forms.DockStyle.Right;
            this.label4.Location = new System.Drawing.Point(3, 87);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(55, 28);
            this.label4.TabIndex = 53;
            this.label4.Text = "生效日期";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Right;
            this.label1.Location = new System.Drawing.Point(27, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(31, 29);
            this.label1.TabIndex = 52;
            this.label1.Text = "单号";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = System.Windows.Forms.DockStyle.Right;
            this.label2.Location = new System.Drawing.Point(293, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(31, 29);
            this.label2.TabIndex = 52;
            this.label2.Text = "日期";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label3.Location = new System.Drawing.Point(535, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(55, 29);
            this.label3.TabIndex = 52;
            this.label3.Text = "手工单号";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label6.Location = new System.Drawing.Point(3, 29);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(55, 58);
            this.label6.TabIndex = 52;
            this.label6.Text = "备注";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtRemark
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.txtRemark, 5);
            this.txtRemark.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtRemark.EditValue = "";
            this.txtRemark.EnterMoveNextControl = true;
            this.txtRemark.Location = new System.Drawing.Point(64, 32);
            this.txtRemark.Name = "txtRemark";
            this.txtRemark.Size = new System.Drawing.Size(731, 52);
            this.txtRemark.TabIndex = 13;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnQuery);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 401);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(857, 32);
            this.panel1.TabIndex = 0;
            // 
            // btnQuery
            // 
            this.btnQuery.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnQuery.Image = ((System.Drawing.Image)(resources.GetObject("btnQuery.Image")));
            this.btnQuery.Location = new System.Drawing.Point(0, 0);
            this.btnQuery.Name = "btnQuery";
            this.btnQuery.Size = new System.Drawing.Size(75, 32);
            this.btnQuery.TabIndex = 0;
            this.btnQuery.Text = "查询(&Q)";
            this.btnQuery.Click += new System.EventHandler(this.btnQuery_Click);
            // 
            // reportControl1
            // 
            this.reportControl1.ColorIDFieldName = null;
            this.reportControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportControl1.EvenRowColor = System.Drawing.Color.Empty;
            this.reportControl1.FilterPopupMode = DevExpress.XtraGrid.Columns.FilterPopupMode.Default;
            this.reportControl1.HideRemoveColumn = true;
            this.reportControl1.Location = new System.Drawing.Point(0, 0);
            this.reportControl1.Name = "reportControl1";
            this.reportControl1.OddRowColor = System.Drawing.Color.Empty;
            this.reportControl1.ShowColumnChooser = true;
            this.reportControl1.Size = new System.Drawing.Size(857, 278);
            this.reportControl1.TabIndex = 1;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Controls.Add(this.panel2, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.dgLuckyGoods, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.dgGoodsDetail, 0, 1);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 119);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 33F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 54F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(857, 314);
            this.tableLayoutPanel2.TabIndex = 3;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.btnAdd);
            this.panel2.Controls.Add(this.btnDelete);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(365, 3);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(489, 27);
            this.panel2.TabIndex = 4;
            // 
            // btnAdd
            // 
            this.btnAdd.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnAdd.Image = ((System.Drawing.Image)(resources.GetObject("btnAdd.Image")));
            this.btnAdd.Location = new System.Drawing.Point(0, 0);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(59, 27);
            this.btnAdd.TabIndex = 7;
            this.btnAdd.Text = "添加";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Image = ((System.Drawing.Image)(resources.GetObject("btnDelete.Image")));
            this.btnDelete.Location = new System.Drawing.Point(65, 0);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(59, 27);
            this.btnDelete.TabIndex = 6;
            this.btnDelete.Text = "删除";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // dgLuckyGoods
            // 
            this.dgLuckyGoods.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgLuckyGoods.Location = new System.Drawing.Point(365, 36);
            this.dgLuckyGoods.MainView = this.gvLuckyGoods;
            this.dgLuckyGoods.Name = "dgLuckyGoods";
            this.dgLuckyGoods.Size = new System.Drawing.Size(489, 275);
            this.dgLuckyGoods.TabIndex = 6;
            this.dgLuckyGoods.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvLuckyGoods});
            this.dgLuckyGoods.DataSourceChanged += new System.EventHandler(this.dgLuckyGoods_DataSourceChanged);
            this.dgLuckyGoods.EditorKeyPress += new System.Windows.Forms.KeyPressEventHandler(this.gridControl1_EditorKeyPress);
            // 
            // gvLuckyGoods
            // 
            this.gvLuckyGoods.AllowAddRow = false;
            this.gvLuckyGoods.AllowDeleteRow = false;
            this.gvLuckyGoods.AllowSetEditColumnColor = true;
            this.gvLuckyGoods.DisplayZeros = false;
            this.gvLuckyGoods.GridControl = this.dgLuckyGoods;
            this.gvLuckyGoods.Name = "gvLuckyGoods";
            this.gvLuckyGoods.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.Click;
            this.gvLuckyGoods.OptionsSelection.InvertSelection = true;
            this.gvLuckyGoods.OptionsView.ShowFooter = true;
            this.gvLuckyGoods.OptionsView.ShowGroupPanel = false;
            this.gvLuckyGoods.ShowDeleteMessage = true;
            this.gvLuckyGoods.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dgLuckyGoods_KeyDown);
            this.gvLuckyGoods.ValidatingEditor += new DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventHandler(this.gvLuckyGoods_ValidatingEditor);
            this.gvLuckyGoods.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gvLuckyGoods_CellValueChanged);
            this.gvLuckyGoods.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.gridView1_KeyPress);
            // 
            // dgGoodsDetail
            // 
            this.dgGoodsDetail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgGoodsDetail.Location = new System.Drawing.Point(3, 36);
            this.dgGoodsDetail.MainView = this.gvGoodsDetail;
            this.dgGoodsDetail.Name = "dgGoodsDetail";
            this.dgGoodsDetail.Size = new System.Drawing.Size(356, 275);
            this.dgGoodsDetail.TabIndex = 3;
            this.dgGoodsDetail.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvGoodsDetail});
            this.dgGoodsDetail.DataSourceChanged += new System.EventHandler(this.dgGoodsDetail_DataSourceChanged);
            // 
            // gvGoodsDetail
            // 
            this.gvGoodsDetail.AllowAddRow = true;
            this.gvGoodsDetail.AllowDeleteRow = true;
            this.gvGoodsDetail.AllowSetEditColumnColor = true;
            this.gvGoodsDetail.DisplayZeros = false;
            this.gvGoodsDetail.GridControl = this.dgGoodsDetail;
            this.gvGoodsDetail.Name = "gvGoodsDetail";
            this.gvGoodsDetail.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.Click;
            this.gvGoodsDetail.OptionsCustomization.AllowSort = false;
            this.gvGoodsDetail.OptionsNavigation.AutoFocusNewRow = true;
            this.gvGoodsDetail.OptionsNavigation.EnterMoveNextColumn = true;
            this.gvGoodsDetail.OptionsSelection.InvertSelection = true;
            this.gvGoodsDetail.OptionsView.ShowFooter = true;
            this.gvGoodsDetail.OptionsView.ShowGroupPanel = false;
            this.gvGoodsDetail.ShowDeleteMessage = true;
            this.gvGoodsDetail.BeforeDeleteRow += new Torvoza.Controls.DevGridView.OnBeforeDeleteRowEventHander(this.gvGoodsDetail_BeforeDeleteRow);
            this.gvGoodsDetail.AfterDeleteRow += new Torvoza.Controls.DevGridView.OnAfterDeleteRowEventHander(this.gvGoodsDetail_AfterDeleteRow);
            this.gvGoodsDetail.InitNewRow += new DevExpress.XtraGrid.Views.Grid.InitNewRowEventHandler(this.gvGoodsDetail_InitNewRow);
            this.gvGoodsDetail.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gvGoodsDetail_FocusedRowChanged);
            this.gvGoodsDetail.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gvGoodsDetail_CellValueChanged);
            this.gvGoodsDetail.KeyDown += new System.Windows.Forms.KeyEventHandler(this.gvGoodsDetail_KeyDown);
            this.gvGoodsDetail.ValidatingEditor += new DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventHandler(this.gvGoodsDetail_ValidatingEditor);
            // 
            // LuckyBagRuleForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(863, 520);
            this.KeyPreview = true;
            this.Name = "LuckyBagRuleForm";
            this.Text = ModuleName;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.LuckyBagRuleForm_FormClosing);
            this.Load += new System.EventHandler(this.LuckyBagRuleForm_Load);
            this.xtraTabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).EndInit();
            this.xtraTabControl1.ResumeLayout(false);
            this.xtraTabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuContext)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtLuckyBagRuleID.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deDate.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtManual_ID.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPosted.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).EndInit();
            this.panelControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl3)).EndInit();
            this.panelControl3.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkCancel.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateLapseDate.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateLapseDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateTakeEffectDate.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateTakeEffectDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRemark.Properties)).EndInit();
            this.panel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgLuckyGoods)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvLuckyGoods)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgGoodsDetail)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvGoodsDetail)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.TextEdit txtLuckyBagRuleID;
        private DevExpress.XtraEditors.TextEdit txtManual_ID;
        private DevExpress.XtraEditors.DateEdit deDate;
        private DevExpress.XtraEditors.CheckEdit chkPosted;
        private DevExpress.XtraEditors.SimpleButton btnFind;
        private LuckyBagRuleFilter LuckyBagRuleFilter1;
        private DevExpress.XtraEditors.PanelControl panelControl2;
        private DevExpress.XtraEditors.PanelControl panelControl3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel panel1;
        private DevExpress.XtraEditors.SimpleButton btnQuery;
        private Torvoza.Report.Core.ReportControl reportControl1;
        private System.Windows.Forms.Label label6;
        private DevExpress.XtraEditors.MemoEdit txtRemark;
        private DevExpress.XtraEditors.DateEdit dateTakeEffectDate;
        private System.Windows.Forms.Label label4;
        private DevExpress.XtraEditors.CheckEdit checkCancel;
        private DevExpress.XtraEditors.DateEdit dateLapseDate;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Panel panel2;
        private DevExpress.XtraEditors.SimpleButton btnAdd;
        private DevExpress.XtraEditors.SimpleButton btnDelete;
        private Torvoza.Controls.DevGridControl dgLuckyGoods;
        private Torvoza.Controls.DevGridView gvLuckyGoods;
        private Torvoza.Controls.DevGridControl dgGoodsDetail;
        private Torvoza.Controls.DevGridView gvGoodsDetail;
    }
}
