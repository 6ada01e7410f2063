using System;

/// <summary>
/// Klasa wykorzystywana do trzymania danych licencji w aplikacji.
/// </summary>
public class Licencja
{
    /// <summary>
    /// NIP partnera wdrożeniowego
    /// </summary>
    public string NIP { get; set; }
    /// <summary>
    /// Klucz licencji skojarzony z daną stroną erp(sklepem)
    /// </summary>
    public string Klucz { get; set; }
    /// <summary>
    /// Data, do kiedy licencja jest ważna
    /// </summary>
    public DateTime WaznaDo { get; set; }
    /// <summary>
    /// Adres WWW, do którego przypisana jest dana licencja
    /// </summary>
    public string WWW { get; set; }
    /// <summary>
    /// Parametr ustalający czy licencja jest zablokowana z powodu zalegania z płatnościami
    /// </summary>
    public bool Zablokowana;
    /// <summary>
    /// Parametr wykorzystywany w przypadku blokady licencji
    /// </summary>
    public string ZablokowanaPowod { get; set; }
    /// <summary>
    /// Rodzaj licencji
    /// </summary>
    public string Rodzaj { get; set; }
    /// <summary>
    /// Sklep zapisany w bazie danych produkcyjnej
    /// </summary>
    public string Sklep { get; set; }
    /// <summary>
    /// Program ERP zapisany w bazie danych produkcyjnej
    /// </summary>
    public string Erp { get; set; }
}
