[System.Serializable]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("xsd", "4.7.3081.0")]
[System.Diagnostics.DebuggerStepThrough]
[System.Xml.Serialization.XmlInclude(typeof(SourceCurrencyBaseRateType))]
[System.Xml.Serialization.XmlType(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:UnqualifiedDataTypes-2")]
[System.Xml.Serialization.XmlInclude(typeof(TargetCurrencyBaseRateType))]
[System.Xml.Serialization.XmlInclude(typeof(OrderableUnitFactorRateType))]
[System.Xml.Serialization.XmlInclude(typeof(AmountRateType))]
[System.Xml.Serialization.XmlInclude(typeof(RateType1))]
[System.Xml.Serialization.XmlInclude(typeof(CalculationRateType))]
public class RateType : NumericType
{
}
