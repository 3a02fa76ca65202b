// The UBL 2.1 data types the xsd-generated classes beside this file derive from or include, each deriving from the class that names it.
using System.Xml.Serialization;

/// <summary>
/// Serializes as one element whose text is the decimal Value, with an optional format attribute;
/// for example, a Value of 12.5 and a format of "x" give &lt;...format="x"&gt;12.5&lt;/...&gt;, and
/// XmlSerializer leaves the attribute out when format is null.
/// </summary>
[XmlType(Namespace = "urn:un:unece:uncefact:data:specification:CoreComponentTypeSchemaModule:2")]
public class NumericType
{
    [XmlAttribute(DataType = "normalizedString")]
    public string format { get; set; }

    [XmlText]
    public decimal Value { get; set; }
}

/// <summary>
/// Adds no members, so a PercentType is written just like NumericType, under its own type name in
/// the UnqualifiedDataTypes namespace.
/// </summary>
[XmlType(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:UnqualifiedDataTypes-2")]
public class PercentType : NumericType { }

/// <summary>
/// These classes and the ones that follow add no members, so each serializes exactly as its base
/// does; they differ only in their XML type name.
/// </summary>
public class LineCountNumericType : NumericType1 { }
public class OrderQuantityIncrementNumericType : NumericType1 { }
public class FrozenPeriodDaysNumericType : NumericType1 { }
public class PackSizeNumericType : NumericType1 { }
public class MultiplierFactorNumericType : NumericType1 { }
public class CalculationSequenceNumericType : NumericType1 { }
public class BudgetYearNumericType : NumericType1 { }
public class LineNumberNumericType : NumericType1 { }
public class MinimumNumberNumericType : NumericType1 { }
public class OrderIntervalDaysNumericType : NumericType1 { }
public class SourceCurrencyBaseRateType : RateType { }
public class OrderableUnitFactorRateType : RateType { }
public class AmountRateType : RateType { }
public class RateType1 : RateType { }
public class CalculationRateType : RateType { }
