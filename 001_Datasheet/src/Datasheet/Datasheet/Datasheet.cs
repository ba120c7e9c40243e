using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;

#nullable disable warnings

namespace Datasheet
{
  /// <summary>
  /// Maakt een tabel met excel-achtige cellen in de meegegeven rijen en kolommen en markeert die met diverse parameters.
  ///
  /// Waarden worden meegegeven als Waarde en kunnen opgehaald worden met .Waarde.
  ///
  /// Als er geprobeerd wordt om een waarde in een onbestaande kolom te zetten, wordt die wel toegevoegd.
  /// Er kunnen rijen en kolommen worden toegevoegd bij het vullen van het datasheet:
  /// @code
  ///    .Schrijf( 0, "naam"   , "eerste" );
  ///    .Schrijf( 1, "website", "tweede" );
  ///    .Schrijf( 1, "kleur"  , "rood" );
  ///    .Schrijf( 0, "website", "derde" );
  ///    .Schrijf( 0, "kleur"  , "groen" );
  ///
  /// @endcode
  /// geeft volgend resultaat:
  ///
  /// @code
  ///   |--rij---|--naam--------------|-------------website----------------|-kleur-|
  ///   |   0    |eerste              |derde                               |groen  |
  ///   |   1    |                    |tweede                              |rood   |
  /// @endcode
  ///
  /// </summary>
  public class Datasheet
  {

    #region Styling van de assen
    /// <summary>
    /// Geeft aan of de assen moeten afgebeeld worden.
    /// </summary>
    public bool YAsAfbeelden { get { return !VerbergAssen && !VerbergYAs; } }
    /// <summary>
    /// Hiding both axes also hides the Y axis, while hiding only the Y axis leaves the X axis
    /// visible.
    /// </summary>
    public bool XAsAfbeelden { get { return !VerbergAssen; } }
    #endregion

    /// <summary>
    /// Naam van de datasheet
    /// </summary>
    public string Naam { get; set; } = "";

    /// <summary>
    /// Zet de kolommen neer van waaruit we rijen aanmaken.
    /// </summary>
    public List<Kolom> Kolommen
    {
      get { return _kolommen; }
      set
      {
        // Setting the columns appends to the existing list instead of replacing it, and each
        // column is registered in the index by its Key.
        if (value != null) foreach (Kolom k in value)
            MaakKolom(k);
      }
    }

    /// <summary>
    /// Maakt de rijen aan met een naam en start dit met een lege grid
    /// </summary>
    public List<Rij> Rijen = new List<Rij>();

    private List<Kolom> _kolommen = new List<Kolom>();

    /// <summary>
    /// De cellen in een 2-dimensionale array gestopt welke ZEKER geïndexeerd zijn op hun rijnummer en kolomnummer
    /// </summary>
    public List<List<Cell>> Cellen
    {
      get
      {
        // With no cells, DefaultIfEmpty makes the maximum 0, so the grid still holds one empty row
        // rather than none. Points use X for the column and Y for the row.
        int maxRijnummer = _cellen.Keys.Select(point => point.Y).DefaultIfEmpty().Max();
        List<List<Cell>> result = new List<List<Cell>>();
        while (result.Count < maxRijnummer + 1)
        {
          result.Add(new List<Cell>());
        }
        // Cells are visited row by row, left to right, so padding with empty cells only ever fills
        // the gap before the current cell. For example, cells at X=0 and X=3 in one row give the
        // cells, two blanks, then the second cell.
        IOrderedEnumerable<Point> cellenRows = _cellen.Keys
                                                          .OrderBy(x => x.Y)
                                                          .ThenBy(x => x.X);
        foreach (Point key in cellenRows)
        {
          Cell cell = _cellen[key];
          List<Cell> rij = result[key.Y];
          int extra = 0;
          if (rij.Count < key.X + 1)
          {
            extra = key.X + 1 - rij.Count;
            while (extra > 0)
            {
              rij.Add(new Cell());
              extra--;
            }
          }

          rij[key.X] = cell;
          // A cell spanning n columns is followed by n-1 placeholder cells with Colspan 0. For
          // example, Colspan 3 adds two placeholders, so the row grows by three entries for that
          // one cell.
          extra = cell.Attr.Colspan - 1;
          while (extra > 0)
          {
            Cell extraCell = new Cell();
            extraCell.Attr.Colspan = 0;
            rij.Add(extraCell);
            extra--;
          }
        }

        return result;
      }
      set
      {
        // The replacement grid takes cell positions from the list indices only. Rijen, Kolommen
        // and their indices are left unchanged.
        _cellen.Clear();

        if (value != null) for (int y = 0; y < value.Count; y++)
          {
            List<Cell> rij = value[y];

            for (int x = 0; x < rij.Count; x++)
            {
              Cell cell = rij[x];

              _cellen[new Point() { X = x, Y = y }] = cell;
            }

          }
      }
    }

