using System.Windows;

namespace erpLinker
{
    /// <summary>
    /// Interaction logic for LoadingWindow.xaml
    /// </summary>
    public partial class LoadingWindow : Window
    {       

        /// <summary>
        /// Splash window shown during startup.
        /// </summary>
        public LoadingWindow()
        {
            InitializeComponent();           
        }
       
    }
}
