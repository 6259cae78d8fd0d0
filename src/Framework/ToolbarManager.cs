/*
 * Keeps a bill toolbar's buttons and its status-bar labels in dictionaries keyed by enum value,
 * and decides whether each button is enabled. Apply combines two inputs: the state a caller asked
 * for (_Wanted, which defaults to true) and the access refusals (_Refused). A button is enabled
 * only when it is wanted and not refused. SetBarItemStatus switches the button groups between
 * browse and edit, and SetBarItemStatusByPost narrows the browse group further for posted bills. A
 * requested state is recorded even for a button not yet created, and AddItem applies it when the
 * button is made.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Torvoza.Core;

namespace Torvoza.Controls
{
    /// <summary>
    /// 单据工具栏与状态栏管理：按钮的生成、查找、可用状态与权限
    /// </summary>
    public class ToolbarManager
    {
        /// <summary>
        /// These buttons are enabled in the FormFocus state and disabled while editing. EditItems
        /// works the other way round.
        /// </summary>
        private static readonly ToolbarItems[] BrowseItems = { ToolbarItems.New, ToolbarItems.Modify, ToolbarItems.Delete, ToolbarItems.Post, ToolbarItems.Copy };
        private static readonly ToolbarItems[] EditItems = { ToolbarItems.Save, ToolbarItems.Cancel };
        /// <summary>
        /// These buttons are disabled in the browse state once the bill is posted.
        /// </summary>
        private static readonly ToolbarItems[] PostItems = { ToolbarItems.Modify, ToolbarItems.Delete, ToolbarItems.Post };

        private readonly Bar _Toolbar;
        private readonly ImageList _Images;
        private readonly Dictionary<ToolbarItems, BarItem> _Items = new Dictionary<ToolbarItems, BarItem>();
        private readonly Dictionary<StatusbarItems, BarItem> _StatusItems = new Dictionary<StatusbarItems, BarItem>();
        //调用方要求的可用状态；无权限的按钮不论要求如何都不可用
        private readonly Dictionary<ToolbarItems, bool> _Wanted = new Dictionary<ToolbarItems, bool> { { ToolbarItems.CancelBill, false } };
        private readonly HashSet<ToolbarItems> _Refused = new HashSet<ToolbarItems>();
        /// <summary>
        /// Holds the last status passed to SetBarItemStatus. SetBarItemStatusByPost acts only while
        /// this is FormFocus.
        /// </summary>
        private EditStatus _Status = EditStatus.FormFocus;

        public ToolbarManager(Bar toolbar, ImageList images, Bar status)
        {
            _Toolbar = toolbar;
            _Images = images;
        }

        /// <summary>
        /// 生成基本按钮：新增、修改、删除、保存、撤消、审核，以及供插入导入按钮用的导出锚点（不显示）
        /// </summary>
        public void InitToolbarBase2()
        {
            AddItem(ToolbarItems.New, "新增", null);
            AddItem(ToolbarItems.Modify, "修改", null);
            AddItem(ToolbarItems.Delete, "删除", null);
            // Links[0] is the link just placed on the toolbar. BeginGroup starts a new group at
            // Save, and likewise at Post below.
            AddItem(ToolbarItems.Save, "保存", null).Links[0].BeginGroup = true;
            AddItem(ToolbarItems.Cancel, "撤消", null);
            AddItem(ToolbarItems.Post, "审核", null).Links[0].BeginGroup = true;
            // Export is a hidden anchor after which InsertToolBarItem can place other buttons.
            AddItem(ToolbarItems.Export, "导出", null).Visible = false;
            // Applies the current status to the buttons just created.
            SetBarItemStatus(_Status);
        }

        /// <summary>
        /// 在 after 按钮之后插入按钮，标题暂为枚举名
        /// </summary>
        public BarItem InsertToolBarItem(ToolbarItems after, ToolbarItems item)
        {
            BarItem afterItem = GetBarItem(after);
            BarItemLink before = null;
            if (afterItem != null && afterItem.Links.Count > 0)
            {
                // Finds the position of the anchor's link. The new button goes before the link
                // that follows the anchor, or at the end when the anchor is last, missing or has
                // no link.
                int index = _Toolbar.ItemLinks.IndexOf(afterItem.Links[0]);
                if (index >= 0 && index + 1 < _Toolbar.ItemLinks.Count)
                {
                    before = _Toolbar.ItemLinks[index + 1];
                }
            }
            // The caption is the enum name, for example Import.
            return AddItem(item, item.ToString(), before);
        }

        /// <summary>
        /// 在状态栏末尾添加一个标签项
        /// </summary>
        public BarItem InsertToolBarItem(Bar bar, string caption, object image, object tag, StatusbarItems item)
        {
            BarStaticItem barItem = new BarStaticItem();
            barItem.Name = "bar" + item;
            barItem.Caption = caption;
            bar.AddItem(barItem);
            // Stored under the status item so that GetBarItem(StatusbarItems) can find it.
            _StatusItems[item] = barItem;
            return barItem;
        }

        public BarItem GetBarItem(ToolbarItems item)
        {
            BarItem barItem;
            // Returns null for a button that has not been created.
            return _Items.TryGetValue(item, out barItem) ? barItem : null;
        }

        public BarItem GetBarItem(StatusbarItems item)
        {
            BarItem barItem;
            return _StatusItems.TryGetValue(item, out barItem) ? barItem : null;
        }

        /// <summary>
        /// 浏览状态可新增、修改、删除、审核、复制；编辑状态只可保存、撤消，取消不可用（导入与浏览时的取消由窗体控制；取消起初不可用）
        /// </summary>
        public void SetBarItemStatus(EditStatus status)
        {
            _Status = status;
            // Any status other than FormFocus, that is Update or EditNew, counts as editing.
            bool browse = status == EditStatus.FormFocus;
            foreach (ToolbarItems item in BrowseItems)
            {
                SetBarItemEnable(item, browse);
            }
            foreach (ToolbarItems item in EditItems)
            {
                SetBarItemEnable(item, !browse);
            }
            if (!browse)
            {
                // Entering edit mode disables CancelBill. Returning to browse does not enable it
                // again.
                SetBarItemEnable(ToolbarItems.CancelBill, false);
            }
            //窗体直接设置 Enabled 的按钮（导入）随后也在这里重新受权限约束
            foreach (ToolbarItems item in _Refused)
            {
                Apply(item);
            }
        }

        /// <summary>
        /// 浏览状态下，已审核的单据不能修改、删除、再审核
        /// </summary>
        public void SetBarItemStatusByPost(bool posted)
        {
            // Ignored while editing, because the edit groups already decide those buttons.
            if (_Status != EditStatus.FormFocus)
            {
                return;
            }
            foreach (ToolbarItems item in PostItems)
            {
                // When posted is true, Modify, Delete and Post are disabled. When it is false,
                // they are enabled again, still subject to access rights.
                SetBarItemEnable(item, !posted);
            }
        }

        public void SetBarItemStatusByCharge(bool charged, bool allowCharge)
        {
            //本工具栏没有记账相关的按钮，无需处理
        }

        public void SetBarItemEnable(ToolbarItems item, bool enable)
        {
            // The request is recorded even when the button does not exist yet. AddItem applies it
            // when the button is created.
            _Wanted[item] = enable;
            Apply(item);
        }

        /// <summary>
        /// 无权限的按钮始终不可用
        /// </summary>
        public void SetBarItemAccessRight(ToolbarItems item, bool allowed)
        {
            if (allowed)
            {
                _Refused.Remove(item);
            }
            else
            {
                // A refusal also outlasts later SetBarItemEnable calls, because Apply checks
                // _Refused every time.
                _Refused.Add(item);
            }
            Apply(item);
        }

        private void Apply(ToolbarItems item)
        {
            BarItem barItem = GetBarItem(item);
            if (barItem == null)
            {
                return;
            }
            bool wanted;
            if (!_Wanted.TryGetValue(item, out wanted))
            {
                // A button no caller has asked about defaults to enabled.
                wanted = true;
            }
            // Example: Delete that is wanted but refused gives false. Allowing it again gives true
            // without the state having to be requested again.
            barItem.Enabled = wanted && !_Refused.Contains(item);
        }

        private BarItem AddItem(ToolbarItems item, string caption, BarItemLink before)
        {
            BarButtonItem barItem = new BarButtonItem();
            barItem.Name = "bar" + item;
            barItem.Caption = caption;
            // The image is looked up by the enum name as its key. IndexOfKey gives -1, meaning no
            // image, when the key is absent.
            barItem.ImageIndex = _Images.Images.IndexOfKey(item.ToString());
            if (before == null)
            {
                _Toolbar.AddItem(barItem);
            }
            else
            {
                _Toolbar.InsertItem(before, barItem);
            }
            _Items[item] = barItem;
            // A new button starts with the recorded wanted state and access state.
            Apply(item);
            return barItem;
        }
    }
}
