/*
 * Edits lucky-bag rules: a header row (dates, remark, posted and cancel flags) with a left grid of
 * bag goods (the LUCKGOODS table) and a right grid of child goods (GOODDETAILTABLE), linked
 * through the child's LuckyBagGoods_No column. The list tab's reportControl1 decides which bill is
 * shown: a focus change calls ShowData, which loads that bill through
 * Agent.LuckyBagRule.SelectByID into the shared _DsMain that the header editors are bound to.
 * Toolbar handlers switch CurrentEditStatus through SetControlStatus, call the agent to save,
 * post, delete, cancel or copy, and then reload with ShowData. Focusing a bag row filters the
 * right grid to that bag's children, and the Excel import stages rows before merging them into
 * _DsMain. LuckyBagRuleForm_Load must run ToolbarSetting before anything touches _BarManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using Regent.Common;
using Torvoza.Eip;
using Torvoza.Eip.Controls;
using Torvoza.Controls;
using Torvoza.Common;
using Torvoza.Core;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraBars;
using System.Reflection;
using Torvoza.Eip.BillExchange;
using NPOI.SS.UserModel;

namespace Torvoza.Eip
{
    public partial class LuckyBagRuleForm : FormBillNormalEx
    {
        /// <summary>
        /// The open bill, with the header table (one row), LUCKGOODS and GOODDETAILTABLE. It is
        /// null until the first ShowData, which fills it with a copy of the agent's data set and
        /// binds the header editors to it. Later loads refill the same tables in place so those
        /// bindings stay valid. ToolbarNew_Click calls ShowData first when it is still null.
        /// </summary>
        private DataSet _DsMain = null;
        /// <summary>
        /// Module key used for toolbar access rights in ToolbarSetting and for the validator in
        /// ValidatorForSaveAndPost and Validator.ItemAddStar.
        /// </summary>
        const string ModuleID = "LuckyBagRule";
        /// <summary>
        /// Header table name. It is also the table passed to IsPosted, BillCheckIsPosed and the
        /// batch post check; several lines use the same literal "LuckyBagRule" directly.
        /// </summary>
        const string MAINTABLE = "LuckyBagRule";
        /// <summary>
        /// Child-goods table behind the right grid: each row carries LuckyBagGoods_No (the owning
        /// bag's Goods_No), Goods_No, Goods_Name and Quantity.
        /// </summary>
        const string GOODDETAILTABLE = "LuckyBagRuleGoodsList";
        /// <summary>
        /// Key column of the header table, bound to txtLuckyBagRuleID and used as the list's key
        /// field when new rows are appended.
        /// </summary>
        const string BILLID = "LuckyBagRuleID";
        const string BoxBillType = "LuckyBagRule";
        /// <summary>
        /// Bag-goods table behind the left grid, with Goods_No and Goods_Name. The editor handlers
        /// and the import keep each Goods_No to one row within the bill.
        /// </summary>
        const string LUCKGOODS = "LuckyBagRuleGoods";
        /// <summary>
        /// Shown as the window title (the designer sets Text to it) and written as the module name
        /// into every operate-log entry.
        /// </summary>
        const string ModuleName = "福袋规则设置";
        /// <summary>
        /// Recorded as the file name in most operate-log entries.
        /// </summary>
        const string FileName = "Torvoza.Eip.LuckyBagRule.dll";

        #region 查询报表
        /// <summary>
        /// Assembly name that FormBillNormalEx reads to locate the find report for this bill type.
        /// </summary>
        public override string FindReportDll
        {
            get { return "Torvoza.Fgs.DAL.LuckyBagRule"; }
        }

        /// <summary>
        /// Module identifier returned to the base form for the same find report.
        /// </summary>
        public override string FindReportModuleID
        {
            get { return "Torvoza.Fgs.DAL.LuckyBagRuleFind"; }
        }
        #endregion
        /// <summary>
        /// Drives the list tab: the constructors give it this form and reportControl1. Query fills
        /// the list from the filter, BillListAddNewRow appends a saved bill, and DropTempData runs
        /// when the form closes.
        /// </summary>
        BillListController billListController = new BillListController();
        /// <summary>
        /// Created in ToolbarSetting during Load. SetControlStatus, ShowData and ShowOperatInfo all
        /// dereference it, so none of them may run before Load.
        /// </summary>
        private ToolbarManager _BarManager = null;
        /// <summary>
        /// Language module passed to LanguageManager by GetCaption and to the validator.
        /// </summary>
        string LanguageModuleID = "FormLuckyBagRule";
        /// <summary>
        /// Holds the bag goods number a left-grid row had before its Goods_No cell was edited.
        /// gvGoodsDetail_ValidatingEditor sets it, and gvGoodsDetail_CellValueChanged reads it to
        /// drop the children of the bag being replaced. The initial text matters only if
        /// CellValueChanged fires without a validation first.
        /// </summary>
        string OLDGOODSNO = "oldGoodsNo";

        /// <summary>
        /// Constructor for opening the list. The FocusedRowChanged hook reloads the bill whenever
        /// the list focus moves. The toolbar handlers later read a "Select" column from the list
        /// data to find checked rows, which goes with IsAddSelectField being set.
        /// </summary>
        public LuckyBagRuleForm()
        {
            InitializeComponent();
            this.reportControl1.FocusedRowChanged += new Report.Core.ReportControl.FocusedRowChangedEvent(reportControl1_FocusedRowChanged);
            this.billListController.Bill = this;
            this.billListController.ReportControl = this.reportControl1;
            this.billListController.IsAddSelectField = true;
        }
        /// <summary>
        /// Constructor that opens a given bill. The extra Load handler is added after
        /// InitializeComponent has wired LuckyBagRuleForm_Load, so it runs second. Its
        /// ShowData(billID) and the switch to tab 1 therefore override the list-row load and tab 0
        /// chosen by the main Load handler.
        /// </summary>
        public LuckyBagRuleForm(string billID)
        {
            InitializeComponent();
            this.reportControl1.FocusedRowChanged += new Report.Core.ReportControl.FocusedRowChangedEvent(reportControl1_FocusedRowChanged);
            this.billListController.Bill = this;
            this.billListController.ReportControl = this.reportControl1;
            this.billListController.IsAddSelectField = true;
            this.Load += delegate { ShowData(billID); xtraTabControl1.SelectedTabPageIndex = 1; };
        }
        /// <summary>
        /// Passing an empty ID makes ShowData take the bill number from the "单号" cell of the
        /// focused list row.
        /// </summary>
        private void reportControl1_FocusedRowChanged(object sender, EventArgs e)
        {
            ShowData("");
        }
        /// <summary>
        /// Restores the user's saved layout for the list grid, then maps database field names to
        /// the Chinese column captions the list shows. Other handlers look bills up by the "单号"
        /// caption column.
        /// </summary>
        private void devGridControl1_DataSourceChanged(object sender, EventArgs e)
        {
            PropertisManager.GetGridViewPropertis(this.Name, GlobalObject.UserID, reportControl1.GridView, reportControl1.GridView.Name);
            Dictionary<string, string> dic = new Dictionary<string, string> {            
                { BILLID,"单号"},
                {"LuckyBagRule_Date","日期"},
                {"TakeEffectDate","生效日期"},
                {"LapseDate","失效日期"},
                {"Remark","备注"},
                {"Posted","审核标志"},
                {"PostedDate","审核日期"},
                {"PostUser","审核人"},
                {"Cancel","取消标志"},
                {"CancelDate","取消日期"},
                {"CancelUser","取消人"}
            };
            LanguageManager.GridViewSetCaption(reportControl1.GridView, "", dic, true);
        }
        /// <summary>
        /// Looks a text id up under this form's language module.
        /// </summary>
        private string GetCaption(string id)
        {
            return LanguageManager.GetLanguage(LanguageModuleID, id);
        }
        /// <summary>
        /// Builds the toolbar in a fixed order: base items, then the extra Copy, CancelBill and
        /// Import items, then click handlers, then rights. The CancelBill right is applied last so
        /// the dedicated "LuckyBagRuleCancel" right decides that button rather than the module-wide
        /// rights.
        /// </summary>
        private void ToolbarSetting()
        {
            //1.生成相应的工具栏以及右健菜单选项
            _BarManager = new ToolbarManager(this.barNavigation, this.imageList1, this.barStatus);
            _BarManager.InitToolbarBase2();
            _BarManager.InsertToolBarItem(ToolbarItems.Post, ToolbarItems.Copy);
            _BarManager.GetBarItem(ToolbarItems.Copy).Caption = "复制";
            // Index 14 is the key "Info" in the designer's image list.
            _BarManager.GetBarItem(ToolbarItems.Copy).ImageIndex = 14;
            _BarManager.InsertToolBarItem(ToolbarItems.Copy, ToolbarItems.CancelBill);
            _BarManager.GetBarItem(ToolbarItems.CancelBill).Caption = "取消";
            _BarManager.GetBarItem(ToolbarItems.CancelBill).Links[0].BeginGroup = true;
            _BarManager.InsertToolBarItem(ToolbarItems.Export, ToolbarItems.Import);
            _BarManager.GetBarItem(ToolbarItems.Import).Caption = "导入";
            _BarManager.GetBarItem(ToolbarItems.Import).Glyph = imageList1.Images["Import"];
            // BeginGroup on the first link draws a separator before the item.
            _BarManager.GetBarItem(ToolbarItems.Import).Links[0].BeginGroup = true;
            //2.添加工具事件
            this._BarManager.GetBarItem(ToolbarItems.Save).ItemClick += new ItemClickEventHandler(ToolbarSave_Click);
            this._BarManager.GetBarItem(ToolbarItems.New).ItemClick += new ItemClickEventHandler(ToolbarNew_Click);
            this._BarManager.GetBarItem(ToolbarItems.Modify).ItemClick += new ItemClickEventHandler(ToolbarModify_Click);
            this._BarManager.GetBarItem(ToolbarItems.Delete).ItemClick += new ItemClickEventHandler(ToolbarDelete_Click);
            this._BarManager.GetBarItem(ToolbarItems.Cancel).ItemClick += new ItemClickEventHandler(ToolbarCancel_Click);
            this._BarManager.GetBarItem(ToolbarItems.Post).ItemClick += new ItemClickEventHandler(ToolbarPost_Click);
            this._BarManager.GetBarItem(ToolbarItems.Copy).ItemClick += new ItemClickEventHandler(ToolbarCopy_Click);
            this._BarManager.GetBarItem(ToolbarItems.Import).ItemClick += new ItemClickEventHandler(ToolbarImport_Click);
            this._BarManager.GetBarItem(ToolbarItems.CancelBill).ItemClick += new ItemClickEventHandler(ToolbarCancelBill_Click);

            //3.权限相关
            AccessRightManager.SetAccessRight(this._BarManager, ModuleID);
            //4.其它 
            _BarManager.SetBarItemAccessRight(ToolbarItems.CancelBill, AccessRightManager.IsHaveRight("LuckyBagRuleCancel"));
        }
        private void InitContextMenu()
        {
            //暂时没有右健菜单。
        }
        #region 工具栏事件
        /// <summary>
        /// Discards the edit after confirmation. RejectChanges reverts every table in _DsMain to
        /// the state ShowData last accepted, the form returns to browse mode, and the bill of the
        /// focused list row is reloaded.
        /// </summary>
        private void ToolbarCancel_Click(object sender, ItemClickEventArgs e)
        {

            if (XtraMessageBox.Show("数据未保存，是否撤消？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                //结束编辑性状态
                _DsMain.RejectChanges();
                this.CurrentEditStatus = EditStatus.FormFocus;
                SetControlStatus(this.CurrentEditStatus);

                reportControl1_FocusedRowChanged(null, null);
            }
        }

        /// <summary>
        /// Marks the bill shown in the header as cancelled. When more than one list row is checked
        /// it refuses, so at most one bill is cancelled per click. The button is enabled only for
        /// posted, not-yet-cancelled bills (see the end of ShowData).
        /// </summary>
        private void ToolbarCancelBill_Click(object sender, ItemClickEventArgs e)
        {
            string BillID = txtLuckyBagRuleID.Text.Trim();
            // Commits any pending cell edit in the list so the "Select" check state read below is
            // current.
            reportControl1.GridView.PostEditor();//工具栏执行取消操作会提示允许删除行的报错
            reportControl1.GridView.UpdateCurrentRow();
            DataTable dtMain = reportControl1.DataSource;
            DataTable dtSelect = GenericCommon.GetDataTableSelectData(dtMain, "Select");
            if (GenericCommon.IsHasRow(dtSelect) && dtSelect.Rows.Count > 1)
            {
                BusinessCommon.ShowMessage("不允许批量取消多行", "");
                return;
            }
            if (XtraMessageBox.Show("请确认是否把该福袋单设为取消", "询问", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // The cancel goes to the bill number in the header box, not to the checked row.
                // With an empty box nothing is cancelled and only the reload below runs.
                if (!string.IsNullOrWhiteSpace(txtLuckyBagRuleID.Text))
                {
                    Agent.LuckyBagRule.Cancel(txtLuckyBagRuleID.Text, GlobalObject.UserID);
                    ShowData(txtLuckyBagRuleID.Text.Trim());
                    BusinessCommon.RecordOperateLogData((short)0, "", ModuleName, "取消福袋", (txtLuckyBagRuleID.Text), "");
                }
            }
            // Reloads from the focused list row whether or not the user confirmed.
            ShowData("");
        }

        /// <summary>
        /// Saves a copy of the open bill as a new bill with posting and cancelling cleared. Only
        /// the operator who made the bill may copy it; a blank Operator is also accepted.
        /// </summary>
        private void ToolbarCopy_Click(object sender, ItemClickEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtLuckyBagRuleID.Text))
            {
                BusinessCommon.ShowMessage("请选择需要复制的单据!", "提示");
                return;
            }
            // Example: Operator "001" with current user "002" is refused, Operator "001" with user
            // "001" passes, and an empty Operator passes.
            if (_DsMain != null && _DsMain.Tables[0].Rows.Count > 0 && ConvertService.ConvertToString(_DsMain.Tables[0].Rows[0]["Operator"]).Trim() != GlobalObject.UserID && ConvertService.ConvertToString(_DsMain.Tables[0].Rows[0]["Operator"]).Trim() != "")
            {
                Regent.Common.Utility.ShowMessage("不能复制非当前用户制作的单!", "提示");
                return;
            }
            if (XtraMessageBox.Show("请确认是否复制当前单据？", "询问", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // The copy keeps all child and bag rows; only the header's post and cancel fields
                // are reset, so the new bill starts unposted and active.
                DataSet dsCopy = _DsMain.Copy();
                dsCopy.Tables["LuckyBagRule"].Rows[0]["PostedDate"] = DBNull.Value;
                dsCopy.Tables["LuckyBagRule"].Rows[0]["Posted"] = false;
                dsCopy.Tables["LuckyBagRule"].Rows[0]["PostUser"] = DBNull.Value;
                dsCopy.Tables["LuckyBagRule"].Rows[0]["CancelDate"] = DBNull.Value;
                dsCopy.Tables["LuckyBagRule"].Rows[0]["Cancel"] = false;
                dsCopy.Tables["LuckyBagRule"].Rows[0]["CancelUser"] = DBNull.Value;
                string ID = "";
                // Goes through the same agent Save as ToolbarSave_Click with the flag false and
                // the source bill number. The returned ID is the new bill's number.
                ID = Agent.LuckyBagRule.Save(dsCopy, false, this.txtLuckyBagRuleID.Text, GlobalObject.UserID);
                BusinessCommon.RecordOperateLogData((short)0, "", ModuleName, "复制", (this.txtLuckyBagRuleID.Text), "");
                //单据变更，刷新查询列表
                DataTable dtMain = billListController.BillListAddNewRow(this.DataSource, ID, BILLID,
                                          new string[] { "单号", "审核", "取消" },
                                          new object[] { ID, 0, 0 });
                if (dtMain != null) this.DataSource = dtMain;
                // If the user agrees, switches to the edit tab and focuses the new list row, which
                // through FocusedRowChanged loads the copy.
                if (XtraMessageBox.Show(string.Format("生成单据[{0}],是否定位该单？", ID), "询问", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    xtraTabControl1.SelectedTabPageIndex = 1;
                    if (reportControl1.GridView.Columns["单号"] != null)
                        BusinessCommon.SetGirdViewFocusRow(reportControl1.GridView, "单号", ID);
                }
            }
        }

        /// <summary>
        /// Posts bills. With more than one checked list row it posts them in a batch. Otherwise it
        /// posts the single checked row, or the header's bill if none is checked, after running the
        /// save-and-post validator.
        /// </summary>
        private void ToolbarPost_Click(object sender, ItemClickEventArgs e)
        {
            string BillID = txtLuckyBagRuleID.Text.Trim();

            reportControl1.GridView.PostEditor();//工具栏执行审核操作会提示允许删除行的报错
            reportControl1.GridView.UpdateCurrentRow();
            DataTable dtMain = reportControl1.DataSource;
            DataTable dtSelect = GenericCommon.GetDataTableSelectData(dtMain, "Select");
            if (GenericCommon.IsHasRow(dtSelect) && dtSelect.Rows.Count > 1)
            {
                #region 批量审核
                if (XtraMessageBox.Show(LanguageManager.GetLanguage("", "", "请确定是否批量审核"), LanguageManager.GetLanguage("Common", "Message"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    FormWaiting frmWait = null;
                    try
                    {
                        frmWait = new FormWaiting();
                        frmWait.Show();
                        frmWait.Refresh();
                        frmWait.ProgressBarLength = dtSelect.Rows.Count;

                        bool blnPublishSucess = false;

                        // Remembered because btnQuery_Click below re-queries the list, and focus
                        // is restored to the same row handle afterwards.
                        int showFocusdIndex = reportControl1.GridView.FocusedRowHandle;

                        DataTable dtError = new DataTable();
                        dtError.Columns.Add("ID", typeof(string));

                        foreach (DataRow row in dtSelect.Rows)
                        {

                            BillID = ConvertService.ConvertToString(row["单号"]);
                            DateTime billDate = ConvertService.ConvertToDateTime(row["日期"]);

                            // A bill that is already posted is counted as a failure and listed
                            // later, not posted again.
                            if (Agent.Generic.IsPosted(MAINTABLE, BILLID, BillID.Trim()))
                            {
                                DataRow dr = dtError.NewRow();
                                dr["ID"] = BillID;
                                dtError.Rows.Add(dr);
                                frmWait.SetProgressValue();
                            }
                            else
                            {
                                string err;
                                // A false result with a non-empty error lists the bill as failed
                                // and skips it. A false result with an empty error falls through
                                // and the bill is still posted.
                                if (!BusinessControlComm.OpenMultiplePostOperatForm(MAINTABLE, BillID, out err))
                                {
                                    if (!string.IsNullOrEmpty(err))
                                    {
                                        DataRow dr = dtError.NewRow();
                                        dr["ID"] = BillID;
                                        dtError.Rows.Add(dr);
                                        frmWait.SetProgressValue();
                                        continue;
                                    }
                                }
                                Agent.LuckyBagRule.Post(BillID, GlobalObject.UserID);
                                BusinessCommon.RecordOperateLogData((short)0, FileName, ModuleName, "审核", BillID, "");
                                blnPublishSucess = true;
                                frmWait.SetProgressValue();
                            }
                        }

                        // Failures are shown in a grid whose single ID column is captioned 单号.
                        if (GenericCommon.IsHasRow(dtError))
                        {
                            GridViewerForm gridViewerForm = new GridViewerForm(dtError);

                            gridViewerForm.Text = LanguageManager.GetLanguage("", "", "审核失败列表");
                            //各字段所对应的标题
                            gridViewerForm.FieldCaptionListStrings = "单号";
                            //各字段在数据集中名称
                            gridViewerForm.FieldListStrings = "ID";
                            gridViewerForm.ShowDialog();
                        }

                        // The list is re-queried only if at least one bill was posted in this
                        // batch.
                        if (blnPublishSucess)
                        {
                            XtraMessageBox.Show("批量审核成功!", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            this.btnQuery_Click(null, null);
                            reportControl1.GridView.FocusedRowHandle = showFocusdIndex;
                        }
                    }
                    finally
                    {
                        // The wait window is closed even when a post throws.
                        if (frmWait != null)
                        {
                            frmWait.Close();
                        }
                    }
                }
                #endregion
            }
            else
            {
                if (XtraMessageBox.Show(LanguageManager.GetLanguage("", "PleaseConfirmIsPosted", "是否确认审核？"), LanguageManager.GetLanguage("Common", "Message", ""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    // Exactly one checked row overrides the header's number; with no checked rows
                    // the bill shown in the header is posted.
                    if (dtSelect.Rows.Count == 1)
                    {
                        BillID = ConvertService.ConvertToString(dtSelect.Rows[0]["单号"]);
                    }
                    //提交验证
                    if (!ValidatorForSaveAndPost(ValidatorType.SavePost, BillID))
                    {
                        return;
                    }

                    // Posts and reloads that bill so the posted flag and status bar update before
                    // the log entry is written.
                    Agent.LuckyBagRule.Post(BillID, GlobalObject.UserID);
                    ShowData(BillID);
                    //记录日志
                    BusinessCommon.RecordOperateLogData((short)0, FileName, ModuleName, "审核", BillID, "");
                }
            }

            // Final reload from the focused list row, run whether or not anything was posted.
            ShowData("");
        }

        /// <summary>
        /// Saves the open bill. Dates are checked first, then pending grid edits are committed,
        /// incomplete child rows are dropped and at least one child row is required. After the
        /// field and validator checks, the data set is accepted and sent to the agent. New bills
        /// are added to the list, the form returns to browse mode and the bill is reloaded.
        /// </summary>
        private void ToolbarSave_Click(object sender, ItemClickEventArgs e)
        {

            // Both editors are bound to header columns, and an empty text means no date was
            // picked.
            if (dateLapseDate.Text=="" || dateTakeEffectDate.Text=="")
            {
                BusinessCommon.ShowMessage("生效日期或失效日期不能为空！！！", "");
                return;
            }
            // An empty date editor reads as DateTime.MinValue, so the emptiness check runs first
            // and this order comparison only compares real dates when both are filled.
            if (dateLapseDate.DateTime < dateTakeEffectDate.DateTime)
            {
                BusinessCommon.ShowMessage("生效日期不能大于失效日期！！！", "");
                return;
            }
            ///把为空的行删除
            gvLuckyGoods.PostEditor();
            BindingContext[_DsMain.Tables[GOODDETAILTABLE]].EndCurrentEdit();

            // ISNULL treats a missing quantity as 0. Example: a row with Quantity null or 0 is
            // deleted, and so is a row with Quantity 2 and an empty Goods_No, while Quantity 1
            // with Goods_No "A1" is kept.
            DataRow[] rows = _DsMain.Tables[GOODDETAILTABLE].Select("ISNULL(Quantity,0) < 1 or ISNULL(Goods_No,'') =''");
            foreach (DataRow row in rows) row.Delete();

            gvGoodsDetail.PostEditor();
            BindingContext[_DsMain.Tables["LuckyBagRule"]].EndCurrentEdit();

            // Select() without a filter returns only current rows, so the rows just deleted are
            // not counted.
            if (_DsMain.Tables[GOODDETAILTABLE].Select().Length < 1)
            {
                BusinessCommon.ShowMessage("请录入货品明细！！！", "");
                return;
            }
            //保存数据前做检查

            if (!CheckBeforeSave())
            {
                return;
            }

            DataRow dr = _DsMain.Tables["LuckyBagRule"].Rows[0];
            bool isAdd = false;//保存的时候传递参数用。
            // The flag passed to Save is true only when editing an existing bill (Update status);
            // a new bill passes false.
            if (this.CurrentEditStatus == EditStatus.Update)
            {
                isAdd = true;
            }

            // AcceptChanges removes the deleted rows and marks all rows unchanged before the agent
            // receives the data set. A later RejectChanges therefore cannot bring back what was
            // purged here.
            _DsMain.AcceptChanges();

            //取得保存信息并保存		
            string ID = "";
            try
            {
                ID = Agent.LuckyBagRule.Save(_DsMain, isAdd, txtLuckyBagRuleID.Text, GlobalObject.UserID);
                // "新增状态" is the text ToolbarNew_Click puts in the number box. It is replaced by
                // the number the agent returns so that ShowData below reloads the saved bill.
                if (txtLuckyBagRuleID.Text.Trim() == "新增状态")
                {
                    txtLuckyBagRuleID.Text = ID;
                }
            }
            catch (Exception exp)
            {
                // On failure the error is shown and the method returns with the form still in its
                // edit status.
                ExceptionHelper.ShowMessage(BusinessCommon.GetExceptionMessage(exp.Message), LanguageManager.GetLanguage("", "", "错误"), exp.ToString());
                return;
            }

            // Only a new bill needs a row appended to the list, carrying its number, date and
            // posted flag, and is then focused there.
            if (this.CurrentEditStatus == EditStatus.EditNew)
            {
                //单据变更，刷新查询列表
                DataTable dtMain = billListController.BillListAddNewRow(this.DataSource, ID, BILLID,
                    new string[] { "单号", "日期", "审核" },
                    new object[] { ID, this.deDate.DateTime, chkPosted.Checked });
                if (dtMain != null) this.DataSource = dtMain;
                if (reportControl1.GridView.Columns["单号"] != null)
                    BusinessCommon.SetGirdViewFocusRow(reportControl1.GridView, "单号", ID);
            }

            // Back to browse mode: the header editors and grids become read-only, and the list and
            // Find button become usable again.
            this.CurrentEditStatus = EditStatus.FormFocus;
            SetControlStatus(this.CurrentEditStatus);

            if (isAdd)//保存后刷新相应的控制信息
            {
                ShowOperatInfo();
            }

            // Reload so that server-assigned fields such as the operator and dates are shown.
            ShowData(txtLuckyBagRuleID.Text); //保存后再查询以获取最新的数据

            BusinessCommon.RecordOperateLogData((short)0, FileName, ModuleName, "保存", (txtLuckyBagRuleID.Text.Trim()), "");
        }

        /// <summary>
        /// Deletes bills. With several checked rows it deletes each one that is not posted and
        /// skips posted ones without notice, then re-queries the list. For a single bill it checks
        /// the posted state first and stops if the check fails.
        /// </summary>
        private void ToolbarDelete_Click(object sender, ItemClickEventArgs e)
        {
            string BillID = txtLuckyBagRuleID.Text.Trim();

            reportControl1.GridView.PostEditor();//工具栏执行删除操作会提示允许删除行的报错
            reportControl1.GridView.UpdateCurrentRow();
            DataTable dtMain = reportControl1.DataSource;
            DataTable dtSelect = GenericCommon.GetDataTableSelectData(dtMain, "Select");
            if (GenericCommon.IsHasRow(dtSelect) && dtSelect.Rows.Count > 1)
            {
                #region 批量删除

                if (XtraMessageBox.Show("请确认是否批量删除", LanguageManager.GetLanguage("Common", "Message"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    FormWaiting frmWait = null;
                    try
                    {
                        frmWait = new FormWaiting();
                        frmWait.Show();
                        frmWait.Refresh();
                        frmWait.ProgressBarLength = dtSelect.Rows.Count;
                        int showFocusdIndex = reportControl1.GridView.FocusedRowHandle;
                        foreach (DataRow row in dtSelect.Rows)
                        {
                            BillID = ConvertService.ConvertToString(row["单号"]);

                            // Posted bills are left in place; the progress bar still advances for
                            // them.
                            if (!Agent.Generic.IsPosted(MAINTABLE, BILLID, BillID.Trim()))
                            {
                                Agent.LuckyBagRule.DeleteByID(BillID.Trim(), GlobalObject.UserID);
                                //记录日志
                                BusinessCommon.RecordOperateLogData((short)0, FileName, ModuleName, "删除", BillID.Trim(), "");
                                // Removes the bill's row from the list grid right away, before the
                                // re-query that follows the loop.
                                BusinessCommon.DeleteListRow(reportControl1.GridView, "单号", BillID);
                            }
                            frmWait.SetProgressValue();
                        }

                        XtraMessageBox.Show("批量删除成功!", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        this.btnQuery_Click(null, null);
                        reportControl1.GridView.FocusedRowHandle = showFocusdIndex;
                    }
                    finally
                    {
                        if (frmWait != null)
                        {
                            frmWait.Close();
                        }
                    }
                }
                #endregion

            }
            else
            {
                if (XtraMessageBox.Show(LanguageManager.GetLanguage("", "PleaseConfirmIsDelete", "请确认是否删除？"), LanguageManager.GetLanguage("Common", "Message"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    if (dtSelect.Rows.Count == 1)
                    {
                        BillID = ConvertService.ConvertToString(dtSelect.Rows[0]["单号"]);
                    }
                    // BillCheckIsPosed returns false when the bill may not be deleted, and nothing
                    // is logged or deleted then.
                    if (!BusinessCommon.BillCheckIsPosed(MAINTABLE, BILLID, BillID, false))
                    {
                        return;
                    }
                    BusinessCommon.RecordOperateLogData((short)0, FileName, ModuleName, "删除", BillID, "");
                    Agent.LuckyBagRule.DeleteByID(BillID, GlobalObject.UserID);

                    BusinessCommon.DeleteListRow(reportControl1.GridView, "单号", BillID);
                }
            }
            ShowData("");
        }

        /// <summary>
        /// Starts a new bill. _DsMain must exist before its tables can be cleared, so ShowData("")
        /// creates it on first use. The header table gets a single fresh row with default flags and
        /// the server's date, and both detail tables are emptied.
        /// </summary>
        private void ToolbarNew_Click(object sender, ItemClickEventArgs e)
        {
            if (_DsMain == null)
            {
                ShowData("");
            }
            this.CurrentEditStatus = EditStatus.EditNew;
            this.SetControlStatus(this.CurrentEditStatus);
            xtraTabControl1.SelectedTabPageIndex = 1;
            // Clearing the existing rows first keeps Rows[0], which the bindings and Save read, as
            // the new row.
            _DsMain.Tables[MAINTABLE].Rows.Clear();
            DataRow dr = _DsMain.Tables[MAINTABLE].NewRow();
            _DsMain.Tables[MAINTABLE].Rows.Add(dr);
            _DsMain.Tables[GOODDETAILTABLE].Clear();
            //清除福袋明细
            _DsMain.Tables[LUCKGOODS].Clear();
            dr["Operator"] = GlobalObject.UserID;
            dr["Cancel"] = false;
            dr["Posted"] = false;
            //默认制单日期为当前日期
            dr["LuckyBagRule_Date"] = Agent.Generic.GetServerDate().Date;
            txtManual_ID.Focus();
            // Gives the left grid an empty row so the user can type the first bag number at once.
            gvGoodsDetail.NewRow();
            ShowOperatInfo();
            // Placeholder text that ToolbarSave_Click checks for to swap in the returned number.
            // It also makes the number box non-empty, which ToolbarImport_Click requires.
            txtLuckyBagRuleID.Text = "新增状态";
            BusinessCommon.RecordOperateLogData((short)0, FileName, ModuleName, "新增", txtLuckyBagRuleID.Text.Trim(), "");
        }

        /// <summary>
        /// Enters edit mode for an existing bill. BillCheckIsPosed stops the edit when it returns
        /// false. The modifier is then stamped with the current user if the header has a
        /// ModifyOperator column.
        /// </summary>
        private void ToolbarModify_Click(object sender, ItemClickEventArgs e)
        {
            if (!BusinessCommon.BillCheckIsPosed("LuckyBagRule", "LuckyBagRuleID", this.txtLuckyBagRuleID.Text, false))
            {
                return;
            }

            this.CurrentEditStatus = EditStatus.Update;
            this.SetControlStatus(this.CurrentEditStatus);
            xtraTabControl1.SelectedTabPageIndex = 1;
            txtManual_ID.Focus();

            //更新数据中的修改人。
            if (this._DsMain != null && this._DsMain.Tables["LuckyBagRule"].Rows.Count > 0)
            {
                if (this._DsMain.Tables["LuckyBagRule"].Columns.Contains("ModifyOperator"))
                    this._DsMain.Tables["LuckyBagRule"].Rows[0]["ModifyOperator"] = GlobalObject.UserID;
            }

            ShowOperatInfo();
            BusinessCommon.RecordOperateLogData((short)0, FileName, ModuleName, "修改", (txtLuckyBagRuleID.Text.Trim()), "");
        }
        #endregion
        /// <summary>
        /// 验证
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private bool ValidatorForSaveAndPost(ValidatorType type, string billID)
        {
            //准备验证参数
            ValidatorParameters validatorParameters = new ValidatorParameters();
            validatorParameters.ModuleID = ModuleID;
            validatorParameters.Form = this;
            validatorParameters.DsMain = _DsMain;

            validatorParameters.LanguageModuleID = LanguageModuleID;
            // The validator gets the date editor's name so it can check that the bill date is
            // allowed.
            validatorParameters.BillDateControlName = deDate.Name;//作用：检查单据日期是否合法用
            //保存或者审核
            validatorParameters.ValidatorType = type;
            validatorParameters.BillIDField = BILLID;
            //ID为空时取当前窗体字段值
            validatorParameters.BillID = string.IsNullOrWhiteSpace(billID) ? this.txtLuckyBagRuleID.Text : billID;
            validatorParameters.MainTable = MAINTABLE;
            validatorParameters.IsJzModify = false;

            validatorParameters.CurrentEditStatus = CurrentEditStatus;
            switch (type)
            {
                case ValidatorType.SavePost:
                    break;
                case ValidatorType.Save:
                    break;
            }
            //验证
            if (!Validator.ValidateForSave(validatorParameters, _DsMain.Tables[MAINTABLE]))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 验证
        /// 保存前检查必录字段是否录入
        /// </summary>
        /// <returns></returns>
        private bool CheckBeforeSave()
        {
            //必录栏位验证
            if (!GenericCommon.ValidatControls(tableLayoutPanel1.Controls))
            {
                return false;
            }
            return ValidatorForSaveAndPost(ValidatorType.Save, "");
        }
        /// <summary>
        /// 设置控件的编辑状态
        /// </summary>
        /// <param name="currentEditStatus"></param>
        private void SetControlStatus(EditStatus currentEditStatus)
        {
            switch (currentEditStatus)
            {
                //浏览状态
                case EditStatus.FormFocus:
                    SetControlStatus(false);
                    break;
                //编辑状态
                case EditStatus.Update:
                    SetControlStatus(true);
                    deDate.Properties.ReadOnly = !AccessRightManager.IsHaveRight("AllowEditBillBuildDate");
                    break;
                //增加状态
                case EditStatus.EditNew:
                    SetControlStatus(true);
                    deDate.Properties.ReadOnly = !AccessRightManager.IsHaveRight("AllowEditBillBuildDate");
                    break;
            }
            _BarManager.SetBarItemStatus(currentEditStatus);
        }
        /// <summary>
        /// 设置指定条件的控件正常使用或禁用
        /// </summary>
        /// <param name="edit">true 正常使用 false or null 禁用</param>
        private void SetControlStatus(bool edit)
        {
            //可查询状态得控件列表（新增编辑时不可用的）
            Control[] controls = {
                chkPosted,
                this.dgGoodsDetail,panel2,
                reportControl1,btnFind,txtLuckyBagRuleID,
                this.LuckyBagRuleFilter1,checkCancel,
                dgLuckyGoods, tableLayoutPanel2
                
            };

            // The array is passed to the generic helper alongside the header panel's controls; the
            // explicit settings below then decide those controls' final state.
            GenericCommon.SetControlStatus(tableLayoutPanel1.Controls, edit, controls);
            gvGoodsDetail.OptionsBehavior.Editable = edit;
            gvLuckyGoods.OptionsBehavior.Editable = edit;
            btnAdd.Enabled = edit;
            btnDelete.Enabled = edit;
            gvGoodsDetail.OptionsBehavior.Editable = edit;
            reportControl1.Enabled = !edit;
            btnFind.Enabled = !edit;
            // Import stays disabled outside edit mode because it only changes _DsMain in memory
            // and relies on a later save.
            _BarManager.GetBarItem(ToolbarItems.Import).Enabled = edit;
        }

        /// <summary>
        /// Refreshes the status bar and toolbar from the header table of the open bill and the
        /// current edit status.
        /// </summary>
        private void ShowOperatInfo()
        {
            this.BillShowOperatInfo(_BarManager, this._DsMain.Tables[MAINTABLE], this.CurrentEditStatus);
        }
        /// <summary>
        /// 将数据绑定到相应的控件
        /// </summary>
        private void SetDataBinding()
        {
            DataTable dtMain = _DsMain.Tables["LuckyBagRule"];
            txtLuckyBagRuleID.DataBindings.Add("EditValue", dtMain, BILLID);
            deDate.DataBindings.Add("EditValue", dtMain, "LuckyBagRule_Date");
            txtManual_ID.DataBindings.Add("EditValue", dtMain, "Manual_ID");
            txtRemark.DataBindings.Add("EditValue", dtMain, "Remark");
            chkPosted.DataBindings.Add("EditValue", dtMain, "Posted");
            checkCancel.DataBindings.Add("EditValue", dtMain, "Cancel");
            dateTakeEffectDate.DataBindings.Add("EditValue", dtMain, "TakeEffectDate");
            dateLapseDate.DataBindings.Add("EditValue", dtMain, "LapseDate");
        }
        /// <summary>
        /// 显示数据
        /// </summary>
        /// <param name="ID"></param>
        public void ShowData(string ID)
        {
            string whereString = "";
            if (!string.IsNullOrEmpty(ID))
            {
                whereString = ID;
            }
            else
            {
                // With no ID and an empty list, whereString stays empty and that empty value is
                // what SelectByID receives.
                if (reportControl1.GridView.RowCount > 0)
                {
                    whereString = ConvertService.ConvertToString(reportControl1.GridView.GetFocusedRowCellValue("单号"));
                }
            }

            #region 获取数据
            DataSet dsMain = Agent.LuckyBagRule.SelectByID(whereString);
            if (_DsMain == null || _DsMain.Tables["LuckyBagRule"] == null)
            {
                _DsMain = dsMain.Copy();
                SetDataBinding();//绑定
            }
            else
            {
                if (dsMain.Tables["LuckyBagRule"].Rows.Count > 0)
                {
                    if (_DsMain.Tables["LuckyBagRule"].Rows.Count == 0)
                    {
                        DataRow newRow = _DsMain.Tables["LuckyBagRule"].NewRow();
                        _DsMain.Tables["LuckyBagRule"].Rows.Add(newRow);
                    }

                    // Copies values into the already bound row instead of replacing the row, so
                    // the header editors show the new bill without rebinding.
                    GenericCommon.CopyDataRow(_DsMain.Tables["LuckyBagRule"].Rows[0], dsMain.Tables["LuckyBagRule"].Rows[0]);
                }
                else
                {
                    _DsMain.Tables["LuckyBagRule"].Rows.Clear();
                }
            }
            ShowOperatInfo();

            //福袋明细

            _DsMain.Tables[LUCKGOODS].Clear();
            // Clear then Merge refills the same table object. Reassigning DataSource raises
            // DataSourceChanged, which reapplies captions and column settings.
            _DsMain.Tables[LUCKGOODS].Merge(dsMain.Tables[LUCKGOODS]);
            dgGoodsDetail.DataSource = _DsMain.Tables[LUCKGOODS];
            //子商品明细            
            _DsMain.Tables[GOODDETAILTABLE].Clear();
            _DsMain.Tables[GOODDETAILTABLE].Merge(dsMain.Tables[GOODDETAILTABLE]);
            dgLuckyGoods.DataSource = _DsMain.Tables[GOODDETAILTABLE];

            // Example: posted and not cancelled enables Cancel; not posted, or posted and already
            // cancelled, disables it. The check boxes read the header row just copied.
            _BarManager.SetBarItemEnable(ToolbarItems.CancelBill, chkPosted.Checked && !checkCancel.Checked);

            // Marks the loaded rows unchanged so that ToolbarCancel_Click's RejectChanges reverts
            // to exactly this state.
            _DsMain.AcceptChanges();
            #endregion
        }
        #region UI事件
        private void gvGoodsDetail_DoubleClick(object sender, EventArgs e)
        {
            if (dgGoodsDetail.DataSource == null)
            {
            }
        }

        /// <summary>
        /// Enter on an empty bag-number cell of the left grid opens the goods picker. The public
        /// method is found by name on the grid's form, which is this form, so
        /// EnterToGetGoodsListIDNew runs. Enter on that column is always marked handled, so with a
        /// value already present it does nothing further.
        /// </summary>
        private void gvGoodsDetail_KeyDown(object sender, KeyEventArgs e)
        {
            Form form = gvGoodsDetail.GridControl.FindForm();
            MethodInfo methodInfo = null;
            if (e.KeyCode == Keys.Return)
            {
                if (gvGoodsDetail.FocusedRowHandle < 0)
                {
                    return;
                }
                if (gvGoodsDetail.FocusedColumn == null)
                {
                    return;
                }

                // Both spellings of the field name are accepted.
                if (gvGoodsDetail.FocusedColumn.FieldName == "Goods_no" || gvGoodsDetail.FocusedColumn.FieldName == "Goods_No")
                {
                    e.Handled = true;
                    // Both the editor's pending value and the stored cell must be empty, so Enter
                    // after typing a number does not open the picker.
                    if ((ConvertService.ConvertToString(gvGoodsDetail.EditingValue)) == "" && (ConvertService.ConvertToString(gvGoodsDetail.FocusedValue)) == "")
                    {
                        gvGoodsDetail.HideEditor();
                        methodInfo = form.GetType().GetMethod("EnterToGetGoodsListIDNew");
                        if (methodInfo != null)
                        {
                            methodInfo.Invoke(form, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps at least one row in the left grid after a delete, so there is always a line to
        /// type a bag number into. Returning true accepts the deletion.
        /// </summary>
        private bool gvGoodsDetail_AfterDeleteRow(int rowHandle)
        {
            //删除一行之后，若没有行则增加一行
            if (gvGoodsDetail.RowCount == 0)
                gvGoodsDetail.NewRow();
            return true;
        }

        /// <summary>
        /// Checks an edited bag number before it is stored. It first remembers the row's current
        /// number in OLDGOODSNO for gvGoodsDetail_CellValueChanged. It then converts full-width
        /// characters to half-width and rejects a number that already exists in the bag table by
        /// showing a message and hiding the editor.
        /// </summary>
        private void gvGoodsDetail_ValidatingEditor(object sender, BaseContainerValidateEditorEventArgs e)
        {
            if (!GenericCommon.GridViewIsCellModified(gvGoodsDetail))
            {
                return;
            }

            DataRow currowDataRow = gvGoodsDetail.GetDataRow(gvGoodsDetail.FocusedRowHandle);
            if (gvGoodsDetail.FocusedColumn.FieldName == "Goods_No")
            {
                OLDGOODSNO = ConvertService.ConvertToString(currowDataRow["Goods_No"]);
                string goodsNo = ConvertService.ConvertToString(e.Value);
                // 把全角货号转换成半角
                goodsNo = GenericCommon.ConvertSBCCaseToDBCCase(goodsNo);

                //检查选择的货号是否已存在
                DataTable td = _DsMain.Tables[LUCKGOODS];
                // The converted value is compared, so a full-width input matching an existing
                // half-width number counts as a duplicate.
                DataRow[] foundRowEquals = td.Select("Goods_No='" + ConvertService.ConvertToString(goodsNo) + "'");
                if (foundRowEquals.Length != 0)
                {
                    string cpationMessage = LanguageManager.GetLanguage("Common", "sameGoods_no");
                    BusinessCommon.ShowMessage(cpationMessage, "");
                    gvGoodsDetail.HideEditor();
                }

                if (string.IsNullOrEmpty(goodsNo))
                {
                    return; //如果是用ESC按键，不做处理
                }
            }
        }

        /// <summary>
        /// After a bag number is stored, looks it up in the goods master. An unknown number shows a
        /// message and deletes every bag row carrying it, including the one just entered. A known
        /// number gets its canonical number and name written back, the children of the bag it
        /// replaced are deleted, and the right grid is filtered to the new bag.
        /// </summary>
        private void gvGoodsDetail_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (e.Column.FieldName == "Goods_No")
            {
                string goodsNo = ConvertService.ConvertToString(e.Value);
                // 把全角货号转换成半角
                goodsNo = GenericCommon.ConvertSBCCaseToDBCCase(goodsNo);

                DataRow currowDataRow = gvGoodsDetail.GetDataRow(gvGoodsDetail.FocusedRowHandle);
                DataTable dtGoods = Agent.Goods.Select(goodsNo, null, "Goods_No,Goods_Name");

                if (dtGoods == null || dtGoods.Rows.Count == 0)
                {
                    BusinessCommon.ShowMessage("该货号不存在", "");
                    gvGoodsDetail.HideEditor();
                    // Commits the editor and current binding row so that the row holding the
                    // unknown number is found and deleted.
                    gvGoodsDetail.PostEditor();
                    BindingContext[_DsMain.Tables[LUCKGOODS]].EndCurrentEdit();
                    DataRow[] rows1 = _DsMain.Tables[LUCKGOODS].Select(string.Format("Goods_No ='{0}'", goodsNo));
                    foreach (DataRow row in rows1) row.Delete();
                }
                else
                {
                    DataRow dr = dtGoods.Rows[0];
                    //修改福袋货号信息
                    currowDataRow["Goods_No"] = dr["Goods_No"];
                    currowDataRow["Goods_Name"] = dr["Goods_Name"];
                    //删除原福袋货号下的子商品
                    DataRow[] rows = _DsMain.Tables[GOODDETAILTABLE].Select(string.Format("{0} = '{1}'", "LuckyBagGoods_No", OLDGOODSNO));
                    foreach (DataRow row in rows) row.Delete();
                    int FocusedRowHandle = gvGoodsDetail.FocusedRowHandle;
                    string goods = gvGoodsDetail.GetRowCellDisplayText(FocusedRowHandle, gvGoodsDetail.Columns["Goods_No"]);
                    gvLuckyGoods.ActiveFilterString = "LuckyBagGoods_No='" + goods + "'";
                }
            }
        }

        /// <summary>
        /// Runs each time ShowData assigns the bag table. It restores the saved layout, sets the
        /// two captions and makes Goods_Name read-only, because the name is filled from the goods
        /// master.
        /// </summary>
        private void dgGoodsDetail_DataSourceChanged(object sender, EventArgs e)
        {
            PropertisManager.GetGridViewPropertis(this.Name, GlobalObject.UserID, gvGoodsDetail, gvGoodsDetail.Name);
            Dictionary<string, string> dic = new Dictionary<string, string> {            
                {"Goods_No","福袋货号"},
                {"Goods_Name","福袋货品名称"}
                
            };
            LanguageManager.GridViewSetCaption(gvGoodsDetail, "", dic, true);
            this.gvGoodsDetail.Columns["Goods_Name"].OptionsColumn.AllowEdit = false;
        }
        private void btnFind_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The order matters: the toolbar and status bar must exist before SetControlStatus and
        /// ShowData use _BarManager. After the grid settings and the first load, the list tab is
        /// selected and required editors are marked for the validator.
        /// </summary>
        private void LuckyBagRuleForm_Load(object sender, EventArgs e)
        {
            ToolbarSetting();
            BillInitStatusBar(_BarManager, barStatus);
            InitContextMenu();

            // Applies the locked-down options, including multi-select, to the child grid.
            SetGridProp(gvLuckyGoods);

            SetControlStatus(this.CurrentEditStatus);

            SetGridViewState(0);
            // Loads whatever the list's focused row points to, or an empty bill when the list has
            // no rows.
            ShowData("");

            xtraTabControl1.SelectedTabPageIndex = 0;

            Validator.ItemAddStar(ModuleID, this);
            BillGridViewControler billGridViewControler = new BillGridViewControler();
            billGridViewControler.BillListView = this.reportControl1.GridView;
        }

        /// <summary>
        /// Puts focus on the bag-number column of a new left-grid row so entry starts there and
        /// Enter can open the picker.
        /// </summary>
        private void gvGoodsDetail_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            gvGoodsDetail.FocusedColumn = gvGoodsDetail.Columns["Goods_No"];
        }

        /// <summary>
        /// Applies the standard bill grid settings to the left grid and turns on multi-select, so
        /// gvGoodsDetail_BeforeDeleteRow can receive several selected rows.
        /// </summary>
        private void SetGridViewState(int viewState)
        {
            GenericCommon.SetBillGridView(gvGoodsDetail);
            gvGoodsDetail.OptionsSelection.MultiSelect = true;
        }
        #endregion

        /// <summary>
        /// Shows the context menu on a right-click in the header area, only at run time and only
        /// when the base form's ShowContextMenu is true.
        /// </summary>
        private void tableLayoutPanel1_MouseUp(object sender, MouseEventArgs e)
        {
            // 如果按下是右键
            if (e.Button == MouseButtons.Right)
            {
                if (!this.DesignMode)
                {
                    if (this.ShowContextMenu == true)
                    {
                        this.popupMenuContext.ShowPopup(Control.MousePosition);
                    }
                }
            }
        }

        #region 查询
        /// <summary>
        /// Re-queries the list from the filter panel's current filter, then reapplies the user's
        /// saved column layout to the list grid.
        /// </summary>
        private void btnQuery_Click(object sender, EventArgs e)
        {
            billListController.Query(LuckyBagRuleFilter1.GetFilter());
            PropertisManager.GetGridViewPropertis(this.Name, GlobalObject.UserID, reportControl1.GridView, reportControl1.GridView.Name);
        }

        #endregion

        /// <summary>
        /// Lets the list controller drop the temporary data it kept for the query.
        /// </summary>
        private void LuckyBagRuleForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.billListController.DropTempData();
        }

        /// <summary>
        /// Before bag rows are deleted, removes the child rows of every selected bag, not only the
        /// focused one. Example: with bags "B1" and "B2" selected, all child rows whose
        /// LuckyBagGoods_No is B1 or B2 are deleted. Returning true lets the bag rows themselves be
        /// deleted.
        /// </summary>
        private bool gvGoodsDetail_BeforeDeleteRow(int rowHandle)
        {
            int[] rows = gvGoodsDetail.GetSelectedRows();
            // 从后向前删除，否则删除后索引位置会发生变化
            for (int i = rows.Length - 1; i >= 0; i--)
            {
                int selectionIndex = rows[i];
                DataRow row = gvGoodsDetail.GetDataRow(selectionIndex);
                DataRow[] rows1 = _DsMain.Tables[GOODDETAILTABLE].Select(string.Format("{0} = '{1}'", "LuckyBagGoods_No", row["Goods_No"]));

                foreach (DataRow r in rows1) r.Delete();
            }

            return true;
        }

        /// <summary>
        /// Runs each time ShowData assigns the child table. The link column is hidden because the
        /// right grid is always filtered by it. Goods_Name is made read-only, and the footer sums
        /// Quantity.
        /// </summary>
        private void dgLuckyGoods_DataSourceChanged(object sender, EventArgs e)
        {
            PropertisManager.GetGridViewPropertis(this.Name, GlobalObject.UserID, gvLuckyGoods, gvLuckyGoods.Name);
            Dictionary<string, string> dic = new Dictionary<string, string> {
                {"Goods_No","货号"},
                {"Goods_Name","货品名称"},
                {"Quantity","数量"},
                {"LuckyBagGoods_No","福袋货号"}
            };
            gvLuckyGoods.Columns["LuckyBagGoods_No"].Visible = false;
            //货品名称设定为不可编辑
            gvLuckyGoods.Columns["Goods_Name"].OptionsColumn.AllowEdit = false;
            gvLuckyGoods.Columns["Quantity"].SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.Sum;
            LanguageManager.GridViewSetCaption(gvLuckyGoods, "", dic, true);
        }

        /// <summary>
        /// Adds a child row for the focused bag. At least one bag with a number must exist. A new
        /// row is created only if no completely empty child row exists, so repeated clicks do not
        /// pile up blank rows. The filter then shows the focused bag's children together with rows
        /// whose link is an empty string.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            // Filtering a copy leaves the bound table and its grid untouched.
            DataTable dtFUTable = _DsMain.Tables[LUCKGOODS].Copy();
            DataRow[] foundRowsFU = dtFUTable.Select("Goods_No is not null ");
            if (foundRowsFU.Length < 1)
            {
                BusinessCommon.ShowMessage("请先添加左边福袋货号", "");
                return;
            }

            DataTable dtGD = _DsMain.Tables[GOODDETAILTABLE].Copy();
            DataRow[] foundRowsGD = dtGD.Select("Goods_No is  null and Goods_Name is  null and Quantity is  null");
            if (foundRowsGD.Length < 1)
            {
                gvLuckyGoods.NewRow();
            }
            int CurrentIndex = this.gvGoodsDetail.FocusedRowHandle;
            string goods = gvGoodsDetail.GetRowCellDisplayText(CurrentIndex, gvGoodsDetail.Columns["Goods_No"]);
            this.gvLuckyGoods.ActiveFilterString = "LuckyBagGoods_No='" + goods + "' or LuckyBagGoods_No=''";
        }

        /// <summary>
        /// Deletes every selected row of the child grid, which is multi-select through SetGridProp.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            this.gvLuckyGoods.DeleteSelectedRows();
        }

        /// <summary>
        /// Enter on an empty child-number cell opens the goods picker for the focused bag through
        /// EnterToGetGoodsIDNew, found by name on this form. It follows the same rules as
        /// gvGoodsDetail_KeyDown.
        /// </summary>
        private void dgLuckyGoods_KeyDown(object sender, KeyEventArgs e)
        {
            Form form = gvGoodsDetail.GridControl.FindForm();
            MethodInfo methodInfo = null;
            if (e.KeyCode == Keys.Return)
            {
                if (gvLuckyGoods.FocusedRowHandle < 0)
                {
                    return;
                }
                if (gvLuckyGoods.FocusedColumn == null)
                {
                    return;
                }

                if (gvLuckyGoods.FocusedColumn.FieldName == "Goods_no" || gvLuckyGoods.FocusedColumn.FieldName == "Goods_No")
                {
                    e.Handled = true;
                    if ((ConvertService.ConvertToString(gvLuckyGoods.EditingValue)) == "" && (ConvertService.ConvertToString(gvLuckyGoods.FocusedValue)) == "")
                    {
                        gvLuckyGoods.HideEditor();
                        methodInfo = form.GetType().GetMethod("EnterToGetGoodsIDNew");
                        if (methodInfo != null)
                        {
                            methodInfo.Invoke(form, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Public so that gvGoodsDetail_KeyDown can find it by name. It lets the user pick one
        /// goods record and writes its number and name into the focused bag row, unless that number
        /// is already a bag in this bill. Cancelling the dialog or picking a record with an empty
        /// GoodsID changes nothing.
        /// </summary>
        public void EnterToGetGoodsListIDNew()
        {
            string id = "";
            FormFilterTableGoods ffgoods = new FormFilterTableGoods();
            ffgoods.FormID = "AcceptGoods";
            ffgoods.Text = LanguageManager.GetLanguage("Common", "PleaseSelectOneRow");
            ffgoods.FilterTagID = LanguageManager.GetLanguage("Common", "GoodsOrZhuJiMa");

            if (ffgoods.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            id = ConvertService.ConvertToString(ffgoods.DataRowReturn["GoodsID"]).Trim();
            if (id != "")
            {
                // Deletes the row directly below the focused one before the duplicate check runs.
                this.gvGoodsDetail.DeleteRow(gvGoodsDetail.FocusedRowHandle + 1);
                DataTable td = _DsMain.Tables[LUCKGOODS].Copy();
                DataRow[] foundRowEquals = td.Select("Goods_No='" + ConvertService.ConvertToString(id) + "'");
                if (foundRowEquals.Length != 0)
                {
                    string cpationMessage = LanguageManager.GetLanguage("Common", "sameGoods_no");
                    BusinessCommon.ShowMessage(cpationMessage, "");
                    gvGoodsDetail.HideEditor();
                    return;
                }

                DataRow currowDataRow = gvGoodsDetail.GetFocusedDataRow();
                DataTable dtGoods = Agent.Goods.Select(id, null, "Goods_No,Goods_Name");
                // The numbers written come from the goods master, not from the picker row; if the
                // master has no match the row is left as it was.
                if (dtGoods == null || dtGoods.Rows.Count == 0) return;
                DataRow drGoods = dtGoods.Rows[0];
                currowDataRow["Goods_No"] = drGoods["Goods_No"];
                currowDataRow["Goods_Name"] = drGoods["Goods_Name"];
            }
        }

        /// <summary>
        /// Picker for the child grid. The chosen goods record becomes a child of the focused bag
        /// with quantity 1. The pair of child number and bag number must not already exist in the
        /// child table.
        /// </summary>
        public void EnterToGetGoodsIDNew()
        {
            string id = "";
            FormFilterTableGoods ffgoods = new FormFilterTableGoods();
            ffgoods.FormID = "AcceptGoods";
            ffgoods.Text = LanguageManager.GetLanguage("Common", "PleaseSelectOneRow");
            ffgoods.FilterTagID = LanguageManager.GetLanguage("Common", "GoodsOrZhuJiMa");

            if (ffgoods.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            id = ConvertService.ConvertToString(ffgoods.DataRowReturn["GoodsID"]).Trim();
            if (id != "")
            {
                this.gvLuckyGoods.DeleteRow(gvLuckyGoods.FocusedRowHandle + 1);
                DataRow dtGD = gvGoodsDetail.GetFocusedDataRow();
                string goods_No = ConvertService.ConvertToString(dtGD["Goods_No"]);
                DataTable td = _DsMain.Tables[GOODDETAILTABLE].Copy();
                // Example: if bag "B1" already has child "C1", picking C1 again under B1 is
                // rejected, while picking C1 under bag "B2" is allowed.
                DataRow[] foundRowEquals = td.Select("Goods_No='" + ConvertService.ConvertToString(id) + "' and LuckyBagGoods_No='" + ConvertService.ConvertToString(goods_No) + "'");
                if (foundRowEquals.Length != 0)
                {
                    string cpationMessage = LanguageManager.GetLanguage("Common", "sameGoods_no");
                    BusinessCommon.ShowMessage(cpationMessage, "");
                    gvLuckyGoods.HideEditor();
                    return;
                }

                DataRow currowDataRow = gvLuckyGoods.GetFocusedDataRow();
                DataTable dtGoods = Agent.Goods.Select(id, null, "Goods_No,Goods_Name");
                if (dtGoods == null || dtGoods.Rows.Count == 0) return;
                DataRow drGoods = dtGoods.Rows[0];
                currowDataRow["LuckyBagGoods_No"] = goods_No;
                currowDataRow["Goods_No"] = drGoods["Goods_No"];
                currowDataRow["Goods_Name"] = drGoods["Goods_Name"];
                currowDataRow["Quantity"] = 1;
                // Commits the focused cell editor after the row values are written.
                gvLuckyGoods.PostEditor();
            }
        }
        /// <summary>
        /// Checks an edited child number. The focused child row is first linked to the focused bag.
        /// It is then rejected with a message if that bag already has a child with the same number.
        /// Unlike the bag grid, the typed value is compared without full-width conversion.
        /// </summary>
        private void gvLuckyGoods_ValidatingEditor(object sender, BaseContainerValidateEditorEventArgs e)
        {
            if (!GenericCommon.GridViewIsCellModified(gvLuckyGoods))
            {
                return;
            }

            DataRow currowDataRow = gvLuckyGoods.GetFocusedDataRow();
            if (gvLuckyGoods.FocusedColumn.FieldName == "Goods_No")
            {
                DataRow dr = gvGoodsDetail.GetFocusedDataRow();
                string goods_No = ConvertService.ConvertToString(dr["Goods_No"]);
                currowDataRow["LuckyBagGoods_No"] = goods_No;
                string newGoodsNo = ConvertService.ConvertToString(e.Value);
                //检查选择的货号是否已存在
                DataTable td = _DsMain.Tables[GOODDETAILTABLE].Copy();
                DataRow[] foundRowEquals = td.Select("Goods_No='" + ConvertService.ConvertToString(newGoodsNo) + "' and LuckyBagGoods_No='" + ConvertService.ConvertToString(goods_No) + "'");
                if (foundRowEquals.Length != 0)
                {
                    string cpationMessage = LanguageManager.GetLanguage("Common", "sameGoods_no");
                    BusinessCommon.ShowMessage(cpationMessage, "");
                    gvLuckyGoods.HideEditor();
                }

                if (string.IsNullOrEmpty(newGoodsNo))
                {
                    return; //如果是用ESC按键，不做处理
                }
            }
        }

        /// <summary>
        /// Each time the bag focus moves, the child grid is filtered to the focused bag's children.
        /// Example: focusing bag "B1" sets the filter LuckyBagGoods_No='B1'.
        /// </summary>
        private void gvGoodsDetail_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            int CurrentIndex = this.gvGoodsDetail.FocusedRowHandle;
            string goods = gvGoodsDetail.GetRowCellDisplayText(CurrentIndex, gvGoodsDetail.Columns["Goods_No"]);
            this.gvLuckyGoods.ActiveFilterString = "LuckyBagGoods_No='" + goods + "'";
        }

        /// <summary>
        /// 初始化状态栏
        /// </summary>
        public void BillInitStatusBar(ToolbarManager barManager, DevExpress.XtraBars.Bar barStatus)
        {
            DevExpress.XtraBars.BarItem item = null;
            //操作员
            item = barManager.InsertToolBarItem(barStatus, "操作员:", null, null, StatusbarItems.Operator);
            item.Border = BorderStyles.NoBorder;
            //制单人
            item = barManager.InsertToolBarItem(barStatus, "", null, null, StatusbarItems.OperatorCaption);
            item.Border = BorderStyles.NoBorder;
            //录入日期
            item = barManager.InsertToolBarItem(barStatus, "录入日期:", null, null, StatusbarItems.InputDate);
            item.Border = BorderStyles.NoBorder;
            item.Links[0].BeginGroup = true;
            //日期
            item = barManager.InsertToolBarItem(barStatus, "", null, null, StatusbarItems.InputDateCaption);
            item.Border = BorderStyles.NoBorder;
            //修改人              
            item = barManager.InsertToolBarItem(barStatus, "修改人:", null, null, StatusbarItems.ModifyOperator);
            item.Border = BorderStyles.NoBorder;
            item.Links[0].BeginGroup = true;
            //修改人
            item = barManager.InsertToolBarItem(barStatus, "", null, null, StatusbarItems.ModifyOperatorCaption);
            item.Border = BorderStyles.NoBorder;
            //修改日期
            item = barManager.InsertToolBarItem(barStatus, "修改日期:", null, null, StatusbarItems.ModifyDate);
            item.Border = BorderStyles.NoBorder;
            item.Links[0].BeginGroup = true;
            //日期
            item = barManager.InsertToolBarItem(barStatus, "", null, null, StatusbarItems.ModifyDateCaption);
            item.Border = BorderStyles.NoBorder;


            //审核人
            item = barManager.InsertToolBarItem(barStatus, "审核人:", null, null, StatusbarItems.Poster);
            item.Border = BorderStyles.NoBorder;
            item.Links[0].BeginGroup = true;
            //审核人				
            item = barManager.InsertToolBarItem(barStatus, "", null, null, StatusbarItems.PosterCaption);
            item.Border = BorderStyles.NoBorder;
            //审核日期				
            item = barManager.InsertToolBarItem(barStatus, "审核日期:", null, null, StatusbarItems.PostDate);
            item.Border = BorderStyles.NoBorder;
            item.Links[0].BeginGroup = true;
            //日期				
            item = barManager.InsertToolBarItem(barStatus, "", null, null, StatusbarItems.PostDateCaption);
            item.Border = BorderStyles.NoBorder;

            //取消人
            item = barManager.InsertToolBarItem(barStatus, "取消人:", null, null, StatusbarItems.CancelBillOperator);
            item.Border = BorderStyles.NoBorder;
            item.Links[0].BeginGroup = true;
            //取消人
            item = barManager.InsertToolBarItem(barStatus, "", null, null, StatusbarItems.CancelBillOperatorCaption);
            item.Border = BorderStyles.NoBorder;
            //取消日期
            item = barManager.InsertToolBarItem(barStatus, "取消日期:", null, null, StatusbarItems.CancelBillDate);
            item.Border = BorderStyles.NoBorder;
            item.Links[0].BeginGroup = true;
            //日期
            item = barManager.InsertToolBarItem(barStatus, "", null, null, StatusbarItems.CancelBillDateCaption);
            item.Border = BorderStyles.NoBorder;
        }

        /// <summary>
        /// 显示单据操作人信息
        /// </summary>
        public void BillShowOperatInfo(ToolbarManager barManager, DataTable dtMain, EditStatus editStatus)
        {
            //当查询数据为空时，Operator还会包含结构，如果不处理就会报错
            barManager.SetBarItemStatus(editStatus);
            if (!GenericCommon.IsHasRow(dtMain))
            {
                //制单人
                barManager.GetBarItem(StatusbarItems.OperatorCaption).Caption = "";
                //录入时间
                barManager.GetBarItem(StatusbarItems.InputDateCaption).Caption = "";

                //审核人
                barManager.GetBarItem(StatusbarItems.PosterCaption).Caption = "";
                //审核日期
                barManager.GetBarItem(StatusbarItems.PostDateCaption).Caption = "";
                //修改人 修改日期
                barManager.GetBarItem(StatusbarItems.ModifyOperatorCaption).Caption = "";
                barManager.GetBarItem(StatusbarItems.ModifyDateCaption).Caption = "";

                // 取消人 和 日期
                if (barManager.GetBarItem(StatusbarItems.CancelBillOperatorCaption) != null)
                    barManager.GetBarItem(StatusbarItems.CancelBillOperatorCaption).Caption = "";

                if (barManager.GetBarItem(StatusbarItems.CancelBillDateCaption) != null)
                    barManager.GetBarItem(StatusbarItems.CancelBillDateCaption).Caption = "";

                barManager.SetBarItemStatusByPost(false);
                barManager.SetBarItemStatusByCharge(false, false);
            }
            else
            {
                DataRow dr = dtMain.Rows[0];
                //显示操作员信息

                //操作员
                if (dtMain.Columns.Contains("OperatorUserName"))
                {
                    barManager.GetBarItem(StatusbarItems.OperatorCaption).Caption =
                        ConvertService.ConvertToString(dr["Operator"]).Trim() + "/" + ConvertService.ConvertToString(dr["OperatorUserName"]).Trim();
                }
                else if (dtMain.Columns.Contains("OperatorName"))
                {
                    barManager.GetBarItem(StatusbarItems.OperatorCaption).Caption =
                        ConvertService.ConvertToString(dr["Operator"]).Trim() + "/" + ConvertService.ConvertToString(dr["OperatorName"]).Trim();
                }

                //录入时间
                if (dtMain.Columns.Contains("input_date"))
                {
                    // DataColumnCollection falls back to a case-insensitive match, so "input_date"
                    // and "Input_Date" both find the same column.
                    barManager.GetBarItem(StatusbarItems.InputDateCaption).Caption =
                        dr["input_date"] == DBNull.Value ? "" : dr["Input_Date"].ToString();
                }

                //修改人
                if (dtMain.Columns.Contains("ModifyOperator") && barManager.GetBarItem(StatusbarItems.ModifyOperatorCaption) != null)
                {
                    barManager.GetBarItem(StatusbarItems.ModifyOperatorCaption).Caption =
                        ConvertService.ConvertToString(dr["ModifyOperator"]).Trim() != "" ? ConvertService.ConvertToString(dr["ModifyOperator"]).Trim() + "/" + ConvertService.ConvertToString(dr["ModifyUserName"]).Trim() : "";
                }
                if (dtMain.Columns.Contains("ModifyDate") && barManager.GetBarItem(StatusbarItems.ModifyDateCaption) != null)
                {
                    barManager.GetBarItem(StatusbarItems.ModifyDateCaption).Caption =
                        dr["ModifyDate"] == DBNull.Value ? "" : dr["ModifyDate"].ToString();
                }

                // 审核人 审核日期
                if (dtMain.Columns.Contains("PostUser"))
                {
                    barManager.GetBarItem(StatusbarItems.PosterCaption).Caption =
                        ConvertService.ConvertToString(dr["PostUser"]) != "" ? ConvertService.ConvertToString(dr["PostUser"]).Trim() + "/" + ConvertService.ConvertToString(dr["PostUserName"]).Trim() : "";
                }
                else if (dtMain.Columns.Contains("PostedUser"))
                {
                    barManager.GetBarItem(StatusbarItems.PosterCaption).Caption =
                        ConvertService.ConvertToString(dr["PostedUser"]) != "" ? ConvertService.ConvertToString(dr["PostedUser"]).Trim() + "/" + ConvertService.ConvertToString(dr["PostUserName"]).Trim() : "";
                }
                if (dtMain.Columns.Contains("PostedDate"))
                {
                    barManager.GetBarItem(StatusbarItems.PostDateCaption).Caption =
                        dr["PostedDate"] == DBNull.Value ? "" : dr["PostedDate"].ToString();
                }
                else if (dtMain.Columns.Contains("PostDate"))
                {
                    barManager.GetBarItem(StatusbarItems.PostDateCaption).Caption =
                        dr["PostDate"] == DBNull.Value ? "" : dr["PostDate"].ToString();
                }
                // The posted flag decides which toolbar actions the manager allows for a posted
                // bill.
                barManager.SetBarItemStatusByPost(ConvertService.ConvertToBool(dr["Posted"]));

                //取消人
                if (dtMain.Columns.Contains("CancelUser") && barManager.GetBarItem(StatusbarItems.CancelBillOperatorCaption) != null)
                {
                    barManager.GetBarItem(StatusbarItems.CancelBillOperatorCaption).Caption =
                        ConvertService.ConvertToString(dr["CancelUser"]).Trim() != "" ? ConvertService.ConvertToString(dr["CancelUser"]).Trim() + "/" + ConvertService.ConvertToString(dr["CancelUserName"]).Trim() : "";
                }
                if (dtMain.Columns.Contains("CancelDate") && barManager.GetBarItem(StatusbarItems.CancelBillDateCaption) != null)
                {
                    barManager.GetBarItem(StatusbarItems.CancelBillDateCaption).Caption =
                        dr["CancelDate"] == DBNull.Value ? "" : dr["CancelDate"].ToString();
                }
            }
        }

        /// <summary>
        /// Locks down the child grid: no sorting, grouping, filter menus, column moves or column
        /// menus. The footer is shown for the Quantity sum, and multi-select is on for
        /// btnDelete_Click.
        /// </summary>
        private void SetGridProp(GridView gridView)
        {
            gridView.OptionsCustomization.AllowQuickHideColumns = false;//显示隐藏列菜单是否显示
            gridView.OptionsCustomization.AllowColumnMoving = false;
            gridView.OptionsCustomization.AllowGroup = false;
            gridView.OptionsCustomization.AllowSort = false;
            gridView.OptionsCustomization.AllowFilter = false;//表格中列标题的菜单
            gridView.OptionsView.ShowGroupPanel = false;//表格中是否显示分组区
            gridView.OptionsView.ShowGroupedColumns = false;

            gridView.OptionsView.ShowFooter = true;
            gridView.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            gridView.OptionsMenu.EnableColumnMenu = false;
            gridView.OptionsSelection.MultiSelect = true;
        }

        /// <summary>
        /// Handles stored edits in the child grid. A Goods_No is looked up in the goods master. An
        /// unknown number shows a message and deletes every child row with that number, in any bag.
        /// A known number gets its canonical number, name and quantity 1. A Quantity change deletes
        /// any child row whose quantity is below 1.
        /// </summary>
        private void gvLuckyGoods_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (e.Column.FieldName == "Goods_No")
            {
                string goodsNo = ConvertService.ConvertToString(e.Value);
                // 把全角货号转换成半角
                goodsNo = GenericCommon.ConvertSBCCaseToDBCCase(goodsNo);

                DataRow currowDataRow = gvLuckyGoods.GetFocusedDataRow();
                DataTable dtGoods = Agent.Goods.Select(goodsNo, null, "Goods_No,Goods_Name");

                if (dtGoods == null || dtGoods.Rows.Count == 0)
                {
                    BusinessCommon.ShowMessage("该货号不存在", "");
                    gvLuckyGoods.HideEditor();
                    gvLuckyGoods.PostEditor();
                    BindingContext[_DsMain.Tables[GOODDETAILTABLE]].EndCurrentEdit();
                    DataRow[] rows1 = _DsMain.Tables[GOODDETAILTABLE].Select(string.Format("Goods_No ='{0}'", goodsNo));
                    foreach (DataRow row in rows1) row.Delete();
                    return;
                }
                //福袋下的子商品
                DataRow dr = dtGoods.Rows[0];
                //修改福袋下的子商品表格中商品信息中的Goods_No
                currowDataRow["Goods_No"] = dr["Goods_No"];
                currowDataRow["Goods_Name"] = dr["Goods_Name"];
                //设置子商品的数量为1
                currowDataRow["Quantity"] = 1;

            }
            if (e.Column.FieldName == "Quantity")
            {
                gvLuckyGoods.PostEditor();
                BindingContext[_DsMain.Tables[GOODDETAILTABLE]].EndCurrentEdit();
                // Example: changing a quantity to 0 deletes that row right away. Negative values
                // cannot be typed because of gridView1_KeyPress.
                DataRow[] rows = _DsMain.Tables[GOODDETAILTABLE].Select("Quantity < 1");
                foreach (DataRow row in rows) row.Delete();
            }

        }
        //数量只允许输入数字
        private void gridView1_KeyPress(object sender, KeyPressEventArgs e)
        {
            DevExpress.XtraGrid.Views.Grid.GridView view = sender as DevExpress.XtraGrid.Views.Grid.GridView;
            // Only digits and control keys (such as Backspace) are let through in the quantity
            // column, so negatives and decimals cannot be typed.
            string str = "0123456789";
            if (view.FocusedColumn.FieldName == "Quantity" && str.IndexOf(e.KeyChar) < 0 && !char.IsControl(e.KeyChar))
                e.Handled = true;
        }

        /// <summary>
        /// Keys typed into an open cell editor reach the grid control rather than the view, so they
        /// are routed through the same digit filter using the grid's focused view.
        /// </summary>
        private void gridControl1_EditorKeyPress(object sender, KeyPressEventArgs e)
        {
            DevExpress.XtraGrid.GridControl grid = sender as DevExpress.XtraGrid.GridControl;
            gridView1_KeyPress(grid.FocusedView, e);
        }

        /// <summary>
        /// Imports bags and children from a spreadsheet into the open bill. A bill number must be
        /// present, which includes the "新增状态" text of a new bill. The import only changes _DsMain,
        /// and nothing is stored until the bill is saved.
        /// </summary>
        private void ToolbarImport_Click(object sender, ItemClickEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.txtLuckyBagRuleID.Text.Trim()))
            {
                BusinessCommon.ShowMessage("单号不能为空！","");
                return;
            }
            this.ImportData();
            BusinessCommon.RecordOperateLogData((short)0, FileName, ModuleName, "导入", this.txtLuckyBagRuleID.Text.Trim(), "");
        }

        /// <summary>
        /// Reads a sheet whose columns are bag number, child number and quantity, checks each data
        /// row and stages valid rows in clones of the two detail tables. It shows the rejected
        /// rows, then merges the staged rows into _DsMain. How merging treats existing children
        /// depends on the lapse date. Finally it writes the workbook back to the same file.
        /// </summary>
        private void ImportData()
        {
            BillBatchImportForm billImportForm = new BillBatchImportForm("LuckyBagRule", "福袋导入", true);

            // The import dialog is told about the three required columns in this order, matching
            // the cell indexes read below.
            billImportForm.ImportFields = new List<ImportField>() {
               new ImportField(){FieldName="福袋货号",Remark="",OrderIndex=0,AllowEmpty=false,Select=true },
                new ImportField(){FieldName="子商品货号",Remark="",OrderIndex=1,AllowEmpty=false,Select=true },
                new ImportField(){FieldName="数量",Remark="",OrderIndex=2,AllowEmpty=false,Select=true }
            };

            string fileName;
            string sheetName;

            // The wait form is created before the dialog and replaced once the user confirms, so
            // the finally block always has one to close.
            FormWaiting forwait= new FormWaiting();
            try
            {
                if (billImportForm.ShowDialog() == DialogResult.OK)
                {
                    fileName = billImportForm.FileName;
                    sheetName = billImportForm.SheetName;
                    Application.DoEvents();
                    forwait = new FormWaiting();
                    forwait.Show();
                }
                else
                    return;

                //福袋
                DataTable dtLuckGoods = _DsMain.Tables[LUCKGOODS].Clone();
                DataRow drLuckGoods = null;

                //商品
                DataTable dtGoodsDetail = _DsMain.Tables[GOODDETAILTABLE].Clone();
                DataRow drGoodsDetail = null;


                // The sheet data is used here only for its columns. AddErrorRow writes by
                // position, so the sheet must have three columns for index 3 to land in the added
                // 错误信息 column.
                DataTable dtSheet = BusinessCommon.GetSheetData(fileName, sheetName);

                DataTable dtError = dtSheet.Clone();
                dtError.Columns.Add("错误信息", typeof(string));
                IWorkbook hssfworkbook = null;

                // Only goods whose ShutOut flag is unset or 0 are loaded, so a number for such
                // goods is reported as not existing.
                DataTable dtGoods = Agent.Generic.GetTableData("Goods", "Goods_No,Goods_Name", " AND ISNULL(ShutOut,0)=0").Tables[0];

                using (FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite))
                {
                    hssfworkbook = WorkbookFactory.Create(file);

                    ISheet sheet = hssfworkbook.GetSheet(sheetName);
                    if (sheet == null)
                    {
                        BusinessCommon.ShowMessage(LanguageManager.GetLanguage("", "","工作表不正确，请检查！"),"");
                        return;
                    }

                    // One step per data row: rows FirstRowNum + 1 to LastRowNum.
                    forwait.ProgressBarLength = sheet.LastRowNum - sheet.FirstRowNum;

                    Hashtable hstNames = new Hashtable();

                    // Starts one row past FirstRowNum, skipping the header row. Missing rows are
                    // skipped.
                    for (int i = sheet.FirstRowNum + 1; i <= sheet.LastRowNum; i++)
                    {
                        IRow row = sheet.GetRow(i);
                        if (row == null) continue;

                        // Both numbers are trimmed and upper-cased before every lookup and before
                        // they are stored.
                        string luckyBagGoods_No = ConvertService.ConvertToString(row.GetCell(0)).Trim().ToUpper();
                        string goods_No = ConvertService.ConvertToString(row.GetCell(1)).Trim().ToUpper();


                        // An empty quantity cell is rejected before any conversion.
                        if (string.IsNullOrWhiteSpace(ConvertService.ConvertToString(row.GetCell(2))))
                        {
                            this.AddErrorRow(dtError, luckyBagGoods_No, goods_No, 0, "数量不能为空!");
                            continue;
                        }

                        int quantity = ConvertService.ConvertToInt(row.GetCell(2).ToString());

                        // Any quantity that converts to 0 or less is rejected.
                        if (quantity <= 0)
                        {
                            this.AddErrorRow(dtError, luckyBagGoods_No, goods_No, 0, "数量必须大于0!");
                            continue;
                        }

                        if (string.IsNullOrEmpty(luckyBagGoods_No) || string.IsNullOrEmpty(goods_No))
                        {
                            this.AddErrorRow(dtError, luckyBagGoods_No, goods_No, quantity, "福袋货号、子商品货号不能为空!");
                            forwait.SetProgressValue();
                            continue;
                        }
                        //判断福袋货号，子商品货号是否存在
                        if (dtGoods.Select(string.Format("Goods_No='{0}'",luckyBagGoods_No)).Length==0)
                        {
                            this.AddErrorRow(dtError, luckyBagGoods_No, goods_No, quantity, "该福袋货号不存在!");
                            continue;
                        }
                        if (dtGoods.Select(string.Format("Goods_No='{0}'", goods_No)).Length == 0)
                        {
                            this.AddErrorRow(dtError, luckyBagGoods_No, goods_No, quantity, "该子商品货号不存在!");
                            continue;
                        }

                        //福袋此时为生效日期，福袋货号不允许重复
                        if (this.dateLapseDate.DateTime > System.DateTime.Now.Date)
                        {
                            DataTable dtLuckydGoods = _DsMain.Tables[LUCKGOODS];
                            if (dtLuckydGoods.Select(string.Format("Goods_No='{0}'",luckyBagGoods_No)).Length != 0)
                            {
                                    this.AddErrorRow(dtError, luckyBagGoods_No, goods_No, quantity, "此单据中已存在该福袋货号!");
                                    continue;
                            }
                        }

                        //货号不允许重复                       
                        if (dtGoodsDetail.Select(string.Format("LuckyBagGoods_No = '{0}' and Goods_No='{1}'", luckyBagGoods_No,goods_No)).Length != 0)
                        {
                            this.AddErrorRow(dtError, luckyBagGoods_No, goods_No, quantity, "货号重复!");
                            continue;
                        }

                        //福袋数据
                        if (dtLuckGoods.Select(string.Format("Goods_No='{0}'",luckyBagGoods_No)).Length==0)
                        {
                            drLuckGoods = dtLuckGoods.NewRow();
                            dtLuckGoods.Rows.Add(drLuckGoods);
                            drLuckGoods["Goods_No"] = luckyBagGoods_No;
                            drLuckGoods["Goods_Name"] = dtGoods.Select(string.Format("Goods_No='{0}'",luckyBagGoods_No))[0]["Goods_Name"];
                        }
                         
                        //子商品数据
                        {
                            drGoodsDetail = dtGoodsDetail.NewRow();
                            dtGoodsDetail.Rows.Add(drGoodsDetail);
                            drGoodsDetail["LuckyBagGoods_No"] = luckyBagGoods_No;
                            drGoodsDetail["Goods_No"] = goods_No;

                            drGoodsDetail["Goods_Name"] = dtGoods.Select(string.Format("Goods_No='{0}'",goods_No))[0]["Goods_Name"];

                            drGoodsDetail["Quantity"] = quantity;
                        }                         
                        forwait.SetProgressValue();
                    }
                    // Rejected rows are shown before any data is merged, and the valid rows are
                    // merged regardless.
                    if (dtError.Rows.Count > 0)
                    {
                        FormImportError fe = new FormImportError(dtError);
                        fe.ShowDialog();
                    }

                    if (dtLuckGoods.Rows.Count > 0 || dtGoodsDetail.Rows.Count > 0 )
                    {
                        // Adds each staged bag only if the bill lacks it. The two-value array
                        // fills the first two columns, so Goods_No and Goods_Name must be first in
                        // the bag table.
                        foreach (DataRow productRow in dtLuckGoods.Rows)
                        {
                            if (_DsMain.Tables[LUCKGOODS].Select(string.Format("Goods_No='{0}'", ConvertService.ConvertToString(productRow["Goods_No"]))).Length == 0)
                                _DsMain.Tables[LUCKGOODS].Rows.Add(new object[] {
                            productRow["Goods_No"],
                            productRow["Goods_Name"],
                            });
                        }
                        // Same date test as in the loop. If the lapse date is after today, the
                        // staged children are simply appended. Otherwise each imported bag's
                        // existing children are removed before appending. Example: the bill has B1
                        // with C1 and C2 and the file has B1 with C3 and a past lapse date; C1 and
                        // C2 are removed and C3 is added.
                        if(this.dateLapseDate.DateTime>System.DateTime.Now.Date)
                        { 
                            _DsMain.Tables[GOODDETAILTABLE].Merge(dtGoodsDetail);
                        }
                        else
                        {
                            foreach (DataRow dr in dtGoodsDetail.Rows)
                            {
                                DataRow[] drs = this._DsMain.Tables[GOODDETAILTABLE].Select(string.Format("LuckyBagGoods_No='{0}'",dr["LuckyBagGoods_No"]));
                                // Rows.Remove drops the rows outright instead of marking them
                                // deleted.
                                drs.ToList().ForEach(r => this._DsMain.Tables[GOODDETAILTABLE].Rows.Remove(r));
                            }

                            _DsMain.Tables[GOODDETAILTABLE].Merge(dtGoodsDetail);
                        }

                        BusinessCommon.ShowMessage("导入成功!", "");
                    }
                    else
                    {
                        BusinessCommon.ShowMessage("没有需要导入的数据!", "");
                    }
                    file.Close();
                }
                // FileMode.Create truncates the file, which is then rewritten from the workbook
                // loaded above.
                using (var eventFile = System.IO.File.Open(fileName, FileMode.Create, FileAccess.ReadWrite))
                {
                    hssfworkbook.Write(eventFile);
                    eventFile.Close();
                }

            }
            finally
            {
                // The wait window is closed on every exit, including the early returns and
                // exceptions.
                if (forwait != null)
                {
                    forwait.Close();
                }
            }
        }

        /// <summary>
        /// Appends one rejected sheet row by column position: bag number, child number, quantity (0
        /// when it was missing or invalid) and the message in the fourth column.
        /// </summary>
        private void AddErrorRow(DataTable ErrorTable,string luckyBagGoods_No,string goods_No,int quantity, string ErrorString)
        {
            DataRow drError = ErrorTable.NewRow();
            ErrorTable.Rows.Add(drError);
            drError[0] = luckyBagGoods_No;
            drError[1] = goods_No;
            drError[2] = quantity;
            drError[3] = ErrorString;
        }
    }
}
