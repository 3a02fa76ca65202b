[System.Serializable]
[System.Xml.Serialization.XmlType(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
[System.Diagnostics.DebuggerStepThrough]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("xsd", "4.7.3081.0")]
[System.Xml.Serialization.XmlRoot("SequenceNumeric", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", IsNullable = false)]
public class SequenceNumericType : NumericType1
{
}
