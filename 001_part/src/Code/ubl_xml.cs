/*
 * Fills a UBL 2.1 invoice template, held as an XmlDocument, with one VAT bill and saves it.
 * Create_ubl_simple sets header and total elements by XPath from the root, forces every currencyID
 * to the bill's currency, and adds the tax percent. It inserts one cac:InvoiceLine per item after
 * cac:LegalMonetaryTotal. It then saves the file, stores its name on the bill and raises the
 * sys_conf 20 counter. Add and Percent build new elements in the cbc and cac namespaces with those
 * same prefixes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

// The UBL 2.1 e-invoice of a VAT bill: conf/sample_ext.xml is the invoice's frame, filled with the bill's header, totals and lines
// and written to the upload folder; conf/vat_config.txt holds its settings as key=value lines.
public class ubl_xml
{
    /// <summary>
    /// Add picks the cbc or cac prefix by comparing its namespace argument with these two strings.
    /// </summary>
    const string cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";
    const string cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2";

    // The value of key in the settings lines ("" when it is not there).
    public string get_config(List<string> lines, string key)
    {
        // The first line whose trimmed text before '=' equals key wins, and its value is trimmed.
        // Lines without '=' or starting with '=' are skipped; for example, " profile = x " gives
        // "x".
        foreach (string line in lines)
        {
            int eq = line.IndexOf('=');
            if (eq > 0 && line.Substring(0, eq).Trim() == key) return line.Substring(eq + 1).Trim();
        }
        return "";
    }

    // Writes <tax_no>_<date>T<time>_<inv_no>.xml into folder, keeps its name in bills.xml_file and moves the invoice counter (sys_conf 20) on.
    public string Create_ubl_simple(DataTable dt, string inv_no, string comp_name, string tax_no, string date, string time, string uuid,
        string currency, string icv, List<string> file_lines, string payment_code, string buyer_id, decimal d_amount, decimal tax_amount,
        decimal tax_per, decimal net, invoice_item[] items, string folder, XmlDocument doc, DB.fun db)
    {
        // The prefixes must be registered so the XPath paths below find cbc and cac elements in
        // their namespaces.
        var ns = new XmlNamespaceManager(doc.NameTable);
        ns.AddNamespace("cbc", cbc);
        ns.AddNamespace("cac", cac);
        XmlElement root = doc.DocumentElement;
        // set writes only into nodes the template already has; a path that is not there changes
        // nothing and raises no error.
        Action<string, string> set = (path, value) => { XmlNode n = root.SelectSingleNode(path, ns); if (n != null) n.InnerText = value; };
        // Two places with a dot. Math.Round on decimal rounds a midpoint to even, so 10.125
        // becomes 10.12.
        Func<decimal, string> amount = v => Math.Round(v, 2).ToString("0.00", CultureInfo.InvariantCulture);
        // An empty number becomes "1" for both cbc:ID and the file name. In the totals, net is
        // before discount: net 100, discount 10 and tax 13.5 give taxable 90.00 and payable
        // 103.50.
        if (inv_no.Length == 0) inv_no = "1";

        set("cbc:ProfileID", get_config(file_lines, "profile"));
        set("cbc:ID", inv_no);
        set("cbc:UUID", uuid);
        set("cbc:IssueDate", date);
        set("cbc:IssueTime", time);
        set("cbc:DocumentCurrencyCode", currency);
        set("cbc:TaxCurrencyCode", currency);
        set("cac:AdditionalDocumentReference/cbc:UUID", icv);
        set("cac:AccountingSupplierParty/cac:Party/cac:PartyLegalEntity/cbc:RegistrationName", comp_name);
        set("cac:AccountingSupplierParty/cac:Party/cac:PartyTaxScheme/cbc:CompanyID", tax_no);
        set("cac:AccountingCustomerParty/cac:Party/cac:PartyIdentification/cbc:ID", buyer_id);
        set("cac:PaymentMeans/cbc:PaymentMeansCode", payment_code);
        set("cac:AllowanceCharge/cbc:Amount", amount(d_amount));
        set("cac:TaxTotal/cbc:TaxAmount", amount(tax_amount));
        set("cac:TaxTotal/cac:TaxSubtotal/cbc:TaxableAmount", amount(net - d_amount));
        set("cac:TaxTotal/cac:TaxSubtotal/cbc:TaxAmount", amount(tax_amount));
        set("cac:LegalMonetaryTotal/cbc:LineExtensionAmount", amount(net));
        set("cac:LegalMonetaryTotal/cbc:TaxExclusiveAmount", amount(net - d_amount));
        set("cac:LegalMonetaryTotal/cbc:TaxInclusiveAmount", amount(net - d_amount + tax_amount));
        set("cac:LegalMonetaryTotal/cbc:AllowanceTotalAmount", amount(d_amount));
        set("cac:LegalMonetaryTotal/cbc:PayableAmount", amount(net - d_amount + tax_amount));
        // Every cbc element in the document with a currencyID attribute gets the bill's currency;
        // the lines added below set theirs directly.
        foreach (XmlNode n in root.SelectNodes("//cbc:*[@currencyID]", ns)) ((XmlElement)n).SetAttribute("currencyID", currency);
        XmlNode percent = root.SelectSingleNode("cac:TaxTotal/cac:TaxSubtotal/cac:TaxCategory", ns);
        // The bill-level percent is appended to TaxCategory; without that node in the template it
        // is left out.
        if (percent != null) percent.AppendChild(Percent(doc, tax_per));

        // Each line goes after the one before it, so the lines keep the items' order. If the
        // template has no LegalMonetaryTotal, InsertAfter with null puts the first line at the
        // start of root.
        XmlNode after = root.SelectSingleNode("cac:LegalMonetaryTotal", ns);
        for (int i = 0; i < items.Length; i++)
        {
            invoice_item it = items[i];
            // The line amount is qty × price before tax, such as 3 × 12.50 = 37.50.
            decimal line = it.qty * it.price;
            XmlElement e = doc.CreateElement("cac", "InvoiceLine", cac);
            Add(doc, e, cbc, "ID", (i + 1).ToString(CultureInfo.InvariantCulture));
            // The quantity has up to three decimals, with the unit code fixed to PCE.
            Add(doc, e, cbc, "InvoicedQuantity", it.qty.ToString("0.###", CultureInfo.InvariantCulture)).SetAttribute("unitCode", "PCE");
            Add(doc, e, cbc, "LineExtensionAmount", amount(line)).SetAttribute("currencyID", currency);
            XmlElement tax = Add(doc, e, cac, "TaxTotal", null);
            Add(doc, tax, cbc, "TaxAmount", amount(it.tax_amount)).SetAttribute("currencyID", currency);
            // RoundingAmount carries the line plus its tax: 37.50 + 5.63 = 43.13.
            Add(doc, tax, cbc, "RoundingAmount", amount(line + it.tax_amount)).SetAttribute("currencyID", currency);
            XmlElement item = Add(doc, e, cac, "Item", null);
            Add(doc, item, cbc, "Name", it.name);
            XmlElement category = Add(doc, item, cac, "ClassifiedTaxCategory", null);
            // S for a line with a tax percent above zero, Z otherwise.
            Add(doc, category, cbc, "ID", it.tax_percent > 0 ? "S" : "Z");
            category.AppendChild(Percent(doc, it.tax_percent));
            XmlElement scheme = Add(doc, category, cac, "TaxScheme", null);
            Add(doc, scheme, cbc, "ID", "VAT");
            XmlElement price = Add(doc, e, cac, "Price", null);
            Add(doc, price, cbc, "PriceAmount", amount(it.price)).SetAttribute("currencyID", currency);
            root.InsertAfter(e, after);
            after = e;
        }

        // The name joins the tax number, the date without '-', "T", the time without ':' and the
        // invoice number.
        string file = tax_no + "_" + date.Replace("-", "") + "T" + time.Replace(":", "") + "_" + inv_no + ".xml";
        doc.Save(Path.Combine(folder, file));
        // The bill id is taken from the first row of dt.
        db.get_table("update bills set xml_file=? where id=?", file, Convert.ToInt32(dt.Rows[0]["id"]));
        // The counter goes up by one; an empty value counts as 0 and becomes 1.
        db.get_table("update sys_conf set value_=(coalesce(nullif(value_,'')::int,0)+1)::text where id=20");
        return file;
    }

    /// <summary>
    /// null text leaves the element empty so that children can be appended to it.
    /// </summary>
    static XmlElement Add(XmlDocument doc, XmlElement parent, string ns, string name, string text)
    {
        XmlElement e = doc.CreateElement(ns == cbc ? "cbc" : "cac", name, ns);
        if (text != null) e.InnerText = text;
        parent.AppendChild(e);
        return e;
    }

    // cbc:Percent, written by the serializer of the UBL PercentType.
    static XmlNode Percent(XmlDocument doc, decimal value)
    {
        // The serializer writes a separate cbc:Percent document holding the value rounded to two
        // places. It is parsed and imported so the node belongs to doc before it is appended.
        var serializer = new XmlSerializer(typeof(PercentType), new XmlRootAttribute("Percent") { Namespace = cbc });
        var sw = new StringWriter();
        var names = new XmlSerializerNamespaces();
        names.Add("cbc", cbc);
        serializer.Serialize(sw, new PercentType { Value = Math.Round(value, 2) }, names);
        var part = new XmlDocument();
        part.LoadXml(sw.ToString());
        return doc.ImportNode(part.DocumentElement, true);
    }
}
