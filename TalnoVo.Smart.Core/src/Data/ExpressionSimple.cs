using System;
using TalnoVo.Controls;

// ReSharper disable once CheckNamespace
namespace TalnoVo.Smart.Core.Data
{
  /// <summary>
  /// Obiekt encyjny "Wyrażenie proste"
  /// </summary>
  [SQLite.Table("DBT_ExpressionSimple")]
  public class ExpressionSimple : EntityForSmart, IExpressionSimple
  {
    #region Stałe - Identyfikatory pól

    /// <summary>
    /// Each entity type uses its own block of field ids (1021–1028 here, 1055–1062 in Manifold, and
    /// so on). MarkStateModified takes these ids, so a new field needs a number not used by any
    /// other type.
    /// </summary>
    public const Int32 FieldIdValue = 1021;
    public const Int32 FieldIdValueAuto = 1022;
    public const Int32 FieldIdIsAuto = 1023;
    public const Int32 FieldIdUnit = 1024;
    public const Int32 FieldIdUnitId = 1025;
    public const Int32 FieldIdValueRangeFrom = 1026;
    public const Int32 FieldIdValueRangeTo = 1027;
    public const Int32 FieldIdSignificantDigitCount = 1028;

    #endregion

    #region Zmienne prywatne/chronione - Właściwości

    /// <summary>
    /// Every setter below returns early when the value is unchanged. Assigning the current value
    /// therefore never marks the field modified and never notifies the owner.
    /// </summary>
    private double _value;
    private double _valueAuto;
    private bool _isAuto;
    private int _unitId;
    private double _valueRangeFrom;
    private double _valueRangeTo;
    private int _significantDigitCount;
    private EntityForSmart _owner;
    private int _fieldIdInOwner;

    #endregion

    #region Właściwości

    /// <inheritdoc />
    public double Value
    {
      get
      {
        return (_value);
      }
      set
      {
        // This is an exact double comparison. NaN never equals itself, so assigning NaN marks the
        // field modified every time, even if NaN is already stored.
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

    /// <inheritdoc />
    public double ValueAuto
    {
      get
      {
        return (_valueAuto);
      }
      set
      {
        if (_valueAuto == value)
        {
          // Brak zmiany wartości
          return;
        }
        _valueAuto = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdValueAuto);
      }
    }

    /// <inheritdoc />
    public bool IsAuto
    {
      get
      {
        return (_isAuto);
      }
      set
      {
        if (_isAuto == value)
        {
          // Brak zmiany wartości
          return;
        }
        _isAuto = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdIsAuto);
      }
    }

    /// <inheritdoc />
    public int UnitId
    {
      get
      {
        return (_unitId);
      }
      set
      {
        if (_unitId == value)
        {
          // Brak zmiany wartości
          return;
        }
        _unitId = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdUnitId);
      }
    }

