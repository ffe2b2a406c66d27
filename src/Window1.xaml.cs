/*
 * Turns folders of numbered animation frames into packed sprite sheets through two modes of one
 * WPF window. In split mode the user picks a frame folder, and the action grid is loaded from that
 * folder's config.json or generated from a fixed frame layout. splitImage.RunSplit is then run on
 * the folder, and on success the window switches to pack mode with the folder it returned. In pack
 * mode the folder lists are saved to config.ini and a BackgroundWorker runs an external
 * CallPython.exe packer for each folder in parallel, optionally followed by pngquant. The
 * completion handler then rewrites plist offsets, adds direction copies, cleans the scratch folder
 * and moves the output numbering on. Control values such as the paths, split count and alpha are
 * copied into fields before the worker starts, because the worker reads those fields and not the
 * controls. Chosen folders are remembered under the "ResTools" group through SaveFolderPath.
 */
using log4net;
using Microsoft.Scripting.Utils;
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
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using DataGrid = System.Windows.Controls.DataGrid;
using Image = System.Drawing.Image;
using TextBox = System.Windows.Controls.TextBox;

namespace WpfApp1
{
    /// <summary>
    /// Window1.xaml 的交互逻辑
    /// </summary>
    public partial class Window1 : Window
    {
        /// <summary>
        /// Name of the scratch folder under the packing output path. DoWork_Handler builds each
        /// packer input path as output, then this folder, then __workspace_res__, then the folder
        /// name. Cleanup deletes the whole folder. The folder listings in Addpacklist and
        /// filelist_info leave out a subfolder with exactly this name.
        /// </summary>
        private readonly string __workspace__ = "__tmp_for_texture__";

        /// <summary>
        /// Subfolder of the scratch folder. Each name that RunPackAnim returns is combined onto it
        /// to give the path handed to the packer as its input.
        /// </summary>
        private readonly string __workspace_res__ = "__res__";

        private readonly List<string> _fileTypeList = new List<string> { "png", "PNG", "bmp", "BMP", "gif", "GIF", "jpg", "JPG", "jpeg", "JPEG" };

        /// <summary>
        /// Marker used by CheckOutPutDir and GetHavePngDir. When a folder name split on _outPutDir
        /// starts with this text, the number is read from the second piece. Folders named with this
        /// text, then _outPutDir, then a number therefore take part in the output numbering as
        /// well.
        /// </summary>
        private readonly string blackPath = "去黑底";

        /// <summary>
        /// Prefix of the numbered output folders kept inside the packing input folder, for example
        /// the prefix followed by 3. Any subfolder whose name contains this prefix counts as output
        /// and is left out of the folder id list.
        /// </summary>
        private readonly string _outPutDir = "导出图片_";

        /// <summary>
        /// Because this is static, its token is shared by every Parallel.ForEach in this window and
        /// by every instance of the window. If it were cancelled, the loops of all instances would
        /// stop together, and Parallel.ForEach would throw OperationCanceledException.
        /// </summary>
        private static readonly System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource();

        public static int chooseIndex = 0;

        /// <summary>
        /// Holds the display name and the internal value of every action, and InitActUseDic fills
        /// it. The split grid shows the names while config.json stores the values.
        /// GetactionValuesByName and GetactionNameByValues translate between the two through this
        /// list.
        /// </summary>
        public List<CategoryInfo> actionsNameList = new List<CategoryInfo>();
        /// <summary>
        /// Sent to the packer as the last argument field. BtnCommandClicked2 parses it from
        /// alpha_value and falls back to 1 when the text is not an integer.
        /// </summary>
        private int alpha = 1;

        /// <summary>
        /// A fresh worker replaces this one on every packing run. The three event handlers are
        /// therefore attached once to each new worker and never pile up on a reused one.
        /// window_close cancels the worker if it is still busy.
        /// </summary>
        private BackgroundWorker bgWorker = new BackgroundWorker();

        private ObservableCollection<FileListInfo> filelist = new ObservableCollection<FileListInfo>();

        public static string FileName = "";

        /// <summary>
        /// Cleared at the start of each packing run and written out as indented JSON by
        /// writeAllJsonOF.
        /// </summary>
        private Dictionary<string, string> framename_map = new Dictionary<string, string>();

        /// <summary>
        /// Static list that Comboxclick copies into comboBox1 on every click. Because it is static,
        /// its contents are shared by every instance of the window.
        /// </summary>
        public static List<string> fiellist = new List<string>();

        /// <summary>
        /// Frame image extension that check_png_name appends to each frame number.
        /// BtnCommandClicked sets it to ".bmp" when any .bmp exists anywhere under the input tree.
        /// btn_createJson sets it to ".bmp" only when a .bmp is in the top folder. Otherwise it is
        /// ".png".
        /// </summary>
        private string endName = ".png";

        /// <summary>
        /// Names of the folders the packer reported as too big during the current run. It is also
        /// the lock object for the parallel packing loop. For that reason BtnCommandClicked2
        /// assigns a new list before the worker starts.
        /// </summary>
        private List<string> _isError;

        /// <summary>
        /// Which list the edit panel is editing, either "action_list" or "fileinfo_list".
        /// item_change sets it and action_change checks it.
        /// </summary>
        private string _listType = "";

        /// <summary>
        /// Created inside canvas_progess on the first packing run and reused afterwards. Later runs
        /// only show it again and reset its value to zero.
        /// </summary>
        private ProgressBar _progressBar;

        private List<string> New_Path_list = new List<string>();

        /// <summary>
        /// Cleared at the start of each packing run and written to offsets_map.txt by
        /// writeAllJsonOF.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> offsets_map = new Dictionary<string, Dictionary<string, string>>();

        private List<string> Path_list = new List<string>();

        /// <summary>
        /// The collection actually bound to the split grid. split_action_info and Addsplitlist both
        /// assign it before binding. That lets MenuItem_Click remove rows from it using the grid's
        /// selected index.
        /// </summary>
        private ObservableCollection<SplitActionInfo> splitactionlist = new ObservableCollection<SplitActionInfo>();

        /// <summary>
        /// Histogram of byte values with one bucket for each value from 0 to 255. check_no_image
        /// refills it for each frame image it examines.
        /// </summary>
        private int[] countPixel;

        /// <summary>
        /// input_path and output_path are copies of gridBox1 and gridBox2 taken before the worker
        /// starts. The worker, Cleanup and OpenOutDir use these copies. They keep naming the run's
        /// folders even after CheckOutPutDir has moved gridBox2 on to the next number.
        /// </summary>
        private string input_path;

        private bool _isDebugMode;
        /// <summary>
        /// Progress maximum. It is the number of folders to pack, or three times that when PNG
        /// compression is on. DoWork_Handler sets it before any progress is reported.
        /// </summary>
        private int _maxFile;
        /// <summary>
        /// Size of the largest bucket in countPixel, that is, how many bytes of the last checked
        /// image share the most common value.
        /// </summary>
        private int _maxPixel;

        /// <summary>
        /// Stays null until the first packing run starts, so OpenOutDir does nothing before then.
        /// </summary>
        private string output_path;

        private string pack_path_file;

        /// <summary>
        /// Row index remembered by item_change. It is -1 when nothing is selected, and
        /// action_change then skips the write-back.
        /// </summary>
        private int selectIndex;


        private Stopwatch stopWatch;

        /// <summary>
        /// Split count read from TypeQg once per run. ManageNum multiplies by it. A value of 8
        /// changes the too-big message to advise fewer images instead of recommending a split
        /// count.
        /// </summary>
        private int qgCount;

        /// <summary>
        /// Recommended split count. It is reset to 1 at the start of each run and raised from the
        /// packer's pictureTooBig reports. When some folders fail, it is shown in the message and
        /// copied into TypeQg.
        /// </summary>
        private int tjCount;

        /// <summary>
        /// Highest number found among the numbered output folders. CheckOutPutDir adds one to it to
        /// name the next free folder. GetHavePngDir leaves it at the highest value to find the
        /// newest folder.
        /// </summary>
        private int outPutCount;

        /// <summary>
        /// Filled by splitImage.RunSplit. A non-empty value is shown as the list of missing offset
        /// files, and BtnCommandClicked then stops before saving paths or switching to pack mode.
        /// </summary>
        private string noTxtStr;

        /// <summary>
        /// When this is non-empty after a run that reported no oversized folders, the completion
        /// handler shows errorPngName and skips the sheet splitting and cleanup of the success
        /// branch.
        /// </summary>
        private string errorStr;

        public string errorPngName;

        /// <summary>
        /// Copy of cbMes3 taken for the worker. When it is true, a pngquant pass is added after
        /// packing and _maxFile is tripled.
        /// </summary>
        private bool? isCompressPng;

        /// <summary>
        /// Copy of cbMes4. Only a true value lets ChangeMonsterPlist add the seven direction copies
        /// of every frame.
        /// </summary>
        private bool? isFillDirections;

        /// <summary>
        /// Offsets keyed as folder#frame.png, each a list whose first two numbers are x and y.
        /// ReadOffsetDic loads it before each packing run, and check_plist_offset consumes it after
        /// the run.
        /// </summary>
        private Dictionary<string, List<int>> newUseOffsetDic = null;

        /// <summary>
        /// Returned by PackAnim.RunPackAnim. check_plist_offset looks up each plist frame name here
        /// to find its key in newUseOffsetDic.
        /// </summary>
        private Dictionary<string, string> newToOldDic = null;

        /// <summary>
        /// Records whether a help panel is open, so that MouseDown alternates between showing and
        /// hiding.
        /// </summary>
        private bool explainState = false;

        /// <summary>
        /// Output folder of the finished run. The compression pass scans it, and the completion
        /// handler deletes its outCaChe subfolder.
        /// </summary>
        private string etcPath;

        /// <summary>
        /// Text that follows "reading image file error" in the packer output. It is cleared at the
        /// start of each run. When several folders report it, the last one to write wins.
        /// </summary>
        private string bigError;

        /// <summary>
        /// WinForms timer that makes HandleTime fade the message panel out 1500 ms after
        /// ShowMessageLable starts it. HandleTime stops the timer, so it fires once per message.
        /// </summary>
        private System.Windows.Forms.Timer _timerGetTime;

        /// <summary>
        /// Maps the split type index, which is type_combobox.SelectedIndex, to the action names
        /// offered in column 3 of the split grid.
        /// </summary>
        private Dictionary<int, List<string>> actUseDic;
        public Window1()
        {
            // Only the message timer is set up here. The action tables and remembered folders are
            // loaded later in UiLoaded.
            this.InitializeComponent();
            this._timerGetTime = new System.Windows.Forms.Timer();
            this._timerGetTime.Tick += new EventHandler(this.HandleTime);
            this._timerGetTime.Interval = 1500;
        }

        private void UiLoaded(object sender, RoutedEventArgs e)
        {
            // InitActUseDic runs before InitLoadView because restoring textBox1 can reload the
            // grid and select a type. TypeSelChange returns early while actUseDic is still null,
            // so this order ensures the type's action choices are applied.
            this.InitActUseDic();
            this.Title += Util.GetWebsiteStr(this.Title.Length, this.Width);
            this.InitLoadView();
        }

        private void Helpclick(object sender, EventArgs e)
        {
            // Opens the help video through the shell's default handler for the address.
            Process.Start("http://video-help.example:9999/shipin/zyscdab.mp4");
        }

        //id和名称一一列映射

        private void InitActUseDic()
        {
            // The keys are split type indices. Types 0 and 4 share the ten on-foot actions, type 1
            // has eight, type 2 has two and type 3 has only the effect. Types 5 and 6 have five
            // actions each plus the placeholder name 占位空图. Types 7 to 11 share thirteen skill
            // actions plus the placeholder. Each list is what the grid's action column lets the
            // user pick for that type.
            this.actUseDic = new Dictionary<int, List<string>>();
            this.actUseDic.Add(0, new List<string>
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
            });
            this.actUseDic.Add(4, new List<string>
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
            });
            this.actUseDic.Add(1, new List<string>
            {
               "待机",
               "行走",
               "物理攻击",
               "魔法攻击",
               "被攻击",
               "死亡",
               "出生",
               "展示"
            });
            this.actUseDic.Add(2, new List<string>
            {
                "待机",
                "物理攻击"
            });
            this.actUseDic.Add(3, new List<string>
            {
                "特效"
            });
            this.actUseDic.Add(5, new List<string>
            {
                "待机",
                "行走",
                "跑步",
                "被攻击",
                "死亡",
                "占位空图"
            });
            this.actUseDic.Add(6, new List<string>
            {
                "骑乘站立",
                "骑乘走",
                "骑乘跑",
                "骑乘受击",
                "骑乘死亡",
                "占位空图"
            });
            this.actUseDic.Add(7, new List<string>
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
            this.actUseDic.Add(8, new List<string>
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
            this.actUseDic.Add(9, new List<string>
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
            this.actUseDic.Add(10, new List<string>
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
            this.actUseDic.Add(11, new List<string>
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
            // Every name used in actUseDic has an entry here. A name without one would be written
            // into config.json as the name itself. The placeholder maps to "null", which is the
            // value btn_createJson gives the trailing filler action of types 7 to 11, so that
            // action shows up as 占位空图 when loaded.
            this.actionsNameList = new List<CategoryInfo>();
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "占位空图",
                Value = "null"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "待机",
                Value = "stand"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "物理攻击",
                Value = "attack"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "魔法攻击",
                Value = "attack2"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "行走",
                Value = "walk"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "出生",
                Value = "born"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "死亡",
                Value = "die"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "跑步",
                Value = "run"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "采矿",
                Value = "mining"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "展示",
                Value = "Showstand"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "采集",
                Value = "sitdown"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "预备攻击",
                Value = "ready"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "被攻击",
                Value = "stuck"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "特效",
                Value = "sfx"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "骑乘站立",
                Value = "rideIdel"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "骑乘走",
                Value = "rideWalk"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "骑乘跑",
                Value = "rideRun"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "骑乘受击",
                Value = "rideStuck"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "骑乘死亡",
                Value = "rideDie"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "倚天辟地",
                Value = "attack22"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "追心刺",
                Value = "attack23"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "三绝杀",
                Value = "attack24"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "断岳斩",
                Value = "attack25"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "横扫千军",
                Value = "attack26"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "凤舞祭",
                Value = "attack27"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "惊雷爆",
                Value = "attack28"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "冰天雪地",
                Value = "attack29"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "双龙破",
                Value = "attack30"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "虎啸诀",
                Value = "attack31"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "八卦掌",
                Value = "attack32"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "三焰咒",
                Value = "attack33"
            });
            this.actionsNameList.Add(new CategoryInfo
            {
                Name = "万剑归宗",
                Value = "attack34"
            });
        }

        //提示信息

        private void AnimationHeightCompleted(object sender, EventArgs e)
        {
            // Hiding the panel once the fade ends takes it out of rendering and hit testing, so
            // the transparent panel no longer covers the controls beneath it.
            this.mesShow.Visibility = Visibility.Hidden;
        }

        public void HandleTime(object myObject, EventArgs myEventArgs)
        {
            this._timerGetTime.Stop();
            // Fades the panel from fully visible to invisible over 0.3 s. AnimationHeightCompleted
            // then hides it.
            DoubleAnimation temp = new DoubleAnimation(1.0, 0.0, new Duration(TimeSpan.FromSeconds(0.3)));
            temp.Completed += new EventHandler(this.AnimationHeightCompleted);
            this.mesShow.BeginAnimation(OpacityProperty, temp);
        }

        private void ShowMessageLable(string str)
        {
            this.MessageLable.Content = str;
            // Starting from opacity 0 and fading in gives a 0.3 s fade-in. The timer counts 1.5 s
            // from the start of that fade, and HandleTime then fades the panel out. Stopping and
            // restarting the timer resets the countdown when another message arrives while one is
            // showing.
            this.mesShow.Opacity = 0.0;
            this.mesShow.Visibility = Visibility.Visible;
            DoubleAnimation temp = new DoubleAnimation(0.0, 1.0, new Duration(TimeSpan.FromSeconds(0.3)));
            this.mesShow.BeginAnimation(OpacityProperty, temp);
            this._timerGetTime.Stop();
            this._timerGetTime.Start();
        }

        public void SaveFolderPath(string pathType, string _path)
        {
            try
            {
                // Stored under the "ResTools" group. This window uses the keys input1, output1,
                // input2, output2 and resPath. A failure is shown and then rethrown, so the
                // text-changed handler that called this method fails as well.
                FolderPathHelper.SavePath("ResTools", pathType, _path);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("保存路径失败：{0}", ex));
                throw;
            }
        }

        private void OpenFolder(System.Windows.Controls.TextBox box)
        {
            // If the dialog is cancelled, the box is left unchanged. Assigning a new path raises
            // the box's TextChanged event, which is what reloads the lists tied to that box.
            System.Windows.Forms.FolderBrowserDialog directoryInfo = new System.Windows.Forms.FolderBrowserDialog();
            directoryInfo.Description = "请选择文件夹";
            directoryInfo.ShowNewFolderButton = true;
            if (directoryInfo.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                box.Text = directoryInfo.SelectedPath;
            }
        }

        private void OpenFolder(System.Windows.Controls.TextBox box, string dPath)
        {
            // Works like the other overload, except that the dialog opens at dPath when dPath is
            // not empty.
            System.Windows.Forms.FolderBrowserDialog directoryInfo = new System.Windows.Forms.FolderBrowserDialog();
            directoryInfo.Description = "请选择文件夹";
            directoryInfo.ShowNewFolderButton = true;
            if (dPath.Length > 0)
            {
                directoryInfo.SelectedPath = dPath;
            }

            if (directoryInfo.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                box.Text = directoryInfo.SelectedPath;
            }
        }

        private void BtnOpenFileClicked(object sender, RoutedEventArgs e)
        {
            this.OpenFolder(this.textBox1, this.textBox1.Text);
        }

        private void BtnOpenFileClicked2(object sender, RoutedEventArgs e)
        {
            this.OpenFolder(this.textBox2);
        }

        private void BtnOpenFileGrid1(object sender, RoutedEventArgs e)
        {
            this.OpenFolder(this.gridBox1);
        }

        private void BtnOutFileGrid2(object sender, RoutedEventArgs e)
        {
            this.OpenFolder(this.gridBox2);
        }

        private void MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A second click hides both panels, whichever one was shown. A first click shows the
            // panel that matches the selected mode.
            if (this.explainState)
            {
                this.explan.Visibility = Visibility.Hidden;
                this.explan2.Visibility = Visibility.Hidden;
                this.explainState = false;
            }
            else
            {
                if (this.RaBtn1.IsChecked == true)
                {
                    this.explan.Visibility = Visibility.Visible;
                }
                else
                {
                    this.explan2.Visibility = Visibility.Visible;
                }

                this.explainState = true;
            }
        }

