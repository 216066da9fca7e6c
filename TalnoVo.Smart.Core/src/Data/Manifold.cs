using System;
using System.Linq;
using SQLiteNetExtensions.Attributes;

// ReSharper disable once CheckNamespace
namespace TalnoVo.Smart.Core.Data
{
  /// <summary>
  /// Obiekt encyjny Rozdzielacz
  /// </summary>
  [SQLite.Table("DBT_Manifold")]
  public class Manifold : EntityForSmart
  {
    #region Stałe - Identyfikatory pól

    /// <summary>
    /// Manifold field ids continue the numbering after ExpressionSimple. They are used only for
    /// modification tracking.
    /// </summary>
    public const Int32 FieldIdType = 1055;
    public const Int32 FieldIdTypeAuto = 1056;
    public const Int32 FieldIdCabinet = 1057;
    public const Int32 FieldIdCabinetAuto = 1058;
    public const Int32 FieldIdName = 1059;
    public const Int32 FieldIdX = 1060;
    public const Int32 FieldIdY = 1061;
    public const Int32 FieldIdStorey = 1062;
    #endregion

    #region Zmienne prywatne/chronione - Właściwości

    private int _type;
    private bool _typeAuto;
    private int _cabinet;
    private bool _cabinetAuto;
    private string _name;
    private double _x;
    private double _y;
    private int _storeyId;
    #endregion

    #region Właściwości

    /// <summary>
    /// Typ rozdzielacza
    /// </summary>
    public int Type
    {
      get
      {
        return (_type);
      }
      set
      {
        if (_type == value)
        {
          // Brak zmiany wartości
          return;
        }
        _type = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdType);
      }
    }

    /// <summary>
    /// Typ rozdzielacza
    /// </summary>
    public bool TypeAuto
    {
      get
      {
        return (_typeAuto);
      }
      set
      {
        if (_typeAuto == value)
        {
          // Brak zmiany wartości
          return;
        }
        _typeAuto = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdTypeAuto);
      }
    }

    /// <summary>
    /// Typ szafki
    /// </summary>
    public int Cabinet
    {
      get
      {
        return (_cabinet);
      }
      set
      {
        if (_cabinet == value)
        {
          // Brak zmiany wartości
          return;
        }
        _cabinet = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdCabinet);
      }
    }

    /// <summary>
    /// Czy typ szafki został przypisany automatycznie?
    /// </summary>
    public bool CabinetAuto
    {
      get
      {
        return (_cabinetAuto);
      }
      set
      {
        if (_cabinetAuto == value)
        {
          // Brak zmiany wartości
          return;
        }
        _cabinetAuto = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdCabinetAuto);
      }
    }

    /// <summary>
    /// Nazwa.
    /// Domyślnie wy[pisać symbol i numer P1, P2, S1,.....
    /// </summary>
    public string Name
    {
      get
      {
        return (_name);
      }
      set
      {
        if (_name == value)
        {
          // Brak zmiany wartości
          return;
        }
        _name = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdName);
      }
    }

    /// <summary>
    /// Pozycja X
    /// </summary>
    public double X
    {
      get
      {
        return (_x);
      }
      set
      {
        if (_x == value)
        {
          // Brak zmiany wartości
          return;
        }
        _x = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdX);
      }
    }

    /// <summary>
    /// Pozycja Y
    /// </summary>
    public double Y
    {
      get
      {
        return (_y);
      }
      set
      {
        if (_y == value)
        {
          // Brak zmiany wartości
          return;
        }
        _y = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdY);
      }
    }
    /// <summary>
    /// Klucz obcy: Id kondygnacji
    /// </summary>
    [ForeignKey(typeof(Storey))]
    public int StoreyId
    {
      get
      {
        return (_storeyId);
      }
      set
      {
        if (_storeyId == value)
        {
          // Brak zmiany wartości
          return;
        }
        _storeyId = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdStorey);
      }
    }
    #endregion

    #region Konstruktor/Destruktor

    /// <summary>
    /// Konstruktor
    /// </summary>
    public Manifold(IUnitOfWork aUnitOfWork)
        : base(aUnitOfWork)
    {
      // Utwórz Id
      Id = aUnitOfWork.ObjectIdProvider.GetNextId();

      // Defaultowe wartości
      TypeAuto = true;
      // These defaults are assigned before MarkStateNew, so marking the object new is the last
      // step of construction.
      CabinetAuto = true;

      // Oznacz nowy obiekt
      MarkStateNew();
    }

    /// <summary>
    /// Konstruktor
    /// </summary>
    public Manifold()
        : base(null)
    {
    }

    #endregion

    #region Metody publiczne

    /// <summary>
    /// Kaskadowe sprawdzenie poprawności kluczy obcych
    /// </summary>
    public override void ValidateFKs()
    {
      /////////////////////////////////////////////
      // Klucze obce pliku nadrzędngo
      if (!UnitOfWork.IsStoreyExist(StoreyId))
        throw new ArgumentException(string.Format("Wrong foreign key. Table: {0}. Column: {1}. Value: {2}", "DBT_Manifold", "StoreyId", StoreyId));
    }

    /// <summary>
    /// Obiekt został wczytany
    /// </summary>
    protected override void OnLoaded()
    {
    }

    /// <summary>
    /// Utwórz klon - NIE KONTYNUUOWAĆ EDYCJI KLONA (należy akceptować zmiany i natychmiast uwolnić obiekt)
    /// </summary>
    /// <returns></returns>
    public Manifold Clone()
    {
      Manifold aClone = UnitOfWork.CreateObject<Manifold>();
      aClone.CopyFrom(this);
      return aClone;
    }

    /// <summary>
    /// Only type and cabinet data are copied. Name, X, Y and StoreyId keep the clone's defaults, so
    /// StoreyId has to be set before the clone passes ValidateFKs.
    /// </summary>
    public void CopyFrom(Manifold aSource)
    {
      Type = aSource.Type;
      TypeAuto = aSource.TypeAuto;
      Cabinet = aSource.Cabinet;
      CabinetAuto = aSource.CabinetAuto;
    }

    /// <summary>
    /// Rooms that point to this manifold get ManifoldId 0 before the manifold is removed, so no
    /// room keeps the removed Id. ToArray takes a snapshot before the rooms are modified.
    /// </summary>
    public override void Delete()
    {
      // Usuwamy rozdzielacz z wszystkich pomieszczeń
      foreach (var tRoom in UnitOfWork.GetAllWithChildren<Room>(x => x.ManifoldId == this.Id).ToArray())
        tRoom.ManifoldId = 0;

      // Usuń obiekt
      base.Delete();
    }
    #endregion
  }
}