    // int = index van de kolom of rij, opgezocht op hun sleutel
    private Dictionary<string, int> _kolomindex = new Dictionary<string, int>();
    private Dictionary<string, int> _rijindex = new Dictionary<string, int>();

    /// <summary>
    /// De cellen zitten in een zeer sparse dictionary die de kolom van de gevraagde rij retourneert.
    /// </summary>
    private Dictionary<Point, Cell> _cellen = new Dictionary<Point, Cell>();

    #region Grafiek-onderdeel, als we het al nodig hebben

    /// <summary>
    /// Een chart is een JS-configuratie om grafieken te maken met behulp van CHARTS JS
    /// </summary>
    public List<Chart> Charts { get; set; } = new List<Chart>();

    #endregion
    /// <summary>Zorgt ervoor dat er geen as (kolomnamen) wordt getoond.</summary>
    public bool VerbergAssen { get; set; } = false;
    /// <summary>Zorgt ervoor dat er geen as (rijnamen) wordt getoond.</summary>
    public bool VerbergYAs { get; set; } = false;

    #region Ondersteunende functies
    /// <summary>
    /// OrderedDictionary keeps headers in insertion order. Setting an existing name replaces the
    /// value and keeps its position.
    /// </summary>
    private OrderedDictionary _headers = new();
    public void SetHeader(string naam, string waarde)
    {
      _headers[naam] = waarde;
    }
    public string GetHeader(string naam)
    {
      // A missing header reads as "", never null.
      if (_headers.Contains(naam)) return (string)_headers[naam]; else return "";
    }
    /// <summary>
    /// Only Headers is serialized, so the keys do not appear twice in JSON.
    /// </summary>
    [JsonIgnore]
    public List<string> HeaderKeys
    {
      get
      {
        List<string> result = new();
        foreach (string key in _headers.Keys)
        {
          result.Add(key);
        }
        return result;
      }
    }
    public List<DatasheetHeader> Headers
    {
      get
      {
        List<DatasheetHeader> result = new();
        foreach (string key in _headers.Keys)
        {
          result.Add(new DatasheetHeader() { Name = key, Value = (string)_headers[key] });
        }
        return result;
      }
    }
    #endregion

    /// <summary>
    /// Maakt een nieuwe <see cref="Datasheet">tabel</see>
    /// </summary>
    public Datasheet(string naam, bool verbergAssen = false, bool verbergYAs = false)
    {
      Naam = naam;
      VerbergAssen = verbergAssen;
      VerbergYAs = verbergYAs;
    }

    #region Maak Rijen & Kolommen
    /// <summary>
    /// Maakt de rijen aan
    /// </summary>
    /// <param name="rijen">Lijst van rijnamen</param>
    public void MaakRijen(IEnumerable<string> rijen)
    {
      Rijen.Clear();
      _rijindex.Clear();
      int rijnr = 0;
      foreach (string rijnaam in rijen)
      {
        Rij rij = new Rij() { Naam = rijnaam };
        Rijen.Add(rij);
        // With duplicate keys, the later row overwrites the index entry, so a lookup by name finds
        // the last one while Rijen keeps both.
        _rijindex[rij.Key] = rijnr;
        rijnr++;
      }
    }

