/*
 * An attribute placed on properties to describe one table column: header text, width, alignment,
 * format, whether it is a checkbox, switch or radio column, and whether it is fixed or visible.
 * DisplayName is resolved on every read. With a resource key it asks LanguageManager for the
 * current text and falls back to the default name. The constructors chain, so each sets left
 * alignment, visible true and every other flag false.
 */
using AntdUI;
using Language;
using System;

namespace CoreTool
{
    [AttributeUsage(AttributeTargets.Property)]
    public class TableColumnAttribute : Attribute
    {
        private string resourceKey;  // 资源键名
        private string defaultDisplayName;  // 默认显示名称
        private string width;        // 列宽
        private bool lineBreak;      // 是否换行
        private ColumnAlign align;  // 对齐方式
        private string format;       // 格式化字符串
        private bool isCheck;        // 是否是复选框列
        private bool isSwitch;       // 是否是开关列
        private bool isRadio;      // 是否是单选框列
        private bool isFixed;        // 是否固定
        private bool visible;        // 是否可见

        /// <summary>
        /// A null or empty key turns off the lookup, and DisplayName returns the default name.
        /// </summary>
        public string ResourceKey
        {
            get => resourceKey;
            set => resourceKey = value;
        }

        /// <summary>
        /// Because the value is looked up on each read, a language change shows up the next time
        /// the header is read. With a key set, assigning DisplayName changes only the fallback used
        /// when the lookup returns null.
        /// </summary>
        public string DisplayName
        {
            get
            {
                // 如果设置了资源键名，优先从资源获取
                if (!string.IsNullOrEmpty(resourceKey))
                {
                    var localizedName = LanguageManager.GetLocalizedString(resourceKey);
                    return localizedName ?? defaultDisplayName;
                }
                return defaultDisplayName;
            }
            set => defaultDisplayName = value;
        }

        
        /// <summary>
        /// Stays null unless set through this property or the three- or four-argument constructor.
        /// </summary>
        public string Width 
        { 
            get => width;
            set => width = value;
        }
        
        public bool LineBreak 
        { 
            get => lineBreak;
            set => lineBreak = value;
        }
        
        public ColumnAlign Align 
        { 
            get => align;
            set => align = value;
        }
        
        /// <summary>
        /// Stays null unless set, as no constructor assigns it.
        /// </summary>
        public string Format 
        { 
            get => format;
            set => format = value;
        }
        
        public bool IsCheck 
        { 
            get => isCheck;
            set => isCheck = value;
        }
        
        public bool IsSwitch 
        { 
            get => isSwitch;
            set => isSwitch = value;
        }

        public bool IsRadio
        {
            get => isRadio;
            set => isRadio = value;
        }
        public bool Fixed 
        { 
            get => isFixed;
            set => isFixed = value;
        }
        
        public bool Visible 
        { 
            get => visible;
            set => visible = value;
        }

        /// <summary>
        /// ResourceKey, DisplayName, Width and Format stay null. The false assignments repeat the
        /// C# default, and only visible changes to true.
        /// </summary>
        public TableColumnAttribute()
        {
            // 设置默认值
            align = ColumnAlign.Left;
            lineBreak = false;
            isCheck = false;
            isSwitch = false;
            isRadio = false;
            isFixed = false;
            visible = true;
        }

        /// <summary>
        /// 构造函数，支持资源键名
        /// </summary>
        public TableColumnAttribute(string resourceKey, string defaultDisplayName)
        {
            this.resourceKey = resourceKey;
            this.defaultDisplayName = defaultDisplayName;
            align = ColumnAlign.Left;
            lineBreak = false;
            isCheck = false;
            isSwitch = false;
            isRadio = false;
            isFixed = false;
            visible = true;
        }

        /// <summary>
        /// 构造函数，支持资源键名和宽度
        /// </summary>
        public TableColumnAttribute(string resourceKey, string defaultDisplayName, string width)
            : this(resourceKey, defaultDisplayName)
        {
            this.width = width;
        }

        /// <summary>
        /// 构造函数，支持资源键名、宽度和对齐方式
        /// </summary>
        public TableColumnAttribute(string resourceKey, string defaultDisplayName, string width, ColumnAlign align)
            : this(resourceKey, defaultDisplayName, width)
        {
            this.align = align;
        }
    }
}
