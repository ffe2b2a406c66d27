using System;
using System.Windows;

namespace WpfApp1
{
    /// <summary>
    /// The tool hub: opens ResPack or Window1, and Window1 reopens it when it closes. The tools
    /// close themselves before opening each other, so the program shuts down explicitly: ResPack
    /// ends it when it closes, and so does this window when it closes without opening a tool.
    /// </summary>
    public partial class MainWindow : Window
    {
        private bool openedTool;

        public MainWindow()
        {
            InitializeComponent();
        }

        private void OpenResPack(object sender, RoutedEventArgs e)
        {
            openedTool = true;
            new ResPack().Show();
            Close();
        }

        private void OpenWindow1(object sender, RoutedEventArgs e)
        {
            openedTool = true;
            new Window1().Show();
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (!openedTool) Application.Current.Shutdown();
        }
    }
}