    /// <inheritdoc />
    public double ValueRangeFrom
    {
      get
      {
        return (_valueRangeFrom);
      }
      set
      {
        if (_valueRangeFrom == value)
        {
          // Brak zmiany wartości
          return;
        }
        _valueRangeFrom = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdValueRangeFrom);
      }
    }

    /// <inheritdoc />
    public double ValueRangeTo
    {
      get
      {
        return (_valueRangeTo);
      }
      set
      {
        if (_valueRangeTo == value)
        {
          // Brak zmiany wartości
          return;
        }
        _valueRangeTo = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdValueRangeTo);
      }
    }

    /// <inheritdoc />
    public int SignificantDigitCount
    {
      get
      {
        return (_significantDigitCount);
      }
      set
      {
        if (_significantDigitCount == value)
        {
          // Brak zmiany wartości
          return;
        }
        _significantDigitCount = value;

        // Oznacz, że wartość tego pola została zmodyfikowana
        MarkStateModified(FieldIdSignificantDigitCount);
      }
    }
    #endregion

    #region Konstruktor/Destruktor

    /// <summary>
    /// Konstruktor
    /// </summary>
    public ExpressionSimple(IUnitOfWork aUnitOfWork)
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
    public ExpressionSimple()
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
    public ExpressionSimple Clone()
    {
      // The clone comes from the unit of work, so it gets a fresh Id and is marked new. CopyFrom
      // then marks each field that differs from the clone's defaults as modified.
      ExpressionSimple aClone = UnitOfWork.CreateObject<ExpressionSimple>();
      aClone.CopyFrom(this);
      return aClone;
    }

    /// <summary>
    /// Only values are copied. Id, the owner link and the owner's field id stay as they are, so the
    /// clone reports changes to its own owner, or to none if it was never linked.
    /// </summary>
    public void CopyFrom(ExpressionSimple aSource)
    {
      Value = aSource.Value;
      ValueAuto = aSource.ValueAuto;
      IsAuto = aSource.IsAuto;
      UnitId = aSource.UnitId;
      ValueRangeFrom = aSource.ValueRangeFrom;
      ValueRangeTo = aSource.ValueRangeTo;
      SignificantDigitCount = aSource.SignificantDigitCount;
    }

    /// <summary>
    /// Usuń trwale obiekt
    /// </summary>
    public override void Delete()
    {
      // Usuń obiekt
      base.Delete();
    }

    /// <inheritdoc />
    public void SetDefaults(ExpressionDefaultType aDefaultType, double aValue = 0.0)
    {
      // Ustawienia domyślne identyczne dla wszystkich typów
      IsAuto = true;
      // Value and ValueAuto start out equal. IsAuto stays true for every type except Area.
      Value = aValue;
      ValueAuto = aValue;

      // A default type not listed below keeps its current unit, digit count and range.
      switch (aDefaultType)
      {
        case ExpressionDefaultType.Area:
          {
            // To pole nie uczestniczy w "Kaskadowej zmianie wartości auto"
            IsAuto = false;
            // IsAuto is reset here after being set to true above. Area is the only type that
            // leaves automatic mode.
            UnitId = (int)UnitID.MetrDo2;
            SignificantDigitCount = 1;
            ValueRangeFrom = 0.0;
            ValueRangeTo = 1000.0;
          }
          break;
        case ExpressionDefaultType.Power:
          {
            // Zmadywiwane zakresy
            // Z taką definicją MaxValue to za mała liczba by transformować do int32
            UnitId = (int)UnitID.Wat;
            SignificantDigitCount = 1;
            // The range is stored as double but bounded by Int32 limits (-2147483648 to
            // 2147483647). A value inside the range can be cast to int without overflow.
            ValueRangeFrom = Int32.MinValue;
            ValueRangeTo = Int32.MaxValue;
          }
          break;
        case ExpressionDefaultType.Temperature:
          {
            UnitId = (int)UnitID.StopienCelsjusza;
            SignificantDigitCount = 1;
            // Zmadywiwane zakresy
            ValueRangeFrom = -50.0;
            ValueRangeTo = 100.0;
          }
          break;
        case ExpressionDefaultType.OporCieplnyPowierzchniowy:
          {
            UnitId = (int)UnitID.OporCieplnyPowierzchniowyInSI;
            SignificantDigitCount = 3;
            // Zmadywiwane zakresy
            // Z taką definicją MaxValue to za mała liczba by transformować do int32
            ValueRangeFrom = 0.0;
            // Only the upper bound is widened to the Int32 limit. The lower bound stays at zero.
            ValueRangeTo = Int32.MaxValue;
          }
          break;
      }
    }

    /// <summary>
    /// This value is computed, not stored as a column, so it is recalculated on every read.
    /// </summary>
    [SQLite.Ignore]
    public string ValueAsString
    {
      get
      {
        // The "F" format rounds to the given number of decimals. With SignificantDigitCount 1 and
        // Value 12.345 the result is "12.3", with the current culture's decimal separator.
        string tFormat = "F" + SignificantDigitCount.ToString();
        return Value.ToString(tFormat);
      }
    }

    /// <summary>
    /// Powiąż z obiektem właścicielem i identyfikatorem pola w tym obiekcie
    /// </summary>
    public void LinkWithOwner(EntityForSmart aOwner, int aFieldIdInOwner)
    {
      // Calling this again replaces the previous owner and field id. Later changes are reported
      // only to the latest owner.
      _owner = aOwner;
      _fieldIdInOwner = aFieldIdInOwner;
    }

    #endregion

    #region Metody chronione

    /// <summary>
    /// Oznacz modyfikację pola i zgłoś zmianę pola w obiekcie właścicielu
    /// </summary>
    protected override void MarkStateModified(int aFieldId)
    {
      // The base marking runs first, then the change is reported to the owner under the owner's
      // field id. With the parameterless constructor UnitOfWork is null, so nothing is reported.
      base.MarkStateModified(aFieldId);
      UnitOfWork?.RegisterFieldChange(_fieldIdInOwner, _owner);
    }

    #endregion
  }
}
