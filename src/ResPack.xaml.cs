using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using Brush = System.Windows.Media.Brush;
using Color = System.Drawing.Color;
using Image = System.Drawing.Image;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Point = System.Windows.Point;

namespace WpfApp1
{
    /// <summary>
    /// ResPack.xaml 的交互逻辑
    /// </summary>
    public partial class ResPack : Window
    {
        /// <summary>
        /// Key under which Util.GetFolderPath and Util.SaveFolderPath keep this window's settings:
        /// the input, output and resource paths and the two saved checkbox states.
        /// </summary>
        private const string FolderName = "ResPack";

        //1500毫秒后 图片存放目录提示信息隐藏
        private System.Windows.Forms.Timer timerGetTime;

        /// <summary>
        /// Extension that check_png_name appends when probing a frame number. btn_createJson sets
        /// it per folder before counting frames, so a template is measured against either the png
        /// or the bmp set, never both.
        /// </summary>
        private string endName = ".png";
        /// <summary>
        /// Largest single bucket of countPixel after check_no_image has scanned an image, that is,
        /// how many bytes share the most common byte value.
        /// </summary>
        private int _maxPixel;
        /// <summary>
        /// Histogram with one slot per byte value 0 to 255. check_png_name allocates it before each
        /// image, and check_no_image clears and fills it.
        /// </summary>
        private int[] countPixel;
        /// <summary>
        /// How many consecutive frame numbers make up one id entry. GetIdListName steps through a
        /// folder by this amount, DoWork_Handler uses half of it as the distance to the second
        /// image set in gender mode 2, and the type, gender and table handlers all rewrite it.
        /// </summary>
        private int defCount = 10000;  //原来10个动作的数量
        /// <summary>
        /// Folder whose act_config.json is read and written. GetIdListName sets it to the first
        /// folder added while idlist is still empty.
        /// </summary>
        private string nowPath;
        /// <summary>
        /// Maps each type index to the action names offered by the action-name column of the table;
        /// TypeSelChange hands the matching list to column 3.
        /// </summary>
        Dictionary<int, List<string>> actUseDic;
        /// <summary>
        /// Snapshot of cbMes5 taken at start; when true the finished type folder is opened in the
        /// shell.
        /// </summary>
        private bool isCbOpenDir = true;
        /// <summary>
        /// While true, TypeSelChange updates defCount and the column items but does not call
        /// CreateConfigClicked, so changing the combo boxes from code does not regenerate the
        /// action table.
        /// </summary>
        private bool initComboSel;
        /// <summary>
        /// Index of the selected model type. It is the key into typeDirectory and picks the
        /// defCount rules, and it is read from the worker thread by GetDirName and GetFileName.
        /// </summary>
        private int cbSelIndex;
        /// <summary>
        /// Text of the selected type item; it names the output subfolder under the export folder
        /// and the folder that BtnCopyPng and SaveAtlasTxt read.
        /// </summary>
        private string cbSelName;
        /// <summary>
        /// Selected gender option. 0 and 1 write every frame with sex field "0" or "1"; 2 writes
        /// the main frame as "0" and a second frame half a range later as "1".
        /// </summary>
        private int cbSelGenValue;
        /// <summary>
        /// Id entries shown in the idList grid. Most refreshes build a new collection and reassign
        /// idList.ItemsSource instead of editing the bound one.
        /// </summary>
        private ObservableCollection<IdPackDir> idlist = new ObservableCollection<IdPackDir>();
        /// <summary>
        /// Value passed as the last field of the packer command. BtnCommandClicked parses it from
        /// alpha_value and falls back to 10.
        /// </summary>
        private int alpha = 10;
        /// <summary>
        /// Export folder captured when packing starts; __cache__ and the final type folder live
        /// under it.
        /// </summary>
        private string outPath;
        /// <summary>
        /// Snapshot of cbMes2; when true, MovePngFile hands every frame to
        /// ImageLibraries.WipeBlackImage2 instead of copying it.
        /// </summary>
        private bool isCbNoBlack;
        /// <summary>
        /// Snapshot of cbMes4; when true, ChangeMonsterPlist adds direction copies to plists whose
        /// name contains "monster".
        /// </summary>
        private bool isCbMonsterOneDir;
        /// <summary>
        /// Snapshot of cbConfig. True packs every id entry in one worker run with the table on
        /// screen; false runs one worker per entry and reloads the table when the entry's folder
        /// changes.
        /// </summary>
        private bool isCbSameConfig;
        /// <summary>
        /// Snapshot of cbMes6; when true, a successful run ends by copying the results into the
        /// resource folder.
        /// </summary>
        private bool isCbCopyAllFile;
        /// <summary>
        /// Maps an action name to the number written into folder and file names. "特效" and "待机"
        /// share "0", and names missing here, such as "占位空图", make GetDirName and GetFileName
        /// return an empty string.
        /// </summary>
        private Dictionary<string, string> actIdDic;
        /// <summary>
        /// Offset of each copied frame, keyed by the output png file name. MovePngFile fills it
        /// during the sequential copy phase, and ChangePlistFile reads it afterwards when it
        /// rewrites the offset values.
        /// </summary>
        private Dictionary<string, Point> placementsDic = new Dictionary<string, Point>();
        /// <summary>
        /// Maps a type index to the name prefix used for folders, files and plist names. Several
        /// indices share a prefix, for example 0, 9, 10, 15, 20, 25 and 30 all give "player".
        /// </summary>
        private Dictionary<int, string> typeDirectory;
        /// <summary>
        /// True when the effect type has more than one filled table row. Each id entry is then
        /// paired with a single table row instead of running every row.
        /// </summary>
        private bool isSfxCount;
        /// <summary>
        /// Worker of the current run. A new instance is created for every run and for every chained
        /// entry, so each instance carries exactly one set of handlers.
        /// </summary>
        private BackgroundWorker bgWorker;
        /// <summary>
        /// Maximum of the progress bar. It is 100 during the copy phase and the folder count plus
        /// the copy count during packing, and ProgressChanged_Handler scales to it.
        /// </summary>
        private double maximum = 100f;
        /// <summary>
        /// Cache folder __cache__/outModeCache that receives the packer output; its plists are
        /// post-processed there before MoveAllFile moves everything to the type folder.
        /// </summary>
        private string outResPath;
        /// <summary>
        /// Set before switching to Window1 so that closing this window does not end the process.
        /// </summary>
        private bool noShowMainWindow = false;
        /// <summary>
        /// Folder of the most recently packed entry in per-entry mode; the next entry reloads and
        /// saves the action table only when its folder differs.
        /// </summary>
        private string oldPackPath = "";
        /// <summary>
        /// Maps a name prefix to the number that starts each line of ModelAtlasSplitConfigs.txt.
        /// </summary>
        private Dictionary<string, int> modelTypeDic;
        /// <summary>
        /// Set when any packer run prints "pictureTooBig:". SaveAtlasTxt writes the split list only
        /// when this is set, and each run clears it at start.
        /// </summary>
        private bool needOutAltas;
        /// <summary>
        /// Position in outSameList of the entry the current worker packs in per-entry mode.
        /// </summary>
        private int outIndex;
        /// <summary>
        /// The id entries captured when per-entry packing starts; the chained workers walk it by
        /// outIndex.
        /// </summary>
        private ObservableCollection<IdPackDir> outSameList;
        /// <summary>
        /// Phase text written by the worker and shown by ProgressChanged_Handler on the next
        /// progress report.
        /// </summary>
        private string exShowStr = "";
        /// <summary>
        /// Row index of the last table row with a frame count, as last seen for the effect type;
        /// CellDataContextChanged rebuilds the effect ids when the row moves.
        /// </summary>
        private int splitCount;
        /// <summary>
        /// Lowest frame number GetIdListName will start a range from. RushCellEditChange sets it to
        /// the smallest table start, and regenerating or loading a table resets it to 0.
        /// </summary>
        private int idListStart;

        //定义一个代理函数 最好先把参数信息查出来
        public event DelRushDirLs DirIsClickFunc;

        //构造函数
        public ResPack()
        {
            InitializeComponent();
            // The event's delegate is passed to each ResPackDir built in InputTextChange1, so
            // folder checkbox changes arrive in DirIsClick.
            DirIsClickFunc += DirIsClick;
            //通过构造函数初始，初始化代理变量，绑定方法。
            timerGetTime = new System.Windows.Forms.Timer();
            // The timer ticks once per message: HandleTime stops it and fades the message out 1.5
            // seconds after the last ShowMessageLable call.
            timerGetTime.Tick += HandleTime;
            timerGetTime.Interval = 1500;
        }

        private void UiLoaded(object sender, RoutedEventArgs e)
        {
            // Appends the text returned by Util.GetWebsiteStr, computed from the current title
            // length and window width.
            Title += Util.GetWebsiteStr(Title.Length,Width);
            // The lookup tables must exist before TypeSelChange runs, because it returns at once
            // while actUseDic is null.
            InitActUseDic();
            // With initComboSel set, this call only sets defCount, the gender box state and the
            // action-name column items; no table is built yet because no folder has been chosen.
            initComboSel = true;
            TypeSelChange(null, null);
            initComboSel = false;
            // Fills modelTypeDic, which SaveAtlasTxt needs after the first successful run.
            InitNameType();
            // Restores the paths saved by the text-change handlers; an empty result leaves the box
            // empty.
            textBox1.Text = Util.GetFolderPath(FolderName, "input");
            textBox2.Text = Util.GetFolderPath(FolderName, "output");
            textBox3.Text = Util.GetFolderPath(FolderName, "resPath");
            string folderPath = Util.GetFolderPath(FolderName, "cbMes5_s");
            // An empty stored value means the setting was never saved, so opening the output
            // folder after packing defaults to on.
            cbMes5.IsChecked = folderPath == "1" || folderPath == "";
            // Copying to the resource folder after packing is on only when "1" was saved.
            cbMes6.IsChecked = Util.GetFolderPath(FolderName, "cbMes6_s") == "1";
        }

        private void windows_close(object sender, CancelEventArgs e)
        {
            // 切换工具 closes this window to hand over to Window1.
            if (noShowMainWindow) return;
            // Ends the whole process, including any running worker, whenever the window closes for
            // a reason other than switching tools.
            Environment.Exit(0);
        }

        /**
         * 帮助提示按钮点击方法
         */
        private void Helpclick(object sender, EventArgs e)
        {
            // Hands a fixed help address to the shell, which opens it with the default handler for
            // that kind of address.
            Process.Start("http://video-help.example:9999/shipin/dabaoyifu0627.mp4");
        }
        private void AnimationHeightCompleted(object sender, EventArgs e)
        {
            // Runs when the 0.3 second fade-out ends; hiding the panel keeps its zero-opacity
            // content from being shown again by later layout.
            mesShow.Visibility = Visibility.Hidden;
        }

        public void HandleTime(object myObject, EventArgs myEventArgs)
        {
            // Stopping first makes the fade run once per message instead of every 1.5 seconds.
            timerGetTime.Stop();
            DoubleAnimation animationBegin = new DoubleAnimation(1f, 0f, new Duration(TimeSpan.FromSeconds(0.3f)));
            animationBegin.Completed += AnimationHeightCompleted;
            mesShow.BeginAnimation(UIElement.OpacityProperty, animationBegin);
        }

        private void ShowMessageLable(string str)
        {
            MessageLable.Content = str;
            // Starting from opacity 0 with the panel visible lets the 0.3 second fade-in run from
            // fully transparent.
            mesShow.Opacity = 0f;
            mesShow.Visibility = Visibility.Visible;
            DoubleAnimation animationBegin = new DoubleAnimation(0f, 1f, new Duration(TimeSpan.FromSeconds(0.3f)));
            mesShow.BeginAnimation(UIElement.OpacityProperty, animationBegin);
            // Stop followed by Start restarts the countdown, so a new message gets its full 1.5
            // seconds even if an older one was still showing.
            timerGetTime.Stop();
            timerGetTime.Start();
        }

        /**
         * 打开文件夹按钮
         */
        private void BtnOpenFileClicked(object sender, RoutedEventArgs e)
        {
            // The chosen folder is written to textBox1, and the text-change handling then lists
            // its subfolders.
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = "请选择文件夹";
            dialog.ShowNewFolderButton = true;
            var result = dialog.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                textBox1.Text = dialog.SelectedPath;
            }
        }

