using System;
using SQLiteNetExtensions.Attributes;

// ReSharper disable once CheckNamespace
namespace TalnoVo.Smart.Core.Data
{
  /// <summary>
  /// Obiekt encyjny ProjectData
  /// </summary>
  [SQLite.Table("DBT_ProjectData")]
  public class ProjectData : EntityForSmart
  {
    #region Stałe - Identyfikatory pól

    /// <summary>
    /// ProjectData ids follow the Project block. Each persisted property below uses exactly one of
    /// them.
    /// </summary>
    public const Int32 FieldIdProjectName = 1083;
    public const Int32 FieldIdDesignerData = 1084;
    public const Int32 FieldIdDesignerFirstName = 1085;
    public const Int32 FieldIdDesignerEmailAddresses = 1086;
    public const Int32 FieldIdDesignerUserID = 1087;
    public const Int32 FieldIdDesignerCompany = 1088;
    public const Int32 FieldIdDesignerStreet = 1089;
    public const Int32 FieldIdDesignerPostalCode = 1090;
    public const Int32 FieldIdDesignerCity = 1091;
    public const Int32 FieldIdDesignerPhone = 1092;
    public const Int32 FieldIdClientEmail = 1093;
    public const Int32 FieldIdAdditionalEmail1 = 1094;
    public const Int32 FieldIdAdditionalEmail2 = 1095;
    public const Int32 FieldIdPartnerEmail = 1096;
    public const Int32 FieldIdCreationDate = 1097;
    public const Int32 FieldIdLastModificationDate = 1098;
    public const Int32 FieldIdLastCalculationDate = 1099;
    public const Int32 FieldIdWasGeneralDataReceived = 1100;
    public const Int32 FieldIdStreet = 1101;
    public const Int32 FieldIdCity = 1102;
    public const Int32 FieldIdPostalCode = 1103;
    public const Int32 FieldIdProject = 1104;
    public const Int32 FieldIdCalculationRequest = 1105;
    public const Int32 FieldIdStartupDataRequest = 1106;
    #endregion

    #region Zmienne prywatne/chronione - Właściwości

    private string _projectName;
    private string _clientEmail;
    private string _additionalEmail1;
    private string _additionalEmail2;
    /// <summary>
    /// DateTime fields start at DateTime.MinValue until they are assigned, both for new objects and
    /// for loaded ones missing a value.
    /// </summary>
    private DateTime _creationDate;
    private DateTime _lastModificationDate;
    private DateTime _lastCalculationDate;
    private bool _wasGeneralDataReceived;
    private string _street;
    private string _city;
    private string _postalCode;
    private int _projectId;
    #endregion

    #region Właściwości

    /// <summary>
    /// Nazwa projektu
    /// </summary>
    public string ProjectName
    {
      get
      {
        return (_projectName);
      }
      set
      {
        // String equality here compares by value and not by reference. null and "" are different,
        // so replacing null with "" marks the field modified.
        if (_projectName == value)
        {
          // Brak zmiany wartości
          return;
        }
        _projectName = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdProjectName);
      }
    }