    /// <summary>
    /// Maakt de rijen aan
    /// </summary>
    /// <param name="rijen">Lijst van Rij-objecten</param>
    public void MaakRijen(IEnumerable<Rij> rijen)
    {
      Rijen.Clear();
      _rijindex.Clear();
      int rijnr = 0;
      foreach (Rij rij in rijen)
      {
        Rijen.Add(rij);
        _rijindex[rij.Key] = rijnr;
        rijnr++;
      }
    }
    /// <summary>
    /// Voegt een rij toe
    /// </summary>
    public void MaakRij(string rijnaam)
    {
      int rijnummer = Rijen.Count;
      Rij rij = new Rij() { Naam = rijnaam };
      Rijen.Add(rij);
      _rijindex[rij.Key] = rijnummer;
    }

    /// <summary>
    /// Maakt de kolommen aan
    /// </summary>
    /// <param name="kolommen">Kolomnamen</param>
    public void MaakKolommen(IEnumerable<string> kolommen)
    {
      Kolommen.Clear();
      _kolomindex.Clear();
      int kolomnr = 0;
      foreach (string kolomnaam in kolommen)
      {
        Kolom kolom = new Kolom() { Naam = kolomnaam };
        Kolommen.Add(kolom);
        _kolomindex[kolom.Key] = kolomnr;
        kolomnr++;
      }
    }

    /// <summary>
    /// Maakt de kolommen aan
    /// </summary>
    /// <param name="kolommen">Kolommen</param>
    public void MaakKolommen(IEnumerable<Kolom> kolommen)
    {
      Kolommen.Clear();
      _kolomindex.Clear();
      int kolomnr = 0;
      foreach (Kolom kolom in kolommen)
      {
        Kolommen.Add(kolom);
        _kolomindex[kolom.Key] = kolomnr;
        kolomnr++;
      }
    }
    /// <summary>
    /// Voegt een kolom toe op het laatste punt. Geen verdere aanpassingen worden aan andere kolom-datasets verricht
    /// </summary>
    /// <param name="kolom"></param>
    public void MaakKolom(Kolom kolom)
    {
      int kolomnummer = Kolommen.Count;
      Kolommen.Add(kolom);
      _kolomindex[kolom.Key] = kolomnummer;
    }

    /// <summary>
    /// Voegt een kolom toe op de laatste kolom van de <see cref="Datasheet">tabel</see>
    /// </summary>
    /// <param name="kolomnaam">Naam van de kolom</param>
    /// <param name="breedte">Breedte van de kolom</param>
    public void MaakKolom(string kolomnaam, int breedte)
    {
      MaakKolom(new Kolom() { Naam = kolomnaam, Breedte = breedte });
    }

    /// <summary>
    /// Voegt een kolom toe op de laatste kolom van de <see cref="Datasheet">tabel</see>
    /// </summary>
    /// <param name="kolomnaam">Naam van de kolom</param>
    public void MaakKolom(string kolomnaam)
    {
      MaakKolom(new Kolom() { Naam = kolomnaam });
    }
    #endregion

    #region Lees individueel

    /// <summary>
    /// Neemt de cel uit de Cells, op de positie van de header-naam
    /// </summary>
    /// <param name="rijnummer">Nummer van de <see cref="Rij">rij</see></param>
    /// <param name="kolomnaam">Naam van de <see cref="Kolom">kolom</see></param>
    /// <returns><see cref="Cell">Cel</see></returns>
    public Cell Get(int rijnummer, string kolomnaam, object defaultwaarde = null)
    {
      int kolomnummer;
      // Lookups lower-case the name, so a column is found only when its Key equals the lower-cased
      // name. An unknown column gives a detached cell that is not stored.
      if (!_kolomindex.TryGetValue(kolomnaam.ToLower(), out kolomnummer)) return new Cell() { Waarde = defaultwaarde };
      return Get(rijnummer, kolomnummer, defaultwaarde);
    }

