using System.Collections.Generic;
using System.Windows.Media;
using SGTHelper;
using erpLinker;

/// <summary>
/// Definicja globalnych ustawień mających wpływ na pracę całego programu.
/// </summary>
public static class UstawieniaGlobalne
{
    /// <summary>
    /// Podstawowa wersja programu.
    /// </summary>
    public const string Wersja = "1.0.0";
    /// <summary>
    /// Parametr ustawiania, czy wersja jest demo.
    /// </summary>
    public static bool Demo = true;
    /// <summary>
    /// Określa, czy program ERP jest uruchomiony.
    /// </summary>
    public static bool ERPUruchomione = false;
    /// <summary>
    /// Parametr wykorzystywany do wysyłania komunikatów do ERP podczas działania programu.
    /// </summary>
    public static SGTHelperCore ERPHelper = new SGTHelperCore();
    /// <summary>
    /// Określa, czy jest włączona obsługa flag programu GT.
    /// </summary>
    public static bool MozeFlagi = false;
    /// <summary>
    /// Kolor widny na ekranie dla błędów.
    /// </summary>
    public static Brush KolorBledu = new SolidColorBrush(Color.FromArgb(255, 211, 5, 5));
    /// <summary>
    /// Kolor widny na ekranie dla ostrzeżeń.
    /// </summary>
    public static Brush KolorOstrzezenia = new SolidColorBrush(Color.FromArgb(255, 241, 147, 9));
    /// <summary>
    /// Kolor widny na ekranie dla powodzenia operacji.
    /// </summary>
    public static Brush KolorSukces = new SolidColorBrush(Color.FromArgb(255, 8, 139, 32));
    /// <summary>
    /// Obiekt kolejki produktów.
    /// </summary>
    public static List<SyncElementKolejki> KolejkaProdukty = new List<SyncElementKolejki>();
    /// <summary>
    /// Obiekt kolejki kontrahentów.
    /// </summary>
    public static List<SyncElementKolejki> KolejkaKontrahenci = new List<SyncElementKolejki>();
    /// <summary>
    /// Obiekt kolejki dokumentów.
    /// </summary>
    public static List<SyncElementKolejki> KolejkaDokumenty = new List<SyncElementKolejki>();
}
