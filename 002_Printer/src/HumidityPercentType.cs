[System.Serializable]
[System.Xml.Serialization.XmlType(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
[System.Diagnostics.DebuggerStepThrough]
[System.Xml.Serialization.XmlRoot("HumidityPercent", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
[System.CodeDom.Compiler.GeneratedCode("xsd", "4.7.3081.0")]
[System.ComponentModel.DesignerCategory("code")]
public class HumidityPercentType : PercentType
{
}
