namespace Controls
{
    /// <summary>
    /// 导航栏纵向位置
    /// </summary>
    public enum Position
    {
        /// <summary>
        /// Top is 0, so an unset Position means Top.
        /// </summary>
        Top,
        Bottom
    }
    /// <summary>
    /// LED 状态枚举
    /// </summary>
    public enum LedStatus
    {
        /// <summary>
        /// Default is 0, so an unset LedStatus reads as Default; values are implicit, so reordering
        /// changes any stored numbers.
        /// </summary>
        Default,  // 默认状态
        Running,  // 运行状态
        Idle,     // 空闲状态
        Alarm     // 报警状态
    }
    /// <summary>
    /// 导航项类型枚举
    /// </summary>
    public enum NavigationItemType
    {
        /// <summary>
        /// 普通项
        /// </summary>
        Normal,
        /// <summary>
        /// 设置项目（齿轮）
        /// </summary>
        Settings,
        /// <summary>
        /// 人员管理
        /// </summary>
        UserManagement
    }
}
