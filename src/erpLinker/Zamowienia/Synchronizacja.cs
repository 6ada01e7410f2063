/*
 * The order sync that Ustawienia's order timers and its save read. This program holds no shop
 * orders, so it carries only those members, and its two handlers do nothing, like buttonPobierz_Click
 * in the three sync views.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace erpLinker.Zamowienia
{
    public class Synchronizacja
    {
        public RadioButton wszystkieOdRadioButton = new RadioButton();
        public BackgroundWorker apiToErpWorker = new BackgroundWorker();
        public BackgroundWorker erpToApiWorker = new BackgroundWorker();

        public void buttonPobierzZamowienia_Click(object sender, RoutedEventArgs e)
        {
        }

        public void buttonSyncStatusyZamowien_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