    /// <summary>
    /// Neemt de cel uit de Cells, op de positie van de header-naam van de rij die het meegegeven nummer heeft
    /// </summary>
    /// <param name="kolomnummer">Nummer van de kolom</param>
    /// <returns><see cref="Cell">Cel</see></returns>
    public Cell Get(int rijnummer, int kolomnummer, object defaultwaarde = null)
    {
      // The stored cell itself is returned, so changes to it change the datasheet. The default
      // cell is a fresh object that is not kept.
      if (!_cellen.TryGetValue(new Point(kolomnummer, rijnummer), out Cell result)) return new Cell() { Waarde = defaultwaarde };
      return result;
    }

    #endregion

    #region Lezen
    /// <summary>
    /// Leest de waarde uit een specifieke kolom van de rij met indexnummer <paramref name="rijnummer"/>
    /// </summary>
    /// <param name="rijnummer">Nummer van de rij waarvan we de waarde willen lezen</param>
    /// <param name="kolomnaam">Naam van de kolom</param>
    /// <param name="defaultwaarde">Waarde die teruggegeven wordt als er niets gevonden wordt</param>
    /// <returns></returns>
    public object Lees(int rijnummer, string kolomnaam, object defaultwaarde = null)
    {
      // Rows beyond Rijen read as the default even if a cell was stored there through Cellen or
      // SetCellen.
      if (rijnummer > Rijen.Count - 1) return defaultwaarde;
      int kolomnummer;
      if (!_kolomindex.TryGetValue(kolomnaam.ToLower(), out kolomnummer))
      {
        return defaultwaarde;
      }

      if (!_cellen.TryGetValue(new Point(kolomnummer, rijnummer), out Cell celwaarde))
      {
        return defaultwaarde;
      }
      else
      {
        return celwaarde.Waarde;
      }
    }

    /// <summary>
    /// Leest de waarde uit een specifieke kolom van de rij met naam <paramref name="rijnaam"/>
    /// </summary>
    /// <param name="rijnaam">Naam van de rij waarvan we de waarde willen lezen</param>
    /// <param name="kolomnaam">Naam van de kolom</param>
    /// <param name="defaultwaarde">Waarde die teruggegeven wordt als er niets gevonden wordt</param>
    /// <returns></returns>
    public object Lees(string rijnaam, string kolomnaam, object defaultwaarde = null)
    {
      int rijnummer = -1;
      if (_rijindex.TryGetValue(rijnaam.ToLower(), out rijnummer)) return Lees(rijnummer, kolomnaam, defaultwaarde);
      return defaultwaarde;
    }
    #endregion

    #region Schrijven
    /// <summary>
    /// Schrijft een waarde in de juiste kolom van de rij aangeduid met <paramref name="rijnummer"/>
    /// </summary>
    /// <param name="rijnummer">Het rijnummer</param>
    /// <param name="kolomnaam">Naam van het veld dat ingevuld moet worden</param>
    /// <param name="waarde">Te schrijven waarde</param>
    /// <remarks>Retourneert het rijnummer van de volgende rij.</remarks>
    public int Schrijf(int rijnummer, string kolomnaam, object waarde, CellAttr attr = null)
    {
      // Een datum wordt als tekst in het formaat yyyy-MM-dd bewaard
      if (waarde is DateTime)
      {
        DateTime datum = (DateTime)waarde;
        waarde = datum.ToString("yyyy-MM-dd");
      }

      int kolomnummer;

      // Missing rows up to rijnummer are created with 1-based names. For example, writing row 2 on
      // an empty sheet creates rows "1", "2" and "3". The index is set before Add because
      // Rijen.Count is still the new row's position.
      while (rijnummer > Rijen.Count - 1)
      {
        Rij rij = new() { Naam = $"{Rijen.Count + 1}" };
        _rijindex[rij.Key] = Rijen.Count;
        Rijen.Add(rij);
      }

      // An unknown column is appended at the end, so existing column numbers never shift.
      if (!_kolomindex.TryGetValue(kolomnaam.ToLower(), out kolomnummer))
      {
        Kolom kolom = new() { Naam = kolomnaam };
        kolomnummer = Kolommen.Count;
        _kolomindex[kolom.Key] = kolomnummer;
        Kolommen.Add(kolom);
      }

      // Every cell written here gets a non-null Attr, which the grid getters rely on when they
      // read Colspan.
      if (attr == null) attr = new();
      Cell cel = new Cell() { Waarde = waarde, Attr = attr };
      // Writing replaces the whole cell, including its attributes, not only the value.
      _cellen[new Point(kolomnummer, rijnummer)] = cel;
      return rijnummer + 1;
    }

