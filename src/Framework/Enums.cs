/*
 * Declares the shared enums for bill forms: the edit state of a form, the toolbar buttons and the
 * status-bar entries, together with a static holder for the logged-in user's ID.
 */
namespace Torvoza.Core
{
    /// <summary>
    /// 单据窗体的编辑状态
    /// </summary>
    public enum EditStatus
    {
        /// <summary>
        /// The browse state. ToolbarManager treats every other value, Update or EditNew, as
        /// editing.
        /// </summary>
        FormFocus,
        Update,
        EditNew
    }

    /// <summary>
    /// 工具栏按钮
    /// </summary>
    public enum ToolbarItems
    {
        New,
        Modify,
        Delete,
        Save,
        Cancel,
        Post,
        Copy,
        CancelBill,
        Export,
        Import
    }

    /// <summary>
    /// 状态栏项目：每个标签后跟一个显示内容的 Caption 项
    /// </summary>
    public enum StatusbarItems
    {
        Operator,
        OperatorCaption,
        InputDate,
        InputDateCaption,
        ModifyOperator,
        ModifyOperatorCaption,
        ModifyDate,
        ModifyDateCaption,
        Poster,
        PosterCaption,
        PostDate,
        PostDateCaption,
        CancelBillOperator,
        CancelBillOperatorCaption,
        CancelBillDate,
        CancelBillDateCaption
    }

    /// <summary>
    /// 登录用户信息
    /// </summary>
    public static class GlobalObject
    {
        public static string UserID { get; set; }
    }
}
