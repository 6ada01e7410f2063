/*
 * Runs a tabbed survey window. Each Dalej handler checks that the current tab's questions are
 * answered before it selects the next tab. Ratings count once above -1; other checks need a
 * non-null yes/no answer, a combo selection, non-empty text and at least one ticked reason. Wstecz
 * handlers step back without any check. The send button optionally validates an extended personal
 * section, and Wyslij copies every control into an Ankieta and submits it through
 * ApiZenrilor.WyslijAnkiete. The window closes only when that call returns true.
 */
using erpLinker.Ankiety;
using System;
using System.Windows;
using System.Windows.Controls;

namespace erpLinker
{
    /// <summary>
    /// Interaction logic for AnkietaWindow.xaml
    /// </summary>
    public partial class AnkietaWindow : Window
    {
        public AnkietaWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gate for leaving tab 1: questions 1–4 count as answered once their Ocena is above -1.
        /// Otherwise the user stays on the tab and sees a message. Later gates follow the same
        /// pattern, so Wyslij reads the ratings without checking them again.
        /// </summary>
        private void buttonDalej1_Click(object sender, RoutedEventArgs e)
        {
            if (Pytanie1.Ocena > -1 && Pytanie2.Ocena > -1 && Pytanie3.Ocena > -1 && Pytanie4.Ocena > -1)
            {
                tab2.IsSelected = true;
            }
            else
            {
                MessageBox.Show("Nie wybrano wszystkich odpowiedzi");
            }
        }

        private void buttonDalej2_Click(object sender, RoutedEventArgs e)
        {
            // Tab 2 covers only questions 5–7; question 8 onward is checked by the later gates.
            if (Pytanie5.Ocena > -1 && Pytanie6.Ocena > -1 && Pytanie7.Ocena > -1)
            {
                tab3.IsSelected = true;
            }
            else
            {
                MessageBox.Show("Nie wybrano wszystkich odpowiedzi");
            }
        }

        private void buttonDalej3_Click(object sender, RoutedEventArgs e)
        {
            // Question 10 is a yes/no answer rather than a rating, so it is tested for null
            // instead of against -1. Wyslij later casts this value to bool and depends on this
            // check having passed.
            if (Pytanie8.Ocena > -1 && Pytanie9.Ocena > -1  && Pytanie10.Odpowiedz != null)
            {
                tab4.IsSelected = true;
            }
            else
            {
                MessageBox.Show("Nie wybrano wszystkich odpowiedzi");
            }
        }

        private void buttonDalej4_Click(object sender, RoutedEventArgs e)
        {
            // Question 11 needs a combo selection, question 13 non-empty text, and the reason
            // checkboxes at least one tick via CzyZaznaczonoDlaczegoWybrano. Text of only spaces
            // passes, since only the empty string is rejected.
            if (comboBoxPytanie11.SelectedItem != null && Pytanie12.Ocena > -1 && textBoxPytanie13.Text != "" && CzyZaznaczonoDlaczegoWybrano())
            {
                tab5.IsSelected = true;
            }
            else
            {
                MessageBox.Show("Nie wybrano wszystkich odpowiedzi");
            }
        }

        private void buttonWyslij_Click(object sender, RoutedEventArgs e)
        {
            // The extended part requires name, position and company to be filled and the consent
            // box ticked, and each failure returns before sending. Without the extended part, the
            // user must answer Yes in the confirmation dialog; No leaves the window open with
            // nothing sent.
            if(checkBoxDuzaAnkieta.IsChecked == true)
            {
                if(textBoxImieNazwisko.Text == "" || textBoxStanowisko.Text == "" || textBoxFirma.Text == "")
                {
                    MessageBox.Show("Nie wypełniono wszystkich pól");
                    return;
                }

                if(checkBoxZgodaNaPublikacje.IsChecked != true)
                {
                    MessageBox.Show("Wyrażenie zgody jest konieczne do wysyłki ankiety w pełnej formie");
                    return;
                }

                Wyslij();
            }
            else
            {
                if(MessageBox.Show("Czy na pewno wysłać ankietę bez wypełnionej dodatkowej części ankiety?\n\n" +
                    "Chodzi w niej głównie o możliwości udostępnienia ewentualnych referencji i opinii na temat programu np. na naszej stronie internetowej, tak jak to często można zobaczyć na stronach innych producentów. Przekazane dane nie zostaną wykorzystane przez inne firmy np. w celach marketingowych, ani w żaden inny sposób komuś udostępniane osobom trzecim.",
                    "Czy na pewno nie wypełniać dodatkowej części?", MessageBoxButton.YesNo, MessageBoxImage.Question) 
                    == MessageBoxResult.Yes)
                {
                    Wyslij();
                }
            }
        }

