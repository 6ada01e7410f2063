/*
 * One survey question answered with a mark from 1 to 5 and optional remarks.
 */
using System.Windows;
using System.Windows.Controls;

namespace erpLinker.Ankiety
{
    public partial class AnkietaOceniacz : UserControl
    {
        /// <summary>
        /// The chosen mark, -1 until one is chosen.
        /// </summary>
        public int Ocena { get; private set; } = -1;

        public string Uwagi
        {
            get { return textBoxUwagi.Text; }
        }

        public string Pytanie
        {
            get { return textBlockPytanie.Text; }
            set { textBlockPytanie.Text = value; }
        }

        public AnkietaOceniacz()
        {
            InitializeComponent();
        }

        private void Ocena_Checked(object sender, RoutedEventArgs e)
        {
            Ocena = int.Parse(((RadioButton)sender).Content.ToString());
        }
    }
}