    /// <summary>
    /// Schrijft een waarde in de juiste kolom van de rij aangeduid met <paramref name="rijnaam"/>
    /// </summary>
    /// <param name="rijnaam">Rijnaam</param>
    /// <param name="kolomnaam">Naam van het veld dat ingevuld moet worden</param>
    /// <param name="waarde">Te schrijven waarde</param>
    public void Schrijf(string rijnaam, string kolomnaam, object waarde, CellAttr attr = null)
    {
      int rijnummer = -1;
      // An unknown row name is appended as a new row, and the second lookup then reads its index
      // under the same lower-cased name.
      if (!_rijindex.TryGetValue(rijnaam.ToLower(), out rijnummer))
      {
        MaakRij(rijnaam);
        if (!_rijindex.TryGetValue(rijnaam.ToLower(), out rijnummer)) rijnummer = -1;
      }
      int kolomnummer;
      if (!_kolomindex.TryGetValue(kolomnaam.ToLower(), out kolomnummer))
      {
        MaakKolom(kolomnaam);
        if (!_kolomindex.TryGetValue(kolomnaam.ToLower(), out kolomnummer)) kolomnummer = -1;
      }
      // The column is looked up again by name inside Schrijf, so kolomnummer here only ensures the
      // column exists.
      Schrijf(rijnummer, kolomnaam, waarde, attr);
    }

    /// <summary>
    /// Ophoging met +1 tenzij als een getal bijgestuurd wordt. Waarde moet dan wel een getal zijn, of hij wordt simpelweg overschreven.
    /// </summary>
    /// <param name="rijnummer"></param>
    /// <param name="kolomnaam"></param>
    public object Inc(int rijnummer, string kolomnaam, object waarde = null, CellAttr attr = null)
    {
      if (waarde == null) { waarde = 1; }
      // A missing cell or unknown column reads as 0, so the first Inc on an empty cell yields
      // waarde (1 by default). For example, 4 becomes 5.
      dynamic result = Lees(rijnummer, kolomnaam, 0);
      // Strings are refused before adding. This includes dates, because Schrijf stores those as
      // text.
      if (result is string)
        throw new Exception($"Rij {rijnummer} kolom {kolomnaam}: '{result}' kan niet worden verhoogd met '{waarde}'");
      else
        try
        {
          // The sum uses dynamic dispatch, so the result type follows the operand types (int+int
          // stays int, int+double becomes double). Any failure here, including one inside Schrijf,
          // surfaces as the same Exception.
          result += (dynamic)waarde;
          Schrijf(rijnummer, kolomnaam, result, attr: attr);
        }
        catch
        {
          throw new Exception($"Rij {rijnummer} kolom {kolomnaam}: '{result}' kan niet worden verhoogd met '{waarde}'");
        }
      return result;
    }

    /// <summary>
    /// Ophoging met +1 tenzij als een getal bijgestuurd wordt. Waarde moet dan wel een getal zijn, of hij wordt simpelweg overschreven.
    /// </summary>
    /// <param name="rijnaam"></param>
    /// <param name="kolomnaam"></param>
    public object Inc(string rijnaam, string kolomnaam, object waarde = null, CellAttr attr = null)
    {
      int rijnummer = -1;
      if (!_rijindex.TryGetValue(rijnaam.ToLower(), out rijnummer))
      {
        MaakRij(rijnaam);
        if (!_rijindex.TryGetValue(rijnaam.ToLower(), out rijnummer)) rijnummer = -1;
      }
      int kolomnummer;
      if (!_kolomindex.TryGetValue(kolomnaam.ToLower(), out kolomnummer))
      {
        MaakKolom(kolomnaam);
        if (!_kolomindex.TryGetValue(kolomnaam.ToLower(), out kolomnummer)) kolomnummer = -1;
      }
      // We halen een bestaande cel op indien die bestaat
      Cell cel;
      // A missing cell takes waarde unchanged, without any addition. Only an existing cell goes
      // through the numeric increment.
      if (!_cellen.TryGetValue(new Point(kolomnummer, rijnummer), out cel))
      {
        if (waarde == null) waarde = 1;
        Schrijf(rijnummer, kolomnaam, waarde, attr: attr);
        return waarde;
      }
      else return Inc(rijnummer, kolomnaam, waarde, attr: attr);
    }