        /// <summary>
        /// Back buttons only select the previous tab, so answers already given stay in their
        /// controls.
        /// </summary>
        private void buttonWstecz1_Click(object sender, RoutedEventArgs e)
        {
            tab1.IsSelected = true;
        }

        private void buttonWstecz2_Click(object sender, RoutedEventArgs e)
        {
            tab2.IsSelected = true;
        }

        private void buttonWstecz3_Click(object sender, RoutedEventArgs e)
        {
            tab3.IsSelected = true;
        }

        private void buttonWstecz4_Click(object sender, RoutedEventArgs e)
        {
            tab4.IsSelected = true;
        }

        /// <summary>
        /// Any exception raised while reading controls or sending, including the casts below, is
        /// caught and shown, and the window stays open.
        /// </summary>
        private void Wyslij()
        {
            try
            {
                Ankieta ankieta = new Ankieta();

                ankieta.Wygoda_UI = Pytanie1.Ocena;
                ankieta.Wygoda_UI_Note = Pytanie1.Uwagi;

                ankieta.Obsluga_UI = Pytanie2.Ocena;
                ankieta.Obsluga_UI_Note = Pytanie2.Uwagi;

                ankieta.Support = Pytanie3.Ocena;
                ankieta.Support_Note = Pytanie3.Uwagi;

                ankieta.Zrozumialosc_UI = Pytanie4.Ocena;
                ankieta.Zrozumialosc_UI_Note = Pytanie4.Uwagi;

                ankieta.Synchro_Tw = Pytanie5.Ocena;
                ankieta.Synchro_Tw_Note = Pytanie5.Uwagi;

                ankieta.Synchro_Stany = Pytanie6.Ocena;
                ankieta.Synchro_Stany_Note = Pytanie6.Uwagi;

                ankieta.Synchro_Zam = Pytanie7.Ocena;
                ankieta.Synchro_Zam_Note = Pytanie7.Uwagi;

                ankieta.Cena = Pytanie8.Ocena;
                ankieta.Cena_Note = Pytanie8.Uwagi;

                ankieta.Wspomaganie_Pracy = Pytanie9.Ocena;
                ankieta.Wspomaganie_Pracy_Note = Pytanie9.Uwagi;

                // This cast relies on buttonDalej3_Click having required a non-null answer.
                ankieta.Uzywa_Innych = (bool)Pytanie10.Odpowiedz;
                ankieta.Uzywa_Innych_Note = Pytanie10.Uwagi;

                // Stores the caption of the selected item. The cast assumes the combo's items are
                // ComboBoxItem instances, and buttonDalej4_Click ensured that something is
                // selected.
                ankieta.Skad_Znaja = ((ComboBoxItem)comboBoxPytanie11.SelectedItem).Content.ToString();

                ankieta.Ocena_Ogolna = Pytanie12.Ocena;

                ankieta.Opinia = textBoxPytanie13.Text;

                //WYBRANE POWODY
                if (checkBoxWyborBo1.IsChecked == true)
                {
                    // Each ticked reason appends a semicolon and its caption. With boxes 2 and 5
                    // ticked, the field gains ";caption2;caption5" after whatever value it already
                    // held; unticked boxes add nothing.
                    ankieta.Wybrane_Poniewaz += ";" + checkBoxWyborBo1.Content?.ToString();
                }

                if (checkBoxWyborBo2.IsChecked == true)
                {
                    ankieta.Wybrane_Poniewaz += ";" + checkBoxWyborBo2.Content?.ToString();
                }

                if (checkBoxWyborBo3.IsChecked == true)
                {
                    ankieta.Wybrane_Poniewaz += ";" + checkBoxWyborBo3.Content?.ToString();
                }

                if (checkBoxWyborBo4.IsChecked == true)
                {
                    ankieta.Wybrane_Poniewaz += ";" + checkBoxWyborBo4.Content?.ToString();
                }

                if (checkBoxWyborBo5.IsChecked == true)
                {
                    ankieta.Wybrane_Poniewaz += ";" + checkBoxWyborBo5.Content?.ToString();
                }

                if (checkBoxWyborBo6.IsChecked == true)
                {
                    ankieta.Wybrane_Poniewaz += ";" + checkBoxWyborBo6.Content?.ToString();
                }

                if (checkBoxWyborBo7.IsChecked == true)
                {
                    ankieta.Wybrane_Poniewaz += ";" + checkBoxWyborBo7.Content?.ToString();
                }

                if (checkBoxWyborBo8.IsChecked == true)
                {
                    ankieta.Wybrane_Poniewaz += ";" + checkBoxWyborBo8.Content?.ToString();
                }

                // Email and the optional fields below are copied whether or not the extended part
                // was chosen, so in the short path they may be empty.
                ankieta.Email = textBoxEmail.Text;

                //opcjonalnie
                ankieta.Imie_Nazwisko = textBoxImieNazwisko.Text;
                ankieta.Stanowisko = textBoxStanowisko.Text;
                ankieta.Firma = textBoxFirma.Text;
                ankieta.Zgoda = (bool)checkBoxZgodaNaPublikacje.IsChecked;                

                // A true result closes the window. A false result shows a warning listing possible
                // causes and keeps the window open, so the user can send again.
                if(ApiZenrilor.WyslijAnkiete(ankieta))
                {
                    MessageBox.Show("Ankieta wysłana poprawnie, dziękujemy!", "Wysłano", MessageBoxButton.OK, MessageBoxImage.Information);
                    this.Close();
                    return;
                }
                else
                {
                    MessageBox.Show("Nie udało się wysłać ankiety. Możliwe powody:\n\n" +
                        "-wpisane dane zawierają znaki specjalne, które serwer odrzuca np. ze względów bezpieczeństwa\n" +
                        "-brak połączenia internetowego\n" +
                        "-blokowanie połączenia z serwerem np. przez firewalle i antywirusy\n" +
                        "-przerwa w działaniu serwera", "Błąd wysyłki", MessageBoxButton.OK, MessageBoxImage.Warning);
                }                
            }
            catch(Exception ex)
            {
                MessageBox.Show("Wystąpił bład:\n" + ex.Message, "Bład", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Returns true as soon as any of the eight reason checkboxes is ticked. The comparison
        /// with true treats both unchecked and indeterminate (null) as not ticked.
        /// </summary>
        private bool CzyZaznaczonoDlaczegoWybrano()
        {
            if(checkBoxWyborBo1.IsChecked == true)
            {
                return true;
            }

            if (checkBoxWyborBo2.IsChecked == true)
            {
                return true;
            }

            if (checkBoxWyborBo3.IsChecked == true)
            {
                return true;
            }

            if (checkBoxWyborBo4.IsChecked == true)
            {
                return true;
            }

            if (checkBoxWyborBo5.IsChecked == true)
            {
                return true;
            }

            if (checkBoxWyborBo6.IsChecked == true)
            {
                return true;
            }

            if (checkBoxWyborBo7.IsChecked == true)
            {
                return true;
            }

            if (checkBoxWyborBo8.IsChecked == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Enables the extended group only when the box is ticked and NipPodmiotu() does not return
        /// "demo". The demo case is raised as an exception so that it shares the catch path with
        /// any error from NipPodmiotu itself: both disable the group and show the message. When the
        /// box is not ticked, the group is simply disabled.
        /// </summary>
        private void checkBoxDuzaAnkieta_Checked(object sender, RoutedEventArgs e)
        {
            if(checkBoxDuzaAnkieta.IsChecked == true)
            {
                try
                {
                    if(UstawieniaGlobalne.ERPHelper.NipPodmiotu() == "demo")
                    {
                        throw new Exception("Ta część dostępna jest tylko dla użytkowników, którzy wykupili licencje.\n\nJeżeli ją posiadasz (nawet wygasłą), wpisz jej dane w oknie START eLinkera, w sekcji \"Licencja\".");
                    }
                    groupBoxDodatkowaCzesc.IsEnabled = true;
                }
                catch(Exception ex)
                {
                    groupBoxDodatkowaCzesc.IsEnabled = false;
                    MessageBox.Show(ex.Message, "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
                }
               
            }
            else
            {
                groupBoxDodatkowaCzesc.IsEnabled = false;
            }
        }
    }
}