        private void BtnNextClicked(object sender, RoutedEventArgs e)
        {
            if (this.textBox1.Text.Length <= 0)
            {
                return;
            }

            if (!Directory.Exists(this.textBox1.Text))
            {
                return;
            }

            // Steps to the next sibling folder in the order Directory.GetDirectories returns,
            // comparing full paths exactly. With siblings A, B and C and B selected, C is chosen.
            // With C selected, the "已到最后" message appears and nothing changes.
            var parentPath = System.IO.Path.GetDirectoryName(this.textBox1.Text);

            if (!Directory.Exists(parentPath))
            {
                System.Windows.MessageBox.Show(this, parentPath + "不存在", "提示");
                return;
            }

            var dircs = Directory.GetDirectories(parentPath);

            var curPath = this.textBox1.Text;
            var thisIndex = CollectionUtils.FindIndex(dircs, item => item == curPath);

            if (thisIndex >= dircs.Length - 1)
            {
                System.Windows.MessageBox.Show(this, "已到最后", "提示");
                return;
            }

            var nextPath = dircs[thisIndex + 1];
            this.textBox1.Text = nextPath;
            // Called directly so that the split grid is reloaded and input1 is saved for the new
            // folder.
            this.input_text_change1(null, null);
        }


        private void InitLoadView()
        {
            // The window opens in split mode and restores the three remembered folders. The
            // packing folders are restored only when pack mode is entered in JumpMakeResouce.
            this.grid_split.Visibility = Visibility.Visible;
            this.grid_packer.Visibility = Visibility.Hidden;
            this.textBox1.Text = Util.GetFolderPath("ResTools", "input1");
            this.textBox2.Text = Util.GetFolderPath("ResTools", "output1", "generalOut", "");
            this.gridBox3.Text = Util.GetFolderPath("ResTools", "resPath");
        }

        private void input_text_change1(object sender, TextChangedEventArgs e)
        {
            // Nothing is reloaded or saved while the text is empty or names a missing folder. Any
            // intermediate text that happens to be an existing folder, such as a drive root while
            // a path is being typed, still reloads the grid and is saved.
            if (string.IsNullOrEmpty(this.textBox1.Text) || !Directory.Exists(this.textBox1.Text))
            {
                return;
            }

            this.Addsplitlist();
            this.SaveFolderPath("input1", this.textBox1.Text);
        }

        private void input_text_change2(object sender, TextChangedEventArgs e)
        {
            // Addpacklist checks the folder itself, but input2 is saved even when the text is
            // empty or names a missing folder.
            this.Addpacklist();
            this.SaveFolderPath("input2", this.gridBox1.Text);
        }