    /// <summary>
    /// Schrijft een waarde in de eerstvolgende rij. Indien je wenst terug te keren naar een vorige rij kun je gebruikmaken van de Schrijf(rijnummer,...) methode.
    /// </summary>
    /// <param name="kolomnaam">Naam van het veld dat ingevuld moet worden</param>
    /// <param name="waarde">Te schrijven waarde</param>
    /// <returns>Het nr. van de rij na de rij waarin we geschreven hebben</returns>
    public int Schrijf(string kolomnaam, object waarde, CellAttr attr = null)
    {
      // Each call targets a new row at Rijen.Count. For example, with 3 rows it writes row 3,
      // creates row "4" and returns 4, so two calls never share a row.
      return Schrijf(Rijen.Count, kolomnaam, waarde, attr);
    }
    #endregion

    #region truthtables
    /// <summary>Geeft de inhoud van een datasheet als rijen van cellen, recht gezet met onderling dezelfde lengten.
    /// </summary>
    /// <param name="inclusiefRijnamen">Indien dit true is, dan wordt de eerste kolom van de rijen gewijd aan de rijnamen</param>
    /// <param name="inclusiefKolomnamen">Indien dit true is, dan wordt de eerste rij gewijd aan de kolomnamen</param>
    /// <returns></returns>
    public List<List<Cell>> GetCellen(bool inclusiefRijnamen, bool inclusiefKolomnamen = false)
    {
      // Width and height come from the cells actually stored, not from Kolommen or Rijen. Columns
      // or rows without any cell beyond the last filled one do not appear.
      int maxKolomnummer = _cellen.Keys.Select(point => point.X).DefaultIfEmpty().Max();
      if (inclusiefRijnamen) maxKolomnummer++;

      int maxRijnummer = _cellen.Keys.Select(point => point.Y).DefaultIfEmpty().Max();
      if (inclusiefKolomnamen) maxRijnummer++;

      List<List<Cell>> rows = new List<List<Cell>>();
      while (rows.Count < maxRijnummer + 1)
      {
        rows.Add(new List<Cell>());
      }
      IOrderedEnumerable<Point> cellenRows = _cellen.Keys
                                                        .OrderBy(x => x.Y)
                                                        .ThenBy(x => x.X);
      foreach (Point key in cellenRows)
      {
        Cell cell = _cellen[key];
        int rownum = key.Y;
        if (inclusiefKolomnamen) rownum++;
        List<Cell> row = rows[rownum];
        // De rij aanvullen met lege cellen tot aan deze cel
        int extra = 0;
        int colnumctrl = key.X + 1;
        if (inclusiefRijnamen) colnumctrl++;
        if (row.Count < colnumctrl)
        {
          extra = key.X + 1 - row.Count;
          if (inclusiefRijnamen) extra++;
          while (extra > 0)
          {
            row.Add(new Cell());
            extra--;
          }
        }
        int colnum = key.X;
        if (inclusiefRijnamen) colnum++;
        row[colnum] = cell;
        extra = cell.Attr.Colspan - 1;
        while (extra > 0)
        {
          Cell extracell = new Cell();
          extracell.Attr.Colspan = 0;
          row.Add(extracell);
          extra--;
        }
      }
      foreach (List<Cell> row in rows)
      {
        // Only shorter rows are padded. A row lengthened by colspan placeholders can stay longer
        // than maxKolomnummer+1. For example, cells at (0,0) and (2,1) with row names give rows of
        // 4 cells.
        if (row.Count < maxKolomnummer + 1)
        {   // eens maken dat het een datasheet recht trekt
          int extra = maxKolomnummer + 1 - row.Count;
          while (extra-- > 0) row.Add(new Cell());
        }
      }
      if (inclusiefRijnamen)
      {
        int offset = 0; if (inclusiefKolomnamen) offset = 1;
        for (int i = offset; i < rows.Count; i++)
        {
          string rijnaam = "";
          // Grid rows past the end of Rijen get an empty name instead of failing.
          if ((i - offset) >= 0 && (i - offset) < Rijen.Count) rijnaam = Rijen[i - offset].Naam;
          rows[i][0].Waarde = rijnaam;
        }
      }

      if (inclusiefKolomnamen)
      { // de kolomnamen staan in rij 0
        List<Cell> kolomnamen = rows[0];
        int offset = 0; if (inclusiefRijnamen) offset = 1;
        for (int c = offset; c < kolomnamen.Count; c++)
        {
          Cell kolomnaam = kolomnamen[c];
          kolomnaam.Waarde = "";
          if ((c - offset) >= 0 && (c - offset) < Kolommen.Count) kolomnaam.Waarde = Kolommen[c - offset].Naam;
        }
      }
      // When both axes are included, the corner cell holds a fixed marker text.
      if (inclusiefRijnamen && inclusiefKolomnamen) rows[0][0].Waarde = "[-Origin-]";

      return rows;
    }


