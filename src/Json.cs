/*
 * Holds plain data shapes for JSON, with no behavior of their own. JsonSaveData and its
 * ActionsShowInfo list form one shape, and JsonData and its Action list form another that adds
 * image_format and Special_tag. ActionsInfo keeps the two per-action flags as 0/1 enums instead of
 * strings. ActionsDicInfo and ActionsConstInfo are constructor-filled records of int values keyed
 * by an act string, and CategoryInfo pairs a display name with a stored value.
 */
using System.Collections.Generic;

namespace WpfApp1
{
    /// <summary>
    /// json文件导出类
    /// </summary>
    public class JsonSaveData
    {
        /// <summary>
        /// Typed as int here but as string in JsonData, so the same key does not round-trip between
        /// the two shapes without conversion.
        /// </summary>
        public int gender_support { get; set; }

        public string start_img { get; set; }

        public List<ActionsShowInfo> actions { get; set; }

        public int type_combobox { get; set; }
    }

    public class ActionsShowInfo
    {
        /// <summary>
        /// All five values are strings, so numeric fields such as frame and skip need parsing
        /// before any arithmetic.
        /// </summary>
        public string start { get; set; }
        public string frame { get; set; }
        public string skip { get; set; }
        public string dir { get; set; }
        public string output { get; set; }
    }

    public class ActionsDicInfo
    {
        /// <summary>
        /// Copies the arguments into the public fields unchanged; nothing checks for negative
        /// counts or a null act.
        /// </summary>
        public ActionsDicInfo(int _start, string _act, int _count)
        {
            start = _start;
            act = _act;
            count = _count;
        }

        public int start;
        public string act;
        public int count;
    }

    public class ActionsConstInfo
    {
        /// <summary>
        /// Adds frame and skip to the ActionsDicInfo fields but does not inherit from it, so the
        /// two types are not interchangeable.
        /// </summary>
        public ActionsConstInfo(int _start, string _act, int _count, int _frame,int _skip)
        {
            start = _start;
            act = _act;
            count = _count;
            frame = _frame;
            skip = _skip;
        }

        public int start;
        public string act;
        public int count;
        public int frame;
        public int skip;
    }

    /// <summary>
    /// 手册json文件导入类
    /// </summary>
    public class JsonData
    {
        /// <summary>
        /// 性别支持
        /// 0角色，1::W|武器，2::F|翅膀，4::M|打击特效，8=S|技能特效，16::Q背景
        /// </summary>

        public string gender_support { get; set; }


        /// <summary>
        /// 图片保存格式
        /// </summary>
        public string image_format { get; set; }

        /// <summary>
        /// 开始文件名
        /// </summary>
        public string start_img { get; set; }


        /// <summary>
        /// 动作部分
        /// </summary>
        public List<Action> actions { get; set; }

        /// <summary>
        /// 特殊标签
        /// </summary>
        public string Special_tag { get; set; }

        /// <summary>
        /// combobox 类型
        ///  0是自动导出文件的参数，1是手动导出文件的参数，
        /// </summary>
        public int type_combobox { get; set; }
    }

    /// <summary>
    /// json的动作info类
    /// </summary>
    public class Action
    {
        public string start { get; set; }
        public string frame { get; set; }
        public string skip { get; set; }
        public string output { get; set; }
        public string dir { get; set; }
        /// <summary>
        /// Both flags are free strings here, whereas ActionsInfo limits them to the 否 and 是 enum
        /// values.
        /// </summary>
        public string no_act_name { get; set; }
        public string ignor_offset { get; set; }

    }

    /// <summary>
    /// config.json action written by Window1; the two flags serialize as the numbers 0 and 1.
    /// </summary>
    public class ActionsInfo
    {
        public string start { get; set; }
        public string frame { get; set; }
        public string skip { get; set; }
        public string output { get; set; }
        public string dir { get; set; }
        public NoActEnum no_act_name { get; set; }
        /// <summary>
        /// An unset property defaults to 否, value 0.
        /// </summary>
        public IgnoreOffsetEnum ignor_offset { get; set; }
    }

    public enum NoActEnum
    {
        否 = 0,
        是 = 1
    }

    public enum IgnoreOffsetEnum
    {
        否 = 0,
        是 = 1
    }

    /// <summary>
    /// A combo box entry: Name is shown, Value is stored.
    /// </summary>
    public class CategoryInfo
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class New
    {
        public string name { get; set; }
        public string id { get; set; } 
    }
}
