using System;
using System.Linq;

// ReSharper disable once CheckNamespace
namespace TalnoVo.Smart.Core.Data
{
  /// <summary>
  /// Obiekt encyjny Projekt
  /// </summary>
  [SQLite.Table("DBT_Project")]
  public class Project : EntityForSmart
  {
    #region Stałe - Identyfikatory pól

    /// <summary>
    /// Project ids follow directly after the PipeSpacing block.
    /// </summary>
    public const Int32 FieldIdProjectId = 1070;
    public const Int32 FieldIdPacketCode = 1071;
    public const Int32 FieldIdTemplateIndex = 1072;
    public const Int32 FieldIdIsDeleted = 1073;
    public const Int32 FieldIdApplicationName = 1074;
    public const Int32 FieldIdApplicationVersion = 1075;
    public const Int32 FieldIdApplicationPublicationID = 1076;
    public const Int32 FieldIdOSName = 1077;
    public const Int32 FieldIdOSVersion = 1078;
    public const Int32 FieldIdAppCountrySetting = 1079;
    public const Int32 FieldIdIsTemplate = 1080;
    public const Int32 FieldIdCalculationRequest = 1081;
    public const Int32 FieldIdStartupDataRequest = 1082;
    #endregion

    #region Zmienne prywatne/chronione - Właściwości

    /// <summary>
    /// ProjectId is a Guid and is separate from the integer Id. Child records link through the
    /// integer Id.
    /// </summary>
    private Guid _projectId;
    private int _packetCode;
    private bool _isDeleted;
    private bool _isTemplate;
    #endregion

    #region Właściwości

    /// <summary>
    /// Id projektu
    /// </summary>
    public Guid ProjectId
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
        MarkStateModified(FieldIdProjectId);
      }
    }

    /// <summary>
    /// Kod pakietu użyty do kalkulacji.
    /// </summary>
    public int PacketCode
    {
      get
      {
        return (_packetCode);
      }
      set
      {
        if (_packetCode == value)
        {
          // Brak zmiany wartości
          return;
        }
        _packetCode = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdPacketCode);
      }
    }

    /// <summary>
    /// Flaga informująca, że projekt został usunięty
    /// </summary>
    public bool IsDeleted
    {
      get
      {
        return (_isDeleted);
      }
      set
      {
        if (_isDeleted == value)
        {
          // Brak zmiany wartości
          return;
        }
        _isDeleted = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdIsDeleted);
      }
    }

    /// <summary>
    /// Czy ten obiekt jest szablonem?
    /// </summary>
    public bool IsTemplate
    {
      get
      {
        return (_isTemplate);
      }
      set
      {
        if (_isTemplate == value)
        {
          // Brak zmiany wartości
          return;
        }
        _isTemplate = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdIsTemplate);
      }
    }
    #endregion

    #region Konstruktor/Destruktor

    /// <summary>
    /// Konstruktor
    /// </summary>
    public Project(IUnitOfWork aUnitOfWork)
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
    public Project()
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
    public Project Clone()
    {
      Project aClone = UnitOfWork.CreateObject<Project>();
      aClone.CopyFrom(this);
      return aClone;
    }

    public void CopyFrom(Project aSource)
    {
      // The Guid is copied as it is, so a clone shares the source's ProjectId Guid but has a
      // different integer Id.
      ProjectId = aSource.ProjectId;
      PacketCode = aSource.PacketCode;
      IsDeleted = aSource.IsDeleted;
      IsTemplate = aSource.IsTemplate;
    }

    /// <summary>
    /// Usuń trwale obiekt
    /// </summary>
    public override void Delete()
    {
      // Usuń wszystkie podrzędne ustawienia główne
      GeneralSettings[] tGeneralSettings = UnitOfWork.GetAllWithChildren<GeneralSettings>(x => x.ProjectId == Id).ToArray();
      // All child types are deleted through their own Delete, so any cascade they perform still
      // runs. Each query is snapshotted with ToArray before deleting. The project itself is
      // removed only after all children are gone.
      foreach (var tEntity in tGeneralSettings)
        tEntity.Delete();

      // Usuń wszystkie podrzędne rozstawy miedzy rurkami
      PipeSpacing[] tPipeSpacings = UnitOfWork.GetAllWithChildren<PipeSpacing>(x => x.ProjectId == Id).ToArray();
      foreach (var tEntity in tPipeSpacings)
        tEntity.Delete();

      // Usuń wszystkie podrzędne dane dla kondygnacji
      Storey[] tStoreys = UnitOfWork.GetAllWithChildren<Storey>(x => x.ProjectId == Id).ToArray();
      // Storeys are deleted after general settings and pipe spacings and before the remaining
      // children. Any change to this order changes which children still exist while a storey is
      // being deleted.
      foreach (var tEntity in tStoreys)
        tEntity.Delete();

      // Usuń wszystkie podrzędne listy ChoiceList modyfikowalne
      ChoiceList[] tChoiceLists = UnitOfWork.GetAllWithChildren<ChoiceList>(x => x.ProjectId == Id).ToArray();
      foreach (var tEntity in tChoiceLists)
        tEntity.Delete();

      // Usuń wszystkie podrzędne RoomType modyfikowalne
      RoomType[] tRoomTypes = UnitOfWork.GetAllWithChildren<RoomType>(x => x.ProjectId == Id).ToArray();
      foreach (var tEntity in tRoomTypes)
        tEntity.Delete();

      // Usuń wszystkie podrzędne ProjectData
      ProjectData[] tProjectDatas = UnitOfWork.GetAllWithChildren<ProjectData>(x => x.ProjectId == Id).ToArray();
      foreach (var tEntity in tProjectDatas)
        tEntity.Delete();

      // Usuń wszystkie podrzędne CalcResultInfo
      CalcResultInfo[] tCalcResultInfos = UnitOfWork.GetAllWithChildren<CalcResultInfo>(x => x.ProjectId == Id).ToArray();
      foreach (var tEntity in tCalcResultInfos)
        tEntity.Delete();

      // Usuń wszystkie podrzędne ResultsFileInfo
      ResultsFileInfo[] tResultsFileInfos = UnitOfWork.GetAllWithChildren<ResultsFileInfo>(x => x.ProjectId == Id).ToArray();
      // Result files are removed last among the children, just before the project.
      foreach (var tEntity in tResultsFileInfos)
        tEntity.Delete();

      // Usuń obiekt
      base.Delete();
    }
    #endregion
  }
}
