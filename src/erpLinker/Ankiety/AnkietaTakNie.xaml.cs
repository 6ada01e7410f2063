/*
 * One survey question answered with Tak or Nie and optional remarks.
 */
using System.Windows;
using System.Windows.Controls;

namespace erpLinker.Ankiety
{
    public partial class AnkietaTakNie : UserControl
    {
        /// <summary>
        /// The answer, null until Tak or Nie is chosen.
        /// </summary>
        public bool? Odpowiedz { get; private set; }

        public string Uwagi
        {
            get { return textBoxUwagi.Text; }
        }

        public string Pytanie
        {
            get { return textBlockPytanie.Text; }
            set { textBlockPytanie.Text = value; }
        }

        public AnkietaTakNie()
        {
            InitializeComponent();
        }

        private void Tak_Checked(object sender, RoutedEventArgs e)
        {
            Odpowiedz = true;
        }

        private void Nie_Checked(object sender, RoutedEventArgs e)
        {
            Odpowiedz = false;
        }
    }
}
