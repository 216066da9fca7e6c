using System;
using SQLiteNetExtensions.Attributes;

// ReSharper disable once CheckNamespace
namespace TalnoVo.Smart.Core.Data
{
  /// <summary>
  /// Obiekt encyjny Rozstaw
  /// </summary>
  [SQLite.Table("DBT_PipeSpacing")]
  public class PipeSpacing : EntityForSmart
  {
    #region Stałe - Identyfikatory pól

    /// <summary>
    /// PipeSpacing ids follow directly after the Manifold block.
    /// </summary>
    public const Int32 FieldIdValue = 1063;
    public const Int32 FieldIdName = 1064;
    public const Int32 FieldIdForSystem = 1065;
    public const Int32 FieldIdIsSelected = 1066;
    public const Int32 FieldIdIsSelectedByDefault = 1067;
    public const Int32 FieldIdProject = 1068;
    public const Int32 FieldIdStartupDataResult = 1069;
    #endregion

    #region Zmienne prywatne/chronione - Właściwości

    /// <summary>
    /// IsSelected has a backing field but no field id, because it is never persisted.
    /// </summary>
    private int _value;
    private string _name;
    private int _forSystem;
    private bool _isSelectedByDefault;
    private int _projectId;
    private bool _isSelected;
    #endregion

    #region Właściwości

    /// <summary>
    /// Wartość
    /// </summary>
    public int Value
    {
      get
      {
        return (_value);
      }
      set
      {
        if (_value == value)
        {
          // Brak zmiany wartości
          return;
        }
        _value = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdValue);
      }
    }

    /// <summary>
    /// Nazwa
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
    /// Dla systemu
    /// </summary>
    public int ForSystem
    {
      get
      {
        return (_forSystem);
      }
      set
      {
        if (_forSystem == value)
        {
          // Brak zmiany wartości
          return;
        }
        _forSystem = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdForSystem);
      }
    }

    /// <summary>
    /// Czy domyślnie zaznaczony?
    /// </summary>
    public bool IsSelectedByDefault
    {
      get
      {
        return (_isSelectedByDefault);
      }
      set
      {
        if (_isSelectedByDefault == value)
        {
          // Brak zmiany wartości
          return;
        }
        _isSelectedByDefault = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdIsSelectedByDefault);
      }
    }

    /// <summary>
    /// Klucz obcy: Id projektu
    /// </summary>
    [ForeignKey(typeof(Project))]
    public int ProjectId
    {
      get
      {
        return (_projectId);
      }
      set
      {
        if (_projectId == value)
        {
          // Brak zmiany wartości
          return;
        }
        _projectId = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdProject);
      }
    }

    /// <summary>
    /// Czy zaznaczony do kalkulacji
    /// </summary>
    [SQLite.Ignore]
    public bool IsSelected
    {
      // This flag is marked SQLite.Ignore and never calls MarkStateModified. Toggling it registers
      // no change, and after a reload it starts as false.
      get
      {
        return (_isSelected);
      }
      set
      {
        if (_isSelected == value)
        {
          // Brak zmiany wartości
          return;
        }
        _isSelected = value;
      }
    }
    #endregion

    #region Konstruktor/Destruktor

    /// <summary>
    /// Konstruktor
    /// </summary>
    public PipeSpacing(IUnitOfWork aUnitOfWork)
        : base(aUnitOfWork)
    {
      // Utwórz Id
      Id = aUnitOfWork.ObjectIdProvider.GetNextId();

      // Oznacz nowy obiekt
      MarkStateNew();
    }

    /// <summary>
    /// Konstruktor
    /// </summary>
    public PipeSpacing()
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
      if (!UnitOfWork.IsProjectExist(ProjectId))
        throw new ArgumentException(string.Format("Wrong foreign key. Table: {0}. Column: {1}. Value: {2}", "DBT_PipeSpacing", "ProjectId", ProjectId));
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
    public PipeSpacing Clone()
    {
      PipeSpacing aClone = UnitOfWork.CreateObject<PipeSpacing>();
      aClone.CopyFrom(this);
      return aClone;
    }

    /// <summary>
    /// ProjectId and IsSelected are not copied. The caller assigns the clone's project, otherwise
    /// the FK check on ProjectId rejects it.
    /// </summary>
    public void CopyFrom(PipeSpacing aSource)
    {
      Value = aSource.Value;
      Name = aSource.Name;
      ForSystem = aSource.ForSystem;
      IsSelectedByDefault = aSource.IsSelectedByDefault;
    }

    /// <summary>
    /// Usuń trwale obiekt
    /// </summary>
    public override void Delete()
    {
      // Usuń obiekt
      base.Delete();
    }

    /// <summary>
    /// Returns Name as the display text. This can be null if Name was never set.
    /// </summary>
    public override string ToString()
    {
      return Name;
    }
    #endregion
  }
}