    /// <summary>
    /// Geeft de inhoud van een datasheet als kolommen van cellen, recht gezet met onderling dezelfde lengten.
    /// </summary>
    /// <param name="inclusiefKolomnamen">Kolommen voorstellen met hun header-namen ipv cijfers</param>
    /// <returns></returns>
    public List<List<Cell>> GetCellenInKolommen(bool inclusiefKolomnamen = false)
    {
      int maxKolomnummer = _cellen.Keys.Select(point => point.X).DefaultIfEmpty().Max();

      int maxRijnummer = _cellen.Keys.Select(point => point.Y).DefaultIfEmpty().Max();
      if (inclusiefKolomnamen) maxRijnummer++;

      List<List<Cell>> cols = new List<List<Cell>>();
      while (cols.Count < maxKolomnummer + 1)
      {
        cols.Add(new List<Cell>());
      }

      IOrderedEnumerable<Point> cellenCols = _cellen.Keys
                                                        .OrderBy(x => x.X)
                                                        .ThenBy(x => x.Y);
      foreach (Point key in cellenCols)
      {
        Cell cell = _cellen[key];
        int colnum = key.X;
        List<Cell> col = cols[colnum];
        // De kolom aanvullen met lege cellen tot aan deze cel
        int extra = 0;
        int rownum = key.Y + 1;
        if (inclusiefKolomnamen) rownum++;
        if (col.Count < rownum)
        {
          extra = key.Y + 1 - col.Count;
          if (inclusiefKolomnamen) extra++;
          while (extra > 0)
          {
            col.Add(new Cell());
            extra--;
          }
        }
        // Column names take index 0 of each column, which pushes every value down by one.
        int crow = key.Y;
        if (inclusiefKolomnamen) crow++;
        col[crow] = cell;
      }
      foreach (List<Cell> col in cols)
      {
        if (col.Count < maxRijnummer + 1)
        {   // eens maken dat het een datasheet recht trekt
          int extra = maxRijnummer + 1 - col.Count;
          while (extra-- > 0) col.Add(new Cell());
        }
      }
      if (inclusiefKolomnamen)
      {
        int offset = 0;
        for (int i = offset; i < cols.Count; i++)
        {
          string rijnaam = "";
          if ((i - offset) >= 0 && (i - offset) < Kolommen.Count) rijnaam = Kolommen[i - offset].Naam;
          cols[i][0].Waarde = rijnaam;
        }
      }
      return cols;
    }
    #endregion

    #region SetCellen

