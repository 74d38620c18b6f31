/*
 * Defines two attributes for fields and properties: DisplayName carries a table column's shown
 * name and Comment carries the column's note, each held in a public field that its constructor
 * sets.
 */
using System;

namespace Dravetix.ExcelSerializer
{
    /// <summary>
    /// 表格列的显示名。
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DisplayName : Attribute
    {
        public string Name;

        public DisplayName(string name)
        {
            Name = name;
        }
    }

    /// <summary>
    /// 表格列的备注。
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class Comment : Attribute
    {
        public string Text;

        public Comment(string text)
        {
            Text = text;
        }
    }
}
