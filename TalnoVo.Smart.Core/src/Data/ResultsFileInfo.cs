using System;
using SQLiteNetExtensions.Attributes;

// ReSharper disable once CheckNamespace
namespace TalnoVo.Smart.Core.Data
{
  /// <summary>
  /// Obiekt encyjny ResultsFileInfo
  /// </summary>
  [SQLite.Table("DBT_ResultsFileInfo")]
  public class ResultsFileInfo : EntityForSmart
  {
    #region Stałe - Identyfikatory pól

    /// <summary>
    /// ResultsFileInfo ids follow the ProjectData block.
    /// </summary>
    public const Int32 FieldIdResultFileLength = 1107;
    public const Int32 FieldIdResultFileName = 1108;
    public const Int32 FieldIdResultFileBytes = 1109;
    public const Int32 FieldIdResultFileType = 1110;
    public const Int32 FieldIdProject = 1111;
    public const Int32 FieldIdCalculationResult = 1112;
    #endregion

    #region Zmienne prywatne/chronione - Właściwości

    private string _resultFileName;
    private byte[] _resultFileBytes;
    private int _resultFileTypeInt;
    private int _projectId;
    #endregion

    #region Właściwości

    /// <summary>
    /// Nazwa pliku
    /// </summary>
    public string ResultFileName
    {
      get
      {
        return (_resultFileName);
      }
      set
      {
        if (_resultFileName == value)
        {
          // Brak zmiany wartości
          return;
        }
        _resultFileName = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdResultFileName);
      }
    }
    /// <summary>
    /// Dane pliku 
    /// </summary>
    public byte[] ResultFileBytes
    {
      get
      {
        return (_resultFileBytes);
      }
      set
      {
        // This compares array references. Changing the contents of the stored array in place is
        // not detected. Assigning a new array with equal contents still marks the field modified.
        if (_resultFileBytes == value)
        {
          // Brak zmiany wartości
          return;
        }
        _resultFileBytes = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdResultFileBytes);
      }
    }

    /// <summary>
    /// Typ pliku wynikowego
    /// </summary>
    public ResultFileType ResultFileType
    {
      get
      {
        // The cast is unchecked, so any stored int yields an enum value, even one with no named
        // member.
        return ((ResultFileType) ResultFileTypeInt);
      }
      set
      {
        ResultFileTypeInt = (int) value;
      }
    }

    /// <summary>
    /// Typ pliku wynikowego
    /// </summary>
    public int ResultFileTypeInt
    {
      get
      {
        return (_resultFileTypeInt);
      }
      set
      {
        // This setter has no equality check. Every assignment marks the field modified, including
        // the one in the constructor and the one in CopyFrom.
        _resultFileTypeInt = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdResultFileType);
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
    #endregion

    #region Konstruktor/Destruktor

    /// <summary>
    /// Konstruktor
    /// </summary>
    public ResultsFileInfo(IUnitOfWork aUnitOfWork)
        : base(aUnitOfWork)
    {
      // Utwórz Id
      Id = aUnitOfWork.ObjectIdProvider.GetNextId();

      // Zawsze zapamiętuj jako pierwszy typ obliczenia
      ResultFileType = ResultFileType.Materials;

      // Oznacz nowy obiekt
      MarkStateNew();
    }

    /// <summary>
    /// Konstruktor
    /// </summary>
    public ResultsFileInfo()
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
        throw new ArgumentException(string.Format("Wrong foreign key. Table: {0}. Column: {1}. Value: {2}", "DBT_ResultsFileInfo", "ProjectId", ProjectId));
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
    public ResultsFileInfo Clone()
    {
      ResultsFileInfo aClone = UnitOfWork.CreateObject<ResultsFileInfo>();
      aClone.CopyFrom(this);
      return aClone;
    }

    public void CopyFrom(ResultsFileInfo aSource)
    {
      ResultFileName = aSource.ResultFileName;
      // The clone gets the same array instance as the source. Changing bytes in one is visible in
      // the other.
      ResultFileBytes = aSource.ResultFileBytes;
      // This assignment goes through ResultFileTypeInt, so the field is always marked modified on
      // the clone.
      ResultFileType = aSource.ResultFileType;
    }

    /// <summary>
    /// Usuń trwale obiekt
    /// </summary>
    public override void Delete()
    {
      // Usuń obiekt
      base.Delete();
    }
    #endregion
  }
}