    /// <summary>
    /// Hervul de in het datasheet opgeslagen cellen met de dimensies uit de meegegeven rows
    /// </summary>
    /// <param name="rijen"></param>
    public void SetCellen(ref List<List<Cell>> rijen, bool inclusiefRijnamen)
    {
      _cellen.Clear();

      if (rijen != null)
        for (int rownum = 0; rownum < rijen.Count; rownum++)
        {
          List<Cell> rij = rijen[rownum];
          int offset = 0;
          if (inclusiefRijnamen)
          {
            if (rownum < Rijen.Count)
            {
              Rij r = Rijen[rownum];
              // With row names, column 0 of each input row renames the matching existing row.
              // Input rows past Rijen keep their cells but create no row. The offset shifts the
              // remaining cells back to X=0.
              r.Naam = rij[0].Waarde;
            }
            offset = 1;
            if (rownum < Rijen.Count) _rijindex[Rijen[rownum].Key] = rownum;
          }
          for (int colnum = offset; colnum < rij.Count; colnum++)
          {
            Cell cell = new();
            cell.Waarde = rij[colnum].Waarde;
            // The attributes are copied into a new CellAttr, so later edits to the input cells do
            // not reach the sheet.
            cell.Attr = new CellAttr()
            {
              Achtergrondkleur = rij[colnum].Attr.Achtergrondkleur,
              Bold = rij[colnum].Attr.Bold,
              Colspan = rij[colnum].Attr.Colspan,
              Format = rij[colnum].Attr.Format,
              Italic = rij[colnum].Attr.Italic,
              Lettergrootte = rij[colnum].Attr.Lettergrootte,
              Link = rij[colnum].Attr.Link,
              Underline = rij[colnum].Attr.Underline
            };
            cell.Attr.Decimals = rij[colnum].Attr.Decimals;

            _cellen[new Point() { X = colnum - offset, Y = rownum }] = cell;
          }
        }
    }

    /// <summary>
    /// De meegegeven kolommen worden omgezet naar de juiste cellen, mocht dit Datasheet-object niet leeg zijn
    /// </summary>
    /// <param name="kolommen"></param>
    public void SetCellenFromKolommen(ref List<List<Cell>> kolommen, bool inclusiefKolomnamen = false)
    {
      _cellen.Clear();

      if (kolommen != null) for (int colnum = 0; colnum < kolommen.Count; colnum++)
        {
          List<Cell> kolom = kolommen[colnum];
          int offset = 0;
          if (inclusiefKolomnamen)
          {
            if (colnum < Kolommen.Count)
            {
              Kolom k = Kolommen[colnum];
              // With column names, entry 0 of each input column renames the matching existing
              // column and is not stored as a cell.
              k.Naam = kolom[0].Waarde;
            }
            offset = 1;
            if (colnum < Kolommen.Count) _kolomindex[Kolommen[colnum].Key] = colnum;
          }
          for (int rownum = offset; rownum < kolom.Count; rownum++)
          {
            // The Attr object is shared with the input, so later changes to it show in the sheet.
            Cell cell = new Cell() { Waarde = kolom[rownum].Waarde, Attr = kolom[rownum].Attr };
            _cellen[new Point() { X = colnum, Y = rownum - offset }] = cell;
          }
        }
    }

    #endregion

    public override string ToString()
    {
      return $"Datasheet [{Naam}]";
    }

    /// <summary>
    /// Zet de rijen om naar een lijst van dictionaries met de kolomnamen als sleutel
    /// </summary>
    /// <returns></returns>
    public List<Dictionary<string, string>> ToDictList()
    {
      List<Dictionary<string, string>> result = new List<Dictionary<string, string>>();

      foreach (List<Cell> Rij in this.GetCellen(false))
      {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        for (int i = 0; i < this.Kolommen.Count; i++)
        {
          Kolom kolom = this.Kolommen[i];
          // Values are matched to columns by position, and a null value becomes "". Duplicate
          // column names keep the last value. An empty sheet still yields one dictionary with all
          // values "", because GetCellen always returns at least one row.
          dict[kolom.Naam] = i < Rij.Count ? $"{Rij[i].Waarde}" : "";
        }

        result.Add(dict);
      }
      return result;
    }

  }
}
