using System.Windows.Controls;

namespace WpfApp1
{
    /// <summary>
    /// Builds the progress bar that Window1 puts on its canvas.
    /// </summary>
    class MyProgressBar
    {
        private readonly ProgressBar progressBar;

        public MyProgressBar(int width, int height, int minimum, int maximum)
        {
            progressBar = new ProgressBar
            {
                Width = width,
                Height = height,
                Minimum = minimum,
                Maximum = maximum
            };
        }

        public ProgressBar getProgressBar()
        {
            return progressBar;
        }
    }
}