    /// <summary>
    /// Adres E-mail klienta
    /// </summary>
    public string ClientEmail
    {
      get
      {
        return (_clientEmail);
      }
      set
      {
        if (_clientEmail == value)
        {
          // Brak zmiany wartości
          return;
        }
        _clientEmail = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdClientEmail);
      }
    }

    /// <summary>
    /// Inny adres E-mail 1
    /// </summary>
    public string AdditionalEmail1
    {
      get
      {
        return (_additionalEmail1);
      }
      set
      {
        if (_additionalEmail1 == value)
        {
          // Brak zmiany wartości
          return;
        }
        _additionalEmail1 = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdAdditionalEmail1);
      }
    }

    /// <summary>
    /// Inny adres E-mail 2
    /// </summary>
    public string AdditionalEmail2
    {
      get
      {
        return (_additionalEmail2);
      }
      set
      {
        if (_additionalEmail2 == value)
        {
          // Brak zmiany wartości
          return;
        }
        _additionalEmail2 = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdAdditionalEmail2);
      }
    }

    /// <summary>
    /// Data utworzenia projektu
    /// </summary>
    public DateTime CreationDate
    {
      get
      {
        return (_creationDate);
      }
      set
      {
        // DateTime equality compares ticks only and ignores Kind. Changing only the Kind does not
        // mark the field modified.
        if (_creationDate == value)
        {
          // Brak zmiany wartości
          return;
        }
        _creationDate = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdCreationDate);
      }
    }

    /// <summary>
    /// Data ostatniej modyfikacji
    /// </summary>
    public DateTime LastModificationDate
    {
      get
      {
        return (_lastModificationDate);
      }
      set
      {
        if (_lastModificationDate == value)
        {
          // Brak zmiany wartości
          return;
        }
        _lastModificationDate = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdLastModificationDate);
      }
    }

    /// <summary>
    /// Data ostatniej kalkulacji
    /// </summary>
    public DateTime LastCalculationDate
    {
      get
      {
        return (_lastCalculationDate);
      }
      set
      {
        if (_lastCalculationDate == value)
        {
          // Brak zmiany wartości
          return;
        }
        _lastCalculationDate = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdLastCalculationDate);
      }
    }
    /// <summary>
    /// Flaga mówiąca, że przynajmniej raz wprowadzono wszystkie dane ogólne
    /// </summary>
    public bool WasGeneralDataReceived
    {
      get
      {
        return (_wasGeneralDataReceived);
      }
      set
      {
        if (_wasGeneralDataReceived == value)
        {
          // Brak zmiany wartości
          return;
        }
        _wasGeneralDataReceived = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdWasGeneralDataReceived);
      }
    }

    /// <summary>
    /// Ulica
    /// </summary>
    public string Street
    {
      get
      {
        return (_street);
      }
      set
      {
        if (_street == value)
        {
          // Brak zmiany wartości
          return;
        }
        _street = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdStreet);
      }
    }

    /// <summary>
    /// Miasto
    /// </summary>
    public string City
    {
      get
      {
        return (_city);
      }
      set
      {
        if (_city == value)
        {
          // Brak zmiany wartości
          return;
        }
        _city = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdCity);
      }
    }

    /// <summary>
    /// Kod pocztowy
    /// </summary>
    public string PostalCode
    {
      get
      {
        return (_postalCode);
      }
      set
      {
        if (_postalCode == value)
        {
          // Brak zmiany wartości
          return;
        }
        _postalCode = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdPostalCode);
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
    public ProjectData(IUnitOfWork aUnitOfWork)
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
    public ProjectData()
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
        throw new ArgumentException(string.Format("Wrong foreign key. Table: {0}. Column: {1}. Value: {2}", "DBT_ProjectData", "ProjectId", ProjectId));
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
    public ProjectData Clone()
    {
      ProjectData aClone = UnitOfWork.CreateObject<ProjectData>();
      aClone.CopyFrom(this);
      return aClone;
    }

    /// <summary>
    /// ProjectId is not copied, so the caller links the clone to a project. All three dates are
    /// copied unchanged, including CreationDate.
    /// </summary>
    public void CopyFrom(ProjectData aSource)
    {
      ProjectName = aSource.ProjectName;
      ClientEmail = aSource.ClientEmail;
      AdditionalEmail1 = aSource.AdditionalEmail1;
      AdditionalEmail2 = aSource.AdditionalEmail2;
      CreationDate = aSource.CreationDate;
      LastModificationDate = aSource.LastModificationDate;
      LastCalculationDate = aSource.LastCalculationDate;
      WasGeneralDataReceived = aSource.WasGeneralDataReceived;
      Street = aSource.Street;
      City = aSource.City;
      PostalCode = aSource.PostalCode;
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