        //输出文件夹
        private void BtnOutFileClicked(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = "请选择文件夹";
            dialog.ShowNewFolderButton = true;
            var result = dialog.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // Sets the export folder; InputTextChange2 saves it once the folder exists.
                textBox2.Text = dialog.SelectedPath;
            }
        }

        /**
         * 导入图片目录 加载table数据
         */
        private void input_text_change3(object sender, TextChangedEventArgs e)
        {
            // Empty or missing folders are not saved, so the previously saved resource path stays
            // in the settings.
            if (string.IsNullOrEmpty(textBox3.Text) || !Directory.Exists(textBox3.Text)) return;
            Util.SaveFolderPath(FolderName, "resPath", textBox3.Text);
        }

        private void SaveVersions()
        {
            // Stored as "1" or "0" and read back by UiLoaded on the next start.
            Util.SaveFolderPath(FolderName, "cbMes5_s", cbMes5.IsChecked == true ? "1" : "0");
            Util.SaveFolderPath(FolderName, "cbMes6_s", cbMes6.IsChecked == true ? "1" : "0");
        }

        private void InitActUseDic()
        {
            // Builds the three lookup tables that the folder, file and atlas names depend on:
            // action names per type, action name to action number, and type index to name prefix.
            actUseDic = new Dictionary<int, List<string>>();
            var stringList1 = new List<string>
            {
                "待机",
                "预备攻击",
                "行走",
                "跑步",
                "物理攻击",
                "采矿",
                "魔法攻击",
                "采集",
                "被攻击",
                "死亡"
            };
            // Types 0, 3, 4, 5 and 6 share this one list object, so a change to it would show for
            // all five.
            actUseDic.Add(0, stringList1);
            actUseDic.Add(3, stringList1);
            actUseDic.Add(4, stringList1);
            actUseDic.Add(5, stringList1);
            actUseDic.Add(6, stringList1);
            var stringList2 = new List<string>
            {
                "待机",
                "预备攻击",
                "行走",
                "跑步",
                "物理攻击",
                "采矿",
                "魔法攻击",
                "采集",
                "被攻击",
                "死亡",
                "出生",
                "展示"
            };
            actUseDic.Add(1, stringList2);
            // The npc type has only the two actions that its template in btn_createJson creates.
            actUseDic.Add(7, new List<string>
            {
                "待机",
                "物理攻击"
            });
            // The effect type has a single action; DoWork_Handler and the naming methods treat
            // "特效" as the effect case.
            actUseDic.Add(2, new List<string> { "特效" });
            actUseDic.Add(8, new List<string>
            {
                "待机",
                "行走",
                "跑步",
                "被攻击",
                "死亡",
                "占位空图"
            });
            actUseDic.Add(9, new List<string>
            {
                "骑乘站立",
                "骑乘走",
                "骑乘跑",
                "骑乘受击",
                "骑乘死亡",
                "占位空图"
            });
            // Types 10 to 14 end with "占位空图", matching the placeholder row btn_createJson appends
            // with 0 frames and 80 skipped numbers.
            actUseDic.Add(10, new List<string>
            {
                "倚天辟地",
                "追心刺",
                "三绝杀",
                "断岳斩",
                "横扫千军",
                "凤舞祭",
                "惊雷爆",
                "冰天雪地",
                "双龙破",
                "虎啸诀",
                "八卦掌",
                "三焰咒",
                "万剑归宗",
                "占位空图"
            });
            actUseDic.Add(11, new List<string>
            {
                "倚天辟地",
                "追心刺",
                "三绝杀",
                "断岳斩",
                "横扫千军",
                "凤舞祭",
                "惊雷爆",
                "冰天雪地",
                "双龙破",
                "虎啸诀",
                "八卦掌",
                "三焰咒",
                "万剑归宗",
                "占位空图"
            });
            actUseDic.Add(12, new List<string>
            {
                "倚天辟地",
                "追心刺",
                "三绝杀",
                "断岳斩",
                "横扫千军",
                "凤舞祭",
                "惊雷爆",
                "冰天雪地",
                "双龙破",
                "虎啸诀",
                "八卦掌",
                "三焰咒",
                "万剑归宗",
                "占位空图"
            });
            actUseDic.Add(13, new List<string>
            {
                "倚天辟地",
                "追心刺",
                "三绝杀",
                "断岳斩",
                "横扫千军",
                "凤舞祭",
                "惊雷爆",
                "冰天雪地",
                "双龙破",
                "虎啸诀",
                "八卦掌",
                "三焰咒",
                "万剑归宗",
                "占位空图"
            });
            actUseDic.Add(14, new List<string>
            {
                "倚天辟地",
                "追心刺",
                "三绝杀",
                "断岳斩",
                "横扫千军",
                "凤舞祭",
                "惊雷爆",
                "冰天雪地",
                "双龙破",
                "虎啸诀",
                "八卦掌",
                "三焰咒",
                "万剑归宗",
                "占位空图"
            });
            actUseDic.Add(15, new List<string>
            {
                "待机",
                "预备攻击",
                "行走",
                "采矿",
                "跑步",
                "物理攻击",
                "采矿",
                "魔法攻击",
                "采集",
                "被攻击",
                "死亡",
                "刺客潜行",
                "普攻重击",
                "刺客霜月",
                "刺客动作1",
                "刺客旋风腿",
                "占位空图"
            });
            actUseDic.Add(16, new List<string>
            {
                "待机",
                "预备攻击",
                "行走",
                "采矿",
                "跑步",
                "物理攻击",
                "采矿",
                "魔法攻击",
                "采集",
                "被攻击",
                "死亡",
                "刺客潜行",
                "普攻重击",
                "刺客霜月",
                "刺客动作1",
                "刺客旋风腿",
                "占位空图"
            });
            actUseDic.Add(17, new List<string>
            {
                "待机",
                "预备攻击",
                "行走",
                "采矿",
                "跑步",
                "物理攻击",
                "采矿",
                "魔法攻击",
                "采集",
                "被攻击",
                "死亡",
                "刺客潜行",
                "普攻重击",
                "刺客霜月",
                "刺客动作1",
                "刺客旋风腿",
                "占位空图"
            });
            actUseDic.Add(18, new List<string>
            {
                "待机",
                "预备攻击",
                "行走",
                "采矿",
                "跑步",
                "物理攻击",
                "采矿",
                "魔法攻击",
                "采集",
                "被攻击",
                "死亡",
                "刺客潜行",
                "普攻重击",
                "刺客霜月",
                "刺客动作1",
                "刺客旋风腿",
                "占位空图"
            });
            actUseDic.Add(19, new List<string>
            {
                "待机",
                "预备攻击",
                "行走",
                "采矿",
                "跑步",
                "物理攻击",
                "采矿",
                "魔法攻击",
                "采集",
                "被攻击",
                "死亡",
                "刺客潜行",
                "普攻重击",
                "刺客霜月",
                "刺客动作1",
                "刺客旋风腿",
                "占位空图"
            });
            actUseDic.Add(20, new List<string>
            {
                "待机",
                "预备攻击",
                "行走",
                "采矿",
                "跑步",
                "物理攻击",
                "采矿",
                "魔法攻击",
                "采集",
                "被攻击",
                "死亡",
                "箭雨1",
                "箭雨2",
                "占位空图"
            });
            actUseDic.Add(21, new List<string>
            {
                "待机",
                "预备攻击",
                "行走",
                "采矿",
                "跑步",
                "物理攻击",
                "采矿",
                "魔法攻击",
                "采集",
                "被攻击",
                "死亡",
                "箭雨1",
                "箭雨2",
                "占位空图"
            });
            actUseDic.Add(22, new List<string>
            {
                "待机",
                "预备攻击",
                "行走",
                "采矿",
                "跑步",
                "物理攻击",
                "采矿",
                "魔法攻击",
                "采集",
                "被攻击",
                "死亡",
                "箭雨1",
                "箭雨2",
                "占位空图"
            });
            actUseDic.Add(23, new List<string>
            {
                "待机",
                "预备攻击",
                "行走",
                "采矿",
                "跑步",
                "物理攻击",
                "采矿",
                "魔法攻击",
                "采集",
                "被攻击",
                "死亡",
                "箭雨1",
                "箭雨2",
                "占位空图"
            });
            actUseDic.Add(24, new List<string>
            {
                "待机",
                "预备攻击",
                "行走",
                "采矿",
                "跑步",
                "物理攻击",
                "采矿",
                "魔法攻击",
                "采集",
                "被攻击",
                "死亡",
                "箭雨1",
                "箭雨2",
                "占位空图"
            });
            actUseDic.Add(25, new List<string>
            {
                "待机",
                "预备攻击",
                "行走",
                "采矿",
                "跑步",
                "物理攻击",
                "采矿",
                "魔法攻击",
                "采集",
                "被攻击",
                "死亡",
                "降龙伏虎",
                "推山掌",
                "占位空图"
            });
            actUseDic.Add(26, new List<string>
            {
                "待机",
                "预备攻击",
                "行走",
                "采矿",
                "跑步",
                "物理攻击",
                "采矿",
                "魔法攻击",
                "采集",
                "被攻击",
                "死亡",
                "降龙伏虎",
                "推山掌",
                "占位空图"
            });
            actUseDic.Add(27, new List<string>
            {
                "待机",
                "预备攻击",
                "行走",
                "采矿",
                "跑步",
                "物理攻击",
                "采矿",
                "魔法攻击",
                "采集",
                "被攻击",
                "死亡",
                "降龙伏虎",
                "推山掌",
                "占位空图"
            });
            actUseDic.Add(28, new List<string>
            {
                "待机",
                "预备攻击",
                "行走",
                "采矿",
                "跑步",
                "物理攻击",
                "采矿",
                "魔法攻击",
                "采集",
                "被攻击",
                "死亡",
                "降龙伏虎",
                "推山掌",
                "占位空图"
            });
            actUseDic.Add(29, new List<string>
            {
                "待机",
                "预备攻击",
                "行走",
                "采矿",
                "跑步",
                "物理攻击",
                "采矿",
                "魔法攻击",
                "采集",
                "被攻击",
                "死亡",
                "降龙伏虎",
                "推山掌",
                "占位空图"
            });
            // Types 30 to 33 offer only the four actions their template creates plus the
            // placeholder name.
            actUseDic.Add(30, new List<string>
            {
                "夺魂闪",
                "破空击",
                "穿云轰",
                "白虹贯日",
                "占位空图"
            });
            actUseDic.Add(31, new List<string>
            {
                "夺魂闪",
                "破空击",
                "穿云轰",
                "白虹贯日",
                "占位空图"
            });
            actUseDic.Add(32, new List<string>
            {
                "夺魂闪",
                "破空击",
                "穿云轰",
                "白虹贯日",
                "占位空图"
            });
            actUseDic.Add(33, new List<string>
            {
                "夺魂闪",
                "破空击",
                "穿云轰",
                "白虹贯日",
                "占位空图"
            });
            // Action numbers written into folder and file names by GetDirName and GetFileName. For
            // example "行走" gives 1, so a player walk folder is named player_0012_0_1.
            actIdDic = new Dictionary<string, string>
            {
                {
                    "待机",
                    "0"
                },
                {
                    "物理攻击",
                    "2"
                },
                {
                    "魔法攻击",
                    "3"
                },
                {
                    "行走",
                    "1"
                },
                {
                    "出生",
                    "9"
                },
                {
                    "死亡",
                    "4"
                },
                {
                    "跑步",
                    "5"
                },
                {
                    "采矿",
                    "10"
                },
                {
                    "展示",
                    "6"
                },
                {
                    "采集",
                    "8"
                },
                {
                    "预备攻击",
                    "11"
                },
                {
                    "被攻击",
                    "7"
                },
                {
                    "特效",
                    "0"
                },
                {
                    "骑乘站立",
                    "17"
                },
                {
                    "骑乘走",
                    "18"
                },
                {
                    "骑乘跑",
                    "19"
                },
                {
                    "骑乘受击",
                    "20"
                },
                {
                    "骑乘死亡",
                    "21"
                },
                {
                    "倚天辟地",
                    "22"
                },
                {
                    "追心刺",
                    "23"
                },
                {
                    "三绝杀",
                    "24"
                },
                {
                    "断岳斩",
                    "25"
                },
                {
                    "横扫千军",
                    "26"
                },
                {
                    "凤舞祭",
                    "27"
                },
                {
                    "惊雷爆",
                    "28"
                },
                {
                    "冰天雪地",
                    "29"
                },
                {
                    "双龙破",
                    "30"
                },
                {
                    "虎啸诀",
                    "31"
                },
                {
                    "八卦掌",
                    "32"
                },
                {
                    "三焰咒",
                    "33"
                },
                {
                    "万剑归宗",
                    "34"
                },
                {
                    "刺客潜行",
                    "36"
                },
                {
                    "普攻重击",
                    "37"
                },
                {
                    "刺客霜月",
                    "39"
                },
                {
                    "刺客动作1",
                    "40"
                },
                {
                    "刺客旋风腿",
                    "41"
                },
                {
                    "箭雨1",
                    "42"
                },
                {
                    "箭雨2",
                    "43"
                },
                {
                    "推山掌",
                    "44"
                },
                {
                    "降龙伏虎",
                    "45"
                },
                {
                    "夺魂闪",
                    "46"
                },
                {
                    "破空击",
                    "47"
                },
                {
                    "穿云轰",
                    "48"
                },
                {
                    "白虹贯日",
                    "49"
                }
            };
            // Name prefix for each type index. BtnCopyPng also uses it as the destination
            // subfolder, with "sfx" replaced by "effect".
            typeDirectory = new Dictionary<int, string>
            {
                {
                    0,
                    "player"
                },
                {
                    1,
                    "monster"
                },
                {
                    2,
                    "sfx"
                },
                {
                    3,
                    "weapon"
                },
                {
                    4,
                    "hair"
                },
                {
                    5,
                    "wings"
                },
                {
                    6,
                    "shield"
                },
                {
                    7,
                    "npc"
                },
                {
                    8,
                    "monster"
                },
                {
                    9,
                    "player"
                },
                {
                    10,
                    "player"
                },
                {
                    11,
                    "weapon"
                },
                {
                    12,
                    "hair"
                },
                {
                    13,
                    "wings"
                },
                {
                    14,
                    "shield"
                },
                {
                    15,
                    "player"
                },
                {
                    16,
                    "weapon"
                },
                {
                    17,
                    "hair"
                },
                {
                    18,
                    "wings"
                },
                {
                    19,
                    "shield"
                },
                {
                    20,
                    "player"
                },
                {
                    21,
                    "weapon"
                },
                {
                    22,
                    "hair"
                },
                {
                    23,
                    "wings"
                },
                {
                    24,
                    "shield"
                },
                {
                    25,
                    "player"
                },
                {
                    26,
                    "weapon"
                },
                {
                    27,
                    "hair"
                },
                {
                    28,
                    "wings"
                },
                {
                    29,
                    "shield"
                },
                {
                    30,
                    "player"
                },
                {
                    31,
                    "weapon"
                },
                {
                    32,
                    "hair"
                },
                {
                    33,
                    "wings"
                }
            };
        }

        public void SetProcedureState(bool state)
        {
            // The bar, percentage and phase text are cleared on both start and finish, so a new
            // run never shows the previous run's numbers.
            progressBar1.Value = 0;
            LabelProgress.Content = "0%";
            lbExShowStr.Content = "";
            if (state)
            {
                // While a run is active the command button is hidden, which keeps a second run
                // from starting while this one is busy.
                btn_command.Visibility = Visibility.Hidden;
                progressBar1.Visibility = Visibility.Visible;
                LabelProgress.Visibility = Visibility.Visible;
            }
            else
            {
                btn_command.Visibility = Visibility.Visible;
                progressBar1.Visibility = Visibility.Hidden;
                LabelProgress.Visibility = Visibility.Hidden;
            }
        }

        private void ProgressChanged_Handler(object sender, ProgressChangedEventArgs args)
        {
            // The reported "percentage" is a running count of finished steps, not a percentage.
            progressBar1.Value = args.ProgressPercentage;
            progressBar1.Maximum = maximum;
            // Converts the count to a percentage of maximum. For example, with maximum 50 and a
            // count of 25 the label shows 50%.
            var counter = (args.ProgressPercentage) * 100 / maximum;
            counter = Math.Round(counter, 2);
            // Capped at 99.8 so the label never reads 100 while work remains; the success message
            // marks the end.
            counter = counter > 99.8 ? 99.8 : counter;
            LabelProgress.Content = counter + "%";
            // Shows the phase text set by the worker, such as the copy or packing step.
            lbExShowStr.Content = exShowStr;
        }

        /**
         * 处理按钮点击方法
         */
        private void BtnCommandClicked(object sender, RoutedEventArgs e)
        {
            // Both folders must exist before anything is saved or started.
            if (!Directory.Exists(textBox1.Text))
            {
                MessageBox.Show("导入目录不存在!", "提示");
                return;
            }
            if (!Directory.Exists(textBox2.Text))
            {
                MessageBox.Show("导出目录不存在!", "提示");
                return;
            }
            // Saves both checkbox states so the next start restores them.
            SaveVersions();
            var datas = idList.ItemsSource as ObservableCollection<IdPackDir>;
            bool flag = true;
            // At least one id entry needs an IdStr; a missing id list counts as empty and gives
            // the same message.
            foreach (var p in datas ?? new ObservableCollection<IdPackDir>())
            {
                if (p.IdStr != null)
                {
                    flag = false;
                    break;
                }
            }
            if (flag)
            {
                MessageBox.Show("请填写对应编号!", "提示");
                return;
            }
            // Any non-numeric alpha value falls back to 10.
            if(!int.TryParse(alpha_value.Text, out alpha))
            {
                alpha = 10;
            }
            // Cleared per run so the atlas split list reflects only what this run's packer
            // printed.
            needOutAltas = false;
            outPath = textBox2.Text;
            // Checkbox values are read here on the UI thread; the worker and completion handler
            // use these copies.
            isCbNoBlack = cbMes2.IsChecked == true;
            isCbMonsterOneDir = cbMes4.IsChecked == true;
            isCbSameConfig = cbConfig.IsChecked == true;
            isCbOpenDir = cbMes5.IsChecked == true;
            isCbCopyAllFile = cbMes6.IsChecked == true;
            // Writes the table on screen to nowPath/act_config.json before packing, so the folder
            // keeps the configuration that was used.
            SaveConfig(nowPath);
            SetProcedureState(true);
            // In per-entry mode each worker run packs only outSameList[outIndex], starting with
            // entry 0.
            if (!isCbSameConfig)
            {
                outIndex = 0;
                outSameList = datas;
                if (outSameList.Count == 0) return;
                // The first entry runs with the table on screen, so its folder counts as the last
                // one packed.
                oldPackPath = outSameList[0].path;
            }
            //以下是统计SFX图片数量;
            isSfxCount = CheckSfxCount();
            // A fresh worker with its own handlers; RunWorkerCompleted_Handler builds another one
            // the same way for each chained entry.
            bgWorker = new BackgroundWorker();
            bgWorker.WorkerReportsProgress = true;
            bgWorker.WorkerSupportsCancellation = true;

            //开启bgWorker线程去执行图片转换的耗时工作
            bgWorker.DoWork += DoWork_Handler;
            //在bgWorker主动调用ReportProgress时，触发此事件
            bgWorker.ProgressChanged += ProgressChanged_Handler;

            //在bgWorker的线程工作完成以后，触发此事件
            bgWorker.RunWorkerCompleted += RunWorkerCompleted_Handler;

            //启动bgWorker
            if (!bgWorker.IsBusy)
                bgWorker.RunWorkerAsync();
        }

        private void DoWork_Handler(object sender, DoWorkEventArgs args)
        {
            // Copies go to __cache__ under the export folder, one subfolder per entry id.
            var cachePath = System.IO.Path.Combine(outPath, "__cache__");
            Util.CreateDir(cachePath);
            // Table rows give start, frame count, skip count, action name and direction count for
            // each action.
            var actionList = split_action_list.ItemsSource as ObservableCollection<SplitActInfo>;
            var copyMoveList = new Dictionary<string, bool>();
            // Cleared per run so ChangePlistFile only sees offsets of frames copied in this run.
            placementsDic = new Dictionary<string, Point>();
            //0:先拷贝和重命名
            outResPath = System.IO.Path.Combine(cachePath, "outModeCache");
            Util.CreateDir(outResPath);
            ObservableCollection<IdPackDir> datas = null;

            // Shared config packs every entry with one table; otherwise only the entry at
            // outIndex, whose table was loaded by RunWorkerCompleted_Handler.
            if (isCbSameConfig)
            {
                datas = idList.ItemsSource as ObservableCollection<IdPackDir>;
            }
            else
            {
                datas = new ObservableCollection<IdPackDir>();
                datas.Add(outSameList[outIndex]);
            }

            // Row starts are relative to the first row's start. A non-numeric first start gives 0.
            int.TryParse(actionList.First().Start, out var allStart);
            // During copying the bar counts entries against 100.
            maximum = 100;
            int file_num = 0;
            exShowStr = "拷贝资源";
            //1copy
            foreach (var p in datas)
            {
                // Counted before the IdStr check, so entries without an id still use up a number;
                // in effect mode entry n stays paired with table row n.
                file_num++;
                bgWorker.ReportProgress(file_num);
                var actNum = 0;
                if (p.IdStr == null) continue;
                // Each entry gets its own cache folder named by its id.
                var packPath = System.IO.Path.Combine(cachePath, p.IdStr);
                Util.CreateDir(packPath);
                foreach (var q in actionList)
                {
                    actNum++;
                    // Rows without a start, such as the blank row kept at the end of the table,
                    // still advance actNum so row numbers stay aligned.
                    if (string.IsNullOrEmpty(q.Start)) continue;
                    // Unparsable values become 0; a direction count of 0 copies nothing for that
                    // row.
                    int.TryParse(q.Start, out var originalFrames);
                    int.TryParse(q.Frame, out var frame);
                    int.TryParse(q.Skip, out var skip);
                    int.TryParse(q.Dir, out var dir);
                    if (isSfxCount)
                    {
                        //如果是PC特效并且是 共用的数量>1则只提取你所选条目
                        if (file_num != actNum) continue;
                        // In effect mode the entry's own start already points at its row's first
                        // frame, so the row start is not added again.
                        originalFrames = 0;
                    }
                    // Frame number where this action begins for this entry. For example, entry
                    // start 600, row start 64 and first-row start 0 give 664.
                    var newActionStart = p.start + originalFrames - allStart;
                    //得到这个相对应的偏移量新地址 块是这个编号的
                    for (var j = 0; j < dir; j++)
                    {
                        // Each direction takes frame plus skip numbers. With start 664, frame 6
                        // and skip 2, direction 3 starts at 664 + 24 = 688 and copies 688 to 693.
                        var startFrame = newActionStart + ((frame + skip) * j);
                        // Output index inside one direction; it only advances for frames that
                        // exist and have an action name, so the output names stay gap-free.
                        var jj = 0;
                        for (var i = startFrame; i < startFrame + frame; i++)
                        {
                            // The png file is tried first and the bmp of the same number second,
                            // so a folder may mix both kinds.
                            var ext = ".png";
                            var fileName = string.Format("{0:D6}", i);
                            var quotePath = System.IO.Path.Combine(p.path, fileName + ext);
                            if (!File.Exists(quotePath))
                            {
                                ext = ".bmp";
                                quotePath = System.IO.Path.Combine(p.path, fileName + ext);
                            }
                            // Numbers with neither file, and rows without an action name, are
                            // skipped.
                            if (File.Exists(quotePath) && !string.IsNullOrEmpty(q.Output))
                            {
                                // Gender mode 0 writes every frame with sex field "0".
                                if (cbSelGenValue == 0)
                                {
                                    //单性别
                                    var dirName = GetDirName(p.IdStr, q.Output, j, "0");
                                    var movePath = System.IO.Path.Combine(packPath, dirName);
                                    // The dictionary acts as a set of every folder filled in this
                                    // run; each one is packed once later.
                                    copyMoveList[movePath] = true;
                                    var moveFileName = GetFileName(p.IdStr, q.Output, j, jj, "0");
                                    MovePngFile(quotePath, movePath, moveFileName);
                                }
                                else if (cbSelGenValue == 1)
                                {
                                    //双性
                                    var dirName = GetDirName(p.IdStr, q.Output, j, "1");
                                    var movePath = System.IO.Path.Combine(packPath, dirName);
                                    copyMoveList[movePath] = true;
                                    var moveFileName = GetFileName(p.IdStr, q.Output, j, jj, "1");
                                    // Gender mode 1 writes the same frames with sex field "1".
                                    MovePngFile(quotePath, movePath, moveFileName);
                                }
                                else if (cbSelGenValue == 2)
                                {
                                    //多性
                                    //获取高图
                                    var dirName = GetDirName(p.IdStr, q.Output, j, "0");
                                    var movePath = System.IO.Path.Combine(packPath, dirName);
                                    copyMoveList[movePath] = true;
                                    var moveFileName = GetFileName(p.IdStr, q.Output, j, jj, "0");
                                    // Gender mode 2 writes the main frame as sex "0" first.
                                    MovePngFile(quotePath, movePath, moveFileName);
                                    // The second set sits half a range later. With defCount 1200,
                                    // frame 664 pairs with 001264 of the same extension.
                                    var fileName2 = string.Format("{0:D6}", i + (defCount / 2));
                                    var quotePath2 = System.IO.Path.Combine(p.path, fileName2 + ext);
                                    // A missing second frame is skipped, but jj still advances
                                    // because the main frame was written.
                                    if (File.Exists(quotePath2))
                                    {
                                        //获取矮图
                                        var dirName2 = GetDirName(p.IdStr, q.Output, j, "1");
                                        var movePath2 = System.IO.Path.Combine(packPath, dirName2);
                                        copyMoveList[movePath2] = true;
                                        var moveFileName2 = GetFileName(p.IdStr, q.Output, j, jj, "1");
                                        MovePngFile(quotePath2, movePath2, moveFileName2);
                                    }
                                }
                                jj++;
                            }
                        }
                    }
                }
            }

            //2pack
            exShowStr = "正在打包资源, 请等待......";
            // The packing steps continue the same count, so the bar resumes where copying stopped
            // and ends near 100%.
            maximum = copyMoveList.Count + file_num;
            // Stopping the loop goes through the worker's CancellationPending check inside the
            // body.
            var cps = new CancellationTokenSource();
            // The packer is expected at tools/CallPython.exe under the process's current
            // directory.
            var root_path = Environment.CurrentDirectory;
            var pToken = cps.Token;
            // Up to four folders are packed at the same time, each by its own child process.
            Parallel.ForEach(copyMoveList, new ParallelOptions
            {
                MaxDegreeOfParallelism = 4,
                CancellationToken = pToken,
            }, (item, state) =>
            {
                var packPath = item.Key;
                var dName = System.IO.Path.GetFileName(packPath);
                // When cancellation is requested, the run is marked cancelled and no further
                // folders are started.
                if (bgWorker.CancellationPending)
                {
                    args.Cancel = true;
                    state.Stop();
                    return;
                }
                // Whitespace is removed from the folder name to form the atlas name passed to the
                // packer.
                var cName = Regex.Replace(dName, @"\s", "");
                var cmd = GetPythonJson(cName, packPath, outResPath, alpha);
                var exePath = System.IO.Path.Combine(root_path, "tools", "CallPython.exe");
                var p = new Process
                {
                    StartInfo =
                    {                        
                        FileName = exePath,
                        Arguments = cmd,
                        CreateNoWindow = true,
                        UseShellExecute = false,
                        RedirectStandardInput = true,  //打开、关闭 输入重定向       
                        RedirectStandardOutput = true, //打开、关闭 输出重定向
                        RedirectStandardError = true   //打开、关闭 错误重定向 和输出重定向不一样
                    }
                };
                p.Start();
                // Standard error is drained in the background and standard output is read to the
                // end before WaitForExit. Waiting first could hang once the child fills either pipe.
                p.BeginErrorReadLine();
                var output = p.StandardOutput.ReadToEnd();
                Console.WriteLine("strOuput:" + output);
                p.WaitForExit();
                p.Close();
                // Any run that reports "pictureTooBig:" sets the flag; parallel runs only ever set
                // it, never clear it.
                if (output.Contains("pictureTooBig:"))
                {
                    needOutAltas = true;
                }
                // Interlocked because up to four bodies update the count at once.
                Interlocked.Increment(ref file_num);
                bgWorker.ReportProgress(file_num);
            });
            exShowStr = "打包完成, 优化中......";
            bgWorker.ReportProgress(file_num);
            // Plist rewriting runs on the cache output before anything is moved.
            SplitAllPlist(outResPath);
            // The final folder is the export folder plus the selected type's name.
            var realOutPath = System.IO.Path.Combine(outPath, cbSelName);
            // Moves every file, replacing files of the same name already in the type folder.
            MoveAllFile(outResPath, realOutPath);
        }

        /**
         * 当线程完成工作后，触发此方法
         */
        private void RunWorkerCompleted_Handler(object sender, RunWorkerCompletedEventArgs args)
        {
            // A failed or cancelled run stops here, before the next entry and the success steps.
            if (args.Error != null || args.Cancelled)
            {
                // Restores the button so a new run can start.
                SetProcedureState(false);
                if (args.Error != null) MessageBox.Show("打包失败！" + args.Error.Message, "提示");
                return;
            }
            if (!isCbSameConfig)
            {
                // In per-entry mode the next entry is packed by a new worker before any final step
                // runs.
                outIndex++;
                if (outIndex < outSameList.Count)
                {
                    progressBar1.Value = 0;
                    LabelProgress.Content = "0%";
                    var nPath = outSameList[outIndex].path;
                    // When the next entry lives in another folder, that folder's template is
                    // measured and saved into its own act_config.json, so DoWork_Handler reads the
                    // matching table.
                    if (oldPackPath != nPath)
                    {
                        btn_createJson(nPath);
                        SaveConfig(nPath);
                    }
                    oldPackPath = outSameList[outIndex].path;
                    bgWorker = new BackgroundWorker();
                    bgWorker.WorkerReportsProgress = true;
                    bgWorker.WorkerSupportsCancellation = true;
                    //开启bgWorker线程去执行图片转换的耗时工作
                    bgWorker.DoWork += DoWork_Handler;
                    //在bgWorker主动调用ReportProgress时，触发此事件
                    bgWorker.ProgressChanged += ProgressChanged_Handler;
                    //在bgWorker的线程工作完成以后，触发此事件
                    bgWorker.RunWorkerCompleted += RunWorkerCompleted_Handler;
                    //启动bgWorker
                    if (!bgWorker.IsBusy) bgWorker.RunWorkerAsync();
                    // Returning here defers opening, copying and the atlas list until the last
                    // entry has finished.
                    return;
                }
            }
            SetProcedureState(false);
            var typeOutPath = Path.Combine(outPath, cbSelName);
            // Opens the type folder only if the run produced one.
            if (isCbOpenDir && Directory.Exists(typeOutPath))
            {
                Process.Start(typeOutPath);
            }
            if (isCbCopyAllFile)
            {
                // Copies the results into the resource folder; BtnCopyPng may ask once before
                // replacing existing files.
                BtnCopyPng(null, null);
            }
            // The atlas list is written after copying, so entries it removes are removed only from
            // the export folder.
            SaveAtlasTxt();
            ShowMessageLable("打包成功");
        }


        /**
         * 移动pngFile
         */
        private void MovePngFile(string cPath, string dirPath, string fileName)
        {
            // The direction folder is checked through Util.CheckDir before each frame is written
            // into it.
            Util.CheckDir(dirPath);
            var outFileName = fileName + ".png";
            var outPath = System.IO.Path.Combine(dirPath, outFileName);
            // Keyed by the output file name, which is the key text ChangePlistFile later looks up
            // in each plist.
            placementsDic[outFileName] = Util.GetOffsetTxtPoint(cPath);
            if (isCbNoBlack)
            {
                // In no-black mode ImageLibraries.WipeBlackImage2 receives the source and target
                // paths, and neither the bmp nor the png branch below runs.
                ImageLibraries.WipeBlackImage2(cPath, outPath, 0);
                return;
            }
            // Bmp sources are re-encoded because the output name always ends in .png. The source's
            // own extension decides, since a shared config can span folders of both kinds.
            if (System.IO.Path.GetExtension(cPath).ToLower() == ".bmp")
            {
                // The using block releases the source file as soon as the png is written.
                using (var image = new Bitmap(cPath, false))
                {
                    image.Save(outPath, ImageFormat.Png);
                }
            }
            else
            {
                // A png source is copied as is, replacing any earlier output of the same name.
                File.Copy(cPath, outPath, true);
            }
        }

        private void SplitAllPlist(string cPath)
        {
            // Returns when the packer produced no output folder.
            if (!Directory.Exists(cPath)) return;
            var cps = new CancellationTokenSource();
            var pToken = cps.Token;
            // Each plist under the cache goes through three steps in order; up to ten plists are
            // handled at once.
            Parallel.ForEach(Directory.GetFiles(cPath, "*.*", SearchOption.AllDirectories).Where(s => s.ToLower().EndsWith(".plist")), new ParallelOptions
            {
                MaxDegreeOfParallelism = 10,
                CancellationToken = pToken
            }, (file, state) =>
            {
                ChangePlistFile(file);
                var p = new PackAnim();
                // PackAnim.DisposPng receives the plist path after its offsets have been
                // rewritten.
                p.DisposPng(file);
                // Runs last, so direction copies are added only to entries whose offsets are
                // already rewritten.
                ChangeMonsterPlist(file);
            });
        }

        private void MoveAllFile(string outResPath, string outRealPath)
        {
            Util.CheckDir(outRealPath);
            var cps = new CancellationTokenSource();
            var pToken = cps.Token;
            // MaxDegreeOfParallelism 1 makes the moves run one after another.
            Parallel.ForEach(Directory.GetFiles(outResPath, "*.*", SearchOption.AllDirectories), new ParallelOptions
            {
                MaxDegreeOfParallelism = 1,
                CancellationToken = pToken
            }, (file, state) =>
            {
                // Swaps the cache prefix for the destination. For example
                // __cache__/outModeCache/a.plist becomes <export>/<type>/a.plist.
                var outFile = file.Replace(outResPath, outRealPath);
                // An existing target is deleted first because File.Move does not overwrite.
                if (File.Exists(outFile)) File.Delete(outFile);
                File.Move(file, outFile);
            });
        }

        /**
         * 改变文件内的偏移信息
        */
        private void ChangePlistFile(string plistPath)
        {
            try
            {
                // Expects the layout plist, dict, then a dict of frames, whose children alternate
                // a key holding the frame name and a dict holding that frame's values.
                var rootNode = XDocument.Load(plistPath).Root;
                //形象的事获取格式为/plist/dict/
                var dictNode = rootNode.Element("dict");
                var dictlist = dictNode.Element("dict").Elements();
                int keynum = 0;
                string nowPngPath = string.Empty;
                foreach (XElement q in dictlist)
                {
                    // Even children are keys; their text is the frame name used for the
                    // placementsDic lookup.
                    if (keynum % 2 == 0)
                    {
                        nowPngPath = q.Value;
                    }
                    else
                    {
                        // prevStr holds the previous child's text, so a value element is
                        // recognised by the key right before it.
                        string prevStr = string.Empty;
                        string frameString = string.Empty;
                        int sourceChangeX = 0;
                        int sourceChangeY = 0;
                        foreach (XElement w in q.Elements())
                        {
                            //sourceColorRect 更改2 3的值
                            if (prevStr == "sourceColorRect")
                            {
                                // Strips the braces and splits on commas. For example
                                // "{{3,5},{40,60}}" gives 3, 5, 40 and 60; x 3 and y 5 are kept
                                // and the value becomes "{{0,0},{40,60}}".
                                string[] s = w.Value.Replace("{", "").Replace("}", "").Split(',');
                                int.TryParse(s[0], out sourceChangeX);
                                int.TryParse(s[1], out sourceChangeY);
                                w.Value = "{{0,0},{" + $"{s[2]},{s[3]}" + "}}";
                            }
                            prevStr = w.Value;
                        }
                        // A second pass is needed because offset may come before sourceColorRect,
                        // and the trim from the first pass must be known when the offset is
                        // rewritten.
                        foreach (XElement w in q.Elements())
                        {
                            //获取图片偏移, 减去图片偏移
                            if (prevStr == "offset" && placementsDic.TryGetValue(nowPngPath, out Point poi))
                            {
                                // Adds the trimmed x and the stored offset, and negates the y sum.
                                // With trim (3,5) and offset (2,4) the value becomes "{5,-9}".
                                w.Value = "{" + $"{(sourceChangeX + poi.X)},{(-sourceChangeY - poi.Y)}" + "}";
                            }
                            //sourceSize 内容替换 frame 2 3的值
                            if (prevStr == "frame")
                            {
                                string[] s = w.Value.Replace("{", "").Replace("}", "").Split(',');
                                // Keeps the width and height of the frame rectangle; sourceSize
                                // takes them only if frame appears before it in the dict.
                                frameString = "{" + $"{s[2]},{s[3]}" + "}";
                            }
                            if (prevStr == "sourceSize")
                            {
                                w.Value = frameString;
                            }
                            prevStr = w.Value;
                        }
                    }
                    keynum++;
                }
                // The changes are saved back into the same plist file.
                rootNode.Save(plistPath);
            }
            catch (Exception ex)
            {
                // An error is reported per file, and that file is left unsaved.
                MessageBox.Show("check_plist_offset_err：" + ex.Message);
            }
        }

        /**
         *生物专用
         */
        private void ChangeMonsterPlist(string plistPath)
        {
            // Only runs when the monster option is on and the plist file name contains "monster".
            if (!isCbMonsterOneDir) return;
            else if (!Path.GetFileName(plistPath).Contains("monster")) return;
            var rootNode = XDocument.Load(plistPath).Root;
            //形象的是获取格式为/plist/dict/
            var dictnode = rootNode.Element("dict").Element("dict");
            var dictlist = dictnode.Elements();
            // The children are copied to a list first, because the loop appends to the same dict
            // and a live enumeration would fail.
            List<XElement> list = new List<XElement>();
            foreach (var mm in dictlist)
            {
                list.Add(mm);
            }
            foreach (var mm in list)
            {
                // Only key elements whose text contains ".png" get direction copies; their value
                // dicts follow them.
                if (mm.Value.Contains(".png"))
                {
                    // Frame names split on "_". For example monster_0001_0_2_0_0003.png gives
                    // monster, 0001, 0, 2, 0 and 0003.png.
                    string[] s = mm.Value.Split(new[]
                    {
                        "_"
                    }
                    , StringSplitOptions.RemoveEmptyEntries);
                    //eg:    添加新内容 player 0001 0 1 2 animation png
                    //eg:    添加新内容 monster 0001 0 1 2 2 1 2 animation png
                    for (var i = 1; i <= 7; i++)
                    {
                        XElement xmlclone = new XElement(mm.Name, mm.Value);
                        string newStr = string.Empty;
                        for (var j = 0; j < s.Length; j++)
                        {
                            // Segment 4 is the direction; in the example the copies become
                            // monster_0001_0_2_1_0003.png up to monster_0001_0_2_7_0003.png.
                            if (j == 4)
                            {
                                newStr += (i.ToString() + "_");
                            }
                            else
                            {
                                // The segment holding ".png" is the last one, so it is added
                                // without a trailing underscore.
                                if (s[j].Contains(".png"))
                                {
                                    newStr += s[j];
                                }
                                else
                                {
                                    newStr += s[j] + "_";
                                }
                            }
                        }
                        xmlclone.Value = newStr;
                        dictnode.Add(xmlclone);
                        // The value dict after the key is added as well; it already has a parent,
                        // so LINQ to XML adds a copy and the original stays in place.
                        dictnode.Add(mm.NextNode);
                    }
                }
            }
            rootNode.Save(plistPath);
        }

        /**
         * 获取图片打包动作json
         */
        private string GetPythonJson(string cName, string packPath, string outStr, int alpha)
        {
            // Util.setBlank may rewrite both paths, since they are passed by ref, before they go
            // into the command.
            Util.setBlank(ref packPath);
            Util.setBlank(ref outStr);
            string type = "Packer";
            // Fields are joined by "&&". For atlas name player_0012_0_1 and alpha 10 it gives
            // function&&Packer&&player_0012_0_1&&<folder>&&<output>&&10#0#1#1.
            return $"function&&{type}&&{cName}&&{packPath}&&{outStr}&&{alpha}#0#1#1";
        }

        private string GetDirName(string id, string act, int dir, string sex)
        {
            string dirName = string.Empty;
            // Returns an empty string when the type has no prefix, the id is not a number, or the
            // action is not in actIdDic.
            if (typeDirectory.TryGetValue(cbSelIndex, out string tName)
                && int.TryParse(id, out int allAnimId)
                && actIdDic.TryGetValue(act, out string animId))
            {
                dirName = tName;
                // The id is padded to four digits, so id "12" becomes 0012.
                dirName += string.Format("_{0:D4}", allAnimId);
                //特效的规则为  特效_0001_0 (这种只有人物动作0.1.2三个方向) 无性按,拼接
                if (act == "特效")
                {
                    // Effect folders end in the direction index, so type 2 with id 5 and direction
                    // 0 gives sfx_0005_0.
                    dirName += string.Format("_{0}", dir);
                }
                else
                {
                    // Other folders end in sex and action number; player type, id 12, sex "0" and
                    // "行走" give player_0012_0_1.
                    dirName += "_" + sex + "_" + animId;
                }
            }
            return dirName;
        }

        private string GetFileName(string id, string act, int dir, int index, string sex)
        {
            // The frame index inside a direction is padded to four digits, so 7 becomes 0007.
            string bitWei = string.Format("{0:D4}", index);
            string fileName = string.Empty;
            if (typeDirectory.TryGetValue(cbSelIndex, out string tName)
                && int.TryParse(id, out int allAnimId)
                && actIdDic.TryGetValue(act, out string animId))
            {
                fileName = tName;
                fileName += string.Format("_{0:D4}", allAnimId);
                //特效的规则为  特效_0001_0 (这种只有人物动作0.1.2.. 动作对应到的方向)
                if (act == "特效")
                {
                    fileName += string.Format("_{0}", dir);
                    // Effect frames are named prefix, id, direction and index, for example
                    // sfx_0005_0_0007.
                    fileName = fileName + "_" + bitWei;
                }
                else
                {
                    fileName = fileName + "_" + sex;
                    fileName = fileName + "_" + animId;
                    fileName += string.Format("_{0}", dir);
                    // Other frames add direction and index to the folder name; direction 3, frame
                    // 7 gives player_0012_0_1_3_0007.
                    fileName = fileName + "_" + bitWei;
                }
            }
            return fileName;
        }

        private void CreateConfigClicked(object sender, RoutedEventArgs e)
        {
            // Regenerating starts ranges from the folders' lowest frame numbers again.
            idListStart = 0;
            split_action_list.ItemsSource = null;
            // Rebuilds the id ranges from the selected folders without reading any
            // act_config.json, so nowPath and the table keep their values.
            RushIdList(false);
            // Measures the type template against the frames of nowPath and shows it as the table.
            btn_createJson(nowPath);
            //更新下配置块信息
            RushCellEditChange();
        }

        /**
         * 对应的[删除选中行]操作
         */
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The selected row index is taken before checking whether anything is selected.
            var i = split_action_list.SelectedIndex;
            if (split_action_list.ItemsSource != null && split_action_list.SelectedItems.Count > 0)
            {
                var data = split_action_list.ItemsSource as ObservableCollection<SplitActInfo>;
                data.RemoveAt(i);
                split_action_list.ItemsSource = data;
            }
            else
            {
                MessageBox.Show("不能删除!");
            }
        }

        private void InputTextChange1(object sender, TextChangedEventArgs e)
        {
            // Only an existing folder resets the lists; partial typing leaves them as they are.
            if (string.IsNullOrEmpty(textBox1.Text) || !Directory.Exists(textBox1.Text)) return;
            //输入路径改变 存储路径
            Util.SaveFolderPath(FolderName, "input", textBox1.Text);
            //选择改变时重置循环区域
            split_action_list.ItemsSource = null;
            idList.ItemsSource = null;
            splitCount = 0;
            // Top-level subfolders in the order produced by Util.GetSortList.
            var directories = Util.GetSortList(Directory.GetDirectories(textBox1.Text, "*.*", SearchOption.TopDirectoryOnly));
            ObservableCollection<ResPackDir> list = new ObservableCollection<ResPackDir>();
            foreach (var p in directories)
            {
                // Subfolders whose names contain "导出图片_" or "Placements" are not offered as frame
                // folders.
                if (!Path.GetFileName(p).Contains("导出图片_") && !Path.GetFileName(p).Contains("Placements"))
                {
                    ResPackDir q = new ResPackDir(p, DirIsClickFunc);
                    list.Add(q);
                }
            }
            // No usable subfolder means the frames sit directly in the input folder, so it is
            // listed as the only folder, already selected.
            if (list.Count == 0)
            {
                //如果全为数字开头, 导入支持类似 1-50 
                var list2 = new ObservableCollection<ResPackDir>();
                idlist = new ObservableCollection<IdPackDir>();
                ResPackDir q = new ResPackDir(textBox1.Text, null);
                q.IsSel = true;
                // The delegate is attached after IsSel is set to true.
                q.DirIsClickFunc = DirIsClickFunc;
                list2.Add(q);
                //右侧列表赋值
                dir_list.ItemsSource = list2;
                // Reads the folder's act_config.json, or builds one, and computes its id ranges at
                // once.
                GetIdListName(textBox1.Text, true);
                idList.ItemsSource = idlist;
            }
            else
            {
                // With subfolders present, no ids exist until folders are checked.
                idlist = new ObservableCollection<IdPackDir>();
                idList.ItemsSource = null;
                //右侧列表赋值
                dir_list.ItemsSource = list;
            }
        }

        private void InputTextChange2(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(textBox2.Text) || !Directory.Exists(textBox2.Text)) return;
            Util.SaveFolderPath(FolderName, "output", textBox2.Text);
        }

        private void TypeSelChange(object sender, SelectionChangedEventArgs e)
        {
            // Can be raised before gender_support exists or before UiLoaded builds actUseDic;
            // nothing is done then.
            if (actUseDic == null || gender_support == null) return;
            cbSelIndex = type_combobox.SelectedIndex;
            var selComboBoxItem = type_combobox.SelectedValue as ComboBoxItem;
            // Item text is kept as the name of the output subfolder.
            cbSelName = selComboBoxItem.Content.ToString();
            cbSelGenValue = gender_support.SelectedIndex;
            // The gender box and the add-row button are shown only for types that use them, set in
            // the branches below.
            gender_support.IsEnabled = false;
            btnAdd.Visibility = Visibility.Hidden;
            if (cbSelIndex == 0 || cbSelIndex == 3 || cbSelIndex == 4 || cbSelIndex == 5 || cbSelIndex == 6)
            {
                // Range length per type. For types 0 and 3 to 6 it is 600 frame numbers, doubled
                // to 1200 in gender mode 2 so the second set fits in the same entry.
                defCount = gender_support.SelectedIndex == 2 ? 600 * 2 : 600;
                gender_support.IsEnabled = true;
            }
            else if (cbSelIndex == 1)
            {
                defCount = 360;
                // Monster, effect, npc and type 8 force gender 0 and leave the box disabled.
                gender_support.SelectedIndex = 0;
            }
            else if (cbSelIndex == 2)
            {
                defCount = 100;
                gender_support.SelectedIndex = 0;
                // Only the effect type shows the button that appends table rows.
                btnAdd.Visibility = Visibility.Visible;
            }
            else if (cbSelIndex == 7)
            {
                defCount = 60;
                gender_support.SelectedIndex = 0;
            }
            else if (cbSelIndex == 8)
            {
                defCount = 320;
                gender_support.SelectedIndex = 0;
            }
            else if (cbSelIndex == 9)
            {
                defCount = gender_support.SelectedIndex == 2 ? 320 * 2 : 320;
                gender_support.IsEnabled = true;
            }
            else if (cbSelIndex == 10 || cbSelIndex == 11 || cbSelIndex == 12 || cbSelIndex == 13 || cbSelIndex == 14)
            {
                defCount = gender_support.SelectedIndex == 2 ? 2000 * 2 : 2000;
                gender_support.IsEnabled = true;
            }
            else if (cbSelIndex == 15 || cbSelIndex == 16 || cbSelIndex == 17 || cbSelIndex == 18 || cbSelIndex == 19)
            {
                defCount = gender_support.SelectedIndex == 2 ? 888 * 2 : 888;
                gender_support.IsEnabled = true;
            }
            else if (cbSelIndex == 20 || cbSelIndex == 21 || cbSelIndex == 22 || cbSelIndex == 23 || cbSelIndex == 24)
            {
                defCount = gender_support.SelectedIndex == 2 ? 600 * 2 : 600;
                gender_support.IsEnabled = true;
            }
            else if (cbSelIndex == 25 || cbSelIndex == 26 || cbSelIndex == 27 || cbSelIndex == 28 || cbSelIndex == 29)
            {
                defCount = gender_support.SelectedIndex == 2 ? 728 * 2 : 728;
                gender_support.IsEnabled = true;
            }
            else if (cbSelIndex == 30 || cbSelIndex == 31 || cbSelIndex == 32 || cbSelIndex == 33)
            {
                defCount = gender_support.SelectedIndex == 2 ? 704 * 2 : 704;
                gender_support.IsEnabled = true;
            }
            // The action-name column offers the names defined for the new type.
            if (actUseDic.TryGetValue(type_combobox.SelectedIndex, out List<string> sEnums))
            {
                (split_action_list.Columns[3] as DataGridComboBoxColumn).ItemsSource = sEnums;
            }
            // A user change of type rebuilds the table and id list; changes made from code with
            // initComboSel set skip this.
            if(!initComboSel) CreateConfigClicked(null, null);
        }

        /**
         * 对导入文件夹进行重命名操作
         */
        private void ResetPngNameClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(textBox1.Text))
            {
                MessageBox.Show(this, "导入目录为空", "提示");
                return;
            }
            var list = dir_list.ItemsSource as ObservableCollection<ResPackDir>;
            // Util.ResetPng is applied only to checked folders.
            foreach (var p in list)
            {
                if (p.IsSel) Util.ResetPng(p.path);
            }
            // Names may have changed, so ranges and the table are rebuilt from the renamed files.
            RushIdList(false);
            ShowMessageLable("图片名已修改");
            CreateConfigClicked(null, null);
        }

        /**
         * 选择性别
         */
        private void GenSelChange(object sender, SelectionChangedEventArgs e)
        {
            if (type_combobox == null) return;
            cbSelIndex = type_combobox.SelectedIndex;
            cbSelGenValue = gender_support.SelectedIndex;
            // Only types whose gender box is enabled react; they get the same range lengths as in
            // TypeSelChange.
            if (cbSelIndex == 0 || cbSelIndex == 3 || cbSelIndex == 4 || cbSelIndex == 5 || cbSelIndex == 6)
            {
                // Gender mode 2 doubles the range, for example 600 becomes 1200, and the ids are
                // rebuilt with the new step.
                defCount = cbSelGenValue == 2 ? 600 * 2 : 600;
                RushIdList(false);
            }
            else if (cbSelIndex == 9)
            {
                defCount = cbSelGenValue == 2 ? 320 * 2 : 320;
                RushIdList(false);
            }
            else if (cbSelIndex == 10 || cbSelIndex == 11 || cbSelIndex == 12 || cbSelIndex == 13 || cbSelIndex == 14)
            {
                defCount = cbSelGenValue == 2 ? 2000 * 2 : 2000;
                RushIdList(false);
            }
            else if (cbSelIndex == 15 || cbSelIndex == 16 || cbSelIndex == 17 || cbSelIndex == 18 || cbSelIndex == 19)
            {
                defCount = cbSelGenValue == 2 ? 888 * 2 : 888;
                RushIdList(false);
            }
            else if (cbSelIndex == 20 || cbSelIndex == 21 || cbSelIndex == 22 || cbSelIndex == 23 || cbSelIndex == 24)
            {
                defCount = cbSelGenValue == 2 ? 600 * 2 : 600;
                RushIdList(false);
            }
            else if (cbSelIndex == 25 || cbSelIndex == 26 || cbSelIndex == 27 || cbSelIndex == 28 || cbSelIndex == 29)
            {
                defCount = cbSelGenValue == 2 ? 728 * 2 : 728;
                RushIdList(false);
            }
            else if (cbSelIndex == 30 || cbSelIndex == 31 || cbSelIndex == 32 || cbSelIndex == 33)
            {
                defCount = cbSelGenValue == 2 ? 704 * 2 : 704;
                RushIdList(false);
            }
        }

        private bool CheckSfxCount()
        {
            // Returns false when no table is loaded.
            var actionList = split_action_list.ItemsSource as ObservableCollection<SplitActInfo>;
            if (actionList == null) return false;
            int sum = 0;
            int numSum = 0;
            foreach (var p in actionList)
            {
                if (!string.IsNullOrEmpty(p.Frame))
                {
                    numSum++;
                }
                sum++;
            }
            // True only for the effect type with more than one row that has a frame count.
            if (numSum > 1 && cbSelIndex == 2) return true;
            return false;
        }

        /**
         * 导入目录文件键点击
         */
        private void DirIsClick(string path, bool isCheck)
        {
            // On uncheck the table is cleared if no folder remains checked.
            RushDirList(isCheck);
            //对这个文件夹设置评等
            if (isCheck)
            {
                // Checked folders are passed to Util.SetDirNameBits.
                Util.SetDirNameBits(path);
            }
            //以下是统计SFX图片数量;
            if (CheckSfxCount()) return;
            //动作循环区域适配
            splitCount = 0;
            //如果是重置集合, 删选其他非选中文件夹, 如果最后结果没剩下, 删除循环区域的图片选择提示
            if (!isCheck)
            {
                // Unchecking rebuilds the ids from the folders still checked.
                RushIdList(true);
            }
            else
            {
                // Checking appends this folder's ranges; when idlist is empty it first loads or
                // builds the folder's act_config.json.
                GetIdListName(path, true);
                idList.ItemsSource = idlist;
            }
        }

        private void RushDirList(bool isCheck)
        {
            // Only unchecking can leave no folder selected, so checking needs no work here.
            if (!isCheck)
            {
                var dirLists = dir_list.ItemsSource as ObservableCollection<ResPackDir>;
                if (dirLists == null) return;
                bool dataIsSel = false;
                foreach (var a in dirLists)
                {
                    if (a.IsSel)
                    {
                        dataIsSel = true;
                        break;
                    }
                }
                if (!dataIsSel)
                {
                    split_action_list.ItemsSource = null;
                }
            }
        }

        private void RushIdList(bool rushNowPath)
        {
            var data = new List<string>();
            var datas = dir_list.ItemsSource as ObservableCollection<ResPackDir>;
            if (datas == null) return;
            // Collects checked folders in list order; their ranges are appended in that order.
            foreach (var p in datas)
            {
                if (p.IsSel) data.Add(p.path);
            }
            idlist = new ObservableCollection<IdPackDir>();
            foreach (var p in data)
            {
                // With rushNowPath true, the first folder that finds idlist empty becomes nowPath
                // and loads its configuration.
                GetIdListName(p, rushNowPath);
            }
            idList.ItemsSource = idlist;
            // No ranges means nothing to pack, so the table is cleared as well.
            if (idlist.Count == 0)
            {
                split_action_list.ItemsSource = null;
            }
        }

        private void GetIdListName(string path, bool rushNowPath)
        {
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path)) return;
            // The first folder added to an empty list decides nowPath and the table for all
            // folders.
            if (rushNowPath && idlist.Count == 0)
            {
                nowPath = path;
                ReadConfig();
            }
            // In multi-row effect mode ReadConfig's RushNowIdList has already built the ids from
            // the rows.
            if (CheckSfxCount()) return;
            var start = 0;
            var end = int.MaxValue;
            var max = 0;
            var files = Directory.GetFiles(path, "*.*", SearchOption.TopDirectoryOnly)
                .Where(s => s.ToLower().EndsWith(".png") || s.ToLower().EndsWith(".bmp"));
            if (files.Count() == 0) return;
            foreach (var p in files)
            {
                // File names that are not plain numbers are ignored; the smallest and largest
                // numbers set the span.
                if (int.TryParse(Path.GetFileNameWithoutExtension(p), out var ext))
                {
                    if (ext < end) end = ext;
                    if (ext > max) max = ext;
                }
            }
            // A folder whose largest number is 0 gets no ranges.
            if (max == 0) return;
            if (end != int.MaxValue) start = end;
            // Starts are raised to idListStart, the lowest start in the table, so numbers below
            // the first action are not covered.
            start = Math.Max(start, idListStart);
            var dirName = Path.GetFileName(path);
            // Cuts the span into ranges of defCount. Files 000000 to 001000 with defCount 600 give
            // "dir(0-599)" and "dir(600-1000)".
            for (var i = start; i <= max; i = i + defCount)
            {
                var next = i + defCount - 1;
                // The last range ends at the largest number found rather than a full defCount.
                if (next > max) next = max;
                var name = dirName + $"({i}-{next})";
                foreach (var idT in idlist)
                {
                    // A name already in the list stops this folder at once, so adding the same
                    // folder twice makes no duplicates.
                    if (name == idT.NameStr) return;
                }
                // Each entry gets its folder, its first frame number and the range length.
                var p = new IdPackDir(name, path, i, defCount);
                idlist.Add(p);
            }
        }

        private void btn_createJson(string nowPath)
        {
            // Needs a folder and an id list, since templates are measured from the first id's
            // start.
            if (nowPath == null || idList.ItemsSource == null) return;
            //判断特定文件夹内是否有BMP图片
            var bmpFiles = Directory.GetFiles(nowPath, "*.*", SearchOption.TopDirectoryOnly)
                .Where(s => s.ToLower().EndsWith(".bmp"));
            // Any bmp in the folder switches the whole folder to bmp for the blank check.
            endName = (bmpFiles.Count() > 0) ? ".bmp" : ".png";
            int startIndex = 0;
            var idL = idList.ItemsSource as ObservableCollection<IdPackDir>;
            if (idL.Count > 0)
            {
                // Template starts are relative to the first entry's start; with entry start 600,
                // "行走" is measured at 000664 to 000671.
                startIndex = idL.First().start;
            }
            try
            {
                // Util.SetDirNameBits is called on the folder before measuring.
                Util.SetDirNameBits(nowPath);
                List<ActionsShowInfo> plistConfig = new List<ActionsShowInfo>();
                if (type_combobox.SelectedIndex == 0 || type_combobox.SelectedIndex == 3 || type_combobox.SelectedIndex == 4 || type_combobox.SelectedIndex == 5 || type_combobox.SelectedIndex == 6)
                {
                    List<ActionsDicInfo> acts = new List<ActionsDicInfo>();
                    // Each template row gives start, action and how many numbers to measure; the
                    // blank test decides how many of them are frames and how many are skipped.
                    acts.Add(new ActionsDicInfo(0, "待机", 8));
                    acts.Add(new ActionsDicInfo(64, "行走", 8));
                    acts.Add(new ActionsDicInfo(128, "跑步", 8));
                    acts.Add(new ActionsDicInfo(192, "预备攻击", 1));
                    acts.Add(new ActionsDicInfo(200, "物理攻击", 8));
                    acts.Add(new ActionsDicInfo(264, "采矿", 8));
                    acts.Add(new ActionsDicInfo(392, "魔法攻击", 8));
                    acts.Add(new ActionsDicInfo(456, "采集", 2));
                    acts.Add(new ActionsDicInfo(472, "被攻击", 8));
                    acts.Add(new ActionsDicInfo(536, "死亡", 8));
                    foreach (var q in acts)
                    {
                        var showInfo = new ActionsShowInfo();
                        int framenum = 0;
                        int skipnum = 0;
                        for (var i = 0; i < q.count; i++)
                        {
                            string fileName = string.Format("{0:D6}", startIndex + q.start + i);
                            // Missing, unreadable or blank numbers count as skipped. For example 6
                            // drawn frames among 8 give frame 6 and skip 2.
                            if (check_png_name(nowPath, fileName)) skipnum++;
                            else framenum++;
                        }
                        showInfo.frame = framenum.ToString();
                        showInfo.skip = skipnum.ToString();
                        showInfo.start = q.start.ToString();
                        showInfo.output = q.act;
                        // These types use eight directions.
                        showInfo.dir = "8";
                        plistConfig.Add(showInfo);
                    }
                }
                else if (type_combobox.SelectedIndex == 1)
                {
                    List<ActionsDicInfo> acts = new List<ActionsDicInfo>();
                    acts.Add(new ActionsDicInfo(0, "待机", 10));
                    acts.Add(new ActionsDicInfo(80, "行走", 10));
                    acts.Add(new ActionsDicInfo(160, "物理攻击", 10));
                    acts.Add(new ActionsDicInfo(240, "被攻击", 2));
                    acts.Add(new ActionsDicInfo(260, "死亡", 10));
                    acts.Add(new ActionsDicInfo(340, "展示", 10));
                    foreach (var q in acts)
                    {
                        var showInfo = new ActionsShowInfo();
                        int framenum = 0;
                        int skipnum = 0;
                        for (var i = 0; i < q.count; i++)
                        {
                            string fileName = string.Format("{0:D6}", startIndex + q.start + i);
                            if (check_png_name(nowPath, fileName)) skipnum++;
                            else framenum++;
                        }
                        showInfo.frame = framenum.ToString();
                        showInfo.skip = skipnum.ToString();
                        showInfo.start = q.start.ToString();
                        showInfo.output = q.act;
                        // The monster show action has two directions; the others have eight.
                        if (q.act == "展示") showInfo.dir = "2";
                        else showInfo.dir = "8";
                        plistConfig.Add(showInfo);
                    }
                }
                else if (type_combobox.SelectedIndex == 7)
                {
                    Dictionary<int, string> acts = new Dictionary<int, string>();
                    acts.Add(0, "待机");
                    acts.Add(30, "物理攻击");
                    foreach (var q in acts)
                    {
                        var showInfo = new ActionsShowInfo();
                        int framenum = 0;
                        int skipnum = 0;
                        // Npc actions measure ten numbers each, over three directions.
                        for (var i = 0; i < 10; i++)
                        {
                            string fileName = string.Format("{0:D6}", startIndex + q.Key + i);
                            if (check_png_name(nowPath, fileName)) skipnum++;
                            else framenum++;
                        }
                        showInfo.frame = framenum.ToString();
                        showInfo.skip = skipnum.ToString();
                        showInfo.start = q.Key.ToString();
                        showInfo.output = q.Value;
                        showInfo.dir = "3";
                        plistConfig.Add(showInfo);
                    }
                }
                else if (type_combobox.SelectedIndex == 2)
                {
                    // The effect template is fixed at one direction of 100 frames from 0 and is
                    // not measured.
                    var showInfo = new ActionsShowInfo();
                    showInfo.frame = "100";
                    showInfo.skip = "0";
                    showInfo.start = "0";
                    showInfo.output = "特效";
                    showInfo.dir = "1";
                    plistConfig.Add(showInfo);
                }
                else if (type_combobox.SelectedIndex == 8)
                {
                    Dictionary<int, string> acts = new Dictionary<int, string>();
                    acts.Add(0, "待机");
                    acts.Add(64, "行走");
                    acts.Add(128, "跑步");
                    acts.Add(192, "被攻击");
                    acts.Add(256, "死亡");
                    foreach (var q in acts)
                    {
                        var showInfo = new ActionsShowInfo();
                        int framenum = 0;
                        int skipnum = 0;
                        // Type 8 actions measure eight numbers each, 64 numbers apart.
                        for (var i = 0; i < 8; i++)
                        {
                            string fileName = string.Format("{0:D6}", startIndex + q.Key + i);
                            if (check_png_name(nowPath, fileName)) skipnum++;
                            else framenum++;
                        }
                        showInfo.frame = framenum.ToString();
                        showInfo.skip = skipnum.ToString();
                        showInfo.start = q.Key.ToString();
                        showInfo.output = q.Value;
                        showInfo.dir = "8";
                        plistConfig.Add(showInfo);
                    }
                }
                else if (type_combobox.SelectedIndex == 9)
                {
                    Dictionary<int, string> acts = new Dictionary<int, string>();
                    acts.Add(0, "骑乘站立");
                    acts.Add(64, "骑乘走");
                    acts.Add(128, "骑乘跑");
                    acts.Add(192, "骑乘受击");
                    acts.Add(256, "骑乘死亡");
                    foreach (var q in acts)
                    {
                        var showInfo = new ActionsShowInfo();
                        int framenum = 0;
                        int skipnum = 0;
                        for (var i = 0; i < 8; i++)
                        {
                            string fileName = string.Format("{0:D6}", startIndex + q.Key + i);
                            if (check_png_name(nowPath, fileName)) skipnum++;
                            else framenum++;
                        }
                        showInfo.frame = framenum.ToString();
                        showInfo.skip = skipnum.ToString();
                        showInfo.start = q.Key.ToString();
                        showInfo.output = q.Value;
                        showInfo.dir = "8";
                        plistConfig.Add(showInfo);
                    }
                }
                else if (type_combobox.SelectedIndex == 10 || type_combobox.SelectedIndex == 11 || type_combobox.SelectedIndex == 12 || type_combobox.SelectedIndex == 13 || type_combobox.SelectedIndex == 14)
                {
                    List<ActionsDicInfo> acts = new List<ActionsDicInfo>();
                    // Skill types measure ten or twenty numbers per action.
                    acts.Add(new ActionsDicInfo(80, "追心刺", 10));
                    acts.Add(new ActionsDicInfo(160, "三绝杀", 20));
                    acts.Add(new ActionsDicInfo(320, "断岳斩", 10));
                    acts.Add(new ActionsDicInfo(400, "倚天辟地", 20));
                    acts.Add(new ActionsDicInfo(560, "横扫千军", 10));
                    acts.Add(new ActionsDicInfo(640, "凤舞祭", 10));
                    acts.Add(new ActionsDicInfo(800, "冰天雪地", 10));
                    acts.Add(new ActionsDicInfo(1040, "双龙破", 20));
                    acts.Add(new ActionsDicInfo(1200, "虎啸诀", 10));
                    acts.Add(new ActionsDicInfo(1360, "惊雷爆", 10));
                    acts.Add(new ActionsDicInfo(1440, "八卦掌", 20));
                    acts.Add(new ActionsDicInfo(1600, "三焰咒", 20));
                    acts.Add(new ActionsDicInfo(1760, "万剑归宗", 20));
                    foreach (var q in acts)
                    {
                        var showInfo = new ActionsShowInfo();
                        int framenum = 0;
                        int skipnum = 0;
                        for (var i = 0; i < q.count; i++)
                        {
                            string fileName = string.Format("{0:D6}", startIndex + q.start + i);
                            if (check_png_name(nowPath, fileName)) skipnum++;
                            else framenum++;
                        }
                        showInfo.frame = framenum.ToString();
                        showInfo.skip = skipnum.ToString();
                        showInfo.start = q.start.ToString();
                        showInfo.output = q.act;
                        showInfo.dir = "8";
                        plistConfig.Add(showInfo);
                    }
                    // Placeholder row: 0 frames and 80 skipped numbers from 1920, so the table
                    // ends at 2000, the range length of these types.
                    var showInfo2 = new ActionsShowInfo();
                    showInfo2.frame = "0";
                    showInfo2.skip = "80";
                    showInfo2.start = "1920";
                    showInfo2.dir = "1";
                    showInfo2.output = "占位空图";
                    plistConfig.Add(showInfo2);
                }
                else if (type_combobox.SelectedIndex == 15 || type_combobox.SelectedIndex == 16 || type_combobox.SelectedIndex == 17 || type_combobox.SelectedIndex == 18 || type_combobox.SelectedIndex == 19)
                {
                    // For types 15 and later the counts are fixed by the template; only start,
                    // frame and skip are read from each ActionsConstInfo, and no file is checked.
                    List<ActionsConstInfo> acts = new List<ActionsConstInfo>();
                    acts.Add(new ActionsConstInfo(0, "待机", 8, 4, 4));
                    acts.Add(new ActionsConstInfo(64, "行走", 8, 6, 2));
                    acts.Add(new ActionsConstInfo(128, "跑步", 8, 6, 2));
                    acts.Add(new ActionsConstInfo(192, "预备攻击", 8, 1, 0));
                    acts.Add(new ActionsConstInfo(200, "物理攻击", 8, 6, 2));
                    acts.Add(new ActionsConstInfo(264, "采矿", 8, 6, 2));
                    acts.Add(new ActionsConstInfo(328, "普攻重击", 8, 8, 0));
                    acts.Add(new ActionsConstInfo(392, "魔法攻击", 8, 6, 2));
                    acts.Add(new ActionsConstInfo(456, "采集", 8, 2, 0));
                    acts.Add(new ActionsConstInfo(472, "被攻击", 8, 3, 5));
                    acts.Add(new ActionsConstInfo(536, "死亡", 8, 4, 4));
                    acts.Add(new ActionsConstInfo(616, "刺客霜月", 8, 10, 0));
                    acts.Add(new ActionsConstInfo(696, "刺客动作1", 8, 6, 2));
                    acts.Add(new ActionsConstInfo(760, "刺客旋风腿", 8, 8, 0));
                    acts.Add(new ActionsConstInfo(824, "刺客潜行", 8, 6, 2));
                    foreach (var q in acts)
                    {
                        var showInfo = new ActionsShowInfo();
                        showInfo.frame = q.frame.ToString();
                        showInfo.skip = q.skip.ToString();
                        showInfo.start = q.start.ToString();
                        showInfo.output = q.act;
                        showInfo.dir = "8";
                        plistConfig.Add(showInfo);
                    }
                }
                else if (type_combobox.SelectedIndex == 20 || type_combobox.SelectedIndex == 21 || type_combobox.SelectedIndex == 22 || type_combobox.SelectedIndex == 23 || type_combobox.SelectedIndex == 24)
                {
                    List<ActionsConstInfo> acts = new List<ActionsConstInfo>();
                    acts.Add(new ActionsConstInfo(0, "待机", 8, 4, 4));
                    acts.Add(new ActionsConstInfo(64, "行走", 8, 6, 2));
                    acts.Add(new ActionsConstInfo(128, "跑步", 8, 6, 2));
                    acts.Add(new ActionsConstInfo(192, "预备攻击", 8, 1, 0));
                    acts.Add(new ActionsConstInfo(200, "物理攻击", 8, 6, 2));
                    acts.Add(new ActionsConstInfo(264, "箭雨1", 8, 6, 2));
                    acts.Add(new ActionsConstInfo(328, "箭雨2", 8, 8, 0));
                    acts.Add(new ActionsConstInfo(392, "魔法攻击", 8, 6, 2));
                    acts.Add(new ActionsConstInfo(456, "采集", 8, 2, 0));
                    acts.Add(new ActionsConstInfo(472, "被攻击", 8, 3, 5));
                    acts.Add(new ActionsConstInfo(536, "死亡", 8, 4, 4));
                    foreach (var q in acts)
                    {
                        var showInfo = new ActionsShowInfo();
                        showInfo.frame = q.frame.ToString();
                        showInfo.skip = q.skip.ToString();
                        showInfo.start = q.start.ToString();
                        showInfo.output = q.act;
                        showInfo.dir = "8";
                        plistConfig.Add(showInfo);
                    }
                }
                else if (type_combobox.SelectedIndex == 25 || type_combobox.SelectedIndex == 26 || type_combobox.SelectedIndex == 27 || type_combobox.SelectedIndex == 28 || type_combobox.SelectedIndex == 29)
                {
                    List<ActionsConstInfo> acts = new List<ActionsConstInfo>();
                    acts.Add(new ActionsConstInfo(0, "待机", 8, 4, 4));
                    acts.Add(new ActionsConstInfo(64, "行走", 8, 6, 2));
                    acts.Add(new ActionsConstInfo(128, "跑步", 8, 6, 2));
                    acts.Add(new ActionsConstInfo(192, "预备攻击", 8, 1, 0));
                    acts.Add(new ActionsConstInfo(200, "物理攻击", 8, 6, 2));
                    acts.Add(new ActionsConstInfo(264, "采矿", 8, 6, 2));
                    acts.Add(new ActionsConstInfo(392, "魔法攻击", 8, 6, 2));
                    acts.Add(new ActionsConstInfo(456, "采集", 8, 2, 0));
                    acts.Add(new ActionsConstInfo(472, "被攻击", 8, 3, 5));
                    acts.Add(new ActionsConstInfo(536, "死亡", 8, 4, 4));
                    acts.Add(new ActionsConstInfo(600, "降龙伏虎", 8, 8, 0));
                    acts.Add(new ActionsConstInfo(664, "推山掌", 8, 6, 2));
                    foreach (var q in acts)
                    {
                        var showInfo = new ActionsShowInfo();
                        showInfo.frame = q.frame.ToString();
                        showInfo.skip = q.skip.ToString();
                        showInfo.start = q.start.ToString();
                        showInfo.output = q.act;
                        showInfo.dir = "8";
                        plistConfig.Add(showInfo);
                    }
                }
                else if (type_combobox.SelectedIndex == 30 || type_combobox.SelectedIndex == 31 || type_combobox.SelectedIndex == 32 || type_combobox.SelectedIndex == 33)
                {
                    var acts = new List<ActionsConstInfo>();
                    acts.Add(new ActionsConstInfo(0, "夺魂闪", 8, 16, 0));
                    acts.Add(new ActionsConstInfo(128, "破空击", 8, 35, 5));
                    acts.Add(new ActionsConstInfo(448, "穿云轰", 8, 14, 2));
                    acts.Add(new ActionsConstInfo(576, "白虹贯日", 8, 14, 2));
                    foreach (var q in acts)
                    {
                        var showInfo = new ActionsShowInfo();
                        showInfo.frame = q.frame.ToString();
                        showInfo.skip = q.skip.ToString();
                        showInfo.start = q.start.ToString();
                        showInfo.output = q.act;
                        showInfo.dir = "8";
                        plistConfig.Add(showInfo);
                    }
                }
                else
                {
                    // Any other type leaves the table unchanged.
                    MessageBox.Show("请选择序列帧类型！");
                    return;
                }
                // The generated rows replace the table.
                ChangeActionList(plistConfig);
                // Measuring errors, such as a missing folder, end in the catch block instead.
                ShowMessageLable("配置完成 可以执行图片导出");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void ChangeActionList(List<ActionsShowInfo> configList)
        {
            var actionList = new ObservableCollection<SplitActInfo>();
            foreach (var q in configList)
            {
                var info = new SplitActInfo();
                info.Start = q.start;
                info.Frame = q.frame;
                info.Skip = q.skip;
                info.Output = q.output;
                info.Dir = q.dir;
                actionList.Add(info);
            }
            // A blank row at the end gives the user a row to type a new action into.
            actionList.Add(new SplitActInfo());
            split_action_list.ItemsSource = actionList;
        }

        private void SaveConfig(string nowPath)
        {
            var actionList = split_action_list.ItemsSource as ObservableCollection<SplitActInfo>;
            // An empty or missing table writes nothing, so an existing file is left as is.
            if (actionList == null || actionList.Count == 0) return;
            JObject jo = new JObject();
            jo.Add("gender_support", gender_support.SelectedIndex);
            jo.Add("type_combobox", type_combobox.SelectedIndex);
            // Stores the gender index, type index and every table row, including the blank last
            // row.
            jo.Add("actions", JArray.FromObject(actionList));
            var jsonFile = System.IO.Path.Combine(nowPath, "act_config.json");
            string strJson = JsonConvert.SerializeObject(jo, Formatting.Indented);
            // FileMode.Create replaces the whole file each time.
            FileStream fs = new FileStream(jsonFile, FileMode.Create);
            StreamWriter sw = new StreamWriter(fs);
            sw.WriteLine(strJson);
            sw.Close();
            fs.Close();
        }

        private void ReadConfig()
        {
            var jsonFile = System.IO.Path.Combine(nowPath, "act_config.json");
            if (File.Exists(jsonFile))
            {
                using StreamReader sr = File.OpenText(jsonFile);
                //Json转实体
                JsonSaveData jsonSaveData = JsonConvert.DeserializeObject<JsonSaveData>(sr.ReadToEnd());
                //赋值实体属性
                initComboSel = true;
                gender_support.SelectedIndex = jsonSaveData.gender_support;
                type_combobox.SelectedIndex = jsonSaveData.type_combobox;
                initComboSel = false;
                var actionList = new ObservableCollection<SplitActInfo>();
                foreach (var q in jsonSaveData.actions)
                {
                    var info = new SplitActInfo();
                    info.Start = q.start;
                    info.Frame = q.frame;
                    info.Skip = q.skip;
                    info.Output = q.output;
                    info.Dir = q.dir;
                    actionList.Add(info);
                }
                // The blank row is added again after loading, as in ChangeActionList.
                actionList.Add(new SplitActInfo());
                //导入了配置 加载
                idListStart = 0;
                split_action_list.ItemsSource = actionList;
                sr.Close();
                // For the effect type this rebuilds the ids from the loaded rows.
                RushNowIdList();
            }
            else
            {
                //没导入配置默认初始化
                CreateConfigClicked(null, null);
                SaveConfig(nowPath);
            }
        }

        private bool check_png_name(string nowPath, string filename)
        {
            try
            {
                var path = System.IO.Path.Combine(nowPath, (filename + endName));
                // A missing frame counts as skipped.
                if (!File.Exists(path)) return true;
                using (FileStream fs = new FileStream(path, FileMode.Open))
                {
                    using Image img = Image.FromStream(fs);
                    // A new histogram per image; check_no_image decides whether the image counts
                    // as blank.
                    countPixel = new int[256];
                    return check_no_image(img);
                }
            }
            catch (Exception)
            {
            }
            // A file that cannot be opened or decoded also counts as skipped.
            return true;
        }

        /// <summary>
        /// Counts how often each byte value occurs in the width*height*4 bytes of the locked 32bpp
        /// bits. The frame counts as blank when almost every byte equals the most frequent value.
        /// countPixel must already hold 256 entries; check_png_name allocates it.
        /// </summary>
        private bool check_no_image(Image img)
        {
            using Bitmap bmp = new Bitmap(img);
            Rectangle rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
            // Locks the bits in the bitmap's own pixel format.
            System.Drawing.Imaging.BitmapData bmpData = bmp.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, bmp.PixelFormat);
            IntPtr ptr = bmpData.Scan0;
            int bytes = bmp.Width * bmp.Height * 4;
            byte[] grayValues = new byte[bytes];
            System.Runtime.InteropServices.Marshal.Copy(ptr, grayValues, 0, bytes);
            byte temp = 0;
            _maxPixel = 0;
            // Cleared per call so counts from an earlier image never add to this one.
            Array.Clear(countPixel, 0, 256);
            for (int i = 0; i < bytes; i++)
            {
                temp = grayValues[i];
                countPixel[temp]++;
                //寻找数量最大的像素值
                if (countPixel[temp] > _maxPixel)
                {
                    _maxPixel = countPixel[temp];
                }
            }
            // Released before the second test, which makes its own copy of the image.
            bmp.UnlockBits(bmpData);
            // Example: a 100×100 image gives 40000 bytes and counts as blank if fewer than 100 of
            // them differ from the dominant value.
            if ((bytes - _maxPixel) < 100) return true;
            //检查图片里面是不是只有四个角有点, 中间却没有任何元素
            using var converted = GeneralConvert(img);
            // Null means every pixel is black in RGB, whatever its alpha, which counts as blank.
            if (converted == null)
            {
                return true;
            }
            // This last test scales with size. For 200×200 the frame is blank when fewer than 400
            // of the 160000 bytes differ from the dominant value; the first test used a fixed 100.
            return (bytes - _maxPixel) < ((bmp.Width * bmp.Height) / 100);
        }

        /// <summary>
        /// 通用法抠图 判断透明图里中间是否有像素点，参照物右下角坐标点
        /// </summary>
        /// <param name="img"></param>
        /// <returns></returns>
        public static unsafe Bitmap GeneralConvert(Image img)
        {
            // Works on a clone, so the caller's image and its stream are not touched.
            using var imgClone = (Image)img.Clone();
            var bitmap = new Bitmap(imgClone);
            Color clearColor = Color.Black;

            // Locked as 32bpp ARGB, so each pixel is four bytes in blue, green, red, alpha order
            // whatever the source format was.
            BitmapData bitmapData = bitmap.LockBits(new Rectangle(new System.Drawing.Point(0, 0), bitmap.Size),ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            var bts = new byte[bitmap.Width * bitmap.Height * 4];
            System.Runtime.InteropServices.Marshal.Copy(bitmapData.Scan0, bts, 0, bts.Length);
            // The pixels are copied out first, so the bitmap can be unlocked before scanning.
            bitmap.UnlockBits(bitmapData);
            int mBytesOneRow = bitmap.Size.Width * 4;
            // An image of one row or less is not scanned and returns null.
            if (bts.Length > mBytesOneRow)
            {
                fixed (byte* ptr = &bts[0])
                {
                    for (int i = 0; i < bts.Length; i += 4)
                    {
                        var cb = ptr[i + 0];
                        var cg = ptr[i + 1];
                        var cr = ptr[i + 2];
                        var ca = ptr[i + 3];
                        // The first pixel whose red, green or blue is not 0 ends the scan; alpha
                        // is ignored, so a fully transparent colored pixel counts as content.
                        if ((clearColor.R != cr) || (clearColor.G != cg) || (clearColor.B != cb))
                        {
                            // The caller owns the returned bitmap and disposes it.
                            return bitmap;
                        }
                    }
                }
            }
            // No colored pixel found: the bitmap is freed and null is returned.
            bitmap.Dispose();
            return null;
        }

        private void CellEditEvent(object sender, DataGridCellEditEndingEventArgs e)
        {
            var rowIndex = e.Row.GetIndex();
            var actionList = split_action_list.ItemsSource as ObservableCollection<SplitActInfo>;
            if (actionList == null) return;
            int actListCount = actionList.Count();
            // Editing the last row appends a new blank row, so one empty row stays at the end.
            if (rowIndex == actListCount - 1)
            {
                actionList.Add(new SplitActInfo());
                split_action_list.ItemsSource = actionList;
            }
            var editElement = e.EditingElement as TextBox;
            // Only text cells are handled; edits that do not use a TextBox return here.
            if (editElement == null) return;
            string cValue = editElement.Text;
            if (string.IsNullOrEmpty(cValue)) return;
            string header = e.Column.Header.ToString();
            var actDa = e.Row.Item as SplitActInfo;
            // The typed text is written into the row at once, because the bound value is not
            // updated yet when this event runs.
            switch (header)
            {
                case "开始图片":
                    actionList[rowIndex].Start = cValue;
                    break;

                case "图片数量":
                    actionList[rowIndex].Frame = cValue;
                    break;

                case "跳过图片":
                    actionList[rowIndex].Skip = cValue;
                    break;

                case "动作名":
                    actionList[rowIndex].Output = cValue;
                    break;

                case "动作朝向":
                    actionList[rowIndex].Dir = cValue;
                    break;
            }
            //填入第一列之后的数据主动填充首列
            if (header == "开始图片")
            {
                // Typing a start into an empty row fills the other cells with the effect defaults:
                // 10 frames, no skip, "特效" and one direction.
                if (string.IsNullOrEmpty(actDa.Frame)) actionList[rowIndex].Frame = "10";
                if (string.IsNullOrEmpty(actDa.Skip)) actionList[rowIndex].Skip = "0";
                if (string.IsNullOrEmpty(actDa.Output)) actionList[rowIndex].Output = "特效";
                if (string.IsNullOrEmpty(actDa.Dir)) actionList[rowIndex].Dir = "1";
                split_action_list.ItemsSource = actionList;
            }
            //再次循环检查我们的树脂是否够完整? 存入树脂停止循环
            if (cbSelIndex == 2)
            {
                //以下是统计SFX图片数量;
                int sfxRow = 0;
                int actRow = 0;
                int actNum = 0;
                foreach (var p in actionList)
                {
                    if (!string.IsNullOrEmpty(p.Frame))
                    {
                        sfxRow = actRow;
                        actNum++;
                    }
                    actRow++;
                }
                // Remembers the last filled row so CellDataContextChanged can tell when it moves.
                splitCount = sfxRow;
                //动作循环区域适配
                if (actNum > 1)
                {
                    var tag = Path.GetFileName(nowPath);
                    idlist = new ObservableCollection<IdPackDir>();
                    foreach (var p in actionList)
                    {
                        if (!string.IsNullOrEmpty(p.Frame))
                        {
                            int next = 0;
                            int num = 0;
                            if (int.TryParse(p.Start, out var start) && int.TryParse(p.Frame, out var frame)
                                && int.TryParse(p.Skip, out var skip) && int.TryParse(p.Dir, out var dir))
                            {
                                // Entry length is (frame + skip) * dir. Start 100, frame 10, skip
                                // 0 and one direction give 10 numbers, named "(100-109)".
                                num = (frame + skip) * dir;
                                next = start + num - 1;
                            }
                            var name = tag + $"({p.Start}-{next})";
                            var v = new IdPackDir(name, nowPath, start, num);
                            idlist.Add(v);
                        }
                    }
                    idList.ItemsSource = idlist;
                }
                else
                {
                    // With one effect row only an edit of that row changes the range length; the
                    // new text is used because the row may not hold it yet.
                    if (rowIndex == sfxRow && actDa != null)
                    {
                        string start = actDa.Start;
                        string frame = actDa.Frame;
                        string skip = actDa.Skip;
                        string dir = actDa.Dir;
                        if (header == "开始图片")
                        {
                            start = editElement.Text;
                        }
                        if (header == "图片数量")
                        {
                            frame = editElement.Text;
                        }
                        if (header == "跳过图片")
                        {
                            skip = editElement.Text;
                        }
                        if (header == "动作朝向")
                        {
                            dir = editElement.Text;
                        }
                        if (int.TryParse(start, out int startNum) && int.TryParse(frame, out int frameNum)
                            && int.TryParse(skip, out int skipNum) && int.TryParse(dir, out int dirNum))
                        {
                            // The length counts from frame 0 to the end of the row. Start 0, frame
                            // 100, no skip and one direction give 100.
                            int counter = (startNum + (frameNum + skipNum) * dirNum);
                            if (counter != 0 && counter != defCount)
                            {
                                int genValue = gender_support.SelectedIndex == 2 ? 2 : 1;
                                // Gender mode 2 doubles the length; the ids are rebuilt only when
                                // the length changed.
                                defCount = counter * genValue;
                                RushIdList(false);
                            }
                        }
                    }
                }
            }
            else
            {
                //动作循环区域适配
                RushCellEditChange();
            }
        }

        private void RushCellEditChange()
        {
            var actionList = split_action_list.ItemsSource as ObservableCollection<SplitActInfo>;
            if (actionList == null) return;
            var maxFrame = 0;
            var minFrame = int.MaxValue;
            foreach (var p in actionList)
            {
                if (!string.IsNullOrEmpty(p.Frame))
                {
                    if (int.TryParse(p.Start, out var start) && int.TryParse(p.Frame, out var frame)
                        && int.TryParse(p.Skip, out var skip) && int.TryParse(p.Dir, out var dir))
                    {
                        // End of each row as start + (frame + skip) * dir; rows without numeric
                        // values are ignored.
                        int counter = (start + (frame + skip) * dir);
                        maxFrame = Math.Max(maxFrame, counter);
                        minFrame = Math.Min(minFrame, start);
                    }
                }
            }
            minFrame = minFrame == int.MaxValue ? 0 : minFrame;
            // The lowest start becomes the first number GetIdListName will use.
            idListStart = minFrame;
            // For the type 0 template the end of "死亡" is 536 + (8 + 0) * 8 = 600 and the lowest
            // start is 0, so the length is 600.
            int maxValue = maxFrame - minFrame;
            // A length of 0 or one equal to defCount leaves the ids alone; gender mode 2 doubles
            // any new length.
            if (maxValue != 0 && maxValue != defCount)
            {
                int genValue = gender_support.SelectedIndex == 2 ? 2 : 1;
                defCount = maxValue * genValue;
                RushIdList(false);
            }
        }

        private void RushNowIdList()
        {
            var actionList = split_action_list.ItemsSource as ObservableCollection<SplitActInfo>;
            if (actionList == null) return;
            // Only the effect type builds ids from rows.
            if (cbSelIndex != 2) return;
            //以下是统计SFX图片数量;
            SplitActInfo actData = null;
            int actRow = 0;
            int actNum = 0;
            foreach (var p in actionList)
            {
                if (!string.IsNullOrEmpty(p.Frame))
                {
                    actNum++;
                    actData = p;
                }
                actRow++;
            }
            //动作循环区域适配
            if (actNum > 1)
            {
                var tag = Path.GetFileName(nowPath);
                idlist = new ObservableCollection<IdPackDir>();
                foreach (var p in actionList)
                {
                    if (!string.IsNullOrEmpty(p.Frame))
                    {
                        int next = 0;
                        int num = 0;
                        if (int.TryParse(p.Start, out var start) && int.TryParse(p.Frame, out var frame)
                            && int.TryParse(p.Skip, out var skip) && int.TryParse(p.Dir, out var dir))
                        {
                            num = (frame + skip) * dir;
                            next = start + num - 1;
                        }
                        var name = tag + $"({p.Start}-{next})";
                        var v = new IdPackDir(name, nowPath, start, num);
                        idlist.Add(v);
                    }
                }
                idList.ItemsSource = idlist;
            }
            else
            {
                if (actData != null)
                {
                    string start = actData.Start;
                    string frame = actData.Frame;
                    string skip = actData.Skip;
                    string dir = actData.Dir;
                    if (int.TryParse(start, out int startNum) && int.TryParse(frame, out int frameNum)
                        && int.TryParse(skip, out int skipNum) && int.TryParse(dir, out int dirNum))
                    {
                        // With one row the range length becomes that row's end, with no doubling
                        // for gender mode 2.
                        int counter = (startNum + (frameNum + skipNum) * dirNum);
                        if (counter != 0)
                        {
                            defCount = counter;
                            RushIdList(false);
                        }
                    }
                }
            }
        }

        private void BtnAddClicked(object sender, RoutedEventArgs e)
        {
            var actionList = split_action_list.ItemsSource as ObservableCollection<SplitActInfo>;
            if (actionList == null) return;
            int actRow = 0;
            int actNum = 0;
            // Finds the last row with a frame count; with none, row 0 is used.
            foreach (var p in actionList)
            {
                if (!string.IsNullOrEmpty(p.Frame))
                {
                    actRow = actNum;
                }
                actNum++;
            }
            var d = actionList[actRow];
            int num = 0;
            if (int.TryParse(d.Start, out var start) && int.TryParse(d.Frame, out var frame)
                     && int.TryParse(d.Skip, out var skip) && int.TryParse(d.Dir, out var dir))
            {
                // The new row starts where the last one ends. Start 0, frame 10, no skip and one
                // direction give 10.
                num = start + (frame + skip) * dir;
            }
            actRow = actRow + 1;
            // The new row normally reuses the blank last row; one is added only if none follows.
            if (actRow >= actionList.Count) actionList.Add(new SplitActInfo());
            actionList[actRow].Start = num.ToString();
            actionList[actRow].Frame = "10";
            actionList[actRow].Skip = "0";
            actionList[actRow].Output = "特效";
            actionList[actRow].Dir = "1";
            // Keeps a blank row after the new one for further input.
            actionList.Add(new SplitActInfo());
            split_action_list.ItemsSource = actionList;
            // Rebuilds the effect ids from the extended table; splitCount then records the new
            // last row.
            RushNowIdList();
            splitCount = actRow;
        }

        string GetActionNameByValues(string output_value)
        {
            string str = output_value;
            // Returns the action name unchanged, or an empty string for null.
            if (str != null)
                return str;
            return "";
        }

        private void BtnRecursion(object sender, RoutedEventArgs e)
        {
            var toId = idList.ItemsSource as ObservableCollection<IdPackDir>;
            // An empty id list does nothing.
            if (toId.Count > 0)
            {
                var firstId = toId[0].IdStr;
                // With no first id, ids come from the first run of digits in each entry's name.
                if (string.IsNullOrWhiteSpace(firstId))
                {
                    var hasGet = new List<string>();
                    for (int i = 0; i < toId.Count; i++)
                    {
                        var newId = new Regex(@"(\d+)", RegexOptions.IgnoreCase).Match(toId[i].name).Groups[1].Value;
                        // A name without digits, or a repeat of an id already used, switches to
                        // numbering upward from the first id. For example entries "12(0-599)" and
                        // "12(600-1199)" get 12 and then 13.
                        if (string.IsNullOrEmpty(newId) || hasGet.Contains(newId))
                        {
                            if (int.TryParse(toId[0].IdStr, out int nId))
                            {
                                for (int j = 1; j < toId.Count; j++)
                                {
                                    nId = nId + 1;
                                    toId[j].IdStr = nId.ToString();
                                }
                            }
                            break;
                        }
                        else
                        {
                            hasGet.Add(newId);
                            toId[i].IdStr = newId;
                        }
                    }
                }
                else if (int.TryParse(firstId, out int nId))
                {
                    for (int i = 1; i < toId.Count; i++)
                    {
                        nId = nId + 1;
                        toId[i].IdStr = nId.ToString();
                    }
                }
            }
        }

        private void BtnRushIdList(object sender, RoutedEventArgs e)
        {
            RushCellEditChange();
        }

        private void SelAllClick(object sender, RoutedEventArgs e)
        {
            // A fresh empty idlist means the next folder added will load its configuration.
            idlist = new ObservableCollection<IdPackDir>();
            var dirLists = dir_list.ItemsSource as ObservableCollection<ResPackDir>;
            // Marks every listed folder as checked.
            foreach (var p in dirLists)
            {
                p.IsSel = true;
            }
            dir_list.ItemsSource = dirLists;
        }

        private void OpenToolVersion(object sender, RoutedEventArgs e)
        {
            // Set before Close so windows_close does not end the process.
            noShowMainWindow = true;
            Close();
            var window = new Window1();
            window.Show();
        }

        private void InitNameType()
        {
            // Numbers written as the first field of each atlas split line, one per name prefix.
            modelTypeDic = new Dictionary<string, int>();
            modelTypeDic.Add("monster", 2);
            modelTypeDic.Add("sfx", 4);
            modelTypeDic.Add("npc", 3);
            modelTypeDic.Add("hair", 9);
            modelTypeDic.Add("player", 1);
            modelTypeDic.Add("weapon", 6);
            modelTypeDic.Add("wings", 8);
            modelTypeDic.Add("shield", 7);
        }

        void SaveAtlasTxt()
        {
            var dics = new Dictionary<string, int>();
            var delSfx = new Dictionary<int, bool>();
            // Reads every plist under the type folder, subfolders included.
            var files = Directory.GetFiles(Path.Combine(outPath, cbSelName), "*.*", SearchOption.AllDirectories).Where(s => s.ToLower().EndsWith(".plist"));
            foreach (var pFile in files)
            {
                // Names split on "_"; the first part must be a known prefix.
                var pItems = Path.GetFileNameWithoutExtension(pFile).Split(new char[] { '_' });
                if (pItems.Length > 0
                    && modelTypeDic.TryGetValue(pItems[0],out int modelType))
                {
                    if(pItems[0] == "sfx")
                    {
                        //12,0,men,1001,0
                        if (pItems.Length == 4
                            && int.TryParse(pItems.Last(), out int value)
                            && int.TryParse(pItems[1], out int id))
                        {
                            var keyStr = $"{modelType},{id},0,0,";
                            // The largest value per key is kept.
                            if (dics.TryGetValue(keyStr, out int oldValue) && oldValue > value)
                            { value = oldValue; }
                            dics[keyStr] = value;
                            // Values above 7 mark the id; every plist with that id is removed
                            // below.
                            if(value > 7)
                            {
                                delSfx[id] = true;
                            }
                        }
                    }
                    else
                    {
                        //12,38001,men,001,0
                        if (pItems.Length == 5
                            && int.TryParse(pItems.Last(), out int value)
                            && int.TryParse(pItems[1], out int id))
                        {
                            var keyStr = $"{modelType},{id},0,{pItems[3]},";
                            if (dics.TryGetValue(keyStr, out int oldValue) && oldValue > value)
                            { value = oldValue; }
                            dics[keyStr] = value;
                            if (value > 7)
                            {
                                delSfx[id] = true;
                            }
                        }
                    }
                }
            }
            // Any plist whose second part parses to a marked id is deleted with its png, whatever
            // its prefix.
            foreach (var pFile in files)
            {
                var pItems = Path.GetFileNameWithoutExtension(pFile).Split(new char[] { '_' });
                if (pItems.Length > 1
                   && int.TryParse(pItems[1], out int id)
                   && delSfx.ContainsKey(id))
                {
                    File.Delete(pFile);
                    var pngPath = Path.Combine(Path.GetDirectoryName(pFile), (Path.GetFileNameWithoutExtension(pFile) + ".png"));
                    if (File.Exists(pngPath)) File.Delete(pngPath);
                }
            }
            string bigPngMessage = "";
            // The list is written only if a packer reported "pictureTooBig:" and at least one name
            // matched.
            if (!needOutAltas || dics.Count == 0)return;
            bool needToOut = false;
            var txtPath = Path.Combine(outPath, "ModelAtlasSplitConfigs.txt");
            using (FileStream fs = new FileStream(txtPath, FileMode.Create))
            {
                StreamWriter sw = new StreamWriter(fs);
                foreach (var p in dics)
                {
                    // Keys with values above 7 are listed in the warning instead of the file.
                    if(p.Value > 7)
                    {
                        bigPngMessage = bigPngMessage + "图片过大, 请缩小图片后重新打包! " + p.Key;
                        continue;
                    }
                    if (p.Value > 0)
                    {
                        // Writes the key and the value plus one, so value 3 gives "1,12,0,1,4";
                        // values of 0 are left out.
                        sw.WriteLine($"{p.Key}{p.Value + 1}");
                        needToOut = true;
                    }
                }
                sw.Flush();
                sw.Close();
                fs.Close();
            }
            if (needToOut)
            {
                // Opens the list in the shell when it has at least one line.
                Process.Start(txtPath);
            }
            if (!string.IsNullOrEmpty(bigPngMessage))
            {
                MessageBox.Show(bigPngMessage);
            }
        }

        private void BtnCopyPng(object sender, RoutedEventArgs e)
        {
            //需要拷贝到游戏目录的图片文件夹 textBox3.Text
            if (string.IsNullOrEmpty(textBox3.Text) || !Directory.Exists(textBox3.Text))
            {
                MessageBox.Show(this, "资源目录不存在", "提示");
                return;
            }
            if (string.IsNullOrEmpty(outPath) || !Directory.Exists(outPath))
            {
                MessageBox.Show(this, "未导出资源", "提示");
                return;
            }
            bool allCopy = false;
            typeDirectory.TryGetValue(cbSelIndex, out var forthPath);
            // Effect results go to a folder named "effect" instead of "sfx".
            forthPath = forthPath == "sfx" ? "effect" : forthPath;
            var cpDir = System.IO.Path.Combine(textBox3.Text, forthPath);
            Util.CheckDir(cpDir);
            var fPath = System.IO.Path.Combine(outPath, cbSelName);
            // Only png and plist files directly in the type folder are copied.
            var files = Directory.GetFiles(fPath, "*.*", SearchOption.TopDirectoryOnly)
                .Where(s => s.ToLower().EndsWith(".png") || s.ToLower().EndsWith(".plist"));
            foreach (var f in files)
            {
                var outFile = System.IO.Path.Combine(cpDir, System.IO.Path.GetFileName(f));
                // The first file that already exists asks once. Yes replaces it and all later
                // files; No stops, leaving files already copied in place.
                if (!allCopy && File.Exists(outFile))
                {
                    //询问是否替换 替换按钮
                    if (MessageBox.Show(fPath + " 内的资源全部拷贝\r\n图片已存在，是否全部替换。", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        allCopy = true;
                    }
                    else
                    {
                        return;
                    }
                }
                File.Copy(f, outFile, true);
            }
            ShowMessageLable("拷贝完成");
        }

        private void CellDataContextChanged(object sender, EventArgs e)
        {
            var actionList = split_action_list.ItemsSource as ObservableCollection<SplitActInfo>;
            if (actionList == null) return;
            //以下是统计SFX图片数量;
            int sfxRow = 0;
            int actRow = 0;
            // Finds the last row with a frame count.
            foreach (var p in actionList)
            {
                if (!string.IsNullOrEmpty(p.Frame))
                {
                    sfxRow = actRow;
                }
                actRow++;
            }
            // When that row moved since last time, the effect ids are rebuilt; RushNowIdList does
            // nothing for other types.
            if (splitCount != sfxRow)
            {
                RushNowIdList();
                splitCount = sfxRow;
            }
        }
    }
}
