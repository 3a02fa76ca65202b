[System.Serializable]
[System.Xml.Serialization.XmlRoot("ResidentOccupantsNumeric", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
[System.ComponentModel.DesignerCategory("code")]
[System.Diagnostics.DebuggerStepThrough]
[System.Xml.Serialization.XmlType(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
[System.CodeDom.Compiler.GeneratedCode("xsd", "4.7.3081.0")]
public class ResidentOccupantsNumericType : NumericType1
{
}