        private void input_text_change3(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.gridBox3.Text) || !Directory.Exists(this.gridBox3.Text))
            {
                return;
            }

            this.SaveFolderPath("resPath", this.gridBox3.Text);
        }

        private void radioButton1_CheckedChanged(object sender, RoutedEventArgs e)
        {
            this.grid_packer.Visibility = Visibility.Hidden;
            this.grid_split.Visibility = Visibility.Visible;
        }

        private void radioButton2_CheckedChanged(object sender, RoutedEventArgs e)
        {
            this.JumpMakeResouce();
        }

        private void JumpMakeResouce()
        {
            // Restores the last packing folders. Addpacklist then recomputes gridBox2 through
            // CheckOutPutDir, so the restored output folder is replaced by the next free numbered
            // folder. The radio buttons are set here too, because BtnCommandClicked also calls
            // this method after a split.
            this.gridBox1.Text = FolderPathHelper.GetLastPath("ResTools", "input2");
            this.gridBox2.Text = FolderPathHelper.GetLastPath("ResTools", "output2");
            this.grid_packer.Visibility = Visibility.Visible;
            this.grid_split.Visibility = Visibility.Hidden;
            this.RaBtn1.IsChecked = false;
            this.RaBtn2.IsChecked = true;
            this.Addpacklist();
        }

        private void BtnCommandClicked(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.textBox1.Text))
            {
                System.Windows.MessageBox.Show(this, "导入目录不能为空", "提示");
                return;
            }

            // A comma anywhere in the input path is refused, here and in btn_createJson alike.
            if (textBox1.Text.Contains(","))
            {
                System.Windows.MessageBox.Show(this, "路径不能含有逗号", "提示");
                return;
            }

            if (string.IsNullOrEmpty(this.textBox2.Text))
            {
                System.Windows.MessageBox.Show(this, "导出目录不能为空", "提示");
                return;
            }

            if (this.type_combobox.SelectedIndex == -1)
            {
                System.Windows.MessageBox.Show(this, "请选择序列帧类型", "提示");
                return;
            }

            Util.SetDirNameBits(this.textBox1.Text);
            this.SaveFolderPath("output1", this.textBox2.Text);
            //解图
            var isCheckPng = (this.cbMes2.IsChecked);
            // A single .bmp anywhere under the input tree, subfolders included, switches the whole
            // run to .bmp frames.
            var files = Directory.GetFiles(this.textBox1.Text, "*.*", SearchOption.AllDirectories).Where(s => s.ToLower().EndsWith(".bmp"));
            this.endName = files.Count() > 0 ? ".bmp" : ".png";
            this.label_desc.Content = "程序运行中...";
            // config.json is rewritten from the grid as it is currently edited before the split
            // starts.
            this.btn_save_json();
            // The split below runs synchronously on the UI thread. DoEvents processes pending
            // window messages first, so the running text can appear before the thread blocks.
            System.Windows.Forms.Application.DoEvents();
            var splitObj = new splitImage();
            // newPath comes back as the folder that pack mode should use as its input. isCheckPng
            // carries the cbMes2 check state, and endName carries the extension chosen above.
            var result = splitObj.RunSplit(this.textBox1.Text, this.textBox2.Text, out var newPath, out this.noTxtStr, isCheckPng, this.endName);

            this.label_desc.Content = "";
            if (this.noTxtStr != string.Empty)
            {
                MessageBox.Show("缺少坐标偏移文件\n" + this.noTxtStr, "错误");
                return;
            }
            // The output2 saved here is built from outPutCount as the last CheckOutPutDir left it.
            // JumpMakeResouce then recomputes the output folder from the new input folder.
            this.SaveFolderPath("input2", newPath);
            var nextPath = Path.Combine(newPath, this._outPutDir + this.outPutCount.ToString());
            this.SaveFolderPath("output2", nextPath);
            System.Windows.MessageBox.Show("可以执行资源打包", result);
            this.JumpMakeResouce();
        }

        private void btn_save_json()
        {
            // The existing file is deleted so that the FileStream opened below with OpenOrCreate
            // starts out empty.
            var configPath = Path.Combine(this.textBox1.Text, "config.json");
            if (File.Exists(configPath))
            {
                File.Delete(configPath);
            }

            var items = this.split_action_list.ItemsSource as ObservableCollection<SplitActionInfo>;
            var action_index = 0;
            var actioninfo_list = new List<ActionsInfo>();
            for (; action_index < this.split_action_list.Items.Count; action_index++)
            {
                // Rows with an empty start are left out. A blank skip becomes "0" and a dir of "0"
                // becomes "1". A blank dir leaves the field unset, and a dir that is not a number
                // makes int.Parse throw.
                if (items[action_index].start.Length > 0)
                {
                    ActionsInfo actinfo = new ActionsInfo();
                    actinfo.start = items[action_index].start;
                    actinfo.frame = items[action_index].frame;
                    actinfo.skip = items[action_index].skip;
                    if (actinfo.skip.Length == 0)
                    {
                        actinfo.skip = "0";
                    }

                    // The display name in the grid is stored as the action value, so 被攻击 is
                    // written as stuck.
                    actinfo.output = GetactionValuesByName(items[action_index].output);
                    if (items[action_index].dir != null && items[action_index].dir.Trim().Length > 0)
                    {
                        if (int.Parse(items[action_index].dir) == 0)
                        {
                            actinfo.dir = "1";
                        }
                        else
                        {
                            actinfo.dir = items[action_index].dir;
                        }
                    }

                    // The yes/no cell text and the enum member written are crossed: 否 gives
                    // NoActEnum.是 and 是 gives NoActEnum.否, and ignor_offset follows the same
                    // pattern. Addsplitlist turns a missing or "0" stored value back into 是, so a
                    // change on either side has to be matched on the other.
                    if (items[action_index].no_act_name.Length > 0)
                    {
                        if (items[action_index].no_act_name == "否")
                        {
                            actinfo.no_act_name = NoActEnum.是;
                        }

                        if (items[action_index].no_act_name == "是")
                        {
                            actinfo.no_act_name = NoActEnum.否;
                        }
                    }

                    if (items[action_index].ignor_offset.Length > 0)
                    {
                        if (items[action_index].ignor_offset == "是")
                        {
                            actinfo.ignor_offset = IgnoreOffsetEnum.否;
                        }

                        if (items[action_index].ignor_offset == "否")
                        {
                            actinfo.ignor_offset = IgnoreOffsetEnum.是;
                        }
                    }

                    actioninfo_list.Add(actinfo);
                }
            }

            // image_format is always written as 6 here. Special_tag is 0 only for the exact text
            // 不属于特效. A start_img that is not a number makes int.Parse throw.
            var jsonStr = JsonConvert.SerializeObject(new JObject
            {
                {
                    "gender_support",
                    this.gender_support.Text == "是" ? 1 : 0
                },
                {
                    "Special_tag",
                    this.Special_tag.Text == "不属于特效" ? 0 : 1
                },
                {
                    "image_format",
                    6
                },
                {
                    "start_img",
                    this.start_img.Text.Length > 0 ? int.Parse(this.start_img.Text) : 0
                },
                {
                    "type_combobox",
                    this.type_combobox.SelectedIndex
                },
                {
                    "actions",
                    JArray.FromObject(actioninfo_list)
                }
            }, Formatting.Indented);
            FileStream fsDest = new FileStream(configPath, FileMode.OpenOrCreate);
            StreamWriter swDest = new StreamWriter(fsDest);
            swDest.WriteLine(jsonStr);
            swDest.Close();
            fsDest.Close();
        }

        private void BtnCommandClicked2(object sender, RoutedEventArgs e)
        {
            if (this.gridBox1.Text.Length == 0)
            {
                System.Windows.MessageBox.Show("请选择导入文件目录！");
                return;
            }

            if (this.gridBox2.Text.Length == 0)
            {
                System.Windows.MessageBox.Show("请选择导出文件目录！");
                return;
            }

            if (this.typecombobox.SelectedIndex == -1)
            {
                System.Windows.MessageBox.Show("请选择文件类型！");
                return;
            }

            // CheckOutPutDir replaces whatever is in gridBox2 with the next free numbered folder,
            // so every run writes into a new folder. btn_sure then saves the lists to config.ini
            // before anything is packed.
            this.CheckOutPutDir();
            this.btn_sure();
            // tjCount starts at 1 on each run, so a recommendation from an earlier run does not
            // carry over.
            this.tjCount = 1;

            // Offsets are loaded here on the UI thread because ReadOffsetDic reads fileinfo_list.
            // They are used later by ChangePlist in the completion handler.
            this.ReadOffsetDic();
            Util.CreateDir(this.gridBox2.Text);
            this.offsets_map = new Dictionary<string, Dictionary<string, string>>();
            this.framename_map = new Dictionary<string, string>();
            System.Windows.Forms.Application.DoEvents();
            // The start button stays hidden until RunWorkerCompleted_Handler or the catch below
            // shows it again. That blocks a second run while one is still active.
            this.btn_command2.Visibility = Visibility.Hidden;

            // Parsed before the try, so split-count text that is not a number throws out of the
            // handler instead of reaching the message in the catch.
            this.qgCount = int.Parse(this.TypeQg.Text);

            try
            {
                if (!int.TryParse(this.alpha_value.Text, out this.alpha))
                {
                    this.alpha = 1;
                }

                // These values are copied into fields because DoWork_Handler runs on a thread-pool
                // thread, where WPF controls cannot be read.
                this._isError = new List<string>();
                this.input_path = this.gridBox1.Text;
                this.output_path = this.gridBox2.Text;
                this.isCompressPng = this.cbMes3.IsChecked;
                this.isFillDirections = this.cbMes4.IsChecked;
                this.LabelProgress.Visibility = Visibility.Visible;
                this.LabelProgress.Content = "0%";
                if (this._progressBar == null)
                {
                    MyProgressBar progress = new MyProgressBar((int)this.canvas_progess.Width, 20, 0, 100);
                    this._progressBar = progress.getProgressBar();
                    this.canvas_progess.Children.Add(this._progressBar);
                }
                else
                {
                    this._progressBar.Visibility = Visibility.Visible;
                    this._progressBar.Value = 0.0;
                }

                this.bgWorker = new BackgroundWorker();
                this.bgWorker.WorkerReportsProgress = true;
                //bgWorker.CancellationPending -如果应用程序请求取消后台操作，询问为真，否则为假。
                this.bgWorker.WorkerSupportsCancellation = true;
                this.bgWorker.DoWork += this.DoWork_Handler;
                this.bgWorker.ProgressChanged += this.ProgressChanged_Handler;
                this.bgWorker.RunWorkerCompleted += this.RunWorkerCompleted_Handler;
                this.New_Path_list = this.Path_list;
                if (!this.bgWorker.IsBusy)
                {
                    this.bgWorker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                // This catch covers only the setup above. Exceptions thrown inside DoWork_Handler
                // arrive in RunWorkerCompleted_Handler as args.Error instead.
                System.Windows.MessageBox.Show("执行失败:" + ex.Message);
                this.label_desc.Content = "";
                this.btn_command2.Visibility = Visibility.Visible;
            }
        }

        private void btn_sure()
        {
            // An empty file is created first when none exists, so IniFile has a file to write
            // into.
            var configPath = Path.Combine(this.gridBox1.Text, "config.ini");
            if (!File.Exists(configPath))
            {
                var bf = new FileStream(configPath, FileMode.Create);
                bf.Close();
            }

            var ini = new Ini.IniFile(configPath);
            // The file receives the category value, one action entry per named row, one id entry
            // per named folder, two sex entries keyed by the label texts, and the split count.
            // Addpacklist reads the category, the count and the folder ids back. SelectedValue is
            // the Value of the chosen entry, so 马 and 怪物模型 both write "monster".
            ini.WriteValue("category", "type", this.typecombobox.SelectedValue.ToString());
            var alist = this.action_list.ItemsSource as ObservableCollection<ActionListInfo>;
            for (var j = 0; j < this.action_list.Items.Count; j++)
            {
                if (alist[j].action_name.Trim().Length > 0)
                {
                    ini.WriteValue("action", alist[j].action_name, alist[j].action_id);
                }
            }

            var flist = this.fileinfo_list.ItemsSource as ObservableCollection<FileListInfo>;
            for (var i = 0; i < this.fileinfo_list.Items.Count; i++)
            {
                if (flist[i].file_name.Trim().Length > 0)
                {
                    ini.WriteValue("id", flist[i].file_name, flist[i].file_id);
                }
            }

            ini.WriteValue("sex", this.label_male.Content.ToString(), this.male_id.Text);
            ini.WriteValue("sex", this.label_female.Content.ToString(), this.female_id.Text);
            ini.WriteValue("div", "count", this.TypeQg.Text);
        }

        private void AddComboBoxList()
        {
            // Nine categories. 马 shares the value monster with 怪物模型, so after a round trip through
            // config.ini the category comes back as 怪物模型. Addpacklist builds the same list inline
            // when config.ini exists, so the two lists must be kept in step.
            var categoryInfo_list = new List<CategoryInfo>();
            categoryInfo_list.Add(new CategoryInfo
            {
                Name = "怪物模型",
                Value = "monster"
            });
            categoryInfo_list.Add(new CategoryInfo
            {
                Name = "特效",
                Value = "sfx"
            });
            categoryInfo_list.Add(new CategoryInfo
            {
                Name = "npc",
                Value = "npc"
            });
            categoryInfo_list.Add(new CategoryInfo
            {
                Name = "头发",
                Value = "hair"
            });
            categoryInfo_list.Add(new CategoryInfo
            {
                Name = "玩家模型",
                Value = "player"
            });
            categoryInfo_list.Add(new CategoryInfo
            {
                Name = "武器",
                Value = "weapon"
            });
            categoryInfo_list.Add(new CategoryInfo
            {
                Name = "翅膀",
                Value = "wings"
            });
            categoryInfo_list.Add(new CategoryInfo
            {
                Name = "盾牌",
                Value = "shield"
            });
            categoryInfo_list.Add(new CategoryInfo
            {
                Name = "马",
                Value = "monster"
            });
            this.typecombobox.ItemsSource = categoryInfo_list;
            this.typecombobox.DisplayMemberPath = "Name";
            this.typecombobox.SelectedValuePath = "Value";
        }

        /// <summary>
        /// True only while Addsplitlist restores the saved type. During that time TypeSelChange
        /// updates the action column without regenerating config.json over the file being loaded.
        /// </summary>
        private bool initComboSel = false;
        private void Addsplitlist()
        {
            // The grid starts as 19 blank rows, so there is something to edit when the folder has
            // no config.
            var configPath = Path.Combine(this.textBox1.Text, "config.json");
            this.split_action_list.ItemsSource = this.split_action_info();
            System.Console.WriteLine(File.Exists(configPath).ToString() + "=== " + configPath);
            if (!File.Exists(configPath))
            {
                // Without a config.json, the start frame is guessed from the file names, and a
                // config is generated if a type is already selected. btn_createJson ends by
                // calling this method again; the new file now exists, so that call takes the
                // loading branch and does not recurse further.
                this.PutinStartIdClick(null, null);
                if (this.type_combobox.SelectedIndex != -1)
                {
                    this.btn_createJson(null, null);
                }
            }
            else
            {
                StreamReader sr = File.OpenText(configPath);
                // The stored numbers come back as strings in JsonData. A gender_support other than
                // "0" or "1" leaves the box as it was.
                var jsonobj = JsonConvert.DeserializeObject<JsonData>(sr.ReadToEnd());
                this.splitactionlist = new ObservableCollection<SplitActionInfo>();
                if (jsonobj.gender_support != null)
                {
                    switch (jsonobj.gender_support)
                    {
                        case "0":
                            this.gender_support.Text = "否";
                            break;

                        case "1":
                            this.gender_support.Text = "是";
                            break;
                    }
                }

                this.initComboSel = true;
                // The saved type index is restored with initComboSel set, so TypeSelChange only
                // swaps the action choices.
                this.type_combobox.SelectedIndex = jsonobj.type_combobox;
                this.initComboSel = false;
                // A missing or "0" Special_tag means the folder is not an effect. Any value other
                // than "0" or "1" leaves the box unchanged.
                if (jsonobj.Special_tag == null || jsonobj.Special_tag == "0")
                {
                    this.Special_tag.Text = "不属于特效";
                }
                else if (jsonobj.Special_tag == "1")
                {
                    this.Special_tag.Text = "属于特效";
                }

                if (jsonobj.start_img != null)
                {
                    this.start_img.Text = jsonobj.start_img;
                }

                // Each stored action becomes a row, with its value turned back into a display
                // name, for example stuck into 被攻击. A missing dir shows as an empty cell.
                for (var i = 0; i < jsonobj.actions.Count; i++)
                {
                    var dirStr = "";
                    var noactStr = "否";
                    var ignorStr = "否";
                    if (jsonobj.actions[i].dir != null)
                    {
                        dirStr = jsonobj.actions[i].dir;
                    }

                    if (jsonobj.actions[i].no_act_name == null || jsonobj.actions[i].no_act_name == "0")
                    {
                        noactStr = "是";
                    }

                    if (jsonobj.actions[i].ignor_offset == null || jsonobj.actions[i].ignor_offset == "0")
                    {
                        ignorStr = "是";
                    }

                    this.splitactionlist.Add(new SplitActionInfo(jsonobj.actions[i].start,
                        jsonobj.actions[i].frame, jsonobj.actions[i].skip,
                        this.GetactionNameByValues(jsonobj.actions[i].output), dirStr, noactStr, ignorStr));
                }

                // Ten blank rows follow the loaded actions so that new actions can be typed in.
                // btn_save_json and GetActionsList skip them because their start is empty.
                for (var j = 0; j < 10; j++)
                {
                    this.splitactionlist.Add(new SplitActionInfo("", "", "", "", "", "", ""));
                }

                this.split_action_list.ItemsSource = this.splitactionlist;
                sr.Close();
            }

            // The Add button is shown only for the effect type.
            ChangeAddBtnVisible();
        }


        private void TypeSelChange(object sender, SelectionChangedEventArgs e)
        {
            // Returns while actUseDic is not built yet, because the selection can change during
            // window start-up before UiLoaded has run InitActUseDic.
            if (this.actUseDic == null)
            {
                return;
            }
            var selectionActionList = split_action_list.ItemsSource as ObservableCollection<SplitActionInfo>;

            if (selectionActionList == null)
            {
                return;
            }

            // The output names are cleared because each type offers a different action set, and an
            // old name may not exist in the new one.
            foreach (SplitActionInfo item in selectionActionList)
            {
                item.output = string.Empty;

            }
            this.split_action_list.ItemsSource = selectionActionList;
            // Column 3 must stay the DataGridComboBoxColumn for actions. A type index with no
            // entry keeps the previous choices.
            if (this.actUseDic.TryGetValue(this.type_combobox.SelectedIndex, out var res))
            {
                (this.split_action_list.Columns[3] as DataGridComboBoxColumn).ItemsSource = res;
            }

            // A type change made by the user regenerates config.json from that type's layout,
            // which replaces the previous file and its hand edits.
            if (!initComboSel)
            {
                this.btn_createJson(null, null);
            }
        }

        //图集打包
        private void Addpacklist()
        {
            if (string.IsNullOrEmpty(this.gridBox1.Text))
            {
                return;
            }

            if (!Directory.Exists(this.gridBox1.Text))
            {
                return;
            }

            //自动填入导出文件目录
            this.CheckOutPutDir();
            // Without config.ini, the lists are filled with defaults and the category is guessed
            // from the split type. Types 0, 6 and 7 give 玩家模型; 1 and 5 give 怪物模型; 2 gives npc; 3
            // gives 特效; 4 and 8 give 武器; 9 gives 头发; 10 gives 翅膀; and 11 gives 盾牌. Setting Text
            // picks the entry with that display name.
            var configPath = Path.Combine(this.gridBox1.Text, "config.ini");
            if (!File.Exists(configPath))
            {
                this.AddComboBoxList();
                this.fileinfo_list.ItemsSource = null;
                this.fileinfo_list.ItemsSource = this.filelist_info();
                this.action_list.ItemsSource = this.actionlist_info();
                var typeIndex = this.type_combobox.SelectedIndex;
                switch (typeIndex)
                {
                    case 0:
                        this.typecombobox.Text = "玩家模型";
                        break;

                    case 1:
                        this.typecombobox.Text = "怪物模型";
                        break;

                    case 2:
                        this.typecombobox.Text = "npc";
                        break;

                    case 3:
                        this.typecombobox.Text = "特效";
                        break;

                    case 4:
                        this.typecombobox.Text = "武器";
                        break;

                    case 5:
                        this.typecombobox.Text = "怪物模型";
                        break;
                    case 6:
                        this.typecombobox.Text = "玩家模型";
                        break;
                    case 7:
                        this.typecombobox.Text = "玩家模型";
                        break;
                    case 8:
                        this.typecombobox.Text = "武器";
                        break;
                    case 9:
                        this.typecombobox.Text = "头发";
                        break;
                    case 10:
                        this.typecombobox.Text = "翅膀";
                        break;
                    case 11:
                        this.typecombobox.Text = "盾牌";
                        break;
                }

                return;
            }

            this.fileinfo_list.ItemsSource = null;
            var categoryInfo_list = new List<CategoryInfo>();
            categoryInfo_list.Add(new CategoryInfo
            {
                Name = "怪物模型",
                Value = "monster"
            });
            categoryInfo_list.Add(new CategoryInfo
            {
                Name = "特效",
                Value = "sfx"
            });
            categoryInfo_list.Add(new CategoryInfo
            {
                Name = "npc",
                Value = "npc"
            });
            categoryInfo_list.Add(new CategoryInfo
            {
                Name = "头发",
                Value = "hair"
            });
            categoryInfo_list.Add(new CategoryInfo
            {
                Name = "玩家模型",
                Value = "player"
            });
            categoryInfo_list.Add(new CategoryInfo
            {
                Name = "武器",
                Value = "weapon"
            });
            categoryInfo_list.Add(new CategoryInfo
            {
                Name = "翅膀",
                Value = "wings"
            });
            categoryInfo_list.Add(new CategoryInfo
            {
                Name = "盾牌",
                Value = "shield"
            });
            categoryInfo_list.Add(new CategoryInfo
            {
                Name = "马",
                Value = "monster"
            });
            this.typecombobox.ItemsSource = categoryInfo_list;
            this.typecombobox.DisplayMemberPath = "Name";
            this.typecombobox.SelectedValuePath = "Value";
            var ini = new Ini.IniFile(configPath);
            // Only the eight distinct values are matched. An unknown or empty type leaves the
            // category as it was.
            var typeStr = ini.IniReadValue("category", "type", "");
            if (typeStr == "monster")
            {
                this.typecombobox.Text = "怪物模型";
            }

            if (typeStr == "sfx")
            {
                this.typecombobox.Text = "特效";
            }

            if (typeStr == "npc")
            {
                this.typecombobox.Text = "npc";
            }

            if (typeStr == "hair")
            {
                this.typecombobox.Text = "头发";
            }

            if (typeStr == "player")
            {
                this.typecombobox.Text = "玩家模型";
            }

            if (typeStr == "weapon")
            {
                this.typecombobox.Text = "武器";
            }

            if (typeStr == "wings")
            {
                this.typecombobox.Text = "翅膀";
            }

            if (typeStr == "shield")
            {
                this.typecombobox.Text = "盾牌";
            }

            // The split count comes from div/count and is empty when missing. The action rows are
            // rebuilt from actionlist_info; only the category, the split count and the folder ids
            // are taken from config.ini.
            this.TypeQg.Text = ini.IniReadValue("div", "count", "");
            this.action_list.ItemsSource = this.actionlist_info();
            ObservableCollection<FileListInfo> fileInfos = new ObservableCollection<FileListInfo>();
            if (Directory.Exists(this.gridBox1.Text))
            {
                var sortedPaths = new List<string>();
                var pathList = Directory.GetDirectories(this.gridBox1.Text);
                foreach (var item in pathList)
                {
                    sortedPaths.Add(item);
                }

                // Folders are sorted by numeric name through Compare, and output and scratch
                // folders are left out. Each id comes from the id section under the folder's name
                // and is empty when missing.
                sortedPaths.Sort(Compare);
                foreach (var item in sortedPaths)
                {
                    {
                        var filename = System.IO.Path.GetFileName(item);

                        if (!filename.Contains(this._outPutDir) && filename != this.__workspace__)
                        {
                            var filenum = ini.IniReadValue("id", filename, "");
                            fileInfos.Add(new FileListInfo(filename, filenum));
                        }
                    }
                }
            }

            System.Console.WriteLine(fileInfos);
            this.fileinfo_list.ItemsSource = fileInfos;
        }

        //进度条

        private void ProgressChanged_Handler(object sender, ProgressChangedEventArgs args)
        {
            // Runs on the UI thread. The bar counts finished items, and the label shows an integer
            // percentage: 3 of 8 done gives 3*100/8 = 37%.
            this._progressBar.Maximum = this._maxFile;
            this._progressBar.Value = args.ProgressPercentage;
            var value = (args.ProgressPercentage * 100) / this._maxFile;
            this.LabelProgress.Content = value.ToString() + "%";
        }

        private string GetPythonJson(string cName, string packPath, string outStr, int alpha)
        {
            Util.setBlank(ref packPath);
            Util.setBlank(ref outStr);
            // Six fields are joined by "&&": the word function, the entry name Packer, the folder
            // name, the packer input path, the output path and alpha. For example:
            // function&&Packer&&1001&&<input>&&<output>&&1.
            return string.Format("{0}&&{1}&&{2}&&{3}&&{4}&&{5}", "function", "Packer", cName, packPath, outStr, alpha);
        }

        //打包图集
        private void DoWork_Handler(object sender, DoWorkEventArgs args)
        {
            // Runs on a thread-pool thread. Path_list and bigError are reset first. RunPackAnim
            // then returns the folders to pack through Path_list and returns the name map that
            // check_plist_offset uses later.
            this.Path_list = new List<string>();
            this.bigError = string.Empty;
            PackAnim pk = new PackAnim();
            this.newToOldDic = pk.RunPackAnim(this.input_path, this.output_path, this.qgCount, out this.Path_list);
            int file_num = 0;
            // When compression is on, the progress maximum is set to three times the folder count.
            if (this.isCompressPng == true)
            {
                this._maxFile = this.Path_list.Count * 3;
            }
            else
            {
                this._maxFile = this.Path_list.Count;
            }

            BackgroundWorker worker = sender as BackgroundWorker;
            this.stopWatch = new Stopwatch();
            var outpNext = Path.Combine(this.output_path, this.__workspace__);
            //根目录
            var workspace_res = Path.Combine(outpNext, this.__workspace_res__);
            // The tools are looked up under tools in the process's current directory, which need
            // not be the folder of the executable.
            var root_path = System.Environment.CurrentDirectory;
            var parallelToken = cts.Token;

            // Up to ten packer processes run at once. Each item first checks CancellationPending.
            // Once that is set, Stop prevents new items from starting, but items already running
            // finish.
            System.Threading.Tasks.Parallel.ForEach(this.Path_list,
                                   new System.Threading.Tasks.ParallelOptions { MaxDegreeOfParallelism = 10, CancellationToken = parallelToken },
                                   (file, state) =>
                                   {
                                       var callPython = Path.Combine(root_path, "tools", "CallPython.exe");
                                       var fileName = Path.GetFileName(file);
                                       string resultPath = Path.Combine(workspace_res, file);
                                       this.pack_path_file = resultPath;
                                       if (worker.CancellationPending == true)
                                       {
                                           args.Cancel = true;
                                           state.Stop();
                                       }
                                       else
                                       {
                                           // Whitespace is removed from the folder name before it
                                           // is used as the packer's name field.
                                           string s = System.Text.RegularExpressions.Regex.Replace(fileName, @"\s", "");
                                           var pythonJson = this.GetPythonJson(s, resultPath, this.output_path, this.alpha);
                                           Process pro = new Process
                                           {
                                               StartInfo =
                                               {
                                                   FileName = callPython,
                                                   Arguments = pythonJson,
                                                   CreateNoWindow = true,
                                                   UseShellExecute = false,
                                                   RedirectStandardInput = true,
                                                   RedirectStandardOutput = true,
                                                   RedirectStandardError = true
                                               }
                                           };
                                           pro.Start();
                                           // Stderr is drained in the background and stdout is read
                                           // to the end before WaitForExit. Waiting first could
                                           // block once the child fills either pipe.
                                           pro.BeginErrorReadLine();
                                           var strOutput = pro.StandardOutput.ReadToEnd();
                                           Console.WriteLine("strOuput:" + strOutput);
                                           pro.WaitForExit();
                                           pro.Close();
                                           // The packer reports through stdout. After
                                           // "pictureTooBig:" comes the count it needs. For the
                                           // output "log pictureTooBig:4", errM[1] is "4" and
                                           // tjCount becomes the larger of itself and 4. ManageNum
                                           // then applies: with qgCount 2 that is 4*2 = 8, which
                                           // is above 4, so tjCount becomes 8.
                                           if (strOutput.Contains("pictureTooBig:"))
                                           {
                                               var errM = strOutput.Split(new string[]
                                               {
                                                "pictureTooBig:"
                                               }, StringSplitOptions.RemoveEmptyEntries);

                                               // int.TryParse leaves num at 0 for text that is not
                                               // a plain number. tjCount then keeps its previous
                                               // value going into ManageNum.
                                               int.TryParse(errM[1], out var num);
                                               // Folders are packed in parallel, so the shared
                                               // count and list change under one lock.
                                               lock (this._isError)
                                               {
                                                   if (num > this.tjCount)
                                                   {
                                                       this.tjCount = num;
                                                   }

                                                   this.tjCount = this.ManageNum(this.tjCount);
                                                   this._isError.Add(fileName);
                                               }
                                           }
                                           else if (strOutput.Contains("reading image file error"))
                                           {
                                               var errM = strOutput.Split(new string[]
                                               {
                                                "reading image file error"
                                               }, StringSplitOptions.RemoveEmptyEntries);

                                               // Split drops empty pieces, so output that ends
                                               // right at the marker yields a single piece, and
                                               // bigError keeps its previous value.
                                               if (errM.Length > 1)
                                               {
                                                   this.bigError = errM[1];
                                               }
                                           }

                                           // The counter is incremented atomically because up to
                                           // ten bodies run at once. The value reported can
                                           // therefore arrive slightly out of order.
                                           System.Threading.Interlocked.Increment(ref file_num);
                                           worker.ReportProgress(file_num);
                                       }
                                   });
            // file_num carries into the compression pass, so the bar keeps counting from where
            // packing stopped.
            this.etcPath = this.output_path;
            if (this.isCompressPng == true)
            {
                this.RunPngToCompress(sender, args, this.etcPath, file_num);
            }
        }

        private void RunPngToCompress(object sender, DoWorkEventArgs args, string etcPath, int file_num)
        {
            // Runs on the worker thread. pngquant is run on each .png lying directly in the output
            // folder, not in its subfolders. It overwrites the same file, forces recompression and
            // uses speed 1. Cancellation is checked for each file, as in the packing loop.
            var worker = sender as BackgroundWorker;
            string root_path = System.Environment.CurrentDirectory;
            var parallelToken = cts.Token;
            //--speed=5 指PNG压缩时间/质量的折中值，范围是1-10，值越大压缩时间越短，文件越大
            //--force 表示不管原来的png图片是否已经压缩过了，这次强制压缩
            //--output 输出图片的路径，可以和输入图片路径相同
            string paramsStr = "--force --speed=1 --output ";
            System.Threading.Tasks.Parallel.ForEach(
                               Directory.GetFiles(etcPath, "*.*", SearchOption.TopDirectoryOnly).Where(s => s.ToLower().EndsWith(".png")),
                               new System.Threading.Tasks.ParallelOptions { MaxDegreeOfParallelism = 10, CancellationToken = parallelToken },
                               (file, state) =>
                               {
                                   if (worker.CancellationPending == true)
                                   {
                                       args.Cancel = true;
                                       state.Stop();
                                   }
                                   else
                                   {
                                       var strFile = file;
                                       Util.setBlank(ref strFile);
                                       Process pro = new Process
                                       {
                                           StartInfo =
                                           {
                                               FileName = Path.Combine(root_path, "tools", "pngquant.exe"),
                                               Arguments = paramsStr+strFile+" "+strFile,
                                               CreateNoWindow = true,
                                               UseShellExecute = false,
                                               RedirectStandardInput = true,
                                               RedirectStandardOutput = true,
                                               RedirectStandardError = true
                                           }
                                       };
                                       pro.Start();
                                       pro.WaitForExit();
                                       pro.Close();
                                       // Each compressed file adds one step to the same progress
                                       // counter that packing used.
                                       System.Threading.Interlocked.Increment(ref file_num);
                                       worker.ReportProgress(file_num);
                                   }
                               });
        }


        private string GetPythonJson2(string file, string relOutPath)
        {
            Util.setBlank(ref file);
            Util.setBlank(ref relOutPath);
            var funcName = "PngGzip";
            var str = "function" + "&&" + funcName + "&&" + file + "&&" + relOutPath;
            return str;
        }

        private void RunWorkerCompleted_Handler(object sender, RunWorkerCompletedEventArgs args)
        {
            // Runs on the UI thread however the worker ended. The button and progress display are
            // restored first, so every outcome leaves the window usable. An error or a
            // cancellation returns before the outCaChe deletion at the end.
            this.btn_command2.Visibility = Visibility.Visible;
            if (this._progressBar != null)
            {
                this._progressBar.Visibility = Visibility.Hidden;
            }

            this.LabelProgress.Visibility = Visibility.Hidden;
            // A failed or cancelled run skips the post-processing and the completion message.
            if (args.Error != null)
            {
                System.Windows.MessageBox.Show("执行失败:" + args.Error.Message);
                return;
            }

            if (args.Cancelled)
            {
                return;
            }

            // Offsets are rewritten before the direction copies are added, because
            // ChangeMonsterPlist reloads the saved files and so copies the corrected values. Both
            // steps read gridBox2, which at this point still names this run's output folder.
            this.ChangePlist(this.gridBox2.Text);
            this.ChangeMonsterPlist(this.gridBox2.Text);
            // Captured before CheckOutPutDir moves gridBox2 on, so the success message names the
            // folder of this run.
            var output = this.gridBox2.Text;

            if (this._isError.Count > 0)
            {
                var n = "";
                // 8 is the highest value ManageNum can recommend, so at that split count the
                // message asks for fewer images. Otherwise tjCount is shown and put into TypeQg
                // for the next run.
                if (this.qgCount == 8)
                {
                    n = "图片过多建议减少图片数量";
                }
                else
                {
                    n = "推荐选择分割份数" + this.tjCount.ToString();
                    this.TypeQg.Text = this.tjCount.ToString();
                }

                // Local helper for the too-big branch. It moves gridBox2 to a fresh output folder,
                // deletes the scratch folder when asked, and then ends every running process named
                // TexturePacker, cmd or CallPython.
                void CleanProcess(bool removeOut)
                {
                    this.CheckOutPutDir();
                    if (removeOut)
                    {
                        // Cleanup uses output_path, the run's own folder, not the gridBox2 value
                        // that CheckOutPutDir has just changed.
                        this.Cleanup();
                    }

                    var processList = Process.GetProcesses();
                    for (var i = 0; i <= processList.Length - 1; i++)
                    {
                        if (processList[i].ProcessName == "TexturePacker" || processList[i].ProcessName == "cmd" || processList[i].ProcessName == "CallPython")
                        {
                            processList[i].Kill();
                        }
                    }
                }

                CleanProcess(removeOut: true);
                var str2 = this.GetErrorMes(this._isError);
                System.Windows.MessageBox.Show("图片太大 部分图片无法导出\n" + n + "\n" + str2, "消息");
            }
            else if (!string.IsNullOrEmpty(this.errorStr))
            {
                System.Windows.MessageBox.Show("部分图片已加密无法压缩\n" + this.errorPngName, "消息");
            }
            else if (!string.IsNullOrEmpty(this.bigError))
            {
                {
                    // In this branch the scratch folder is kept. Only the output folder moves on
                    // and the matching processes are ended.
                    CheckOutPutDir();
                    var proList = Process.GetProcesses();
                    for (var i = 0; i <= proList.Length - 1; i++)
                    {
                        if (proList[i].ProcessName == "TexturePacker" || proList[i].ProcessName == "cmd" || proList[i].ProcessName == "CallPython")
                        {
                            proList[i].Kill();
                        }
                    }
                }
                System.Windows.MessageBox.Show("图片文件错误\n " + this.bigError, "错误");
            }
            else
            {
                // SplitAllPng must run before CheckOutPutDir, because it searches gridBox2 and
                // CheckOutPutDir points gridBox2 at the next empty folder.
                this.SplitAllPng();
                this.CheckOutPutDir();
                this.Cleanup();
                var proList = Process.GetProcesses();
                for (var i = 0; i <= proList.Length - 1; i++)
                {
                    if (proList[i].ProcessName == "TexturePacker" || proList[i].ProcessName == "cmd" || proList[i].ProcessName == "CallPython")
                    {
                        proList[i].Kill();
                    }
                }

                System.Windows.MessageBox.Show("任务完成\n图片导出目录:" + output, "消息");
            }

            // Reached by every outcome except error and cancellation. outCaChe under the run's
            // output folder is deleted with all its contents.
            var cache = Path.Combine(this.etcPath, "outCaChe");
            if (Directory.Exists(cache))
            {
                Directory.Delete(cache, true);
            }
        }

        //清除临时
        private void Cleanup()
        {
            // Deletes the scratch folder and everything in it. When the folder is missing, nothing
            // happens.
            var outpNext = Path.Combine(this.output_path, this.__workspace__);
            if (Directory.Exists(outpNext))
            {
                Directory.Delete(outpNext, true);
            }
        }

        //图片分割导出
        private void SplitAllPng()
        {
            // Every .plist anywhere under the output folder is handed to its own
            // PackAnim.DisposPng call, up to ten at once. An exception in any call surfaces from
            // Parallel.ForEach as an AggregateException.
            var parallelToken = cts.Token;
            System.Threading.Tasks.Parallel.ForEach(Directory.GetFiles(this.gridBox2.Text, "*.*", SearchOption.AllDirectories).Where(s => s.ToLower()
                                                       .EndsWith(".plist")),
                                   new System.Threading.Tasks.ParallelOptions { MaxDegreeOfParallelism = 10, CancellationToken = parallelToken },
                                   (file, state) =>
                                   {
                                       PackAnim pk = new PackAnim();
                                       pk.DisposPng(file);
                                   });
        }

        //异常文件
        private string GetErrorMes(List<string> errList)
        {
            // Builds one line for each distinct id, reading the _isError field. The id is the
            // second piece of the folder name split on "_": "m_1005_a" and "m_1005_b" both give
            // 1005 and produce a single 编号:1005 line. Names with fewer than two pieces are left
            // out.
            var errListStr = string.Empty;
            var alertError = new Dictionary<string, bool>();
            foreach (var st in this._isError)
            {
                var alertErrorList = st.Split(new string[]
                {
                "_"
                }, StringSplitOptions.RemoveEmptyEntries);

                if (alertErrorList.Length >= 2)
                {
                    var alertKey = alertErrorList[1];
                    if (!alertError.TryGetValue(alertKey, out var se))
                    {
                        alertError.Add(alertKey, true);
                    }
                }
            }

            foreach (var item in alertError)
            {
                errListStr = errListStr + "编号:" + item.Key + " 无法导出\n";
            }

            return errListStr;
        }

        //level
        private int ManageNum(int _num)
        {
            // Sorts _num * qgCount into 2, 4 or 8. A product of 1 or 2 gives 2, 3 or 4 gives 4,
            // and anything above 4 gives 8. With qgCount 1 and _num 3 the result is 4. A product
            // of zero or below also gives 2.
            var num_Mod = _num * this.qgCount;
            if (num_Mod > 4)
            {
                return 8;
            }

            if (num_Mod > 2)
            {
                return 4;
            }

            return 2;
        }

        private void CheckOutPutDir()
        {
            // Scans the immediate subfolders of gridBox1, takes the highest output number and adds
            // one. Folders numbered 1 and 3 give 4, and no output folders give 1. The path is
            // placed in gridBox2 and saved as output2 but not created; BtnCommandClicked2 creates
            // it through Util.CreateDir.
            this.outPutCount = 0;

            int GetPngFolderNum(string path)
            {
                path = Path.GetFileName(path);
                if (path.Contains(this._outPutDir))
                {
                    // Splitting on the prefix with empty entries removed leaves "3" for the prefix
                    // followed by 3. For the blackPath form it leaves blackPath and then "5". Text
                    // that does not parse counts as 0.
                    var pathArr = path.Split(new string[]
                    {
                        this._outPutDir
                    }, StringSplitOptions.RemoveEmptyEntries);
                    var pathNum = 0;
                    if (pathArr[0] == this.blackPath)
                    {
                        if (int.TryParse(pathArr[1], out var num))
                        {
                            pathNum = num;
                        }
                    }
                    else if (int.TryParse(pathArr[0], out var num))
                    {
                        pathNum = num;
                    }

                    return pathNum;
                }
                return 0;
            }

            foreach (var sitem in Directory.GetDirectories(this.gridBox1.Text))
            {
                var pnum = GetPngFolderNum(sitem);
                if (this.outPutCount < pnum)
                {
                    this.outPutCount = pnum;
                }
            }

            this.outPutCount += 1;
            var newPath = Path.Combine(this.gridBox1.Text, this._outPutDir + this.outPutCount.ToString());
            this.gridBox2.Text = newPath;
            this.SaveFolderPath("output2", newPath);
        }

        private string GetHavePngDir()
        {
            // Runs the same scan as CheckOutPutDir without adding one, so it returns the newest
            // existing output folder. With none, it returns the prefix followed by 0, which
            // BtnCopyPng then reports as not exported. outPutCount is left at the highest number
            // found.
            this.outPutCount = 0;
            foreach (var sitem in Directory.GetDirectories(this.gridBox1.Text))
            {
                var filename = System.IO.Path.GetFileName(sitem);
                if (filename.Contains(this._outPutDir))
                {
                    var filenameArr = filename.Split(new string[]
                    {
                    this._outPutDir
                    }, StringSplitOptions.RemoveEmptyEntries);
                    var filenum = 0;
                    if (filenameArr[0] == this.blackPath)
                    {
                        if (int.TryParse(filenameArr[1], out var num))
                        {
                            filenum = num;
                        }
                    }
                    else if (int.TryParse(filenameArr[0], out var num))
                    {
                        filenum = num;
                    }

                    if (this.outPutCount < filenum)
                    {
                        this.outPutCount = filenum;
                    }
                }
            }

            var newPath = Path.Combine(this.gridBox1.Text, this._outPutDir + this.outPutCount.ToString());
            return newPath;
        }

        /// <summary>
        /// Each plist frames dict alternates a key element (the frame name) with a dict element
        /// (that frame's data), so even positions hold names and odd positions hold data. Inside a
        /// frame dict the same pairing holds, and lastKey carries the previous element's text so each
        /// value is matched to the key just before it. Returns true only when at least one offset
        /// was rewritten, and ChangePlist saves the file only in that case.
        /// </summary>
        private bool check_plist_offset(IEnumerable<XElement> de_list)
        {
            var i = 0;
            var filename = "";
            bool isChanged = false;
            try
            {
                // Only writes each nested dict's frame element to the console and changes nothing.
                foreach (XElement item in de_list.Descendants("dict"))
                {
                    Console.WriteLine(item.Element("frame"));
                }

                foreach (XElement item in de_list)
                {
                    if (i % 2 == 0)//名字
                    {
                        filename = item.Value;
                    }
                    else
                    {
                        string lastKey = string.Empty;
                        string sizeStr = string.Empty;
                        var x = 0;
                        var y = 0;
                        foreach (XElement elem1 in item.Elements())
                        {
                            // First pass: the sourceColorRect value {{x,y},{w,h}} gives the trim
                            // position, and the rect is rewritten to start at zero.
                            // {{3,5},{40,60}} sets x=3 and y=5 and becomes {{0,0},{40,60}}.
                            if (lastKey == "sourceColorRect")
                            {
                                var xx = elem1.Value.Replace("{", "").Replace("}", "").Split(new Char[]
                                {
                                    ','
                                });
                                int.TryParse(xx[0], out x);
                                int.TryParse(xx[1], out y);
                                elem1.Value = "{{0,0},{" + string.Format("{0:G},{1:G}", xx[2], xx[3]) + "}}";
                            }

                            lastKey = elem1.Value;
                        }

                        // The second pass uses the x and y found in the first. lastKey is not
                        // reset between the passes, so the first element here is compared with the
                        // last value of the first pass.
                        foreach (XElement elem1 in item.Elements())
                        {
                            if (lastKey == "offset")
                            {
                                // With a mapped offset [ox, oy], the result is {x+ox, -y-oy}: x=3,
                                // y=5 and [10,20] give {13,-25}. Without a mapping it is {3,-5}. A
                                // mapped entry with fewer than two numbers keeps the old value but
                                // still counts as a change.
                                if (this.newToOldDic.TryGetValue(filename, out var oldName) &&
                                    this.newUseOffsetDic.TryGetValue(oldName, out var sum))
                                {
                                    if (sum.Count >= 2)
                                    {
                                        elem1.Value = "{" + string.Format("{0:G},{1:G}", (x + sum[0]), (-y - sum[1])) + "}";
                                    }
                                }
                                else
                                {
                                    elem1.Value = "{" + string.Format("{0},{1}", x, -y) + "}";
                                }

                                isChanged = true;
                            }

                            // A frame value {{a,b},{w,h}} keeps only its size, {w,h}, which then
                            // replaces sourceSize. frame must therefore come before sourceSize in
                            // each dict, or sourceSize is set to an empty string.
                            if (lastKey == "frame")
                            {
                                var xStr = elem1.Value.Replace("{", "").Replace("}", "").Split(new Char[]
               {
                        ','
                               });
                                var widthStr = xStr[2];
                                var heightStr = xStr[3];
                                sizeStr = "{" + string.Format("{0:G},{1:G}", widthStr, heightStr) + "}";
                            }

                            if (lastKey == "sourceSize")
                            {
                                elem1.Value = sizeStr;
                            }

                            lastKey = elem1.Value;
                        }
                    }

                    i++;
                }

                return isChanged;
            }
            catch (Exception ex)
            {
                // Any exception, such as newToOldDic being null or a rect with fewer than four
                // numbers, is shown, and the current isChanged is returned. ChangePlist then still
                // saves whatever was rewritten before the failure.
                MessageBox.Show("check_plist_offset_err：" + ex.Message);

                return isChanged;
            }
        }

        private void writeAllJsonOF()
        {
            // Writes framename_map.txt and offsets_map.txt as indented JSON into the folder
            // currently shown in gridBox2.
            using (FileStream fs = new FileStream(Path.Combine(this.gridBox2.Text, "framename_map.txt"), FileMode.OpenOrCreate, FileAccess.ReadWrite))
            {
                var sw = new StreamWriter(fs);
                var jsonStr = JsonConvert.SerializeObject(this.framename_map, Formatting.Indented);
                sw.WriteLine(jsonStr);
                sw.Close();
                fs.Dispose();
                fs.Close();
            }

            using (FileStream fs = new FileStream(Path.Combine(this.gridBox2.Text, "offsets_map.txt"), FileMode.OpenOrCreate, FileAccess.ReadWrite))
            {
                var sw = new StreamWriter(fs);
                var jsonStr = JsonConvert.SerializeObject(this.offsets_map, Formatting.Indented);
                sw.WriteLine(jsonStr);
                sw.Close();
                fs.Dispose();
                fs.Close();
            }
        }

        private void ReadOffsetDic()
        {
            // offsets.txt in the input folder takes priority. It holds a JSON object mapping
            // folder#frame.png to [x, y]. Text that fails to parse gives an empty map instead of
            // an error.
            string offsetPath = Path.Combine(this.gridBox1.Text, "offsets.txt");
            if (!File.Exists(offsetPath))
            {
                this.newUseOffsetDic = new Dictionary<string, List<int>>();
                var fileInfos = this.fileinfo_list.ItemsSource as ObservableCollection<FileListInfo>;
                // Without offsets.txt, Placements text files are used, but only when the first
                // listed folder has a Placements folder. Each .txt contributes its first two
                // CRLF-separated lines as x and y. Folder 1001 with 000012.txt holding -15 and 30
                // gives the key 1001#000012.png with [-15, 30]. The first entry for a key wins.
                // Files whose lines are not numbers, or that have fewer than two lines, are
                // skipped.
                if (fileInfos.Count > 0)
                {
                    var posPath = Path.Combine(this.gridBox1.Text, fileInfos[0].file_name, "Placements");
                    if (Directory.Exists(posPath))
                    {
                        foreach (var item in fileInfos)
                        {
                            var newPath = Path.Combine(this.gridBox1.Text, item.file_name, "Placements");
                            if (Directory.Exists(newPath))
                            {
                                foreach (var item1 in Directory.GetFiles(newPath, "*.*", SearchOption.AllDirectories).Where(s => s.ToLower().EndsWith(".txt")))
                                {
                                    var cont = File.ReadAllText(item1, Encoding.Default);
                                    var xyArr = cont.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                                    if (xyArr.Length >= 2)
                                    {
                                        var num_name = Path.GetFileNameWithoutExtension(item1);
                                        var key = item.file_name + "#" + num_name + ".png";

                                        if (!this.newUseOffsetDic.TryGetValue(key, out var vv) && int.TryParse(xyArr[0], out var x) && int.TryParse(xyArr[1], out var y))
                                        {
                                            this.newUseOffsetDic.Add(key, new List<int> { x, y });
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return;
            }

            StreamReader sr = File.OpenText(offsetPath);
            var contS = sr.ReadToEnd();
            sr.Close();
            try
            {
                this.newUseOffsetDic = JsonConvert.DeserializeObject<Dictionary<string, List<int>>>(contS);
            }
            catch (Exception)
            {
                this.newUseOffsetDic = new Dictionary<string, List<int>>();
            }
        }

        private List<string> find_plist_file(string find_path)
        {
            // Searches only the top level of the folder and returns full paths.
            var plist_list = new List<string>();
            var dir = new DirectoryInfo(find_path);

            foreach (var fsinfo in dir.GetFiles("*.plist"))
            {
                plist_list.Add(fsinfo.FullName);
            }

            return plist_list;
        }

        private void ChangePlist(string outPutPath)
        {
            try
            {
                foreach (var item in this.find_plist_file(outPutPath))
                {
                    // In each plist, the first dict inside the root's dict is taken as the frame
                    // table. A file is saved only when check_plist_offset changed something. Any
                    // exception ends the loop and leaves the remaining files untouched.
                    var xml_doc = XDocument.Load(item).Root;
                    var xml_dict = xml_doc.Element("dict");
                    var descendants = xml_dict.Element("dict").Elements();
                    if (this.check_plist_offset(descendants))
                    {
                        xml_doc.Save(item);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("changePlist_err：" + ex.Message);
            }
        }

        private void ChangeMonsterPlist(string outPutPath)
        {
            // Runs only when the fill-directions box was checked for this run.
            if (this.isFillDirections != true)
            {
                return;
            }

            //add
            foreach (var item in this.find_plist_file(outPutPath))
            {
                var xml_doc = XDocument.Load(item).Root;
                var xml_dict = xml_doc.Element("dict");
                var frameList = xml_dict.Element("dict");
                var descendants = frameList.Elements();
                // The entries are copied into a list first, so the loop visits only the original
                // frames and not the ones it appends.
                var de_list = new List<XElement>();
                foreach (var element in descendants)
                {
                    de_list.Add(element);
                }

                foreach (var item1 in de_list)
                {
                    // Frame keys are recognised by containing .png. Each key gets seven copies
                    // with its fifth "_" piece replaced by 1 to 7: a_b_c_d_0_0001.png gives
                    // a_b_c_d_1_0001.png through a_b_c_d_7_0001.png. A name with fewer than five
                    // pieces is copied unchanged.
                    if (item1.Value.Contains(".png"))
                    {
                        var names = item1.Value.Split(new string[]
                        {
                        "_"
                        }, StringSplitOptions.RemoveEmptyEntries);
                        for (var i = 1; i <= 7; i++)
                        {
                            var xeleadd = new XElement(item1.Name, item1.Value);
                            var strAdd = string.Empty;
                            for (var j = 0; j < names.Length; j++)
                            {
                                if (j == 4)
                                {
                                    strAdd = strAdd + i.ToString() + "_";
                                }
                                else if (names[j].Contains(".png"))
                                {
                                    strAdd += names[j];
                                }
                                else
                                {
                                    strAdd = strAdd + names[j] + "_";
                                }
                            }

                            xeleadd.Value = strAdd;
                            frameList.Add(xeleadd);
                            // The frame's data dict is the next node. Because it already has a
                            // parent, Add puts a clone of it after each new key, so every copy
                            // gets its own data. All copies go to the end of the frame table, and
                            // the file is saved even when nothing was added.
                            frameList.Add(item1.NextNode);
                        }
                    }
                }

                xml_doc.Save(item);
            }
        }

        private void window_close(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling only sets CancellationPending. Running external processes are ended by
            // the name check below instead.
            if (this.bgWorker != null && this.bgWorker.IsBusy)
            {
                this.bgWorker.CancelAsync();
            }

            var processList = Process.GetProcesses();
            for (var i = 0; i <= processList.Length - 1; i++)
            {
                // Ends every running process named TexturePacker, cmd or Packer, not only the ones
                // this window started.
                if (processList[i].ProcessName == "TexturePacker" || processList[i].ProcessName == "cmd" || processList[i].ProcessName == "Packer")
                {
                    processList[i].Kill();
                }
            }

            // OpenToolVersion sets this flag, so closing the window to switch tools does not
            // reopen the main window.
            if (this.noShowMainWindow)
            {
                return;
            }

            Window window1 = new MainWindow();
            // Centres the main window over this one: Left + (Width − its width) / 2, and the same
            // for Top.
            window1.Left = this.Left + (this.Width - window1.Width) / 2.0;
            window1.Top = this.Top + (this.Height - window1.Height) / 2.0;
            window1.Show();
        }

        private bool noShowMainWindow = false;

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var boxt = sender as TextBox;
            var changes = new System.Windows.Controls.TextChange[e.Changes.Count];
            e.Changes.CopyTo(changes, 0);
            // Only the first change is examined. An insertion that leaves text that does not parse
            // as a number is removed again, and the caret returns to where the insertion began.
            // Typing "a" after "12" is undone. A lone "-" or "." typed into an empty box is also
            // undone, since neither parses. Deletions are never reverted.
            var offset = changes[0].Offset;
            if (changes[0].AddedLength > 0)
            {
                var num = 0.0;
                if (!double.TryParse(boxt.Text, out num))
                {
                    boxt.Text = boxt.Text.Remove(offset, changes[0].AddedLength);
                    boxt.Select(offset, 0);
                }
            }
        }

        /// <summary>
        /// The first entry with an exactly matching display name supplies the value, so 被攻击 gives
        /// stuck.
        /// </summary>
        private string GetactionValuesByName(string output_name)
        {
            // An unknown or empty name is kept as it is rather than becoming the last entry's value.
            return this.actionsNameList.Find(user => user.Name.Equals(output_name))?.Value ?? output_name;
        }

        private string GetactionNameByValues(string output_value)
        {
            // Reverse lookup: attack22 gives 倚天辟地 and null gives 占位空图. An unknown value comes back
            // unchanged.
            return this.actionsNameList.Find(user => user.Value.Equals(output_value))?.Name ?? output_value;
        }

        private void item_change(object sender, SelectionChangedEventArgs e)
        {
            // Shared by both pack-mode lists. The edit panel opens only once both lists have items
            // sources. It relabels itself for the list that raised the event and loads the first
            // selected row into the two text boxes.
            if (this.action_list.ItemsSource != null && this.fileinfo_list.ItemsSource != null)
            {
                this.grid_edite.Visibility = Visibility.Visible;
                var p = (ListView)sender;
                if (p == this.action_list)
                {
                    this.label_refresh.Content = "修改动作数据";
                    this.label_name.Content = "动作名称";
                    this.label_id.Content = "对应动作编号";
                    this._listType = "action_list";
                    this.selectIndex = this.action_list.SelectedIndex;
                    if (this.action_list.SelectedItems.Count > 0)
                    {
                        var actioninfo = (ActionListInfo)this.action_list.SelectedItems[0];
                        this.textbox_action_name.Text = actioninfo.action_name;
                        this.textbox_action_id.Text = actioninfo.action_id;
                    }
                }

                if (p == this.fileinfo_list)
                {
                    this.label_refresh.Content = "修改文件数据";
                    this.label_name.Content = "文件名称";
                    this.label_id.Content = "对应文件编号";
                    this._listType = "fileinfo_list";
                    this.selectIndex = this.fileinfo_list.SelectedIndex;
                    if (this.fileinfo_list.SelectedItems.Count > 0)
                    {
                        var fileinfo = (FileListInfo)this.fileinfo_list.SelectedItems[0];
                        this.textbox_action_name.Text = fileinfo.file_name;
                        this.textbox_action_id.Text = fileinfo.file_id;
                    }
                }
            }
        }

        private void action_change(object sender, RoutedEventArgs e)
        {
            // Writes the two text boxes into the row that item_change remembered, then hides the
            // panel. An index of -1 skips the write.
            if (this._listType == "action_list" && this.selectIndex >= 0)
            {
                var cur_item = this.action_list.Items[this.selectIndex] as ActionListInfo;
                if (cur_item != null)
                {
                    cur_item.action_name = this.textbox_action_name.Text;
                    cur_item.action_id = this.textbox_action_id.Text;
                }
            }

            if (this._listType == "fileinfo_list" && this.selectIndex >= 0)
            {
                var cur_item = this.fileinfo_list.Items[this.selectIndex] as FileListInfo;
                if (cur_item != null)
                {
                    cur_item.file_name = this.textbox_action_name.Text;
                    cur_item.file_id = this.textbox_action_id.Text;
                }
            }

            this.grid_edite.Visibility = Visibility.Hidden;
        }

        private void tb_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects any typed text that contains a character other than a digit, "." or "-". It
            // does not limit how many dots or minus signs the text contains.
            var re = new Regex("[^0-9.-]+");
            e.Handled = re.IsMatch(e.Text);
        }

        private void OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Allows only digits from the main row or the keypad, Backspace, Left, Right and the
            // keypad minus. With any modifier held, even Shift, those keys are blocked too.
            // Delete, Tab and the main-row minus key are always swallowed.
            if ((((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)) ||
                   (e.Key == Key.Back) || (e.Key == Key.Left) || (e.Key == Key.Right)) || e.Key == Key.Subtract)
            {
                if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
                {
                    e.Handled = true;
                }
            }
            else
            {
                e.Handled = true;
            }
        }

        private ObservableCollection<SplitActionInfo> split_action_info()
        {
            // Nineteen blank rows. The collection is also stored in splitactionlist, so that row
            // removal works on the collection the grid is bound to.
            this.splitactionlist = new ObservableCollection<SplitActionInfo>();
            this.splitactionlist.Add(new SplitActionInfo("", "", "", "", "", "", ""));
            this.splitactionlist.Add(new SplitActionInfo("", "", "", "", "", "", ""));
            this.splitactionlist.Add(new SplitActionInfo("", "", "", "", "", "", ""));
            this.splitactionlist.Add(new SplitActionInfo("", "", "", "", "", "", ""));
            this.splitactionlist.Add(new SplitActionInfo("", "", "", "", "", "", ""));
            this.splitactionlist.Add(new SplitActionInfo("", "", "", "", "", "", ""));
            this.splitactionlist.Add(new SplitActionInfo("", "", "", "", "", "", ""));
            this.splitactionlist.Add(new SplitActionInfo("", "", "", "", "", "", ""));
            this.splitactionlist.Add(new SplitActionInfo("", "", "", "", "", "", ""));
            this.splitactionlist.Add(new SplitActionInfo("", "", "", "", "", "", ""));
            this.splitactionlist.Add(new SplitActionInfo("", "", "", "", "", "", ""));
            this.splitactionlist.Add(new SplitActionInfo("", "", "", "", "", "", ""));
            this.splitactionlist.Add(new SplitActionInfo("", "", "", "", "", "", ""));
            this.splitactionlist.Add(new SplitActionInfo("", "", "", "", "", "", ""));
            this.splitactionlist.Add(new SplitActionInfo("", "", "", "", "", "", ""));
            this.splitactionlist.Add(new SplitActionInfo("", "", "", "", "", "", ""));
            this.splitactionlist.Add(new SplitActionInfo("", "", "", "", "", "", ""));
            this.splitactionlist.Add(new SplitActionInfo("", "", "", "", "", "", ""));
            this.splitactionlist.Add(new SplitActionInfo("", "", "", "", "", "", ""));
            return this.splitactionlist;
        }

        private ObservableCollection<ActionListInfo> actionlist_info()
        {
            // Default pairs of action name and id, written to config.ini by btn_sure. stand, idle
            // and sfx all share id 0, and ids 12 to 16 have no entry.
            ObservableCollection<ActionListInfo> actionlist =
                new ObservableCollection<ActionListInfo>
                {
                    //需要导出的动作序列
                        new ActionListInfo("stand", "0"),
                        new ActionListInfo("idle", "0"),
                        new ActionListInfo("walk", "1"),
                        new ActionListInfo("attack", "2"),
                        new ActionListInfo("attack2", "3"),
                        new ActionListInfo("die", "4"),
                        new ActionListInfo("run", "5"),
                        new ActionListInfo("Showstand", "6"),
                        new ActionListInfo("stuck", "7"),
                        new ActionListInfo("sitdown", "8"),
                        new ActionListInfo("born", "9"),
                        new ActionListInfo("mining", "10"),
                        new ActionListInfo("ready", "11"),
                        new ActionListInfo("sfx", "0"),
                        new ActionListInfo("rideIdel", "17"),
                        new ActionListInfo("rideWalk", "18"),
                        new ActionListInfo("rideRun", "19"),
                        new ActionListInfo("rideStuck", "20"),
                        new ActionListInfo("rideDie", "21"),
                        new ActionListInfo("attack22", "22"),
                        new ActionListInfo("attack23", "23"),
                        new ActionListInfo("attack24", "24"),
                        new ActionListInfo("attack25", "25"),
                        new ActionListInfo("attack26", "26"),
                        new ActionListInfo("attack27", "27"),
                        new ActionListInfo("attack28", "28"),
                        new ActionListInfo("attack29", "29"),
                        new ActionListInfo("attack30", "30"),
                        new ActionListInfo("attack31", "31"),
                        new ActionListInfo("attack32", "32"),
                        new ActionListInfo("attack33", "33"),
                        new ActionListInfo("attack34", "34")
                };
            return actionlist;
        }

        private ObservableCollection<FileListInfo> filelist_info()
        {
            // Uses the same folder listing as Addpacklist but with empty ids. When the input
            // folder does not exist, three blank rows are returned so the list still has editable
            // rows.
            this.filelist = new ObservableCollection<FileListInfo>();
            if (Directory.Exists(this.gridBox1.Text))
            {
                var sortedPaths = new List<string>();
                var pathList = Directory.GetDirectories(this.gridBox1.Text);
                foreach (var item in pathList)
                {
                    sortedPaths.Add(item);
                }

                sortedPaths.Sort(Compare);
                foreach (var item in sortedPaths)
                {
                    {
                        var filename = System.IO.Path.GetFileName(item);
                        if (!filename.Contains(this._outPutDir) && filename != this.__workspace__)
                        {
                            this.filelist.Add(new FileListInfo(filename, ""));
                        }
                    }
                }
            }
            else
            {
                this.filelist.Add(new FileListInfo("", ""));
                this.filelist.Add(new FileListInfo("", ""));
                this.filelist.Add(new FileListInfo("", ""));
            }

            return this.filelist;
        }

        private int Compare(string x, string y)
        {
            // Sorts folders by their name read as an integer. Names that are not integers count as
            // 0, so 10, 2 and abc sort as abc, 2, 10. List.Sort is not stable, so names with equal
            // values can come in any order.
            var xN = System.IO.Path.GetFileName(x);
            var yN = System.IO.Path.GetFileName(y);
            var xInt = 0;
            var yInt = 0;
            int.TryParse(xN, out xInt);
            int.TryParse(yN, out yInt);
            return xInt.CompareTo(yInt);
        }

        private void IdSort()
        {
        }

        private void Comboxclick(object sender, MouseButtonEventArgs e)
        {
            // Rebuilt from the static list on every click, so it always shows the list's current
            // contents.
            this.comboBox1.Items.Clear();
            if (fiellist != null && fiellist.Any())
            {
                foreach (var item in fiellist)
                {
                    this.comboBox1.Items.Add(item);
                }
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Removes the selected row from splitactionlist. Nothing reaches config.json until the
            // grid is saved or regenerated.
            var currentIndex = this.split_action_list.SelectedIndex;
            if (this.split_action_list.ItemsSource != null && this.split_action_list.SelectedItems.Count > 0)
            {
                this.splitactionlist.RemoveAt(currentIndex);
                this.split_action_list.ItemsSource = this.splitactionlist;
            }
            else
            {
                System.Windows.MessageBox.Show("不能删除!");
            }
        }

        public delegate void SetText(string text);

        private bool check_png_name(string filename)
        {
            // Returns true when the frame should count as skipped: the file is missing,
            // check_no_image finds the image nearly empty, or reading it fails. The path is the
            // input folder plus the zero-padded number plus endName, for example 000064.png. A
            // fresh histogram is allocated for each image.
            try
            {
                var sourceImagePath = Path.Combine(this.textBox1.Text, filename + this.endName);
                if (!System.IO.File.Exists(sourceImagePath))
                {
                    return true;
                }

                using (var fs = new FileStream(sourceImagePath, FileMode.Open))
                {
                    using Image sourceImge = Image.FromStream(fs);
                    this.countPixel = new int[256];
                    return this.check_no_image(sourceImge);
                }
            }
            catch (Exception)
            {
            }

            return true;
        }

        //检查无像素图片
        private bool check_no_image(Image img)
        {
            using Bitmap bitmap = new Bitmap(img);
            // Reads width × height × 4 bytes from the locked bitmap, that is four bytes per pixel.
            // It then counts how often each byte value occurs across all channels together.
            Rectangle rectangle = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData bitmapData = bitmap.LockBits(rectangle, ImageLockMode.ReadWrite, bitmap.PixelFormat);
            IntPtr ptr = bitmapData.Scan0;
            var len = bitmap.Width * bitmap.Height * 4;
            var array = new byte[len];
            Marshal.Copy(ptr, array, 0, len);
            byte b = 0;
            this._maxPixel = 0;
            Array.Clear(this.countPixel, 0, 256);
            for (var i = 0; i < len; i++)
            {
                b = array[i];
                this.countPixel[b]++;
                if (this.countPixel[b] > this._maxPixel)
                {
                    this._maxPixel = this.countPixel[b];
                }
            }

            Console.WriteLine("bytes = {0} maxPixel= {1}", len, this._maxPixel);
            bitmap.UnlockBits(bitmapData);
            // When fewer than 100 bytes differ from the most common value, the image counts as
            // blank. A 100×100 image has 40 000 bytes, so 39 950 zero bytes leave 50 differing
            // bytes and the result is true.
            if (len - this._maxPixel < 100)
            {
                return true;
            }

            // An image in which every pixel has black RGB, whatever its alpha, also counts as
            // blank.
            using var converted = Window1.GeneralConvert(img);
            if (converted == null)
            {
                return true;
            }

            // Otherwise the image counts as blank when the differing bytes number less than 1% of
            // the pixel count. A 1000×1000 image needs fewer than 10 000 differing bytes.
            return len - this._maxPixel < (bitmap.Width * bitmap.Height) / 100;
        }

        //解决上下透明的图片问题
        public static unsafe Bitmap GeneralConvert(Image img)
        {
            // Works on a clone, so the caller's image is left untouched. The bitmap is locked as
            // 32bpp ARGB, so each pixel is four bytes in B, G, R, A order, which the loop below
            // relies on.
            using var imgClone = (Image)img.Clone();
            Bitmap colorBmp = new Bitmap(imgClone);
            //做唯一性检查的颜色
            Color checkColor = Color.Black;
            BitmapData colorBmpData = colorBmp.LockBits(new Rectangle(new System.Drawing.Point(0, 0), colorBmp.Size), ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            //获取图像参数
            var byteArr = new byte[colorBmp.Width * colorBmp.Height * 4];
            Marshal.Copy(colorBmpData.Scan0, byteArr, 0, byteArr.Length);
            colorBmp.UnlockBits(colorBmpData);
            int stride = colorBmp.Size.Width * 4;
            // The scan returns the bitmap at the first pixel whose RGB is not black, and the
            // caller then owns it. An image one row high has exactly stride bytes, skips the scan
            // and returns null, just like an all-black image.
            if (byteArr.Length > stride)
            {
                fixed (byte* ptr = &(byteArr[0]))
                {
                    for (var i = 0; i < byteArr.Length; i += 4)
                    {
                        var bPixel = ptr[i];
                        var gPixel = ptr[i + 1];
                        var rPixel = ptr[i + 2];
                        var aPixel = ptr[i + 3];
                        if (checkColor.R != rPixel || checkColor.G != gPixel || checkColor.B != bPixel)
                        {
                            return colorBmp;
                        }
                    }
                }
            }

            colorBmp.Dispose();
            return null;
        }

        private void btn_createJson(object sender, RoutedEventArgs e)
        {
            // Rebuilds config.json from a fixed frame layout for the selected type, starting at
            // start_img. The frames of each action are checked on disk: when check_png_name
            // returns true the frame counts as skipped, otherwise as a frame.
            if (string.IsNullOrEmpty(this.textBox1.Text) || !Directory.Exists(this.textBox1.Text))
            {
                System.Windows.MessageBox.Show(this, "导入目录不存在", "提示");
                return;
            }

            if (textBox1.Text.Contains(","))
            {
                System.Windows.MessageBox.Show(this, "路径不能含有逗号", "提示");
                return;
            }

            var endfiles = Directory.GetFiles(this.textBox1.Text, "*.*", SearchOption.TopDirectoryOnly).Where(s =>
            {
                return s.ToLower().EndsWith(".bmp");
            });
            // Only the top folder is searched for .bmp here, unlike in BtnCommandClicked.
            this.endName = endfiles.Count() > 0 ? ".bmp" : ".png";
            if (this.start_img.Text.Length == 0)
            {
                this.start_img.Text = "0";
            }

            var start_id = int.Parse(this.start_img.Text);
            var configPath = Path.Combine(this.textBox1.Text, "config.json");
            // The old file is deleted before a layout is chosen. An unhandled type index or an
            // exception therefore leaves the folder without any config.json.
            if (File.Exists(configPath))
            {
                File.Delete(configPath);
            }

            try
            {
                Util.SetDirNameBits(this.textBox1.Text);
                if (this.type_combobox.SelectedIndex == 0 || this.type_combobox.SelectedIndex == 4)
                {
                    // Layout for types 0 and 4: ten actions at these offsets from the start frame.
                    // Each action scans (next offset − own offset) / 8 frames, one direction's
                    // worth. stand scans 64/8 = 8 frames and ready scans (200 − 192)/8 = 1.
                    var list = new List<int> { start_id, start_id + 64, start_id + 128, start_id + 192, start_id + 200, start_id + 264, start_id + 392, start_id + 456, start_id + 472, start_id + 536 };
                    var namelist = new List<string>
                    {
                       "stand",
                       "walk",
                       "run",
                       "ready",
                       "attack",
                       "mining",
                       "attack2",
                       "sitdown",
                       "stuck",
                       "die"
                    };

                    var num = 0;
                    var actions_list = new List<ActionsInfo>();
                    var jlist = new JObject();
                    foreach (var item in list)
                    {
                        var action_info = new ActionsInfo();
                        var framenum = 0;
                        var skipnum = 0;
                        var format = int.Parse(this.image_format.Text);
                        // Frame names are zero-padded to image_format digits. With 6, start 0 and
                        // i of 3, the name is 000003. Text in image_format that is not a number
                        // throws, and the outer catch reports it.
                        var format_str = "{0:D" + format.ToString() + "}";
                        //检查缺失图片数量
                        if (namelist[num] == "mining")
                        {
                            // mining always scans 8 frames, whatever the 128-frame gap to attack2.
                            // Its catch repeats the same loop.
                            try
                            {
                                for (var i = 0; i < 8; i++)
                                {
                                    var frame_num = string.Format(format_str, item + i);

                                    {
                                        if (this.check_png_name(frame_num))
                                        {
                                            skipnum++;
                                        }
                                        else
                                        {
                                            framenum++;
                                        }
                                    }
                                }
                            }
                            catch
                            {
                                for (var i = 0; i < 8; i++)
                                {
                                    var frame_num = string.Format(format_str, item + i);

                                    {
                                        if (this.check_png_name(frame_num))
                                        {
                                            skipnum++;
                                        }
                                        else
                                        {
                                            framenum++;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            try
                            {
                                for (var i = 0; i < (list[num + 1] - list[num]) / 8; i++)
                                {
                                    var frame_num = string.Format(format_str, item + i);
                                    {
                                        if (this.check_png_name(frame_num))
                                        {
                                            skipnum++;
                                        }
                                        else
                                        {
                                            framenum++;
                                        }
                                    }
                                }
                            }
                            catch
                            {
                                // die is the last entry, so list[num + 1] throws
                                // ArgumentOutOfRangeException, and this fallback scans 8 frames
                                // instead.
                                for (var i = 0; i < 8; i++)
                                {
                                    var frame_num = string.Format(format_str, item + i);

                                    {
                                        if (this.check_png_name(frame_num))
                                        {
                                            skipnum++;
                                        }
                                        else
                                        {
                                            framenum++;
                                        }
                                    }
                                }
                            }
                        }

                        action_info.frame = framenum.ToString();
                        action_info.skip = skipnum.ToString();
                        action_info.start = list[num].ToString();
                        action_info.output = namelist[num];
                        // Every action of this type is written with 8 directions.
                        action_info.dir = 8.ToString();
                        action_info.no_act_name = NoActEnum.否;
                        action_info.ignor_offset = IgnoreOffsetEnum.否;
                        actions_list.Add(action_info);
                        num++;
                    }

                    jlist.Add("gender_support", this.gender_support.Text == "是" ? 1 : 0);
                    // Special_tag is 0 here. Unlike btn_save_json, no image_format key is written.
                    jlist.Add("Special_tag", 0);
                    jlist.Add("type_combobox", this.type_combobox.SelectedIndex);
                    jlist.Add("start_img", this.start_img.Text.Length > 0 ? int.Parse(this.start_img.Text) : 0);
                    jlist.Add("actions", JArray.FromObject(actions_list));
                    var jsonStr = JsonConvert.SerializeObject(jlist, Formatting.Indented);
                    FileStream fsDest = new FileStream(configPath, FileMode.OpenOrCreate);
                    StreamWriter swDest = new StreamWriter(fsDest);
                    Console.WriteLine("output ==== " + jsonStr);
                    swDest.WriteLine(jsonStr);
                    swDest.Close();
                    fsDest.Close();
                }
                else if (this.type_combobox.SelectedIndex == 1)
                {
                    var loop = 8;
                    // Layout for type 1: six actions. stand, walk and attack scan 80/8 = 10 frames
                    // each, stuck scans (260 − 240)/8 = 2 and die scans 10. Showstand has no next
                    // offset and falls into the catch, which scans 10.
                    var list = new List<int> { start_id, start_id + 80, start_id + 160, start_id + 240, start_id + 260, start_id + 340 };
                    var namelist = new List<string>
                    {
                        "stand",
                        "walk",
                        "attack",
                        "stuck",
                        "die",
                        "Showstand"
                    };

                    var action_index = 0;
                    var actions_list = new List<ActionsInfo>();
                    var jlist = new JObject();
                    foreach (var item in list)
                    {
                        var action_info = new ActionsInfo();
                        var framenum = 0;
                        var skipnum = 0;
                        //0,80,160,240,260,340
                        var format = int.Parse(this.image_format.Text);
                        var format_str = "{0:D" + format.ToString() + "}";
                        try
                        {
                            System.Console.WriteLine("action_index ==== " + action_index.ToString());
                            for (var i = 0; i < (list[action_index + 1] - list[action_index]) / loop; i++)
                            {
                                var frame_num = string.Format(format_str, item + i);
                                if (this.check_png_name(frame_num))
                                {
                                    skipnum++;
                                }
                                else
                                {
                                    framenum++;
                                }
                            }
                        }
                        catch
                        {
                            for (var i = 0; i < 10; i++)
                            {
                                var frame_num = string.Format(format_str, item + i);
                                if (this.check_png_name(frame_num))
                                {
                                    skipnum++;
                                }
                                else
                                {
                                    framenum++;
                                }
                            }
                        }

                        action_info.frame = framenum.ToString();
                        action_info.skip = skipnum.ToString();
                        action_info.start = list[action_index].ToString();
                        action_info.output = namelist[action_index];
                        // Showstand gets 2 directions and the other actions get 8.
                        if (action_index == 5)
                        {
                            action_info.dir = 2.ToString();
                        }
                        else
                        {
                            action_info.dir = loop.ToString();
                        }

                        action_info.no_act_name = NoActEnum.否;
                        action_info.ignor_offset = IgnoreOffsetEnum.否;
                        actions_list.Add(action_info);
                        action_index++;
                    }

                    jlist.Add("gender_support", this.gender_support.Text == "是" ? 1 : 0);
                    jlist.Add("Special_tag", 0);
                    jlist.Add("type_combobox", this.type_combobox.SelectedIndex);
                    jlist.Add("start_img", this.start_img.Text.Length > 0 ? int.Parse(this.start_img.Text) : 0);
                    jlist.Add("actions", JArray.FromObject(actions_list));
                    var jsonStr = JsonConvert.SerializeObject(jlist, Formatting.Indented);
                    FileStream fsDest = new FileStream(configPath, FileMode.OpenOrCreate);
                    StreamWriter swDest = new StreamWriter(fsDest);
                    Console.WriteLine("output ==== " + jsonStr);
                    swDest.WriteLine(jsonStr);
                    swDest.Close();
                    fsDest.Close();
                }
                else if (this.type_combobox.SelectedIndex == 2)
                {
                    var loop = 3;
                    // Layout for type 2: stand scans 30/3 = 10 frames and gets 3 directions.
                    // attack has no next offset, so the catch scans 10.
                    var list = new List<int> { start_id, start_id + 30 };
                    var namelist = new List<string>
                    {
                        "stand",
                        "attack"
                    };

                    var action_index = 0;
                    var actions_list = new List<ActionsInfo>();
                    var jlist = new JObject();
                    foreach (var item in list)
                    {
                        var action_info = new ActionsInfo();
                        var framenum = 0;
                        var skipnum = 0;
                        var format = int.Parse(this.image_format.Text);
                        var format_str = "{0:D" + format.ToString() + "}";
                        try
                        {
                            System.Console.WriteLine("action_index === " + action_index.ToString());
                            for (var i = 0; i < (list[action_index + 1] - list[action_index]) / loop; i++)
                            {
                                var frame_num = string.Format(format_str, item + i);
                                if (this.check_png_name(frame_num))
                                {
                                    skipnum++;
                                }
                                else
                                {
                                    framenum++;
                                }
                            }
                        }
                        catch
                        {
                            for (var i = 0; i < 10; i++)
                            {
                                var frame_num = string.Format(format_str, item + i);
                                if (this.check_png_name(frame_num))
                                {
                                    skipnum++;
                                }
                                else
                                {
                                    framenum++;
                                }
                            }
                        }

                        action_info.frame = framenum.ToString();
                        action_info.skip = skipnum.ToString();
                        action_info.start = list[action_index].ToString();
                        action_info.output = namelist[action_index];
                        action_info.dir = loop.ToString();
                        action_info.no_act_name = NoActEnum.否;
                        action_info.ignor_offset = IgnoreOffsetEnum.否;
                        actions_list.Add(action_info);
                        action_index++;
                    }

                    jlist.Add("gender_support", this.gender_support.Text == "是" ? 1 : 0);
                    jlist.Add("Special_tag", 0);
                    jlist.Add("type_combobox", this.type_combobox.SelectedIndex);
                    jlist.Add("start_img", this.start_img.Text.Length > 0 ? int.Parse(this.start_img.Text) : 0);
                    jlist.Add("actions", JArray.FromObject(actions_list));
                    var jsonStr = JsonConvert.SerializeObject(jlist, Formatting.Indented);
                    FileStream fsDest = new FileStream(configPath, FileMode.OpenOrCreate);
                    StreamWriter swDest = new StreamWriter(fsDest);
                    Console.WriteLine("output ==== " + jsonStr);
                    swDest.WriteLine(jsonStr);
                    swDest.Close();
                    fsDest.Close();
                }
                else if (this.type_combobox.SelectedIndex == 3)
                {
                    var loop = 1;
                    var list = new List<int> { start_id };
                    var namelist = new List<string>
                    {
                        "sfx"
                    };

                    var action_index = 0;
                    var actions_list = new List<ActionsInfo>();
                    var jlist = new JObject();
                    foreach (var item in list)
                    {
                        var action_info = new ActionsInfo();
                        //SFX动作1行10出
                        var framenum = 10;
                        var skipnum = 0;
                        action_info.frame = framenum.ToString();
                        action_info.skip = skipnum.ToString();
                        action_info.start = list[action_index].ToString();
                        action_info.output = namelist[action_index];
                        action_info.dir = loop.ToString();
                        action_info.no_act_name = NoActEnum.否;
                        action_info.ignor_offset = IgnoreOffsetEnum.否;
                        actions_list.Add(action_info);
                        action_index++;
                    }

                    jlist.Add("gender_support", this.gender_support.Text == "是" ? 1 : 0);
                    jlist.Add("Special_tag", 1);
                    jlist.Add("type_combobox", this.type_combobox.SelectedIndex);
                    jlist.Add("start_img", this.start_img.Text.Length > 0 ? int.Parse(this.start_img.Text) : 0);
                    jlist.Add("actions", JArray.FromObject(actions_list));
                    var jsonStr = JsonConvert.SerializeObject(jlist, Formatting.Indented);
                    FileStream fsDest = new FileStream(configPath, FileMode.OpenOrCreate);
                    StreamWriter swDest = new StreamWriter(fsDest);
                    swDest.WriteLine(jsonStr);
                    swDest.Close();
                    fsDest.Close();
                }
                else if (this.type_combobox.SelectedIndex == 5)
                {                         //  值      值
                                          //  首帧     动作 
                    var dirDict = new Dictionary<int, string>();
                    // Type 5 has five actions 64 frames apart, each checked over 8 frames. These
                    // names are always padded to six digits, ignoring image_format.
                    dirDict.Add(0, "stand");
                    dirDict.Add(64, "walk");
                    dirDict.Add(128, "run");
                    dirDict.Add(192, "stuck");
                    dirDict.Add(256, "die");
                    var actions_list = new List<ActionsInfo>();
                    var jlist = new JObject();
                    foreach (var item in dirDict)
                    {
                        var action_info = new ActionsInfo();
                        var framenum = 0;
                        var skipnum = 0;
                        for (var index = 0; index < 8; index++)
                        {
                            var frame_num = string.Format("{0:D6}", start_id + item.Key + index);

                            {
                                if (this.check_png_name(frame_num))
                                {
                                    skipnum++;
                                }
                                else
                                {
                                    framenum++;
                                }
                            }
                        }

                        action_info.frame = framenum.ToString();
                        action_info.skip = skipnum.ToString();
                        action_info.start = (start_id + item.Key).ToString();
                        action_info.output = item.Value;
                        action_info.dir = "8";
                        action_info.no_act_name = NoActEnum.否;
                        action_info.ignor_offset = IgnoreOffsetEnum.否;
                        actions_list.Add(action_info);
                    }

                    jlist.Add("gender_support", this.gender_support.Text == "是" ? 1 : 0);
                    jlist.Add("Special_tag", 0);
                    jlist.Add("type_combobox", this.type_combobox.SelectedIndex);
                    jlist.Add("start_img", this.start_img.Text.Length > 0 ? int.Parse(this.start_img.Text) : 0);
                    jlist.Add("actions", JArray.FromObject(actions_list));
                    var jsonStr = JsonConvert.SerializeObject(jlist, Formatting.Indented);
                    FileStream fsDest = new FileStream(configPath, FileMode.OpenOrCreate);
                    StreamWriter swDest = new StreamWriter(fsDest);
                    swDest.WriteLine(jsonStr);
                    swDest.Close();
                    fsDest.Close();
                }
                else if (this.type_combobox.SelectedIndex == 6)
                {                         //  值      值
                                          //  首帧     动作 
                    var dirDict = new Dictionary<int, string>();
                    // Type 6 follows the type 5 layout with the riding actions in their place.
                    dirDict.Add(0, "rideIdel");
                    dirDict.Add(64, "rideWalk");
                    dirDict.Add(128, "rideRun");
                    dirDict.Add(192, "rideStuck");
                    dirDict.Add(256, "rideDie");
                    var actions_list = new List<ActionsInfo>();
                    var jlist = new JObject();
                    foreach (var item in dirDict)
                    {
                        var action_info = new ActionsInfo();
                        var framenum = 0;
                        var skipnum = 0;
                        for (var index = 0; index < 8; index++)
                        {
                            var frame_num = string.Format("{0:D6}", start_id + item.Key + index);

                            {
                                if (this.check_png_name(frame_num))
                                {
                                    skipnum++;
                                }
                                else
                                {
                                    framenum++;
                                }
                            }
                        }

                        action_info.frame = framenum.ToString();
                        action_info.skip = skipnum.ToString();
                        action_info.start = (start_id + item.Key).ToString();
                        action_info.output = item.Value;
                        action_info.dir = "8";
                        action_info.no_act_name = NoActEnum.否;
                        action_info.ignor_offset = IgnoreOffsetEnum.否;
                        actions_list.Add(action_info);
                    }

                    jlist.Add("gender_support", this.gender_support.Text == "是" ? 1 : 0);
                    jlist.Add("Special_tag", 0);
                    jlist.Add("type_combobox", this.type_combobox.SelectedIndex);
                    jlist.Add("start_img", this.start_img.Text.Length > 0 ? int.Parse(this.start_img.Text) : 0);
                    jlist.Add("actions", JArray.FromObject(actions_list));
                    var jsonStr = JsonConvert.SerializeObject(jlist, Formatting.Indented);
                    FileStream fsDest = new FileStream(configPath, FileMode.OpenOrCreate);
                    StreamWriter swDest = new StreamWriter(fsDest);
                    swDest.WriteLine(jsonStr);
                    swDest.Close();
                    fsDest.Close();
                }
                else if (this.type_combobox.SelectedIndex == 7 || this.type_combobox.SelectedIndex == 8 || this.type_combobox.SelectedIndex == 9 || this.type_combobox.SelectedIndex == 10 || this.type_combobox.SelectedIndex == 11)
                {
                    //  值      值
                    //  首帧     动作 
                    var dirDict = new Dictionary<int, string>();
                    // Types 7 to 11 have thirteen skills at fixed offsets, each checked over the
                    // frame count in dirLoopDict, which is 10 or 20. With start 0, attack23 checks
                    // 000080 to 000089. The skills are listed in offset order, not in the order of
                    // their numbered names.
                    dirDict.Add(80, "attack23");
                    dirDict.Add(160, "attack24");
                    dirDict.Add(320, "attack25");
                    dirDict.Add(400, "attack22");
                    dirDict.Add(560, "attack26");
                    dirDict.Add(640, "attack27");
                    dirDict.Add(800, "attack29");
                    dirDict.Add(1040, "attack30");
                    dirDict.Add(1200, "attack31");
                    dirDict.Add(1360, "attack28");
                    dirDict.Add(1440, "attack32");
                    dirDict.Add(1600, "attack33");
                    dirDict.Add(1760, "attack34");
                    var dirLoopDict = new Dictionary<int, int>();
                    dirLoopDict.Add(80, 10);
                    dirLoopDict.Add(160, 20);
                    dirLoopDict.Add(320, 10);
                    dirLoopDict.Add(400, 20);
                    dirLoopDict.Add(560, 10);
                    dirLoopDict.Add(640, 10);
                    dirLoopDict.Add(800, 10);
                    dirLoopDict.Add(1040, 20);
                    dirLoopDict.Add(1200, 10);
                    dirLoopDict.Add(1360, 10);
                    dirLoopDict.Add(1440, 20);
                    dirLoopDict.Add(1600, 20);
                    dirLoopDict.Add(1760, 20);

                    var actions_list = new List<ActionsInfo>();
                    var jlist = new JObject();
                    foreach (var item in dirDict)
                    {
                        var action_info = new ActionsInfo();
                        var framenum = 0;
                        var skipnum = 0;
                        // 10 is used only for an offset that has no entry in dirLoopDict.
                        var dirLoop = 10;
                        if (dirLoopDict.TryGetValue(item.Key, out var res))
                        {
                            dirLoop = res;
                        }

                        for (var index = 0; index < dirLoop; index++)
                        {
                            var frame_num = string.Format("{0:D6}", start_id + item.Key + index);

                            {
                                if (this.check_png_name(frame_num))
                                {
                                    skipnum++;
                                }
                                else
                                {
                                    framenum++;
                                }
                            }
                        }

                        action_info.frame = framenum.ToString();
                        action_info.skip = skipnum.ToString();
                        action_info.start = (start_id + item.Key).ToString();
                        action_info.output = item.Value;
                        action_info.dir = "8";
                        action_info.no_act_name = NoActEnum.否;
                        action_info.ignor_offset = IgnoreOffsetEnum.否;
                        actions_list.Add(action_info);
                    }
                    // A trailing filler action at start + 1920 with 0 frames, 80 skipped and
                    // output "null", which the grid shows as 占位空图.
                    var attackInfo = new ActionsInfo();
                    attackInfo.frame = 0.ToString();
                    attackInfo.skip = 80.ToString();
                    attackInfo.start = (start_id + 1920).ToString();
                    attackInfo.output = "null";
                    attackInfo.dir = "1";
                    attackInfo.no_act_name = NoActEnum.否;
                    attackInfo.ignor_offset = IgnoreOffsetEnum.否;
                    actions_list.Add(attackInfo);
                    jlist.Add("gender_support", this.gender_support.Text == "是" ? 1 : 0);
                    jlist.Add("Special_tag", 0);
                    jlist.Add("type_combobox", this.type_combobox.SelectedIndex);
                    jlist.Add("start_img", this.start_img.Text.Length > 0 ? int.Parse(this.start_img.Text) : 0);
                    jlist.Add("actions", JArray.FromObject(actions_list));
                    var jsonStr = JsonConvert.SerializeObject(jlist, Formatting.Indented);
                    FileStream fsDest = new FileStream(configPath, FileMode.OpenOrCreate);
                    StreamWriter swDest = new StreamWriter(fsDest);
                    swDest.WriteLine(jsonStr);
                    swDest.Close();
                    fsDest.Close();
                }
                else
                {
                    System.Windows.MessageBox.Show("请选择序列帧类型！");
                    return;
                }
                // Reloading reads the new file back into the grid. Addsplitlist guards its type
                // reselection with initComboSel, so this reload does not generate the file again.
                this.Addsplitlist();
                this.ShowMessageLable("配置完成 可以执行图片导出");
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return;
            }
        }

        private void BtnAddClicked(object sender, RoutedEventArgs e)
        {
            // Appends one effect action after the last grid row and rewrites config.json. The new
            // start is last start + (frame + skip) × dir: start 100 with 10 frames, 0 skipped and
            // 1 direction gives 110, and frame and skip are copied. With no rows, the action
            // starts at start_img with 10 frames. Special_tag is forced to 1, and the button is
            // shown only for type 3.
            var configPath = Path.Combine(this.textBox1.Text, "config.json");
            if (File.Exists(configPath))
            {
                File.Delete(configPath);
            }
            var actions_list = this.GetActionsList();
            var jlist = new JObject();
            var action_info = new ActionsInfo();
            var framenum = 10;
            var skipnum = 0;
            var startNumStr = this.start_img.Text;
            if (actions_list.Count > 0)
            {
                var lastInfo = actions_list.Last();
                var start = int.Parse(lastInfo.start);
                var frame = int.Parse(lastInfo.frame);
                var skip = int.Parse(lastInfo.skip);
                var dirNum = int.Parse(lastInfo.dir);
                startNumStr = ((start + (frame + skip) * dirNum)).ToString();
                framenum = frame;
                skipnum = skip;
            }
            action_info.frame = framenum.ToString();
            action_info.skip = skipnum.ToString();
            action_info.start = startNumStr;
            action_info.output = "sfx";
            action_info.dir = "1";
            action_info.no_act_name = NoActEnum.否;
            action_info.ignor_offset = IgnoreOffsetEnum.否;
            actions_list.Add(action_info);
            jlist.Add("gender_support", this.gender_support.Text == "是" ? 1 : 0);
            jlist.Add("Special_tag", 1);
            jlist.Add("type_combobox", this.type_combobox.SelectedIndex);
            jlist.Add("start_img", this.start_img.Text.Length > 0 ? int.Parse(this.start_img.Text) : 0);
            jlist.Add("actions", JArray.FromObject(actions_list));
            var jsonStr = JsonConvert.SerializeObject(jlist, Formatting.Indented);
            FileStream fsDest = new FileStream(configPath, FileMode.OpenOrCreate);
            StreamWriter swDest = new StreamWriter(fsDest);
            swDest.WriteLine(jsonStr);
            swDest.Close();
            fsDest.Close();
            this.Addsplitlist();
        }

        private List<ActionsInfo> GetActionsList()
        {
            // Converts the rows the same way as btn_save_json but returns the list instead of
            // writing it, after deleting config.json. BtnAddClicked writes the file again
            // afterwards.
            var configPath = Path.Combine(this.textBox1.Text, "config.json");
            if (File.Exists(configPath))
            {
                File.Delete(configPath);
            }
            var items = this.split_action_list.ItemsSource as ObservableCollection<SplitActionInfo>;
            var action_index = 0;
            var actioninfo_list = new List<ActionsInfo>();
            for (; action_index < this.split_action_list.Items.Count; action_index++)
            {
                if (items[action_index].start.Length > 0)
                {
                    ActionsInfo actinfo = new ActionsInfo();
                    actinfo.start = items[action_index].start;
                    actinfo.frame = items[action_index].frame;
                    actinfo.skip = items[action_index].skip;
                    if (actinfo.skip.Length == 0)
                    {
                        actinfo.skip = "0";
                    }

                    actinfo.output = this.GetactionValuesByName(items[action_index].output);
                    if (items[action_index].dir != null && items[action_index].dir.Trim().Length > 0)
                    {
                        if (int.Parse(items[action_index].dir) == 0)
                        {
                            actinfo.dir = "1";
                        }
                        else
                        {
                            actinfo.dir = (items[action_index].dir);
                        }
                    }

                    if (items[action_index].no_act_name.Length > 0)
                    {
                        if (items[action_index].no_act_name == "否")
                        {
                            actinfo.no_act_name = NoActEnum.是;
                        }

                        if (items[action_index].no_act_name == "是")
                        {
                            actinfo.no_act_name = NoActEnum.否;
                        }
                    }

                    if (items[action_index].ignor_offset.Length > 0)
                    {
                        if (items[action_index].ignor_offset == "是")
                        {
                            actinfo.ignor_offset = IgnoreOffsetEnum.否;
                        }

                        if (items[action_index].ignor_offset == "否")
                        {
                            actinfo.ignor_offset = IgnoreOffsetEnum.是;
                        }
                    }

                    actioninfo_list.Add(actinfo);
                }
            }
            return actioninfo_list;

        }

        private void BtnRecursion(object sender, RoutedEventArgs e)
        {
            // Fills folder ids in list order. A blank first id is set from the input folder's name
            // as read by GetFileNameWithoutExtension, so a folder named 1001.v2 gives 1001. A
            // numeric first id numbers the following rows upwards: 1001 gives 1002, 1003 and so
            // on. A first id that is not a number changes nothing.
            var fileInfos = this.fileinfo_list.ItemsSource as ObservableCollection<FileListInfo>;
            if (fileInfos.Count > 0)
            {
                var fileId = fileInfos[0].file_id;
                if (string.IsNullOrWhiteSpace(fileId))
                {
                    var id = System.IO.Path.GetFileNameWithoutExtension(this.gridBox1.Text);
                    fileInfos[0].file_id = id;
                }
                else
                {
                    if (int.TryParse(fileId, out var fileIdN))
                    {
                        for (int index = 1; index < fileInfos.Count; index++)
                        {
                            fileIdN += 1;
                            fileInfos[index].file_id = fileIdN.ToString();
                        }
                    }
                }
            }
        }

        private void BtnCopyPng(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.gridBox3.Text) || !Directory.Exists(this.gridBox3.Text))
            {
                System.Windows.MessageBox.Show(this, "资源目录不存在", "提示");
                return;
            }

            var isReplaceAll = false;
            // The category value names the target subfolder, with sfx stored as effect. The files
            // come from the newest output folder found by GetHavePngDir. Only .png and .plist
            // files at its top level are copied.
            var filename = this.typecombobox.SelectedValue.ToString();
            filename = filename == "sfx" ? "effect" : filename;
            var toPath = Path.Combine(this.gridBox3.Text, filename);
            Util.CheckDir(toPath);
            var fromPath = this.GetHavePngDir();
            if (!Directory.Exists(fromPath))
            {
                System.Windows.MessageBox.Show(this, "未导出资源", "提示");
                return;
            }


            foreach (var item in Directory.GetFiles(fromPath, "*.*", SearchOption.TopDirectoryOnly).Where(s => (s.ToLower().EndsWith(".png") || s.ToLower().EndsWith(".plist"))))
            {
                var sourceImagePath = Path.Combine(toPath, Path.GetFileName(item));
                // The question appears at the first file that already exists. Yes overwrites that
                // file and all later ones without asking again. No stops the copy and keeps the
                // files already copied.
                if (!isReplaceAll)
                {
                    if (System.IO.File.Exists(sourceImagePath))
                    {
                        if (System.Windows.MessageBox.Show("图片已存在，是否全部替换。", "提示", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                        {
                            isReplaceAll = true;
                        }
                        else
                        {
                            return;
                        }
                    }
                }

                System.IO.File.Copy(item, sourceImagePath, true);
            }

            this.ShowMessageLable("拷贝完成");
        }

        private void OpenOutDir(object sender, RoutedEventArgs e)
        {
            // output_path stays null until the first packing run. Directory.Exists returns false
            // for null, so the button does nothing before then.
            if (Directory.Exists(this.output_path))
            {
                Process.Start(this.output_path);
            }
        }

        private void ChangeAddBtnVisible() {
            if (this.type_combobox.SelectedIndex == 3)
            {
                this.btnAdd.Visibility = Visibility.Visible;
            }
            else
            {
                this.btnAdd.Visibility = Visibility.Hidden;
            }
        }

        private void PutinStartIdClick(object sender, RoutedEventArgs e)
        {
            {
                if (string.IsNullOrEmpty(this.textBox1.Text) || !Directory.Exists(this.textBox1.Text))
                {
                    System.Windows.MessageBox.Show(this, "导入目录不存在", "提示");
                    return;
                }

                var endfiles = Directory.GetFiles(this.textBox1.Text, "*.*", SearchOption.TopDirectoryOnly).Where(s =>
                {
                    return s.ToLower().EndsWith(".png") || s.ToLower().EndsWith(".bmp");
                });

                if (endfiles.Count() == 0)
                {
                    return;
                }

                // Takes the smallest numeric file name among the top-level .png and .bmp files.
                // 000012.png, 000005.bmp and cover.png give 5, written without padding. 9999999
                // stands for nothing found, and start_img is then left unchanged.
                var start_num = 9999999;
                foreach (var item in endfiles)
                {
                    if (int.TryParse(Path.GetFileNameWithoutExtension(item), out var curNum))
                    {
                        if (curNum < start_num)
                        {
                            start_num = curNum;
                        }
                    }
                }

                if (start_num == 9999999)
                {
                    return;
                }

                this.start_img.Text = start_num.ToString();
            }
        }

        private void ResetPngNameClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.textBox1.Text))
            {
                System.Windows.MessageBox.Show(this, "导入目录为空", "提示");
                return;
            }

            Util.ResetPng(this.textBox1.Text, 0);
            System.Windows.MessageBox.Show(this, "图片名已修改", "结果");
        }

        private void OpenToolVersion(object sender, RoutedEventArgs e)
        {
            // The flag must be set before Close, because window_close checks it to skip reopening
            // the main window. The worker is still cancelled and the processes are still ended
            // there.
            this.noShowMainWindow = true;
            Close();
            ResPack resPack = new ResPack();
            resPack.Show();
        }

        /// <summary>
        /// Wraps a raw window handle as a WinForms IWin32Window, the type that WinForms dialogs
        /// accept as their owner.
        /// </summary>
        public class OldWindow : System.Windows.Forms.IWin32Window
        {
            private readonly IntPtr _handle;

            public OldWindow(IntPtr handle)
            {
                this._handle = handle;
            }

            IntPtr System.Windows.Forms.IWin32Window.Handle
            {
                get
                {
                    return this._handle;
                }
            }
        }
    }
}
